/*
 * Shows the player's current league ranking with promote and demote guide rows and a live
 * countdown to the league's end. open_ui requests the list from the server at most once per
 * cooldown. on_response_my_league_list fills the header, clears old rows and builds new ones
 * through create_league_ranking_list, which asks try_promote_guid_show where each guide row
 * belongs. Update polls two pieces of shared state: league_limit_time_ drives a countdown refresh
 * once per second, and cached_league_list_ triggers a single scroll to the player's own row after
 * each rebuild.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MyLeaguePage : MonoBehaviour
{
	#region   variables

	/// <summary>
	/// Seconds after a successful list response before reopening the page requests the list again.
	/// </summary>
	const	float	LIST_REFRESH_COOL_TIME	= 60.0f;
	const	float	UPDATE_INTERVAL	= 1.0f;



	/// <summary>
	/// End time string from the server; it stays empty until the first successful response, which
	/// keeps Update's countdown idle.
	/// </summary>
	string	league_limit_time_	= string.Empty;

	[SerializeField]	private	Image	league_icon_;
	[SerializeField]	private	Text	txt_league_name_;
	[SerializeField]	private	Text	txt_league_limit_time_;

	[SerializeField]	private	DefaultLeagueItemData	default_league_;
	[SerializeField]	private	LeagueGuideData	promote_guide_;
	[SerializeField]	private	LeagueGuideData	demote_guide_;

	[SerializeField]	private	Transform	contents_parent_;
	[SerializeField]	private	Transform	view_port_;

	List<DefaultLeagueItemData>	cached_league_list_;
	/// <summary>
	/// Starts at zero, so the first open always requests; only a successful response pushes it
	/// forward.
	/// </summary>
	float	next_list_refresh_enable_time_;

	float	next_update_time_;
	/// <summary>
	/// Reset in open_ui before each request so the next rebuilt list is centered once.
	/// </summary>
	bool	is_positioned_;
	#endregion // variables

	#region   properties

	public string league_limit_time { get { return league_limit_time_; } }
	#endregion // properties

	#region   event functions

	void	Awake()
	{
		// The template row stays hidden; visible rows are clones of it made in
		// create_league_ranking_list.
		default_league_.gameObject.SetActive( false );
	}

	void	Update()
	{
		if ( !string.IsNullOrEmpty( league_limit_time_ ) )
		{
			// Uses unscaled real time, so the countdown ticks once per second regardless of
			// Time.timeScale.
			if ( Time.realtimeSinceStartup > next_update_time_ )
			{
				next_update_time_	= Time.realtimeSinceStartup + UPDATE_INTERVAL;
				update_league_limit_time();
			}
		}

		// Runs on a frame after the rows are created rather than inside the response handler, and
		// only once per refresh because of is_positioned_.
		if ( null != cached_league_list_ && 0 < cached_league_list_.Count && false == is_positioned_ )
		{
			is_positioned_	= true;
			set_my_rank_center();
		}
	}
	#endregion // event functions

	#region   functions

	public void	open_ui( bool _open )
	{
		gameObject.SetActive( _open );

		if ( _open )
		{
			AppUtil.AppLog( "Click_TopHUD_League", string.Empty, string.Empty );

			// Within the cooldown the page reopens with its earlier rows and scroll position
			// untouched.
			if ( Time.realtimeSinceStartup > next_list_refresh_enable_time_ )
			{
				is_positioned_	= false;
				request_my_league_list();
			}
		}
	}

	void	update_league_limit_time()
	{
		System.TimeSpan remain_span	= AppUtil.GetRemainTimeSpan( league_limit_time_, true );
		// A negative span shows a fixed localized string. Otherwise the format string gets whole
		// days, hours and minutes: 2 days 5 hours 30 minutes gives the arguments 2, 5, 30, and the
		// int cast truncates TotalDays.
		if ( 0 > remain_span.Ticks )
		{
			txt_league_limit_time_.text	= JsonTableMgr.inst_.get_localize_str( 20030014 );
		}
		else
		{
			string fmt	= JsonTableMgr.inst_.get_localize_str( 9010004 );
			txt_league_limit_time_.text	= string.Format( fmt, (int)remain_span.TotalDays, remain_span.Hours, remain_span.Minutes );
		}
	}

	void	clear_league_list()
	{
		// Destroys the cloned rows and empties the list; on first use it only creates the list,
		// which create_league_ranking_list then needs to be non-null.
		if ( null != cached_league_list_ )
		{
			foreach ( var item in cached_league_list_ )
			{
				Destroy( item.gameObject );
			}
			cached_league_list_.Clear();
		}
		else
		{
			cached_league_list_	= new List<DefaultLeagueItemData>();
		}

		promote_guide_.clear( view_port_ );
		demote_guide_.clear( view_port_ );
	}

	/// <summary>
	/// Called before each row is cloned. The flag starts true and drops to false at the first row
	/// whose rank is within the promote cut. The promote guide is placed only at a later row whose
	/// rank number exceeds the cut. With a cut of 3 over ranks 1 to 10, ranks 1 to 3 clear the flag
	/// and rank 4 places the guide. If the list starts past the cut, the flag never clears and no
	/// promote guide is placed. The demote guide goes at the first row whose rank exceeds its cut,
	/// with no such condition. A cut of zero places neither guide.
	/// </summary>
	bool	try_promote_guid_show( int _promote_expect, int _demote_expect, int _rank_num, bool _is_first_promote_guide )
	{
		bool is_first_promote_guide	= _is_first_promote_guide;
		if ( false == promote_guide_.is_active() && false == is_first_promote_guide && 0 < _promote_expect && _promote_expect < _rank_num )
		{
			promote_guide_.set_parent( contents_parent_ );
		}
		else if ( _promote_expect >= _rank_num )
		{
			is_first_promote_guide	= false;
		}

		if ( false == demote_guide_.is_active() && 0 < _demote_expect && _demote_expect < _rank_num )
		{
			demote_guide_.set_parent( contents_parent_ );
		}

		return is_first_promote_guide;
	}

	void	create_league_ranking_list( int _promote_expect, int _demote_expect, JSONObject _json_list )
	{
		DefaultLeagueItemData item	= null;
		int my_rank	= 0;
		bool is_first_promote_guide	= true;
		foreach ( JSONObject json_item in _json_list.list )
		{
			// Every field arrives as a string and is parsed with int.Parse, which throws on
			// non-numeric text.
			int rank	= int.Parse(json_item["rank"].str);
			string gsn	= json_item["gsn"].str;
			int icon	= int.Parse(json_item["icon"].str);
			string nickname	= json_item["nickname"].str;
			int score	= int.Parse(json_item["score"].str);

			bool is_my_league	= (NetDataMgr.Instance.MyGsn_ == gsn)? true:false;
			is_first_promote_guide	= try_promote_guid_show( _promote_expect, _demote_expect, rank, is_first_promote_guide );

			item	= Instantiate<DefaultLeagueItemData>(default_league_, contents_parent_);
			item.set_league_data( icon, gsn, nickname, rank, score, is_my_league );

			if ( is_my_league )
			{
				my_rank	= rank;
			}
			cached_league_list_.Add( item );
		}

		// my_rank stays 0 when the player's gsn is not in the list. Otherwise, at rank 5 with a
		// promote cut of 3 and a demote cut of 7, the demote guide receives -2 and the promote
		// guide receives 2.
		demote_guide_.set_maintaine_guide( my_rank - _demote_expect );
		promote_guide_.set_promote_guide( my_rank - _promote_expect );
	}

	void	request_my_league_list()
	{
		Dictionary<string, object>	request_param	= new Dictionary<string, object>();
		request_param.Add( "pg",	"league_list" );
		request_param.Add( "gsn",	NetDataMgr.Instance.MyGsn_ );

		// The wait message stays up until on_response_my_league_list hides it, whatever the
		// outcome.
		SystemMsg.show_wait_msg( true );

		ServerConnectMgr.Instance.WebAPI( request_param, on_response_my_league_list );
	}

	void	on_response_my_league_list( bool _is_success, JSONObject _resp )
	{
		SystemMsg.show_wait_msg( false );

		if ( false == _is_success )
		{
			// A transport failure offers only an application restart.
			SystemMsg.show_msg( 2000004, ()=>{	AppUtil.RestartApplication();	} );
			return;
		}


		JSONObject data	= _resp["data"];

		// data is read before this check so the server's error code can be passed to net_error.
		if ( "success" != _resp["result"].str )
		{
			SystemMsg.net_error( data["code"].str );
			return;
		}

		// Set only on success, so a failed request can be retried on the next open.
		next_list_refresh_enable_time_	= Time.realtimeSinceStartup + LIST_REFRESH_COOL_TIME;

		// A non-empty value here starts the countdown in Update.
		league_limit_time_	= data["next_league"].str;

		int league_id	= int.Parse(data["league_id"].str);
		int promote_expect	= int.Parse(data["pRank"].str);
		int demote_expect	= int.Parse(data["dRank"].str);
		LeagueTableData league_table	= JsonTableMgr.inst_.FindLeagueByID( league_id );
		league_icon_.sprite	= IconSprList.inst_.icon_[ league_table.LeagueIcon_ ];
		txt_league_name_.text	= JsonTableMgr.inst_.get_localize_str( league_table.LeagueName_ );

		// Old rows and guides are removed before the new rows are cloned into the same parent.
		clear_league_list();
		JSONObject json_list	= data["rank"];
		create_league_ranking_list( promote_expect, demote_expect, json_list );
	}

	void	set_my_rank_center()
	{
		string my_gsn	= NetDataMgr.Instance.MyGsn_;
		RectTransform target_rect	= null;
		foreach ( var item in cached_league_list_ )
		{
			if ( my_gsn == item.gsn_ )
			{
				target_rect	= item.gameObject.GetComponent<RectTransform>();
				break;
			}
		}

		if ( null != target_rect )
		{
			RectTransform content_rect	= contents_parent_.GetComponent<RectTransform>();
			RectTransform port_rect	= view_port_.GetComponent<RectTransform>();
			Vector2		my_pos	= target_rect.anchoredPosition;
			// Moves the content so the player's row sits at the viewport's vertical middle: a row
			// at y -500 in an 800-high viewport gives content y 500 - 400 = 100. If the player's
			// row is absent, the scroll is left as is.
			my_pos.y	= -my_pos.y - (port_rect.rect.height / 2);
			my_pos.x	= 0.0f;
			content_rect.anchoredPosition	= my_pos;
		}
	}
	#endregion // functions
}

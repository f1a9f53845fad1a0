/*
 * Shows last week's final ranking, received as JSON, with guide rows at the promote and demote
 * cuts and text naming the league each group ended in. open_ui parses the league ID and the cuts,
 * fills the header and clears old rows. create_league_ranking_list then clones one row per entry,
 * places the guides through try_promote_result_show and writes their result text. Closing destroys
 * the rows and nulls the list, so Update does not center; after an open, Update centers the
 * player's row once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupLeagueRewardRankPage : MonoBehaviour
{
	#region   variables
	[SerializeField]	private	Image	league_icon_;
	[SerializeField]	private	Text	txt_league_name_;

	[SerializeField]	private	DefaultLeagueItemData	default_league_;
	[SerializeField]	private	LeagueGuideData	promote_guide_;
	[SerializeField]	private	LeagueGuideData	demote_guide_;

	[SerializeField]	private	Transform	contents_parent_;
	[SerializeField]	private	Transform	view_port_;

	List<DefaultLeagueItemData>	cached_league_list_;
	/// <summary>
	/// Reset on each open so the new rows get centered once.
	/// </summary>
	bool	is_positioned_;
	#endregion // variables

	#region   event functions

	void	Awake()
	{
		default_league_.gameObject.SetActive( false );
	}

	void	Update()
	{
		if ( null != cached_league_list_ && 0 < cached_league_list_.Count && false == is_positioned_ )
		{
			is_positioned_	= true;
			set_my_rank_center();
		}
	}

	#endregion

	#region   functions

	/// <summary>
	/// _json_data is read only when opening.
	/// </summary>
	public void	open_ui( bool _open, JSONObject _json_data = null )
	{
		gameObject.SetActive( _open );

		if ( _open )
		{
			is_positioned_	= false;
			// pRank and dRank are the promote and demote cuts; all three values arrive as strings,
			// and int.Parse throws on non-numeric text.
			int last_league_id	= int.Parse(_json_data["league_id"].str);
			int promote_expect	= int.Parse(_json_data["pRank"].str);
			int demote_expect	= int.Parse(_json_data["dRank"].str);

			set_league_info( last_league_id );
			clear_league_list();
			JSONObject json_list	= _json_data["rank"];
			create_league_ranking_list( promote_expect, demote_expect, json_list );
		}
		else
		{
			clear_league_list();
			cached_league_list_	= null;
		}
	}

	void	clear_league_list()
	{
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

	void	set_league_info( int _last_league_id )
	{
		LeagueTableData league_table	= JsonTableMgr.inst_.FindLeagueByID( _last_league_id );
		league_icon_.sprite	= IconSprList.inst_.icon_[ league_table.LeagueIcon_ ];
		txt_league_name_.text	= JsonTableMgr.inst_.get_localize_str( league_table.LeagueName_ );
	}

	/// <summary>
	/// The promote guide goes before the first row whose rank exceeds the cut, but only after a row
	/// within the cut has cleared the flag. The demote guide goes before the first row whose rank
	/// exceeds its own cut.
	/// </summary>
	bool	try_promote_result_show( int _promote_expect, int _demote_expect, int _rank_num, bool _is_first_promote_show )
	{
		bool is_first_promote_show	= _is_first_promote_show;
		if ( false == promote_guide_.is_active() && false == is_first_promote_show && 0 < _promote_expect && _promote_expect < _rank_num )
		{
			promote_guide_.set_parent( contents_parent_ );
		}
		else if ( _promote_expect >= _rank_num )
		{
			is_first_promote_show	= false;
		}

		if ( false == demote_guide_.is_active() && 0 < _demote_expect && _demote_expect < _rank_num )
		{
			demote_guide_.set_parent( contents_parent_ );
		}

		return is_first_promote_show;
	}

	void	create_league_ranking_list( int _promote_expect, int _demote_expect, JSONObject _json_list )
	{
		DefaultLeagueItemData item	= null;
		int my_rank	= 0;
		bool is_first_promote_show	= true;
		foreach ( JSONObject json_item in _json_list.list )
		{
			int rank	= int.Parse(json_item["rank"].str);
			string gsn	= json_item["gsn"].str;
			int icon	= int.Parse(json_item["icon"].str);
			string nickname	= json_item["nickname"].str;
			int score	= int.Parse(json_item["score"].str);

			bool is_my_league	= (NetDataMgr.Instance.MyGsn_ == gsn)? true:false;
			is_first_promote_show	= try_promote_result_show( _promote_expect, _demote_expect, rank, is_first_promote_show );

			item	= Instantiate<DefaultLeagueItemData>(default_league_, contents_parent_);
			item.set_league_data( icon, gsn, nickname, rank, score, is_my_league );

			if ( is_my_league )
			{
				my_rank	= rank;
			}
			cached_league_list_.Add( item );
		}

		{
			// League names come from the player's current league in user info, not from this JSON.
			LeagueTableData my_league_tbl	= JsonTableMgr.inst_.FindLeagueByID( NetDataMgr.Instance.MyUserInfo_.league_id_ );

			if ( demote_guide_.is_active() )
			{
				// A rank past the demote cut, such as rank 9 with a cut of 7, shows the current
				// league's name. Otherwise, as with rank 5, it shows the name of the current
				// league's demote target. A my_rank of 0, when the player is absent, takes the
				// second path.
				if ( _demote_expect < my_rank )
				{
					demote_guide_.set_demoted_result( my_league_tbl.LeagueName_ );
				}
				else
				{
					LeagueTableData next_league_tbl	= JsonTableMgr.inst_.FindLeagueByID( my_league_tbl.DemoteLeagueID_ );
					demote_guide_.set_demoted_result( next_league_tbl.LeagueName_ );
				}
			}

			if ( promote_guide_.is_active() )
			{
				// Rank 2 with a cut of 3 shows the current league's name, while rank 5 shows the
				// name of the current league's promote target. A my_rank of 0 takes the first
				// path.
				if ( _promote_expect >= my_rank )
				{
					promote_guide_.set_promote_result( my_league_tbl.LeagueName_ );
				}
				else
				{
					LeagueTableData prev_league_tbl	= JsonTableMgr.inst_.FindLeagueByID( my_league_tbl.PromoteLeagueID_ );
					promote_guide_.set_promote_result( prev_league_tbl.LeagueName_ );
				}
			}
		}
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
			// Moves the player's row to the viewport's vertical middle; nothing moves if the row
			// is missing.
			my_pos.y	= -my_pos.y - (port_rect.rect.height / 2);
			my_pos.x	= 0.0f;
			content_rect.anchoredPosition	= my_pos;
		}
	}
	#endregion // functions
}

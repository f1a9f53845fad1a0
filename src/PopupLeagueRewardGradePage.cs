using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class PopupLeagueRewardGradePage : MonoBehaviour
{
	#region   variables
	const	float	MOVE_UP_HEIGHT	= 264.0f;
	const	float	GRADE_TWEEN_DURATION	= 2.5f;

	[SerializeField]	private	DefaultLeagueGradeCard	default_grade_;
	[SerializeField]	private	Transform	contents_parent_;
	[SerializeField]	private	RectTransform	view_port_;
	[SerializeField]	private	Text	txt_league_name_;

	List<DefaultLeagueGradeCard>	cached_league_list_;
	bool	is_set_position_;
	#endregion // variables

	#region   event functions

	void	Awake()
	{
		default_grade_.gameObject.SetActive( false );
	}

	void	Update()
	{
		if ( null != cached_league_list_ && 0 < cached_league_list_.Count && false == is_set_position_ )
		{
			is_set_position_	= true;
			set_my_card_center();
		}
	}
	#endregion // event functions

	#region   functions
	public void	open_ui( bool _open, int _last_week_league_id = 0, int _cur_week_league_id = 0 )
	{
		gameObject.SetActive( _open );

		if ( _open )
		{
			is_set_position_	= false;
			set_league_info( _last_week_league_id );
			create_league_cards( _last_week_league_id );

			LeagueTableData	last_league	= JsonTableMgr.inst_.FindLeagueByID( _last_week_league_id );
			LeagueTableData	cur_league	= JsonTableMgr.inst_.FindLeagueByID( _cur_week_league_id );

			if ( cur_league.LeagueOrder_ > last_league.LeagueOrder_ )
			{
				set_promote_tween( _last_week_league_id, _cur_week_league_id );
				AudioMgr.Instance.PlaySFX( UISoundList.inst_.league_promote_ );
			}
			else if ( cur_league.LeagueOrder_ < last_league.LeagueOrder_ )
			{
				set_demote_tween( _last_week_league_id );
				AudioMgr.Instance.PlaySFX( UISoundList.inst_.league_demote_ );
			}
		}
		else
		{
			clear_league_cards();
			cached_league_list_	= null;
		}
	}

	void	clear_league_cards()
	{
		if ( null != cached_league_list_ )
		{
			foreach ( var item in cached_league_list_ )
			{
				Destroy(item.gameObject);
			}
			cached_league_list_.Clear();
		}
		else
		{
			cached_league_list_	= new List<DefaultLeagueGradeCard>();
		}
	}

	void	create_league_cards( int _league_id )
	{
		clear_league_cards();

		List<LeagueTableData>	list	= new List<LeagueTableData>();
		list.AddRange( JsonTableMgr.inst_.league_.tables_.GetRange( 0, JsonTableMgr.inst_.league_.tables_.Count ) );
		list.Reverse();


		DefaultLeagueGradeCard	item	= null;
		int	my_league_index	= get_league_index( _league_id );
		int	iter			= list.Count - 1;
		bool	is_arrow_show	= false;
		bool	is_my_league	= false;

		foreach ( var league in list )
		{
			item	= Instantiate<DefaultLeagueGradeCard>( default_grade_, contents_parent_ );
			is_arrow_show	= ((iter > my_league_index)? false:true);
			is_my_league	= ((iter == my_league_index)? true:false);
			item.set_data( league, is_arrow_show, is_my_league );
			iter --;

			cached_league_list_.Add( item );
		}

		cached_league_list_[cached_league_list_.Count - 1].hide_arrow();
	}

	int	get_league_index( int _my_league_id )
	{
		var	league_table	= JsonTableMgr.inst_.league_.tables_;
		int	list_count	= league_table.Count;
		LeagueTableData	item	= null;

		for ( int iter = 0; iter < list_count; iter ++ )
		{
			item	= league_table[iter];
			if ( item.LeagueID_ == _my_league_id )
			{
				return iter;
			}
		}

		return ( list_count - 1);
	}


	void	set_my_card_center()
	{
		RectTransform	target_rect	= null;
		foreach ( var item in cached_league_list_ )
		{
			if ( item.is_my_league_ )
			{
				target_rect	= item.gameObject.GetComponent<RectTransform>();
				break;
			}
		}

		if ( null != target_rect )
		{
			RectTransform content_rect	= contents_parent_.GetComponent<RectTransform>();
			Vector2		my_pos	= target_rect.anchoredPosition;
			my_pos.y	= -my_pos.y - (view_port_.rect.height / 2);
			my_pos.x	= 0.0f;
			content_rect.anchoredPosition	= my_pos;
		}
	}

	void	set_promote_tween( int _last_week_league_id, int _cur_week_league_id )
	{
		int	cnt	= cached_league_list_.Count - 1;
		int	cur_idx	= cnt - get_league_index( _cur_week_league_id );
		int	last_idx	= cnt - get_league_index( _last_week_league_id );

		DefaultLeagueGradeCard	cur_card	= cached_league_list_[cur_idx];
		DefaultLeagueGradeCard	last_card	= cached_league_list_[last_idx];

		last_card.my_record_trans.DOLocalMoveY( MOVE_UP_HEIGHT, GRADE_TWEEN_DURATION );

		cur_card.my_record_bg.SetActive( true );
		cur_card.conquered_img.gameObject.SetActive( true );
		cur_card.conquered_img.fillAmount	= 0.0f;
		cur_card.conquered_img.DOFillAmount( 1.0f, GRADE_TWEEN_DURATION );
	}

	void	set_demote_tween( int _last_week_league_id )
	{
		int	cnt	= cached_league_list_.Count;
		int	last_idx	= cnt - get_league_index( _last_week_league_id ) - 1;

		DefaultLeagueGradeCard	card	= cached_league_list_[last_idx];

		card.my_record_trans.DOLocalMoveY( -MOVE_UP_HEIGHT, GRADE_TWEEN_DURATION );
		card.my_record_bg.SetActive( false );
		card.conquered_img.fillAmount	= 1.0f;
		card.conquered_img.DOFillAmount( 0.0f, GRADE_TWEEN_DURATION );
	}

	void	set_league_info( int _last_league_id )
	{
		LeagueTableData	last_league	= JsonTableMgr.inst_.FindLeagueByID( _last_league_id );
		LeagueTableData	my_league	= JsonTableMgr.inst_.FindLeagueByID( NetDataMgr.Instance.MyUserInfo_.league_id_ );

		string	result_fmt	= string.Empty;

		if ( my_league.LeagueOrder_ > last_league.LeagueOrder_ )
		{
			result_fmt	= JsonTableMgr.inst_.get_localize_str( 9010015 );
		}
		else if ( my_league.LeagueOrder_ < last_league.LeagueOrder_ )
		{
			result_fmt	= JsonTableMgr.inst_.get_localize_str( 9010017 );
		}
		else
		{
			result_fmt	= JsonTableMgr.inst_.get_localize_str( 9010016 );
		}

		txt_league_name_.text	= string.Format( result_fmt, JsonTableMgr.inst_.get_localize_str( my_league.LeagueName_ ) );
	}
	#endregion // functions


}

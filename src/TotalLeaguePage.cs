/*
 * Lists every league in the league table as cards, highest table index first. It marks the
 * player's league and shows arrows on the cards up to it. The cards are built on the first open
 * only; Update then scrolls once to the player's card.
 */
using System.Collections.Generic;
using UnityEngine;

public class TotalLeaguePage : MonoBehaviour
{
	#region   variables
	[SerializeField]	private	DefaultLeagueGradeCard	default_grade_;
	[SerializeField]	private	Transform	contents_parent_;
	[SerializeField]	private	RectTransform	view_port_;

	List<DefaultLeagueGradeCard>	cached_league_list_;
	/// <summary>
	/// Never reset, so later opens reuse the cards even if the player's league has changed.
	/// </summary>
	bool	is_initialized_;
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
	public void	open_ui( bool _open )
	{
		gameObject.SetActive( _open );

		if ( _open )
		{
			AppUtil.AppLog( "Click_TopHUD_League_TotalLeague", string.Empty, string.Empty );

			if ( false == is_initialized_ )
			{
				create_league_cards();
			}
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

	void	create_league_cards()
	{
		clear_league_cards();

		List<LeagueTableData>	list	= new List<LeagueTableData>();
		list.AddRange( JsonTableMgr.inst_.league_.tables_.GetRange( 0, JsonTableMgr.inst_.league_.tables_.Count ) );
		// Reversed so that table index 0 becomes the last card; iter counts down from Count - 1
		// and so equals each card's table index.
		list.Reverse();


		DefaultLeagueGradeCard	item	= null;
		int	my_league_index	= get_league_index( NetDataMgr.Instance.MyUserInfo_.league_id_ );
		int	iter			= list.Count - 1;
		bool	is_arrow_show	= false;
		bool	is_my_league	= false;

		foreach ( var league in list )
		{
			item	= Instantiate<DefaultLeagueGradeCard>( default_grade_, contents_parent_ );
			// With 5 leagues and the player at index 2, cards appear in index order 4, 3, 2, 1, 0.
			// Cards 2, 1 and 0 get arrows, and card 2 is marked as the player's.
			is_arrow_show	= ((iter > my_league_index)? false:true);
			is_my_league	= ((iter == my_league_index)? true:false);
			item.set_data( league, is_arrow_show, is_my_league );
			iter --;

			cached_league_list_.Add( item );
		}

		// The last card, table index 0, never shows an arrow.
		cached_league_list_[cached_league_list_.Count - 1].hide_arrow();

		is_initialized_	= true;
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

		// An ID not found in the table maps to the last index, so the first card shown is marked
		// as the player's.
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
			// Places the player's card at the viewport's vertical middle; if no card is marked,
			// the scroll is left unchanged.
			my_pos.y	= -my_pos.y - (view_port_.rect.height / 2);
			my_pos.x	= 0.0f;
			content_rect.anchoredPosition	= my_pos;
		}
	}
	#endregion // functions
}

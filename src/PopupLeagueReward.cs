/*
 * Runs the weekly league result sequence. Opening hides both pages and requests last week's
 * ranking. The response stores last week's league ID and shows the rank page. The rank page's OK
 * swaps to the grade page, passing last week's and the current league IDs, and the grade page's OK
 * opens the battle modes UI.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupLeagueReward : CtrUiPan
{
	#region   variables
	[SerializeField]	private	PopupLeagueRewardRankPage	last_rank_page_;
	[SerializeField]	private	PopupLeagueRewardGradePage	grade_page_;

	int	last_week_league_id_;

	#endregion // variables

	#region   functions

	public void	open_ui( bool _open )
	{
		gameObject.SetActive( _open );

		if ( _open )
		{
			// Both pages stay hidden until the response arrives.
			last_rank_page_.open_ui( false );
			grade_page_.open_ui( false );
			request_last_league_rank_list();
		}
	}

	public void	on_btn_rank_page_ok_click()
	{
		AudioMgr.Instance.PlaySFX( UISoundList.inst_.btn_ );
		last_rank_page_.open_ui( false );
		grade_page_.open_ui( true, last_week_league_id_, NetDataMgr.Instance.MyUserInfo_.league_id_ );
	}

	public void	on_btn_grade_page_ok_click()
	{
		AudioMgr.Instance.PlaySFX( UISoundList.inst_.btn_ );
		grade_page_.open_ui( false );
		OutGameMgr_Temp.inst_.open_ui( eUIIndex.kBattleModes );
	}

	public override bool	CheckBackKey()
	{
		if ( false == isStart ) { return false; }

		if ( gameObject.activeSelf )
		{
			// Back follows the same sequence as the buttons. Any state where the rank page is not
			// active, including while waiting for the response, takes the grade-page path.
			if ( last_rank_page_.gameObject.activeSelf )
			{
				on_btn_rank_page_ok_click();
				return true;
			}
			else
			{
				on_btn_grade_page_ok_click();
				return true;
			}
		}

		return false;
	}

	void	request_last_league_rank_list()
	{
		Dictionary<string, object>	request_param	= new Dictionary<string, object>();
		request_param.Add( "pg",	"league_weekly" );
		request_param.Add( "gsn",	NetDataMgr.Instance.MyGsn_ );

		SystemMsg.show_wait_msg( true );
		ServerConnectMgr.Instance.WebAPI( request_param, on_reseponse_last_league_rank );
	}

	void	on_reseponse_last_league_rank( bool _is_success, JSONObject _resp )
	{
		SystemMsg.show_wait_msg( false );

		if ( false == _is_success )
		{
			SystemMsg.show_msg( 2000004, ()=>{	AppUtil.RestartApplication();	} );
			return;
		}


		JSONObject data	= _resp["data"];

		if ( "success" != _resp["result"].str )
		{
			SystemMsg.net_error( data["code"].str );
			return;
		}

		// Kept for on_btn_rank_page_ok_click, which hands it to the grade page.
		last_week_league_id_	= int.Parse(data["league_id"].str);
		last_rank_page_.open_ui( true, data );
	}
	#endregion // functions

}

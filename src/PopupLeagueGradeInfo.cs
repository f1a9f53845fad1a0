/*
 * Popup that shows the player's league icon, the first reward chest of that league, the chest of
 * the league it promotes to, and a countdown to the league's end. The first open stores the end
 * time, fills the images through set_data and draws the countdown at once. Update then redraws the
 * countdown every real-time second while the stored time is non-empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupLeagueGradeInfo : CtrUiPan
{
	#region   variables
	const	float	UPDATE_INTERVAL	= 1.0f;
	float	next_update_time_;

	/// <summary>
	/// Set by set_data, so later opens keep the first end time and images and ignore a new
	/// _league_limit_time.
	/// </summary>
	bool	is_initialized_;
	string	league_limit_time_	= string.Empty;

	[SerializeField]	private	GameObject	cur_reward_effect_;
	[SerializeField]	private	GameObject	next_reward_group_;
	[SerializeField]	private	Image		league_icon_;
	[SerializeField]	private	Image		cur_chest_icon_;
	[SerializeField]	private	Image		next_chest_icon_;
	[SerializeField]	private	Text		txt_league_limit_time_;
	#endregion // variables

	#region   event functions
	void	Update()
	{
		if ( !string.IsNullOrEmpty( league_limit_time_ ) )
		{
			if ( Time.realtimeSinceStartup > next_update_time_ )
			{
				next_update_time_	= Time.realtimeSinceStartup + UPDATE_INTERVAL;
				update_league_limit_time();
			}
		}
	}
	#endregion // event functions

	#region   functions
	public void	open_ui( bool _open, string _league_limit_time = "" )
	{
		gameObject.SetActive( _open );

		if ( _open )
		{
			AppUtil.AppLog( "Click_TopHUD_League_TotalLeague_Info", string.Empty, string.Empty );

			if ( false == is_initialized_ )
			{
				league_limit_time_	= _league_limit_time;
				set_data();
				update_league_limit_time();
			}
		}
	}

	public void	on_btn_close()
	{
		AudioMgr.Instance.PlaySFX( UISoundList.inst_.btn_ );
		open_ui( false );
	}

	public override bool	CheckBackKey()
	{
		// Before the inherited isStart flag is set, the key is not handled. After that, an open
		// popup closes with the button sound and reports the key as handled.
		if ( false == isStart ) { return false; }

		if ( gameObject.activeSelf )
		{
			AudioMgr.Instance.PlaySFX( UISoundList.inst_.btn_ );
			open_ui( false );
			return true;
		}

		return false;
	}

	void	set_data()
	{
		int cur_league_id	= NetDataMgr.Instance.MyUserInfo_.league_id_;

		LeagueTableData cur_grade	= JsonTableMgr.inst_.FindLeagueByID( cur_league_id );
		// The next grade is whichever league the current one names as its promotion target.
		LeagueTableData next_grade	= JsonTableMgr.inst_.FindLeagueByID( cur_grade.PromoteLeagueID_ );

		league_icon_.sprite	= IconSprList.inst_.icon_[ cur_grade.LeagueIcon_ ];

		var cur_rewards	= JsonTableMgr.inst_.FindLeagueRewardsByID( cur_grade.LeagueID_ );
		if ( null != cur_rewards && 0 < cur_rewards.Count )
		{
			ChestTableData	chest_tbl	= JsonTableMgr.inst_.FindChestByID( cur_rewards[0].RewardChestID_ );
			// Chest grades start at 1, so grade 1 picks index 0 of Const.ChestGradeIcons; only the
			// first reward entry is shown.
			cur_chest_icon_.sprite	= IconSprList.inst_.icon_[ Const.ChestGradeIcons[ chest_tbl.ChestGrade_ - 1 ] ];
		}

		// When there is no promotion target, or the league promotes to itself, the current reward
		// effect is shown in place of the next-reward group.
		if ( null == next_grade || cur_grade == next_grade )
		{
			cur_reward_effect_.SetActive( true );
			next_reward_group_.SetActive( false );
		}
		else
		{
			cur_reward_effect_.SetActive( false );
			next_reward_group_.SetActive( true );

			var next_rewards	= JsonTableMgr.inst_.FindLeagueRewardsByID( next_grade.LeagueID_ );
			if ( null != next_rewards && 0 < next_rewards.Count )
			{
				ChestTableData	chest_tbl	= JsonTableMgr.inst_.FindChestByID( next_rewards[0].RewardChestID_ );
				next_chest_icon_.sprite	= IconSprList.inst_.icon_[ Const.ChestGradeIcons[ chest_tbl.ChestGrade_ - 1 ] ];
			}
		}

		is_initialized_	= true;
	}

	void	update_league_limit_time()
	{
		System.TimeSpan remain_span	= AppUtil.GetRemainTimeSpan( league_limit_time_, true );
		// A negative span shows a fixed localized string; otherwise the format gets truncated
		// whole days, hours and minutes.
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
	#endregion // functions
}

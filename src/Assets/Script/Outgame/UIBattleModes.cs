/*
 * Runs the battle mode lobby panel: one ModeInfo block per mode, a chest group, a
 * quest/achievement badge and several popups. load_popup_ui creates the popups under a given
 * parent, and must run before open_ui or CheckBackKey, which use them. Opening the panel closes
 * every popup and then refreshes the chests, each mode's bonus gold and fee, and the badges. While
 * the panel is active, Update refreshes each mode's countdown once per second, and a countdown at
 * zero asks OutGameMgr_Temp to refresh the lobby data. The back key is offered to the popups in a
 * fixed order, and the first one that handles it stops the chain.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using DG.Tweening;

public class UIBattleModes : CtrUiPan
{
	const string POPUP_NEWS_MORE_GAME_PATH = "prefab/out_ui/popup/pop_news_more";
	const string POPUP_QUEST_ACHIEVE_PATH = "prefab/out_ui/popup/pop_quest_achieve";
	const string POPUP_HERO_SELECT_PATH = "prefab/out_ui/popup/pop_battle_hero_select";
	const string POPUP_MODE_BATTLE_ROYALE_PATH = "prefab/out_ui/popup/pop_mode_battle_royale";
	const string POPUP_MODE_SMASH_GRAP_PATH = "prefab/out_ui/popup/pop_mode_smash_grap";
	const string POPUP_MODE_TEAM_DEFENSE_PATH = "prefab/out_ui/popup/pop_mode_team_defense";
	const string POPUP_MODE_TEAM_CREATE_PATH = "prefab/out_ui/popup/pop_mode_team_create";

	const string RESET_TIME_FORMAT = "HHmmss";
	const int REMAIN_TIME_FORMAT = 18020003;
	const float UPDATE_INTERVAL = 1f;

	[Serializable]
	public class ModeInfo
	{
		public Text txt_gold_incom_;
		public Text txt_next_refresh_time_;
		public Slider gold_incom_gage_;
		public Text txt_admission_;
		public Image admission_cost_icon_;

		public NetBattleModeInfo ref_info_;

		/// <summary>
		/// Localized countdown format, loaded on first use and then cached.
		/// </summary>
		string format_str_ = string.Empty;

		public void set_data(NetBattleModeInfo _info)
		{
			var tbl_info = JsonTableMgr.inst_.FindBattleModeByID((int)_info.mode_id_);

			ref_info_ = _info;

			// Bonus gold still available is the table maximum minus what the server reports as
			// used. For example, 1000 - 300 gives 700, shown as "700/1000" with the slider at 700
			// of 1000.
			var remain_count = tbl_info.BonusGold_ - (int)_info.bonus_gold_;
			AppUtil.SetSliderValue(gold_incom_gage_, remain_count, tbl_info.BonusGold_);
			txt_gold_incom_.text = string.Format("{0}/{1}", remain_count, tbl_info.BonusGold_);

			// Only battle royale shows an entry fee. A fee type other than gold or jewel leaves
			// the icon's sprite unchanged.
			if (eBATTLE_MODE.kBattleRoyal == (eBATTLE_MODE)tbl_info.ModeID_)
			{
				txt_admission_.text = tbl_info.EntryFee_.ToString();

				if (eResType.kGold == (eResType)tbl_info.EntryFeeType_)
				{
					admission_cost_icon_.sprite = IconSprList.inst_.icon_["icon_coin"];
				}
				else if (eResType.kJewel == (eResType)tbl_info.EntryFeeType_)
				{
					admission_cost_icon_.sprite = IconSprList.inst_.icon_["icon_jewel"];
				}
			}

			update_refresh_time();
		}

		public void update_refresh_time()
		{
			// Stays null until set_data runs, so Update calls before then do nothing.
			if (null == ref_info_)
			{
				return;
			}

			var remain_span = AppUtil.GetRemainTimeSpan(ref_info_.refresh_time_, true);

			// When the refresh time is reached, a lobby refresh is requested and the text is left
			// unchanged. Update calls this each second, so the request repeats each second until
			// set_data binds info with a later refresh time.
			if (0 >= remain_span.Ticks)
			{
				OutGameMgr_Temp.inst_.request_refresh_lobby_data();
				return;
			}

			if (string.IsNullOrEmpty(format_str_))
			{
				format_str_ = JsonTableMgr.inst_.get_localize_str(REMAIN_TIME_FORMAT, SystemLanguage.Unknown);
			}

			txt_next_refresh_time_.text = string.Format(
				format_str_,
				(remain_span.Hours).ToString(),
				(remain_span.Minutes));
		}
	}

	PopupNewsMoreGame news_moregame_;
	PopupQuestAchieve quest_achieve_;
	PopupModeBattleRoyale battle_royale_;
	PopupModeSmashGrap smash_grap_;
	PopupModeDefence team_defence_;
	PopupBattleModeHeroSelect hero_select_;
	/// <summary>
	/// Time.realtimeSinceStartup value after which Update may refresh the countdowns again.
	/// </summary>
	float next_update_time_;

	public PopupBattleModeHeroSelect hero_select_ui { get { return hero_select_; } }

	[SerializeField]
	List<ModeInfo> battle_mode_info_;
	[SerializeField]
	BattleModeChestGroup chest_group_;
	[SerializeField]
	GameObject quest_achieve_notify_;
	[SerializeField]
	GameObject quest_achieve_none_;
	[SerializeField]
	public UIButtomBar ui_buttom;

	void Update()
	{
		// Unity calls Update only while this panel is active and enabled.
		if (Time.realtimeSinceStartup > next_update_time_)
		{
			next_update_time_ = UPDATE_INTERVAL + Time.realtimeSinceStartup;

			foreach (var smode in battle_mode_info_)
			{
				smode.update_refresh_time();
			}
		}
	}

	public void open_ui(bool _open)
	{
		// Logs only when going from closed to open, not when open_ui(true) is repeated.
		if (_open && !gameObject.activeSelf)
		{
			AppUtil.AppLog("Click_BotHUD_BattleMode", string.Empty, string.Empty);
		}

		gameObject.SetActive(_open);

		if (_open)
		{
			// first popup close
			news_moregame_.open_ui(false);
			quest_achieve_.open_ui(false);
			hero_select_.open_ui(false, null);
			battle_royale_.open_ui(false);
			smash_grap_.open_ui(false);
			team_defence_.open_ui(false);

			chest_group_.update_chest_info();
			update_battle_gold_info();
			update_quest_achieve_notify();
		}
	}

	public void update_battle_gold_info()
	{
		ModeInfo minfo = null;
		NetBattleModeInfo net_info = null;

		for (int i = 0; battle_mode_info_.Count > i; i++)
		{
			minfo = battle_mode_info_[i];
			// The list position maps to the mode enum shifted by one, so entry 0 reads
			// eBATTLE_MODE value 1. The dictionary must hold a key for every list entry.
			net_info = NetDataMgr.Instance.Dic_BattleModeInfo_[(eBATTLE_MODE)i + 1];
			minfo.set_data(net_info);
		}
	}

	public void update_quest_achieve_notify()
	{
		var my_info = NetDataMgr.Instance.MyUserInfo_;

		// A mode's badge is on when at least one item is completed but unclaimed, as counted by
		// PopupQuestAchieve when it builds its lists.
		var is_achieve_on = (0 >= my_info.achievement_complete_cnt_ ? false : true);
		var is_quest_on = (0 >= my_info.quest_complete_cnt_ ? false : true);
		var is_on = (is_achieve_on || is_quest_on ? true : false);

		quest_achieve_notify_.SetActive(is_on);
		// Exactly one of the two badge objects is active.
		quest_achieve_none_.SetActive(false == is_on);

		// Passes the per-tab flags so the popup can mark each tab separately.
		quest_achieve_.update_notify_info(is_quest_on, is_achieve_on);
	}

	public void on_btn_mode_click(int _mode_num)
	{
		AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
		// Button indices 0, 1 and 2 map to smash grab, team defence and battle royale. Any other
		// value only plays the sound.
		switch (_mode_num)
		{
			case 0: smash_grap_.open_ui(true); break;
			case 1: team_defence_.open_ui(true); break;
			case 2: battle_royale_.open_ui(true); break;
		}
	}

	public void on_btn_quest_achieve_click()
	{
		AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
		quest_achieve_.open_ui(true);
	}

	public void on_btn_news_more_game_click()
	{
		AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
		news_moregame_.open_ui(true);
	}

	public override void load_popup_ui(Transform _parent)
	{
		news_moregame_ = AppUtil.LoadUI<PopupNewsMoreGame>(_parent, POPUP_NEWS_MORE_GAME_PATH);
		quest_achieve_ = AppUtil.LoadUI<PopupQuestAchieve>(_parent, POPUP_QUEST_ACHIEVE_PATH);
		battle_royale_ = AppUtil.LoadUI<PopupModeBattleRoyale>(_parent, POPUP_MODE_BATTLE_ROYALE_PATH);
		smash_grap_ = AppUtil.LoadUI<PopupModeSmashGrap>(_parent, POPUP_MODE_SMASH_GRAP_PATH);
		team_defence_ = AppUtil.LoadUI<PopupModeDefence>(_parent, POPUP_MODE_TEAM_DEFENSE_PATH);

		hero_select_ = AppUtil.LoadUI<PopupBattleModeHeroSelect>(_parent, POPUP_HERO_SELECT_PATH);
	}

	public PopupQuestAchieve quest_achieve { get { return quest_achieve_; } }
	public BattleModeChestGroup chest_group { get { return chest_group_; } }

	public override void InitView()
	{
	    base.InitView();

	    // Calls SIO_Close on ServerConnectMgr after the base setup whenever this view initializes.
	    ServerConnectMgr.Instance.SIO_Close();
	}

	public override bool CheckBackKey()
	{
		if (false == isStart)
		{
			return false;
		}

		// While the battle match controller is active, the back key is consumed and nothing else
		// is closed.
		if (OutGameMgr_Temp.inst_.Ctr_BattleMatch.gameObject.activeSelf)
		{
			return true;
		}

		// Popups are checked in this order; each one's CheckBackKey closes it and returns true
		// only if it was open.
		if (hero_select_.CheckBackKey())
		{
			return true;
		}

		if (news_moregame_.CheckBackKey())
		{
			return true;
		}

		if (quest_achieve_.CheckBackKey())
		{
			return true;
		}

		if (battle_royale_.CheckBackKey())
		{
			return true;
		}

		if (smash_grap_.CheckBackKey())
		{
			return true;
		}

		if (team_defence_.CheckBackKey())
		{
			return true;
		}

		return false;
	}
}

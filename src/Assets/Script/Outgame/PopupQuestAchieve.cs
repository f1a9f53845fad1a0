/*
 * Shows a two-tab popup that lists daily quests and achievements, fetched from the server, with a
 * countdown to the next local midnight on the quest tab. Opening the popup clears both fetched
 * flags and selects the quest tab. Each tab sends its list request only if it has not been fetched
 * since the last open. A successful response stores the data in NetDataMgr, sets the flag and
 * rebuilds that tab's item objects. The rebuild also writes the count of claimable items into the
 * user info and asks the battle mode panel to refresh its notification badges.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class PopupQuestAchieve : CtrUiPan
{
	const int QUEST_LIMIT_TIME_FORMAT = 11020004;
	const float UPDATE_INTERVAL = 1f;

	[SerializeField]
	private List<GameObject> tab_quest_;
	[SerializeField]
	private List<GameObject> tab_achieve_;
	[SerializeField]
	private GameObject quest_view_;
	[SerializeField]
	private GameObject achieve_view_;
	[SerializeField]
	private GameObject quest_new_noti_;
	[SerializeField]
	private GameObject achieve_new_noti_;
	[SerializeField]
	private DefaultQuestItemData default_quest_item_;
	[SerializeField]
	private DefaultAchieveItemData default_achieve_item_;
	[SerializeField]
	private Transform quest_parent_;
	[SerializeField]
	private Transform achieve_parent_;
	[SerializeField]
	private Text txt_quest_reset_limit_;

	List<DefaultQuestItemData> cached_quest_item_;
	List<DefaultAchieveItemData> cached_achieve_item_;
	/// <summary>
	/// Time.realtimeSinceStartup value after which Update may redraw the countdown; it throttles
	/// the redraw to once per UPDATE_INTERVAL.
	/// </summary>
	float next_update_time_;
	bool is_quest_get_complete_;
	bool is_achieve_get_complete_;
	/// <summary>
	/// DateTime.MaxValue marks that no reset time has been computed yet, so the first Update
	/// computes one.
	/// </summary>
	DateTime quest_reset_time_ = DateTime.MaxValue;
	/// <summary>
	/// Localized format, loaded on first use and then cached.
	/// </summary>
	string quest_timer_format_ = string.Empty;

	void Awake()
	{
		// The templates stay hidden and are only cloned for list rows.
		default_quest_item_.gameObject.SetActive(false);
		default_achieve_item_.gameObject.SetActive(false);
	}

	void Update()
	{
		if (quest_view_.activeSelf)
		{
			if (Time.realtimeSinceStartup > next_update_time_)
			{
				next_update_time_ = Time.realtimeSinceStartup + UPDATE_INTERVAL;

				// Recomputes the target as the next midnight when it is unset or has passed. For
				// example, at 22:30:15 it becomes tomorrow 00:00:00.
				if (DateTime.MaxValue == quest_reset_time_ || DateTime.Now >= quest_reset_time_)
				{
					var tomorrow = DateTime.Now.AddDays(1);
					quest_reset_time_ = new DateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day, 0, 0, 0);
				}

				// Always under one day, so Hours and Minutes give the whole remainder. For
				// 22:30:15, the span is 1:29:45, which shows 1 hour and 29 minutes, with the
				// seconds dropped.
				var remain_span = quest_reset_time_ - DateTime.Now;

				if (string.IsNullOrEmpty(quest_timer_format_))
				{
					quest_timer_format_ = JsonTableMgr.inst_.get_localize_str(QUEST_LIMIT_TIME_FORMAT, SystemLanguage.Unknown);
				}

				txt_quest_reset_limit_.text = string.Format(
					quest_timer_format_,
					(remain_span.Hours),
					(remain_span.Minutes));
			}
		}
	}

	public void open_ui(bool _open)
	{
		gameObject.SetActive(_open);

		if (_open)
		{
			// Clearing both flags makes every open fetch fresh lists, since on_tab_quest and
			// on_tab_achieve skip the request only when the flag is set.
			is_quest_get_complete_ = false;
			is_achieve_get_complete_ = false;
			on_tab_quest();
		}
	}

	public void update_quest_cnt()
	{
		// Tells every built quest row to refresh its state, passing false.
		foreach (var info in cached_quest_item_)
		{
			info.update_quest_state(false);
		}
	}

	public void update_notify_info(bool _is_quest_on, bool _is_achieve_on)
	{
		quest_new_noti_.SetActive(_is_quest_on);
		achieve_new_noti_.SetActive(_is_achieve_on);
	}

	public void on_btn_close()
	{
		AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
		open_ui(false);
	}

	public void on_tab_quest()
	{
		set_tab_on(tab_quest_, true);
		set_tab_on(tab_achieve_, false);
		quest_view_.SetActive(true);
		achieve_view_.SetActive(false);

		AppUtil.AppLog("Click_BotHUD_BattleMode_Quest", string.Empty, string.Empty);
		AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

		// The wait message shown here is hidden again in on_response_quest_list, on every path.
		if (!is_quest_get_complete_)
		{
			var send_msg = new Dictionary<string, object>();
			send_msg.Add("pg", "quest_daily");
			send_msg.Add("gsn", NetDataMgr.Instance.MyGsn_);

			ServerConnectMgr.Instance.WebAPI(send_msg, on_response_quest_list);
			SystemMsg.show_wait_msg(true);
		}
	}

	public void on_tab_achieve()
	{
		set_tab_on(tab_quest_, false);
		set_tab_on(tab_achieve_, true);
		quest_view_.SetActive(false);
		achieve_view_.SetActive(true);

		AppUtil.AppLog("Click_BotHUD_BattleMode_Achievement", string.Empty, string.Empty);
		AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

		if (!is_achieve_get_complete_)
		{
			var send_msg = new Dictionary<string, object>();
			send_msg.Add("pg", "achievement_list");
			send_msg.Add("gsn", NetDataMgr.Instance.MyGsn_);

			ServerConnectMgr.Instance.WebAPI(send_msg, on_response_achieve_list);
			SystemMsg.show_wait_msg(true);
		}
	}

	public override bool CheckBackKey()
	{
		if (false == isStart)
		{
			return false;
		}

		if (gameObject.activeSelf)
		{
			AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
			open_ui(false);
			return true;
		}

		return false;
	}

	void set_tab_on(List<GameObject> _tabs, bool _on)
	{
		// Index 0 is the tab's selected look and index 1 its unselected look, so each list needs
		// at least two entries.
		_tabs[0].SetActive(_on);
		_tabs[1].SetActive(false == _on);
	}

	void create_quest_item_list()
	{
		// Destroys the rows from a previous build so the list matches the current NetDataMgr quest
		// data.
		if (null != cached_quest_item_)
		{
			foreach (var item in cached_quest_item_)
			{
				Destroy(item.gameObject);
			}

			cached_quest_item_.Clear();
		}
		else
		{
			cached_quest_item_ = new List<DefaultQuestItemData>();
		}

		var quest_info_list = NetDataMgr.Instance.Dic_QuestInfo_;
		var cnt = 0;
		foreach (var info in quest_info_list.Values)
		{
			var item = Instantiate(default_quest_item_, quest_parent_);
			item.set_data(info);

			if (item.is_get_enabled) // 완료 했는데 수령안한것
			{
				cnt++;
			}

			cached_quest_item_.Add(item);
		}

		// The count is stored before the battle panel refresh, which reads quest_complete_cnt_ to
		// decide whether to show the badge.
		NetDataMgr.Instance.MyUserInfo_.quest_complete_cnt_ = cnt;
		OutGameMgr_Temp.inst_.ui_battle.update_quest_achieve_notify();
	}

	void create_achieve_item_list()
	{
		if (null != cached_achieve_item_)
		{
			foreach (var item in cached_achieve_item_)
			{
				Destroy(item.gameObject);
			}

			cached_achieve_item_.Clear();
		}
		else
		{
			cached_achieve_item_ = new List<DefaultAchieveItemData>();
		}

		var achieve_info_list = NetDataMgr.Instance.Dic_AchieveInfo_;
		var cnt = 0;
		foreach (var info in achieve_info_list.Values)
		{
			var item = Instantiate(default_achieve_item_, achieve_parent_);
			item.set_data(info, true);

			if (item.is_get_enabled) // 완료 했는데 수령안한것
			{
				cnt++;
			}

			cached_achieve_item_.Add(item);
		}

		NetDataMgr.Instance.MyUserInfo_.achievement_complete_cnt_ = cnt;
		OutGameMgr_Temp.inst_.ui_battle.update_quest_achieve_notify();
	}

	void on_response_quest_list(bool _is_success, JSONObject _resp)
	{
		SystemMsg.show_wait_msg(false);

		if (false == _is_success)
		{
			// On a transport failure, the message's confirm callback restarts the application.
			SystemMsg.show_msg(2000004, () =>
			{
				AppUtil.RestartApplication();
			});
			return;
		}

		var data = _resp["data"];
		// The server answered but reported an error, so its code is shown and the fetched flag
		// stays false, letting the next tab switch retry.
		if ("success" != _resp["result"].str)
		{
			SystemMsg.net_error(data["code"].str, MsgTy.kOK, null);
			return;
		}

		NetDataMgr.Instance.SetQuestList(data);
		is_quest_get_complete_ = true;
		create_quest_item_list();
	}

	void on_response_achieve_list(bool _is_success, JSONObject _resp)
	{
		SystemMsg.show_wait_msg(false);

		if (false == _is_success)
		{
			SystemMsg.show_msg(2000004, () =>
			{
				AppUtil.RestartApplication();
			});
			return;
		}

		var data = _resp["data"];
		if ("success" != _resp["result"].str)
		{
			SystemMsg.net_error(data["code"].str, MsgTy.kOK, null);
			return;
		}

		NetDataMgr.Instance.SetAchieveList(data);
		is_achieve_get_complete_ = true;
		create_achieve_item_list();
	}
}

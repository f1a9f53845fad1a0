/*
 * Shows a chest's minimum card rewards and gold, and lets the player get the chest by buying it in
 * the shop, unlocking a locked chest, paying jewels to skip its timer, watching a rewarded ad to
 * cut the time, or opening it once the timer has run out. set_shop_buy_data and set_open_data fill
 * the panel and choose which bottom group is visible. While the timer group is shown, Update
 * refreshes the countdown and the skip cost once a second. Button handlers check the jewel balance
 * locally, then post a web request. The response handlers update the chest data and the battle
 * chest list, then either close the popup or pass control to the chest sequence popup. Whether a
 * slot's ad cut has been used is stored in PlayerPrefs under a "Chest{slot}Ads" key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PopupChestCostOpen : CtrUiPan
{
	/// <summary>
	/// One reward slot in the panel. set_card fills and shows the slot's frame, and set_disable
	/// hides the whole frame.
	/// </summary>
	[Serializable]
	public class CardItem
	{
		public Text		txt_card_cnt_;
		public Image	Card_frame_;
		public Image	Card_icon_;

		public void set_card(CardMinReward _data)
		{
			Card_frame_.gameObject.SetActive(true);
			txt_card_cnt_.text = _data.count_.ToString();
			// The frame sprite is found by mapping the grade's enum value through
			// Const.CardGradeFrame to an icon index. The icon is not swapped; it is tinted with
			// the colour stored for that grade.
			Card_frame_.sprite = IconSprList.inst_.icon_[Const.CardGradeFrame[(int)(_data.eGrade_)]];
			Card_icon_.color   = IconSprList.inst_.grade_question_mark_[(int)(_data.eGrade_)];
		}

		public void set_disable()
		{
			Card_frame_.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Seconds of real time between two refreshes in Update.
	/// </summary>
	private const float UPDATE_INTERVAL = 1f;

	//< 보상
	[SerializeField] private List<CardItem>	cards_items_;

	//< 하단 체크 그룹
	[SerializeField] private GameObject	time_open_group_;
	[SerializeField] private GameObject	unlock_group_;
	[SerializeField] private GameObject	shop_open_group_;
	[SerializeField] private GameObject	complete_group_;

	//< 정보 그룹
	[SerializeField] private Text 	txt_time_timer_;
	[SerializeField] private GameObject ad_show_btn_;
	[SerializeField] private GameObject ad_show_disable_;
	[SerializeField] private Text 	txt_time_ad_cut_time_;
	[SerializeField] private Text 	txt_time_ad_cut_time2_;
	[SerializeField] private Text 	txt_time_open_cost_;

	[SerializeField] private Text 	txt_unlock_now_desc_;
	[SerializeField] private Button btn_unlock_;
	[SerializeField] private Text 	txt_unlock_cost_;
	[SerializeField] private Button btn_unlock_cost_now_;

	[SerializeField] private Text 	txt_shop_open_cost_;

	//< 하단
	[SerializeField] private Image 	chest_icon_;
	[SerializeField] private Text 	txt_gold_;
	[SerializeField] private Text 	txt_name_;

	private ChestTableData	tbl_chest_;
	private NetChestInfo	net_chest_;
	/// <summary>
	/// Stays -1 until set_shop_buy_data runs. It is read by the purchase request and passed on to
	/// the chest sequence popup.
	/// </summary>
	private int				shop_product_id_	= -1;

	/// <summary>
	/// Compared with Time.realtimeSinceStartup, so the refresh rate does not change with
	/// Time.timeScale.
	/// </summary>
	private float			next_update_time_;

	private void Awake()
	{
		// Hides the panel at load so it starts closed. open_ui shows it.
		gameObject.SetActive(false);
	}

	private void Update()
	{
		// Nothing updates until set_open_data has stored a chest. The time check limits the work
		// below to once per UPDATE_INTERVAL.
		if (net_chest_ == null || Time.realtimeSinceStartup <= next_update_time_)
			return;

		next_update_time_ = Time.realtimeSinceStartup + UPDATE_INTERVAL;

		if (time_open_group_.activeSelf == true)
		{
			TimeSpan tsLeftTime			= AppUtil.GetRemainTimeSpan(net_chest_.open_time_, true);
			// Hours are not wrapped at a day. For example, 1 day, 2 h, 5 min and 3 s gives
			// TotalHours 26 and shows "26:05:03".
			txt_time_timer_.text		= string.Format("{0:0}:{1:00}:{2:00}", (int)tsLeftTime.TotalHours, tsLeftTime.Minutes, tsLeftTime.Seconds);

			// When the timer reaches zero, the complete group replaces the timer group. From then
			// on this branch no longer runs, so the chest list refresh happens only once.
			if (0 >= tsLeftTime.Ticks)
			{
				time_open_group_.SetActive(false);
				complete_group_.SetActive(true);

				OutGameMgr_Temp.inst_.ui_battle.chest_group.update_chest_info();
			}
			else
			{
				// One jewel for each started ten minutes. For example, 25 min gives 2 + 1 = 3, 9
				// min 59 s gives 1, and exactly 10 min gives 2.
				int now_buy_cost			= (int)(tsLeftTime.TotalMinutes / 10) + 1;

				txt_time_open_cost_.text	= now_buy_cost.ToString();

				if (NetDataMgr.Instance.MyUserInfo_.jewel_ >= now_buy_cost)
				{
					txt_time_open_cost_.color = IconSprList.inst_.buy_cost_enable_color_;
				}
				else
				{
					txt_time_open_cost_.color = IconSprList.inst_.buy_cost_disable_color_;
				}
			}
		}
		else if (unlock_group_.activeSelf == true)
		{
			// The free unlock button is hidden while another chest's timer runs. Calling
			// set_unlock_state_data again each tick re-checks this, so the button comes back once
			// that timer is no longer running.
			if (btn_unlock_.gameObject.activeSelf == false)
			{
				set_unlock_state_data();
			}
		}
	}

	public void open_ui(bool _open)
	{
		gameObject.SetActive(_open);
	}

	/// <summary>
	/// Shop mode fills the panel from a shop table row and shows only the shop group. It does not
	/// set net_chest_.
	/// </summary>
	public void set_shop_buy_data(ShopTableData _tbl_shop)
	{
		txt_name_.text		= JsonTableMgr.inst_.get_localize_str(_tbl_shop.ProductName_);

		tbl_chest_			= JsonTableMgr.inst_.FindChestByID(_tbl_shop.ItemID_);
		shop_product_id_	= _tbl_shop.ProductID_;

		time_open_group_.SetActive(false);
		unlock_group_.SetActive(false);
		shop_open_group_.SetActive(true);
		complete_group_.SetActive(false);

		// The price is affordable when the jewel count is at least the price. Only the text colour
		// changes; the buy handler checks the balance again.
		bool is_enable			= (NetDataMgr.Instance.MyUserInfo_.jewel_ < _tbl_shop.Price_) ? (false) : (true);

		txt_shop_open_cost_.text	= string.Format("{0:0}", _tbl_shop.Price_);
		
		if (true == is_enable)
		{
			txt_shop_open_cost_.color	= IconSprList.inst_.buy_cost_enable_color_;
		}
		else
		{
			txt_shop_open_cost_.color	= IconSprList.inst_.buy_cost_disable_color_;
		}

		txt_gold_.text			= tbl_chest_.Gold_Min_.ToString();
		// In shop mode the icon comes from the shop row's image index, not from the chest grade.
		chest_icon_.sprite		= IconSprList.inst_.icon_[_tbl_shop.ProductImage_];

		set_reward_info();
	}

	public void set_open_data(NetChestInfo _chest)
	{
		// A chest id of zero or below is logged and ignored, and the panel keeps whatever it
		// showed before.
		if (_chest.chest_id_ <= 0)
		{
			Debug.LogErrorFormat("Empty Chest Info Requested! - slot:{0}, ID:{1}", _chest.chest_slot_id_, _chest.chest_id_);
			return;
		}

		txt_name_.text		= string.Empty;

		net_chest_			= _chest;
		tbl_chest_			= JsonTableMgr.inst_.FindChestByID(_chest.chest_id_);

		// The state method below then chooses between the unlock group and the timer group.
		// set_timer_state_data may switch on the complete group instead.
		shop_open_group_.SetActive(false);
		complete_group_.SetActive(false);

		if (_chest.complete_type_ == NetChestInfo.TYPE_LOCK)
		{
			set_unlock_state_data();
		}
		else
		{
			set_timer_state_data();
		}

		txt_gold_.text		= tbl_chest_.Gold_Min_.ToString();
		// ChestGrade_ is treated as 1-based: grade 1 maps to ChestGradeIcons[0].
		chest_icon_.sprite	= IconSprList.inst_.icon_[Const.ChestGradeIcons[tbl_chest_.ChestGrade_ - 1]];

		set_reward_info();
	}

	//< 버튼 콜
	public void on_btn_close()
	{
		AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
		open_ui(false);
	}

	public void on_btn_shop_buy_click()
	{
		AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

		// The price is read again from the shop table using the stored product id.
		ShopTableData tbl_shop = JsonTableMgr.inst_.FindShopDataByID(shop_product_id_);

		if (NetDataMgr.Instance.MyUserInfo_.jewel_ < tbl_shop.Price_)
		{
			string strLocalized = JsonTableMgr.inst_.get_localize_str(1000005);
			string strMsg		= string.Format(strLocalized, JsonTableMgr.inst_.get_localize_str(15000002));
			AppUtil.AppLog("View_LackPopup_Dia", string.Empty, string.Empty);
			// If the player confirms, the popup closes and the shop opens on its cash section.
			SystemMsg.show_msg(strMsg, MsgTy.kYesNo, delegate () 
				{
					open_ui(false);
					OutGameMgr_Temp.inst_.open_ui(eUIIndex.kShop);
					OutGameMgr_Temp.inst_.ui_shop.set_cash_shop();

					AppUtil.AppLog("Move_LackPopup_Dia_To_Shop", string.Empty, string.Empty);

					open_ui(false);
				});

			return;
		}

		request_buy_chest();
	}

	/// <summary>
	/// There is no jewel check here; the server's reply gives the chest its new completion time.
	/// </summary>
	public void on_btn_unlock_click()
	{
		AudioMgr.Instance.PlaySFX(UISoundList.inst_.chest_unlock_);

		SystemMsg.show_wait_msg(true);

		Dictionary<string, object> query = new Dictionary<string, object>();
		query.Add("pg", "chest_unlock");
		query.Add("gsn", NetDataMgr.Instance.MyGsn_);
		query.Add("chest_id", net_chest_.chest_id_.ToString());
		query.Add("slot_id", net_chest_.chest_slot_id_.ToString());

		AppUtil.AppLog("Click_BotHUD_BattleMode_RewardChest_Lock", "Choice", "Unlock");

		ServerConnectMgr.Instance.WebAPI(query, on_response_chest_unlock);
	}

	public void on_btn_unlock_buy_now_click()
	{
		AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
		
		// The cost uses the chest's full OpenTime_, the same way set_unlock_state_data does for
		// the displayed price. For example, 45 gives 4, while 5 or 0 give the minimum of 1.
		int nReqCost = tbl_chest_.OpenTime_ / 10;

		if (tbl_chest_.OpenTime_ < 10)
		{
			nReqCost = 1;
		}
        
		if (NetDataMgr.Instance.MyUserInfo_.jewel_ < nReqCost)
		{
			string strLocalized = JsonTableMgr.inst_.get_localize_str(1000005);
			string strMsg		= string.Format(strLocalized, JsonTableMgr.inst_.get_localize_str(15000002));
			AppUtil.AppLog("View_LackPopup_Dia", string.Empty, string.Empty);
			SystemMsg.show_msg(strMsg, MsgTy.kYesNo, delegate () 
				{
					OutGameMgr_Temp.inst_.open_ui(eUIIndex.kShop);
					OutGameMgr_Temp.inst_.ui_shop.set_cash_shop();

					AppUtil.AppLog("Move_LackPopup_Dia_To_Shop", string.Empty, string.Empty);
					
					open_ui(false);
				});

			return;
		}

		AppUtil.AppLog("Click_BotHUD_BattleMode_RewardChest_Lock", "Choice", "OpenNow");
		request_now_open_chest();
	}

	public void on_btn_cost_open_click()
	{
		AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

		// The cost is worked out again from the remaining time with the same formula as Update, so
		// the check matches the price on screen.
		TimeSpan tsLeftTime			= AppUtil.GetRemainTimeSpan(net_chest_.open_time_, true);
		int nReqCost				= (int)(tsLeftTime.TotalMinutes / 10) + 1;

		if (NetDataMgr.Instance.MyUserInfo_.jewel_ < nReqCost)
		{
			string strLocalized = JsonTableMgr.inst_.get_localize_str(1000005);
			string strMsg		= string.Format(strLocalized, JsonTableMgr.inst_.get_localize_str(15000002));
			AppUtil.AppLog("View_LackPopup_Dia", string.Empty, string.Empty);
			SystemMsg.show_msg(strMsg, MsgTy.kYesNo, delegate () 
				{
					OutGameMgr_Temp.inst_.open_ui(eUIIndex.kShop);
					OutGameMgr_Temp.inst_.ui_shop.set_cash_shop();

					AppUtil.AppLog("Move_LackPopup_Dia_To_Shop", string.Empty, string.Empty);

					open_ui(false);
				});

			return;
		}

		AppUtil.AppLog("Click_BotHUD_BattleMode_Chest_CountDown", "Choice", "OpenNow");
		request_now_open_chest();
	}

	public void on_btn_ad_show_click()
	{
		AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

		// A non-zero value under this key means this slot's ad cut has already been used. The
		// unlock response sets it back to 0.
		string chest_ad_key		= string.Format("Chest{0}Ads", net_chest_.chest_slot_id_);
		int nAdTimeCutDataCount	= PlayerPrefs.GetInt(chest_ad_key, 0);
		if (0 < nAdTimeCutDataCount)
		{
			//OUT_OF_ADS 광고 횟수 소진
			return;
		}

		AppUtil.AppLog("Click_BotHUD_BattleMode_Chest_CountDown", "Choice", "ViewAd");
		// The click is logged before this availability check. If ads are not available, a message
		// is shown and nothing else happens.
		if (GOS_AppHelper.Instance.isVideoAdsAble == false)
		{
			SystemMsg.show_msg(2000029, MsgTy.kOK, null);
			return;
		}

		// When the ad ends, on_time_cut_ads_show_complete receives whether it was watched to the
		// end.
		GOS_AppHelper.Instance.ShowRewardedAds(on_time_cut_ads_show_complete);

	}

	public void on_btn_complete_click()
	{
		AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
		SystemMsg.show_wait_msg(true);

		Dictionary<string, object> query = new Dictionary<string, object>();
		query.Add("pg", "chest_open");
		query.Add("gsn", NetDataMgr.Instance.MyGsn_);
		query.Add("chest_id", net_chest_.chest_id_.ToString());
		query.Add("slot_id", net_chest_.chest_slot_id_.ToString());
		// "N" opens a chest whose timer has finished. request_now_open_chest sends "Y" for a jewel
		// skip, and both requests share on_response_chest_open.
		query.Add("nowYN", "N");

		AppUtil.AppLog("Click_BotHUD_BattleMode_Chest_CountDown", "Choice", "Open");
		ServerConnectMgr.Instance.WebAPI(query, on_response_chest_open);
	}

	public override bool CheckBackKey()
	{
		// Returns true only when the popup was visible and has now been closed, which tells the
		// caller the back key was consumed.
		if (!isStart)
		{
			return false;
		}

		if (gameObject.activeSelf)
		{
			AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
			open_ui(false);
			return true;
		}
		else
		{
			return false;
		}
	}

	//< 정보 셋팅

	public class CardMinReward
	{
		public eCardGrade	eGrade_ = eCardGrade.kError;
		public int			count_;
		public CardMinReward(eCardGrade _e, int _c)
		{
			eGrade_ = _e; count_ = _c;
		}
	}

	// 최소 카드 리워드 정보를 수집합니다.
	List<CardMinReward> collect_min_rewards(ChestTableData _tbl_chest)
	{
		// Grades are added in the order normal, rare, epic, legend, and any grade with a zero
		// count is skipped. The list therefore has at most four entries, and its order decides
		// which slot shows which grade.
		List<CardMinReward> ret = new List<CardMinReward>();

		if (_tbl_chest.CommonCard_Min_ > 0)
		{
			ret.Add(new CardMinReward(eCardGrade.kNormal, _tbl_chest.CommonCard_Min_));
		}

		if (_tbl_chest.RareCard_Min_ > 0)
		{
			ret.Add(new CardMinReward(eCardGrade.kRare, _tbl_chest.RareCard_Min_));
		}

		if (_tbl_chest.EpicCard_Min_ > 0)
		{
			ret.Add(new CardMinReward(eCardGrade.kEpic, _tbl_chest.EpicCard_Min_));
		}

		if (_tbl_chest.LegendCard_Min_ > 0)
		{
			ret.Add(new CardMinReward(eCardGrade.kLegend, _tbl_chest.LegendCard_Min_));
		}
		
		return ret;
	}

	private void set_reward_info()
	{
		List<CardMinReward> rewards	= collect_min_rewards(tbl_chest_);

		// Slots beyond the reward count are hidden, and rewards beyond the slot count are not
		// shown. For example, with three slots and only common and epic rewards, slots 0 and 1 are
		// filled and slot 2 is hidden.
		for (int i = 0; i < cards_items_.Count; ++i)
		{
			if (rewards.Count <= i)
			{
				cards_items_[i].set_disable();
			}
			else
			{
				cards_items_[i].set_card(rewards[i]);
			}
		}
	}

	private void set_unlock_state_data()
	{
		time_open_group_.SetActive(false);
		unlock_group_.SetActive(true);

		// If another chest's timer is running, the pay-now button and its description are shown
		// instead of the free unlock button.
		bool timer_active				= NetDataMgr.Instance.IsOtherChestRunning(net_chest_.chest_slot_id_);
		btn_unlock_cost_now_.gameObject.SetActive(timer_active);
		btn_unlock_.gameObject.SetActive(!timer_active);
		txt_unlock_now_desc_.gameObject.SetActive(timer_active);

		int now_buy_cost				= tbl_chest_.OpenTime_ / 10;

		if (tbl_chest_.OpenTime_ < 10)
		{
			now_buy_cost = 1;
		}
		txt_unlock_cost_.text			= now_buy_cost.ToString();

		if (NetDataMgr.Instance.MyUserInfo_.jewel_ >= now_buy_cost)
		{
			txt_unlock_cost_.color = IconSprList.inst_.buy_cost_enable_color_;
		}
		else
		{
			txt_unlock_cost_.color = IconSprList.inst_.buy_cost_disable_color_;
		}
	}

	private void set_timer_state_data()
	{
		unlock_group_.SetActive(false);
		time_open_group_.SetActive(true);

		// If the timer has already run out when the popup opens, the panel goes straight to the
		// complete group.
		TimeSpan tsLeftTime			= AppUtil.GetRemainTimeSpan(net_chest_.open_time_, true);
		if (0 >= tsLeftTime.Ticks)
		{
			time_open_group_.SetActive(false);
			complete_group_.SetActive(true);
		}
		else
		{
			txt_time_timer_.text		= string.Format("{0:0}:{1:00}:{2:00}", (int)tsLeftTime.TotalHours, tsLeftTime.Minutes, tsLeftTime.Seconds);
			
			string chest_ad_key			= string.Format("Chest{0}Ads", net_chest_.chest_slot_id_);
			int nAdTimeCut				= PlayerPrefs.GetInt(chest_ad_key, 0);
			// The ad button is hidden once this slot has used its ad cut. Otherwise it is shown,
			// with a disable overlay when video ads are not available.
			if (0 < nAdTimeCut)
			{
				ad_show_btn_.gameObject.SetActive(false);
			}
			else
			{
				ad_show_btn_.gameObject.SetActive(true);
				ad_show_disable_.SetActive(!GOS_AppHelper.Instance.isVideoAdsAble);
			}

			// The table value is used as minutes. For example, 30 shows "-0:30:00" and 90 shows
			// "-1:30:00".
			int nCutTime				= JsonTableMgr.inst_.common_.GetAdChestTimeCut(0);
			TimeSpan tsCutTime2			= new TimeSpan(0, nCutTime, 0);

			txt_time_ad_cut_time_.text	= string.Format("-{0:0}:{1:00}:{2:00}", (int)tsCutTime2.TotalHours, tsCutTime2.Minutes, tsCutTime2.Seconds);
			txt_time_ad_cut_time2_.text	= txt_time_ad_cut_time_.text;
		}
	}


	//< 리퀘스트

	void request_buy_chest()
	{
		// The wait message shown here is hidden first thing by each response handler.
		SystemMsg.show_wait_msg(true);

		Dictionary<string, object> query = new Dictionary<string, object>();
		query.Add("pg", "shop_buyitem");
		query.Add("gsn", NetDataMgr.Instance.MyGsn_);
		query.Add("product_id", shop_product_id_.ToString());

		ServerConnectMgr.Instance.WebAPI(query, response_chest_buy_item);
	}

	void request_now_open_chest()
	{
		SystemMsg.show_wait_msg(true);

		Dictionary<string, object> query = new Dictionary<string, object>();
		query.Add("pg", "chest_open");
		query.Add("gsn", NetDataMgr.Instance.MyGsn_);
		query.Add("chest_id", net_chest_.chest_id_.ToString());
		query.Add("slot_id", net_chest_.chest_slot_id_.ToString());
		query.Add("nowYN", "Y");

		ServerConnectMgr.Instance.WebAPI(query, on_response_chest_open);
	}

	/// <summary>
	/// Sent only after a rewarded ad has finished.
	/// </summary>
	void request_chest_cut_time()
	{
		SystemMsg.show_wait_msg(true);

		Dictionary<string, object> query = new Dictionary<string, object>();
		query.Add("pg", "chest_adtime");
		query.Add("gsn", NetDataMgr.Instance.MyGsn_);
		query.Add("chest_id", net_chest_.chest_id_.ToString());
		query.Add("slot_id", net_chest_.chest_slot_id_.ToString());

		ServerConnectMgr.Instance.WebAPI(query, on_response_chest_ads_time);
	}

	//< 리스폰스

	void response_chest_buy_item(bool _is_success, JSONObject _resp)
	{
		SystemMsg.show_wait_msg(false);

		// A transport failure shows a message and restarts the app when the player confirms.
		if (_is_success == false)
		{
			SystemMsg.show_msg(2000004, delegate () {
				AppUtil.RestartApplication();
			});
			return;
		}

		JSONObject data = _resp["data"];
		string strResult = _resp["result"].str;
		// When the server reports an error, its code is shown and the popup stays open.
		if ("success" != strResult)
		{
			//< 상점 아이템 구매 실패
			SystemMsg.net_error(data["code"].str, MsgTy.kOK, null);
			return;
		}

		open_ui(false);
		// On success the popup closes and the purchase data goes to the chest sequence popup in
		// shop mode.
		OutGameMgr_Temp.inst_.popup_chest_seq.open_ui(true);

		OutGameMgr_Temp.inst_.popup_chest_seq.set_shop_mode(shop_product_id_, data);
	}

	void on_response_chest_unlock(bool _is_success, JSONObject _resp)
	{
		SystemMsg.show_wait_msg(false);

		if (_is_success == false)
		{
			SystemMsg.show_msg(2000004, delegate () {
				AppUtil.RestartApplication();
			});
			return;
		}

		JSONObject data = _resp["data"];
		string strResult = _resp["result"].str;
		if ("success" != strResult)
		{
			SystemMsg.net_error(data["code"].str, MsgTy.kOK, null);
			return;
		}

		// The server returns the completion time and the chest becomes a timer chest. The slot's
		// ad flag is reset, so the ad cut is offered again for this new timer.
		net_chest_.open_time_			= data["completeValue"].str;
		net_chest_.complete_type_		= NetChestInfo.TYPE_TIMER;

		string chest_ad_key				= string.Format("Chest{0}Ads", net_chest_.chest_slot_id_);
		PlayerPrefs.SetInt(chest_ad_key, 0);

		OutGameMgr_Temp.inst_.ui_battle.chest_group.update_chest_info();
		open_ui(false);
	}

	void on_response_chest_open(bool _is_success, JSONObject _resp)
	{
		SystemMsg.show_wait_msg(false);

		if (_is_success == false)
		{
			SystemMsg.show_msg(2000004, delegate () {
				AppUtil.RestartApplication();
			});
			return;
		}
		JSONObject jData = _resp["data"];
		string strResult = _resp["result"].str;

		if ("success" != strResult)
		{
			//< ERROR
			SystemMsg.net_error(jData["code"].str, MsgTy.kOK, null);
			return;
		}

		// These values arrive as strings. int.Parse throws if one of them is not a number.
		int nSlotID			= int.Parse(jData["slot_id"].str);
		int nNewChestKey	= int.Parse(jData["chest_id"].str);
		int nAdRewarded		= int.Parse(jData["ad"].str);

		NetChestInfo tChest	= NetDataMgr.Instance.Dic_ChestInfo_[nSlotID];
		// The opened chest's id is kept before refresh_chest_data puts the new chest key into the
		// slot, so the sequence popup is given the chest that was actually opened.
		int nOpenedChestKey	= tChest.chest_id_;
		tChest.refresh_chest_data(nNewChestKey, nAdRewarded);

		// 상자를 열었습니다.
		OutGameMgr_Temp.inst_.ui_battle.chest_group.update_chest_info();
		open_ui(false);
		OutGameMgr_Temp.inst_.popup_chest_seq.open_ui(true);
		OutGameMgr_Temp.inst_.popup_chest_seq.set_2x_enable_chest_mode(nOpenedChestKey, jData);
	}

	void on_response_chest_ads_time(bool _is_success, JSONObject _resp)
	{
		SystemMsg.show_wait_msg(false);

		if (_is_success == false)
		{
			SystemMsg.show_msg(2000004, delegate () {
				AppUtil.RestartApplication();
			});
			return;
		}
		JSONObject jData = _resp["data"];
		string strResult = _resp["result"].str;

		if ("success" != strResult)
		{
			//< ERROR
			SystemMsg.net_error(jData["code"].str, MsgTy.kOK, null);
			return;
		}

		// The shortened completion time is stored. The flag is then set to 1, so the call to
		// set_open_data below hides the ad button and redraws the panel instead of closing it.
		net_chest_.open_time_					= jData["completeValue"].str;

		string chest_ad_key						= string.Format("Chest{0}Ads", net_chest_.chest_slot_id_);
		PlayerPrefs.SetInt(chest_ad_key, 1);

		OutGameMgr_Temp.inst_.ui_battle.chest_group.update_chest_info();
		set_open_data(net_chest_);
	}

	void on_time_cut_ads_show_complete(bool _is_complete)
	{
		// If the ad was not watched to the end, only a message is shown and no time cut is
		// requested.
		if (_is_complete)
		{
			request_chest_cut_time();
		}
		else
		{
			SystemMsg.show_msg(2000030, MsgTy.kOK, null);
		}
	}
}

/*
 * Fills the gold shop slots, which are bought with jewels, and runs the purchase through a server
 * request. initialize_data pairs each slot with a gold row from the shop table.
 * on_btn_buy_gold_click checks the jewel balance and then asks for confirmation. request_buy_item
 * sends the web call, and response_buy_item applies the result to NetDataMgr and refreshes the top
 * HUD. Slot 0 also carries the gold doubler gauge, which refresh_gold_booster draws.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopGoldGroup : MonoBehaviour {

	const int MSG_BUY_COMPLETE_ID = 15030009;//구매가 완료되었습니다.
	const int MSG_BUY_ASK_ID = 15030019;//{0} 을(를) 구매 하시겠습니까?
	/// <summary>
	/// Product ID of the gold doubler; a purchase with this ID raises the booster cap instead of
	/// adding gold.
	/// </summary>
	const int DOUBLER_SHOP_ID = 500001;//골드 더블러 정보

	[Serializable]
	public class ShopItemInfo {
		public Image icon_;
		public Image sale_img_;
		public Text txt_name_;
		public Text txt_cnt_;
		public Text txt_cost_;
		public Text txt_sale_;
		
		/// <summary>
		/// Only item_list_[0] uses the gauge and counter, as refresh_gold_booster shows.
		/// </summary>
		public Slider doubler_gage_;
		public Text doubler_give_cnt_;
		[HideInInspector]
		public ShopTableData tbl_;
	}

	/// <summary>
	/// Remembers the last product sent to the server, because the response callback receives no
	/// product ID. A second request sent before the first reply overwrites it.
	/// </summary>
	int buy_requested_id_; 
	[SerializeField] List<ShopItemInfo> item_list_;
	[SerializeField] GameObject popup_gold_doubler_info_;

	////////////////////////////////////////////////////////////////////////
	///////////////////////// Own Functions ////////////////////////////////
	////////////////////////////////////////////////////////////////////////
	public void initialize_data()
	{
		List<ShopTableData> table_data = JsonTableMgr.inst_.FindShopDataByCategory(eShopCategory.kGold);

		ShopItemInfo item;
		// Slot i takes table row i, so the gold category needs at least as many rows as item_list_
		// has entries.
		for (int i = 0; item_list_.Count > i; ++i)
		{
			item = item_list_[i];
			item.tbl_ = table_data[i];
			item.icon_.sprite = IconSprList.inst_.icon_[item.tbl_.ProductImage_];
			item.txt_name_.text = JsonTableMgr.inst_.get_localize_str(item.tbl_.ProductName_);
			item.txt_cnt_.text = item.tbl_.ItemCount_.ToString();
			item.txt_cost_.text = item.tbl_.Price_.ToString("0");
            UIShop.set_sale_mark(item.tbl_, item.sale_img_, item.txt_sale_);
        }

		popup_gold_doubler_info_.SetActive(false);
	}

	/// <summary>
	/// 획득 골드 부스터 갱신
	/// </summary>
	/// <param name="_cur_get">획득 골드</param>
	/// <param name="_max">최대 획득 가능 골드</param>
	public void refresh_gold_booster(long _cur_get, long _max)	{
		// A cap of zero or less shows an empty gauge and "0/0"; otherwise, for example, 300 of
		// 1000 gives the text "300/1000".
		if (0 < _max)	{
			AppUtil.SetSliderValue(item_list_[0].doubler_gage_, _cur_get, _max);
			item_list_[0].doubler_give_cnt_.text = string.Format("{0}/{1}", _cur_get, _max);
		}	else	{
			item_list_[0].doubler_gage_.value = 0;
			item_list_[0].doubler_give_cnt_.text = string.Format("{0}/{1}", 0, 0);
		}
	}

	public void on_btn_gold_doubler_info()	{
		AppUtil.AppLog("Click_BotHUD_Shop_GoldDoubler_Info", string.Empty, string.Empty);
		popup_gold_doubler_info_.SetActive(true);
	}

	public void on_btn_popup_gold_doubler_close()	{
		popup_gold_doubler_info_.SetActive(false);
	}

	public void on_btn_buy_gold_click(int _index)
	{
		AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
		
		ShopItemInfo item = item_list_[_index];

        // Gold is paid for in jewels, so a balance below the price offers a trip to the cash shop
        // instead of a purchase.
        if (NetDataMgr.Instance.MyUserInfo_.jewel_ < item.tbl_.Price_)
        {
			//다이아가 부족합니다. 충전 하시겠습니까?
			string msg_lack = JsonTableMgr.inst_.get_localize_str(1000005);//{0}이(가) 부족합니다. 충전 하시겠습니까?
			// The shortage template's {0} is filled with another localized string.
			string msg_def = string.Format(msg_lack, JsonTableMgr.inst_.get_localize_str(15000002));
			AppUtil.AppLog("View_LackPopup_Dia", string.Empty, string.Empty);
			SystemMsg.show_msg(msg_def, MsgTy.kYesNo, ()=> {
				//상점으로 이동한다.
				OutGameMgr_Temp.inst_.ui_shop.set_cash_shop();
				AppUtil.AppLog("Move_LackPopup_Dia_To_Shop", string.Empty, string.Empty);
			});
            return;
        }

        string msg = JsonTableMgr.inst_.get_localize_str(MSG_BUY_ASK_ID);
        // The item name is taken from the label already on screen, which initialize_data
        // localized.
        string str_add_info = string.Format(msg, item.txt_name_.text);
        SystemMsg.show_msg(str_add_info, MsgTy.kYesNo, ()=> {
			request_buy_item(item.tbl_.ProductID_);
        });
	}

	void request_buy_item(int _product_id)	{
		SystemMsg.show_wait_msg(true);

		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("pg", "shop_buyitem");
		param.Add("gsn", NetDataMgr.Instance.MyGsn_);
		param.Add("product_id", _product_id.ToString());
		// Stored just before the call so that response_buy_item can tell a doubler purchase from a
		// gold purchase.
		buy_requested_id_ = _product_id;
        ServerConnectMgr.Instance.WebAPI(param, response_buy_item);
	}

	void response_buy_item(bool _is_success, JSONObject _resp)	{
		SystemMsg.show_wait_msg(false);
		if (!_is_success)
		{
			// A failed transport shows a message, and closing it restarts the app.
			SystemMsg.show_msg(2000004, ()=> {
				AppUtil.RestartApplication();
			});
			return;
		}

		JSONObject resp = _resp["data"];

		if ("success" != _resp["result"].str)
		{
			SystemMsg.net_error(resp["code"].str);
			return;
		}

		// The jewel balance is replaced with the server's remaining value rather than reduced
		// locally by the price.
		NetDataMgr.Instance.MyUserInfo_.jewel_  = long.Parse(resp["remain_value"].str);
		if (buy_requested_id_ == DOUBLER_SHOP_ID)	{
			//더블러 구매
			long cnt_max = long.Parse(resp["item_count"].str);
			// The purchased count raises the booster cap, and the gauge is redrawn with the
			// current amount gained.
			NetDataMgr.Instance.booster_max_gold_ += cnt_max;
			refresh_gold_booster(NetDataMgr.Instance.booster_cur_get_, NetDataMgr.Instance.booster_max_gold_);
		}	else	{
			NetDataMgr.Instance.MyUserInfo_.gold_ += long.Parse(resp["item_count"].str);
		}
        OutGameMgr_Temp.inst_.ui_top_hud.update_title_info();
		SystemMsg.toast_msg(MSG_BUY_COMPLETE_ID);
	}
}

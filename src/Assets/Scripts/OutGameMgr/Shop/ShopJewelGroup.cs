/*
 * Fills the jewel shop slots with the store's jewel products and runs in-app purchases through
 * IAPPurchase. initialize_data reads jewel rows filtered by SHOP_OS_TYPE. on_btn_jewel_buy_click
 * starts the store purchase with on_response_buy_jewel as the callback. That callback finishes the
 * store transaction once the server reports success, then updates the jewel balance and the top
 * HUD.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopJewelGroup : MonoBehaviour {

	const int SHOP_OS_TYPE = 1; //0:none 1 : AOS 2 : IOS
	const int MSG_BUY_COMPLETE_ID = 15030009;//구매가 완료되었습니다.
	const int MSG_BUY_ASK_ID = 15030019;//{0} 을(를) 구매 하시겠습니까?
	/// <summary>
	/// Prices show with a dollar sign and two decimals: 4.99 becomes "$ 4.99" and 5 becomes "$
	/// 5.00".
	/// </summary>
	const string COST_FORMAT = "$ {0:0.00}"; 

	[Serializable]
	public class ShopItemInfo {
		public Image img_icon_;
		public Image sale_img_;
		public Text txt_count_;
		public Text txt_cost_;
		public Text txt_name_;
		public Text txt_sale_;
		[HideInInspector]
		public ShopTableData tbl_;
	}


	[SerializeField] List<ShopItemInfo> item_list_;

	////////////////////////////////////////////////////////////////////////
	///////////////////////// Own Functions ////////////////////////////////
	////////////////////////////////////////////////////////////////////////

	public void initialize_data()	{

		List<ShopTableData> table_data = JsonTableMgr.inst_.FindShopDataByCategory(eShopCategory.kJewel, SHOP_OS_TYPE);
		ShopItemInfo item = null;
		// Slot i takes table row i, so the filtered table needs at least as many rows as
		// item_list_ has entries.
		for (int i = 0; item_list_.Count > i; ++i)
		{
			item = item_list_[i];
			item.tbl_ = table_data[i];
			item.txt_cost_.text = string.Format(COST_FORMAT, item.tbl_.Price_);
			item.txt_count_.text = item.tbl_.ItemCount_.ToString();
			item.txt_name_.text = JsonTableMgr.inst_.get_localize_str(item.tbl_.ProductName_);
			item.img_icon_.sprite = IconSprList.inst_.icon_[item.tbl_.ProductImage_];
            UIShop.set_sale_mark(item.tbl_, item.sale_img_, item.txt_sale_);
        }
	}

	
	public void on_btn_jewel_buy_click(int _index)
	{
		AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

		ShopItemInfo item = item_list_[_index];
		//구입하시겠습니까?
		string msg = JsonTableMgr.inst_.get_localize_str(MSG_BUY_ASK_ID);
		string str_add_info = string.Format(msg, item.txt_name_.text);

		// The table's category, product ID and store product ID are all passed to the purchase,
		// with on_response_buy_jewel as its callback.
		IAPPurchase.try_buy_product (item.tbl_.Category_, item.tbl_.ProductID_, item.tbl_.ShopProductID_, on_response_buy_jewel);
	}

	void on_response_buy_jewel(bool _is_success, JSONObject _resp)	{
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

		// The store transaction is finished only on the success path, using the product ID the
		// server returns; the failure branches above return without calling it.
		string productId = resp["product_id"].str;
		TORREREN_AppHelper.Instance.IAP_FinishPurchase(productId);
        Debug.LogFormat("Purchase Finished - id:{0}", productId);

        // The balance is replaced with the server's remaining value rather than increased locally.
        NetDataMgr.Instance.MyUserInfo_.jewel_ = long.Parse(resp["remain_value"].str);
        OutGameMgr_Temp.inst_.ui_top_hud.update_title_info();
        SystemMsg.toast_msg(MSG_BUY_COMPLETE_ID);
	}

	void on_cheat_buy_jewel_response(bool _is_success, JSONObject _resp)	{

		if (!_is_success)
		{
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

		NetDataMgr.Instance.MyUserInfo_.jewel_ = long.Parse(resp["remain_value"].str);

		OutGameMgr_Temp.inst_.ui_top_hud.update_title_info();

		SystemMsg.toast_msg(MSG_BUY_COMPLETE_ID);
	}
}

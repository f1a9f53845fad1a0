/*
 * Fills three chest shop slots from the chest category of the shop table and opens the chest cost
 * popup when one is tapped. initialize_data must run before a buy click, because set_data stores
 * the table row that the click hands to the popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopChestGroup : MonoBehaviour {

	const int CHEST_COUNT = 3;

	[Serializable]
	public class ChestItemData
	{
		/// <summary>
		/// The table row shown in this slot; on_btn_chest_buy_click reads it back.
		/// </summary>
		public ShopTableData tbl_shop_;
		public Image chest_icon_;
		public Image sale_img_;
		public Text txt_cost_;
		public Text txt_name_;
		public Text txt_sale_;

		public void set_data(ShopTableData _tbl)
		{
			tbl_shop_ = _tbl;
			// The "0" format prints the price rounded to a whole number with no decimals.
			txt_cost_.text = _tbl.Price_.ToString("0");
			txt_name_.text = JsonTableMgr.inst_.get_localize_str(_tbl.ProductName_);
			chest_icon_.sprite = IconSprList.inst_.icon_[_tbl.ProductImage_];
            UIShop.set_sale_mark(tbl_shop_, sale_img_, txt_sale_);
        }
	}

	[SerializeField] List<ChestItemData> chest_list_;

	////////////////////////////////////////////////////////////////////////
	///////////////////////// Own Functions ////////////////////////////////
	////////////////////////////////////////////////////////////////////////

	public void initialize_data()
	{
		List<ShopTableData> chest_table = JsonTableMgr.inst_.FindShopDataByCategory(eShopCategory.kChest);
		// With fewer than three chest rows, the slots are left untouched rather than partly
		// filled.
		if (CHEST_COUNT > chest_table.Count)
		{
			return;
		}

		// Rows go into slots in table order: row i fills chest_list_[i], so the list needs at
		// least three slots.
		for (int i = 0; CHEST_COUNT > i; ++i)
		{
			chest_list_[i].set_data(chest_table[i]);
		}
	}

	public void on_btn_chest_buy_click(int _index)
	{
		AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

		ShopTableData tbl_shop = chest_list_[_index].tbl_shop_;

		// The popup is opened first and then given the product's table row.
		OutGameMgr_Temp.inst_.popup_chest_cost.open_ui(true);
		OutGameMgr_Temp.inst_.popup_chest_cost.set_shop_buy_data(tbl_shop);
	}
}

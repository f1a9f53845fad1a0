/*
 * Forwards package button taps, with their package ID, to the shop UI after playing the button
 * sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopPackageGroup : MonoBehaviour {
	////////////////////////////////////////////////////////////////////////
	///////////////////////// Own Functions ////////////////////////////////
	////////////////////////////////////////////////////////////////////////

	public void on_btn_package_click(int _package_id)
	{
		AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
        OutGameMgr_Temp.inst_.ui_shop.on_package_buy_click(_package_id);
    }
}

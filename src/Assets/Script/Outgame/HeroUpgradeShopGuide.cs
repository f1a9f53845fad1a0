/*
 * Shows a popup telling the player that gold or hero stone is short for an upgrade, with a button
 * that leads to the shop. open_ui attaches the popup to a parent, centers it, stores the guide and
 * skill types and builds the text. on_btn_guide_click reads those stored types to pick the shop
 * tab and the log event, so open_ui must run before it.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeroUpgradeShopGuide : MonoBehaviour
{
    public const int GOLD_TY = 1;
    public const int HERO_STONE_TY = 2;

    [SerializeField]
    private Text txt_guide_desc_;

    private int guide_ty_;
    private int skill_ty_;

    public void open_ui(Transform _parent, int _skill_ty, int _guide_ty)
    {
        transform.SetParent(_parent);
        transform.localPosition = Vector3.zero;
        gameObject.SetActive(true);

        guide_ty_ = _guide_ty;
        skill_ty_ = _skill_ty;

        // This string is a format template, and the resource text chosen below fills its {0}.
        var default_desc = JsonTableMgr.inst_.get_localize_str(1000005, SystemLanguage.Unknown);
        var desc = string.Empty;

        // Any guide type other than GOLD_TY, not only HERO_STONE_TY, gets the hero stone text and
        // later the today shop.
        if (GOLD_TY == guide_ty_)
        {
            desc = JsonTableMgr.inst_.get_localize_str(15000001, SystemLanguage.Unknown);
        }
        else
        {
            desc = JsonTableMgr.inst_.get_localize_str(15000003, SystemLanguage.Unknown);
        }

        txt_guide_desc_.text = string.Format(default_desc, desc);
    }

    public void close_ui()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
        gameObject.SetActive(false);
    }

    public void on_btn_guide_click()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
        OutGameMgr_Temp.inst_.open_ui(eUIIndex.kShop);

        if (GOLD_TY == guide_ty_)
        {
            OutGameMgr_Temp.inst_.ui_shop.set_gold_shop();
        }
        else
        {
            OutGameMgr_Temp.inst_.ui_shop.set_today_shop();
        }

        // Skill types 0, 1 and 2 log the HP, attack and skill upgrade events; any other value logs
        // nothing.
        switch (skill_ty_)
        {
            case 0: AppUtil.AppLog("Click_BotHUD_Character_Detail_Upgrade_HP", "Choice", "Buy"); break;
            case 1: AppUtil.AppLog("Click_BotHUD_Character_Detail_Upg_Attack", "Choice", "Buy"); break;
            case 2: AppUtil.AppLog("Click_BotHUD_Character_Detail_Upg_Skill", "Choice", "Buy"); break;
        }
    }
}

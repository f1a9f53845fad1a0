/*
 * Clan screen panel: open_ui shows it with only the search page visible and the create, detail and
 * invite sub-panels closed, or hides it and has OutGameMgr_Temp.inst_ check for an empty menu. The
 * back key goes to each sub-panel first, and the panel hides itself only when none of them takes
 * it.
 */
using UnityEngine;

/// <summary>
/// 소셜(클랜) UI : 클랜 검색, 생성, 상세, 초대
/// </summary>
public class UISocial : CtrUiPan
{
    [SerializeField] SocialSearchPage search_page_ = null;
    [SerializeField] SocialClanCreate clan_create_ = null;
    [SerializeField] SocialClanDetail clan_detail_ = null;
    [SerializeField] SocialInvite invite_ = null;
    [SerializeField] public UIButtomBar ui_buttom;

    public void open_ui(bool _open)
    {
        gameObject.SetActive(_open);
        if (false == _open)
        {
            OutGameMgr_Temp.inst_.check_empty_menu_ui();
            return;
        }

        search_page_.gameObject.SetActive(true);
        clan_create_.open_ui(false);
        clan_detail_.gameObject.SetActive(false);
        invite_.open_ui(false);
    }

    public void on_btn_clan_create_click()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
        clan_create_.open_ui(true);
    }

    public void on_btn_invite_click()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
        invite_.open_ui(true);
    }

    public void open_clan_detail()
    {
        clan_detail_.open_ui(true);
    }

    public override bool CheckBackKey()
    {
        if (false == isStart)
            return false;

        // The || chain stops at the first of create, detail and invite that returns true, so one
        // press reaches at most one sub-panel.
        if (clan_create_.CheckBackKey() || clan_detail_.CheckBackKey() || invite_.CheckBackKey())
            return true;

        // A hidden panel returns false, so the key passes on to other handlers.
        if (true == gameObject.activeSelf)
        {
            open_ui(false);
            return true;
        }
        return false;
    }
}

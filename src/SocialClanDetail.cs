/*
 * Clan detail screen with three tab pages and three popups. open_ui shows or hides the screen and
 * always resets it to the info tab with every popup hidden, so each opening starts fresh. The tab
 * handlers keep exactly one page visible and leave the popups alone, while the popup openers only
 * show their own popup. Back key presses close popups first, in a fixed order, before the screen
 * itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class SocialClanDetail : CtrUiPan
{
    #region Variable.
    [SerializeField]
    private ClanDetail info_page_ = null;

    [SerializeField]
    private ClanBoxReward box_page_ = null;

    [SerializeField]
    private ClanAttendReward attend_page_ = null;

    [SerializeField]
    private ClanDonate donate_ = null;

    [SerializeField]
    private ClanUserDetail user_detail_ = null;

    [SerializeField]
    private ClanJoinReqList join_req_list_ = null;
    #endregion

    #region Ui Open.
    /// <summary>
    /// Children are set even when closing, so the info page stays active under an inactive parent.
    /// </summary>
    public void open_ui(bool _open)
    {
        gameObject.SetActive(_open);

        info_page_.open_ui(true);
        box_page_.open_ui(false);
        attend_page_.open_ui(false);
        donate_.open_ui(false);
        user_detail_.open_ui(false);
        join_req_list_.open_ui(false);
    }
    #endregion

    #region Button Event.
    public void on_btn_close()
    {
        open_ui(false);
    }

    public void on_tab_info()
    {
        info_page_.open_ui(true);
        box_page_.open_ui(false);
        attend_page_.open_ui(false);
    }

    public void on_tab_box()
    {
        info_page_.open_ui(false);
        box_page_.open_ui(true);
        attend_page_.open_ui(false);
    }

    public void on_tab_attend()
    {
        info_page_.open_ui(false);
        box_page_.open_ui(false);
        attend_page_.open_ui(true);
    }

    /// <summary>
    /// Popups open on top of the current tab, and the tab stays as it is.
    /// </summary>
    public void on_btn_donate_open()
    {
        donate_.open_ui(true);
    }

    public void on_user_info_selected()
    {
        user_detail_.open_ui(true);
    }

    public void on_btn_join_req_open()
    {
        join_req_list_.open_ui(true);
    }
    #endregion

    #region CtrUiPan override.
    /// <summary>
    /// Order matters: donate, user detail and join request are checked before the screen. If
    /// several are open, one back press closes only the first active one found, because each child
    /// returns false while it is inactive.
    /// </summary>
    public override bool CheckBackKey()
    {
        if (false == isStart)
        {
            return false;
        }

        // 기부창 열려있나?
        if (donate_.CheckBackKey())
        {
            return true;
        }

        // 유저 창 열려있나?
        if (user_detail_.CheckBackKey())
        {
            return true;
        }

        // 가입신청 리스트 창 열려있나?
        if (join_req_list_.CheckBackKey())
        {
            return true;
        }

        // 본창을 닫자.
        if (true == gameObject.activeSelf)
        {
            open_ui(false);
            return true;
        }

        return false;
    }
    #endregion
}

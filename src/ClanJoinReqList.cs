/*
 * Join request popup; rows call on_accept_item and on_reject_item, and the close button or the
 * back key hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanJoinReqList : CtrUiPan
{
    #region Ui Open.
    public void open_ui(bool _open)
    {
        gameObject.SetActive(_open);
    }
    #endregion

    #region Button Event.
    public void on_btn_close()
    {
        open_ui(false);
    }

    public void on_accept_item()
    {

    }

    public void on_reject_item()
    {

    }
    #endregion

    #region CtrUiPan override.
    /// <summary>
    /// Returns true only if it hid the active popup, which lets SocialClanDetail stop its back key
    /// chain here.
    /// </summary>
    public override bool CheckBackKey()
    {
        if (false == isStart)
        {
            return false;
        }

        if (true == gameObject.activeSelf)
        {
            open_ui(false);
            return true;
        }

        return false;
    }
    #endregion
}

/*
 * Icon picker popup for clan creation; a picked index goes to parent_, and
 * SocialClanCreate.on_icon_selected then hides its icon list.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanIconList : CtrUiPan
{
    #region Variable.
    // 부모.
    public SocialClanCreate parent_ = null;
    #endregion

    #region Ui Open.
    public void open_ui(bool _open)
    {
        gameObject.SetActive(_open);
    }
    #endregion

    #region Button Event.
    /// <summary>
    /// _index comes straight from the button and is passed on as is; parent_ must be assigned.
    /// </summary>
    public void on_btn_clan_select(int _index)
    {
        parent_.on_icon_selected(_index);
    }
    #endregion

    #region CtrUiPan override.
    /// <summary>
    /// Hides the popup only when it is active, and reports whether it did.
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

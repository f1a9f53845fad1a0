/*
 * Donation popup that closes from its close button or from the back key.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanDonate : CtrUiPan
{
    public void open_ui(bool _open)
    {
        gameObject.SetActive(_open);
    }

    #region Button Event.
    public void on_btn_close()
    {
        open_ui(false);
    }
    #endregion

    #region CtrUiPan override.
    /// <summary>
    /// Returns true only when it hid this popup, so a caller can stop handling the back key. While
    /// isStart is false it returns false and does nothing.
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

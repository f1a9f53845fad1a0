/*
 * Clan creation screen that holds an icon picker popup. Opening or closing the screen always hides
 * the picker, and the back key closes the picker first, then the screen.
 */
using UnityEngine;

public class SocialClanCreate : CtrUiPan
{
    #region Variable.
    [SerializeField]
    private ClanIconList icon_list_ = null;
    #endregion

    public void open_ui(bool _open)
    {
        gameObject.SetActive(_open);

        icon_list_.open_ui(false);
    }

    public bool is_active()
    {
        return gameObject.activeSelf;
    }

    public void on_icon_selected(int _index)
    {
        icon_list_.open_ui(false);
    }

    #region CtrUiPan override.
    public override bool CheckBackKey()
    {
        if (false == isStart)
        {
            return false;
        }

        // 아이콘 팝업이 열려있는지?
        if (icon_list_.CheckBackKey())
        {
            // A back press closes only the innermost open layer. If the picker was open, only the
            // picker closes and the screen stays.
            return true;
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

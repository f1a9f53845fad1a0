/*
 * Member row that asks its SocialClanDetail parent to open the user detail popup.
 */
using UnityEngine;

public class ClanUserDefaultItem : MonoBehaviour
{
    #region Variable.
    // 부모 페이지.
    [SerializeField]
    private SocialClanDetail parent_ = null;
    #endregion

    #region Button Event.
    public void on_btn_click()
    {
        parent_.on_user_info_selected();
    }
    #endregion
}

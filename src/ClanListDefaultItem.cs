/*
 * Clan row in the search list; a touch tells parent_ that a clan was selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanListDefaultItem : MonoBehaviour
{
    #region Variable.
    // 부모 페이지.
    [SerializeField]
    private SocialSearchPage parent_ = null;
    #endregion

    #region Button Event.
    public void on_btn_touch()
    {
        parent_.on_clan_selected();
    }
    #endregion
}

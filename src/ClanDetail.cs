/*
 * Clan info page whose toggles switch matching authority groups on and off; open_ui only shows or
 * hides the page.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ClanDetail : MonoBehaviour
{
    #region Variable.
    [SerializeField]
    private List<GameObject> auth_group_list_ = null;

    [SerializeField]
    private List<Toggle> auth_tgl_list_ = null;
    #endregion

    public void open_ui(bool _open)
    {
        gameObject.SetActive(_open);
    }

    #region Button Event.
    /// <summary>
    /// Toggles and groups are paired by index, so auth_group_list_ needs at least as many entries
    /// as auth_tgl_list_. Each group ends up active exactly when its toggle's isOn is true.
    /// </summary>
    public void on_tgl_auth_changed()
    {
        for(int i=0; auth_tgl_list_.Count > i; ++i)
        {
            if(auth_tgl_list_[i].isOn)
            {
                auth_group_list_[i].SetActive(true);
            }
            else
            {
                auth_group_list_[i].SetActive(false);
            }
        }
    }
    #endregion
}

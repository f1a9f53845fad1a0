/*
 * Row in the join request list that forwards its accept and reject buttons to parent_ without
 * passing which row was pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanJoinReqDefaultItem : MonoBehaviour
{
    #region Variable.
    // 부모.
    [SerializeField]
    private ClanJoinReqList parent_ = null;
    #endregion

    #region Button Event.
    public void on_btn_accept()
    {
        parent_.on_accept_item();
    }

    public void on_btn_reject()
    {
        parent_.on_reject_item();
    }
    #endregion
}

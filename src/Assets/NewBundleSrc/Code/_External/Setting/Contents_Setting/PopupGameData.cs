/*
 * A plain popup that only opens and closes, by its close button or by the back key while it is
 * active, playing the button sound in both cases.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupGameData : CtrUiPan
{
    // UI Nav.
    public void open_ui(bool _open)
    {
        gameObject.SetActive(_open);
    }

    public void on_btn_close()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
        open_ui(false);
    }

    public override bool CheckBackKey()
    {
        if(false == isStart)
        {
            return false;
        }

        if(true == this.gameObject.activeSelf)
        {
            AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
            open_ui(false);
            return true;
        }
        return false;
    }
}

/*
 * A popup that shows a coupon text and can copy it to the system clipboard, where PopupCouponInput
 * picks it up the next time it opens.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupCredit : CtrUiPan
{
    const int COUPON_COPY_CONFIRM_STR_ID = 10020004;

    [SerializeField] Text txt_coupon_;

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

    public void on_btn_copy_coupon()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

        // The clipboard gets the text currently on screen, and a confirmation message follows.
        GUIUtility.systemCopyBuffer = txt_coupon_.text;
        SystemMsg.show_msg(COUPON_COPY_CONFIRM_STR_ID);
    }

    public override bool CheckBackKey()
    {
        if(false == isStart)
        {
            return false;
        }

        // The popup closes with the button sound only when active.
        if(true == this.gameObject.activeSelf)
        {
            AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
            open_ui(false);
            return true;
        }
        return false;
    }
}

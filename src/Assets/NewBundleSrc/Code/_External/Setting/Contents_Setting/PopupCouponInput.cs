/*
 * A coupon entry popup. When it opens, the input is pre-filled from the system clipboard if the
 * clipboard is not empty. Submitting sends a coupon_get request with the text and clears the input
 * at once. The response clears the clipboard whatever the outcome. On success it refreshes the top
 * HUD and closes the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupCouponInput : CtrUiPan
{
    const int COUPON_INPUT_STR_ID = 10000027;

    [SerializeField] InputField input_;

    // UI Nav.
    public void open_ui(bool _open)
    {
        gameObject.SetActive(_open);

        // This pairs with PopupCredit, which copies its coupon text to the clipboard.
        if( true == _open && false == string.IsNullOrEmpty(GUIUtility.systemCopyBuffer) )
            input_.text = GUIUtility.systemCopyBuffer;
    }

    public void on_btn_close()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
        open_ui(false);
    }

    public void on_btn_coupon_get_click()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

        // Empty input shows a prompt message and sends no request.
        if(string.IsNullOrEmpty(input_.text))
        {
            SystemMsg.show_msg(COUPON_INPUT_STR_ID);
            return;
        }

		Dictionary<string, object> req_protocol = new Dictionary<string, object>();
		req_protocol.Add("pg", "coupon_get");
		req_protocol.Add("gsn", NetDataMgr.Instance.MyGsn_);
		req_protocol.Add("coupon", input_.text);

		SystemMsg.show_wait_msg(true);
        ServerConnectMgr.Instance.WebAPI(req_protocol, on_response_coupon_request);

        // The input is cleared as soon as the request is sent, so a rejected coupon must be
        // entered again.
        input_.text = string.Empty;
    }

    // Nav.
    public override bool CheckBackKey()
    {
        if(false == isStart)
        {
            return false;
        }

        // The back key closes the popup without a sound.
        if(true == this.gameObject.activeSelf)
        {
            open_ui(false);
            return true;
        }
        return false;
    }

    // Util.
    void on_response_coupon_request(bool _is_success, JSONObject _resp)
    {
        SystemMsg.show_wait_msg(false);
        // The clipboard is cleared before the outcome is checked, so the same text is not
        // pre-filled on the next open.
        GUIUtility.systemCopyBuffer = string.Empty;

        if(false == _is_success)
        {
            SystemMsg.show_msg(2000004, () =>
            {
                AppUtil.RestartApplication();
            });
            return;
        }

        JSONObject resp_data = _resp["data"];
        if("success" != _resp["result"].str)
        {
            SystemMsg.net_error(resp_data["code"].str, MsgTy.kOK, null);
            return;
        }

        OutGameMgr_Temp.inst_.ui_top_hud.update_title_info();
        open_ui(false);
    }
}

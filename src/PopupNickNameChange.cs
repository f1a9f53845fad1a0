/*
 * Nickname change popup with two modes set by LockBackClose: a locked free mode that sends
 * user_nickupdate and then returns home, and a normal paid mode that checks the jewel balance,
 * asks for confirmation at the shop table's price and sends shop_nickupdate. open_ui must run
 * first to show the current name and clear the input, and on_btn_ok validates the entry before
 * choosing the request. Each response hides the wait message, restarts the app after a transport
 * failure, shows the server error code on a non-success result, and otherwise stores the new
 * nickname and closes the popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PopupNickNameChange : CtrUiPan
{
    #region String ID

    private const int NICK_COST_MSG_ID = 10000029;
    private const int NICK_CHANGE_DESC_MSG_ID = 10000031;
    private const int NICK_SQL_INJECTION_STR_ID = 2000032;
    private const int NICK_REQUEST_STR_ID = 6010001;
    private const int NICK_LENGTH_STR_ID = 6010002;

    #endregion

    #region Option

    /// <summary>
    /// Length bounds are inclusive and counted in string characters, so 1 to 12 characters pass.
    /// </summary>
    private const int NICK_NAME_MIN = 1;
    private const int NICK_NAME_MAX = 12;

    #endregion

    [SerializeField] private bool LockBackClose;
    [SerializeField] private GameObject Obj_CloseBtn;
    [SerializeField] private AudioClip snd_btnClick;
    [SerializeField] private InputField nick_input_;
    [SerializeField] private Text old_nick_;
    [SerializeField] private Text txt_desc_;

    public void open_ui(bool _open)
    {
        this.gameObject.SetActive(_open);

        if (_open)
        {
            AppUtil.AppLog("Click_TopHUD_Profile_ChangeNickname", "Choice", "Open");

            this.old_nick_.text = NetDataMgr.Instance.MyUserInfo_.nick_name_;
            this.nick_input_.text = string.Empty;

            // In locked mode the close button is hidden and CheckBackKey returns false, so neither
            // can close the popup.
            if (this.LockBackClose &&
                this.Obj_CloseBtn != null)
                this.Obj_CloseBtn.SetActive(false);

            if (!this.LockBackClose)
            {
                var JsonData = JsonTableMgr.inst_.FindShopDataByCategory(eShopCategory.kNickChange);

                var textStr = JsonTableMgr.inst_.get_localize_str(NICK_CHANGE_DESC_MSG_ID);
                // The first shop row for the nickname-change category supplies the price,
                // truncated to int for display.
                this.txt_desc_.text = string.Format(textStr, (int)JsonData[0].Price_);
            }
        }
    }

    public void on_btn_close()
    {
        AudioMgr.Instance.PlaySFX(this.snd_btnClick);

        open_ui(false);
    }

    public void on_btn_shuffle()
    {
        AudioMgr.Instance.PlaySFX(this.snd_btnClick);

        var nRandomMaxCount = JsonTableMgr.inst_.random_nick_.tables_.Count;
        var nRandomTableId = UnityEngine.Random.Range(0, nRandomMaxCount);

        var szRandomNick = JsonTableMgr.inst_.random_nick_.GetNickName(nRandomTableId);
        this.nick_input_.text = szRandomNick;

        AppUtil.AppLog("Click_TopHUD_Profile_ChangeNickname", "Choice", "Random");
    }

    public void on_btn_ok()
    {
        AudioMgr.Instance.PlaySFX(this.snd_btnClick);

        var _nick = this.nick_input_.text;
        // An empty entry gets its own prompt here; otherwise it would fail the length check and
        // show the length message.
        if (string.IsNullOrEmpty(_nick))
        {
            SystemMsg.show_msg(NICK_REQUEST_STR_ID, null);
            return;
        }

        if (NICK_NAME_MIN > _nick.Length || NICK_NAME_MAX < _nick.Length)
        {
            SystemMsg.show_msg(NICK_LENGTH_STR_ID, null);
            return;
        }

        if (AppUtil.check_sql_injection(_nick))
        {
            SystemMsg.show_msg(NICK_SQL_INJECTION_STR_ID, null);
            return;
        }

        // The tutorial-skip flag is cleared after its first use, so the skip events are logged at
        // most once per setting; dev logins skip the events but still clear the flag.
        if (PlayerPrefs.GetInt("TUTOSKIPNICK", 0) == 1)
        {
            if (!ServerConnectMgr.Instance.LoginDEV)
            {
                TORREREN_AppHelper.Instance.FB_LogEvent("Tutorial_skip_Nick_Pop");
                TORREREN_AppHelper.Instance.FA_LogEvent("07gb_Tutorial_skip_Nick_Pop");
            }
            PlayerPrefs.SetInt("TUTOSKIPNICK", 0);
        }

        AppUtil.AppLog("Click_TopHUD_Profile_ChangeNickname", "Choice", "Change");

        if (this.LockBackClose)
            request_tutorial_nick_change(_nick);
        else
        {
            var JsonData = JsonTableMgr.inst_.FindShopDataByCategory(eShopCategory.kNickChange);
            // The balance check is local. When jewels fall short, the user gets a yes/no prompt;
            // on yes it closes this popup and opens the shop on its cash tab.
            if (NetDataMgr.Instance.MyUserInfo_.jewel_ < JsonData[0].Price_)
            {
                var szString = JsonTableMgr.inst_.get_localize_str(1000005);
                var szResult = string.Format(szString, JsonTableMgr.inst_.get_localize_str(15000002));

                AppUtil.AppLog("View_LackPopup_Dia", string.Empty, string.Empty);
                SystemMsg.show_msg(szResult, MsgTy.kYesNo, () =>
                {
                    open_ui(false);

                    OutGameMgr_Temp.inst_.open_ui(eUIIndex.kShop);
                    OutGameMgr_Temp.inst_.ui_shop.set_cash_shop();
                    AppUtil.AppLog("Move_LackPopup_Dia_To_Shop", string.Empty, string.Empty);

                    open_ui(false);
                });
            }
            else
            {
                request_cost_nick_change(_nick);
            }
        }
    }

    /// <summary>
    /// Returns true only when it handled the back key by closing this open popup; before start or
    /// in locked mode it never handles it.
    /// </summary>
    public override bool CheckBackKey()
    {
        if (!this.isStart || this.LockBackClose)
            return false;

        if (this.gameObject.activeSelf)
        {
            AudioMgr.Instance.PlaySFX(this.snd_btnClick);

            open_ui(false);
            return true;
        }
        else
            return false;
    }

    #region Server Communication

    private void request_tutorial_nick_change(string _nick)
    {
        var data = new System.Collections.Generic.Dictionary<string, object>();
        data.Add("pg", "user_nickupdate");
        data.Add("gsn", NetDataMgr.Instance.MyGsn_);
        data.Add("nickname", _nick);

        SystemMsg.show_wait_msg(true);
        ServerConnectMgr.Instance.WebAPI(data, this.on_response_free_nick_change);
    }

    private void request_cost_nick_change(string _nick)
    {
        var nNickCost = JsonTableMgr.inst_.FindShopDataByCategory(eShopCategory.kNickChange);
        var szString = JsonTableMgr.inst_.get_localize_str(NICK_COST_MSG_ID);

        // The request is sent only from the confirmation's yes callback, so declining sends
        // nothing and leaves the popup open.
        SystemMsg.show_msg(string.Format(szString, (int)nNickCost[0].Price_), MsgTy.kYesNo, () =>
        {
            var data = new System.Collections.Generic.Dictionary<string, object>();
            data.Add("pg", "shop_nickupdate");
            data.Add("gsn", NetDataMgr.Instance.MyGsn_);
            data.Add("nickname", _nick);

            SystemMsg.show_wait_msg(true);
            ServerConnectMgr.Instance.WebAPI(data, this.on_response_cost_nick_change);
        });
    }

    private void on_response_free_nick_change(bool _is_success, JSONObject _resp)
    {
        SystemMsg.show_wait_msg(false);

        if (false == _is_success)
        {
            // A transport failure shows a message whose callback restarts the application.
            SystemMsg.show_msg(2000004, () => { AppUtil.RestartApplication(); });
            return;
        }

        var data_json = _resp["data"];

        if ("success" != _resp["result"].str)
        {
            SystemMsg.net_error(data_json["code"].str);
            return;
        }

        NetDataMgr.Instance.MyUserInfo_.nick_name_ = data_json["nick"].str;

        // After a free tutorial change the game returns home before logging the tutorial-clear
        // events.
        InGameMgr.Instance.BtnClickHome();


        TORREREN_AppHelper.Instance.FA_LogEvent("Tutorial_Clear_Lobby");
        TORREREN_AppHelper.Instance.FB_LogEvent("07i_Tutorial_Clear_Lobby");


        open_ui(false);
    }

    private void on_response_cost_nick_change(bool _is_success, JSONObject _resp)
    {
        SystemMsg.show_wait_msg(false);

        if (false == _is_success)
        {
            SystemMsg.show_msg(2000004, () => { AppUtil.RestartApplication(); });
            return;
        }

        var data_json = _resp["data"];

        if ("success" != _resp["result"].str)
        {
            SystemMsg.net_error(data_json["code"].str);
            return;
        }

        // The server returns the remaining balance as strings, and only the gold or jewel types
        // update local data; for example, type kDia with curMoney 150 sets jewel_ to 150.
        var nMoneyType = int.Parse(data_json["curMoneyType"].str);
        var lCurCount = long.Parse(data_json["curMoney"].str);

        if ((int)eMoneyType.kGold == nMoneyType)
            NetDataMgr.Instance.MyUserInfo_.gold_ = lCurCount;

        if ((int)eMoneyType.kDia == nMoneyType)
            NetDataMgr.Instance.MyUserInfo_.jewel_ = lCurCount;

        NetDataMgr.Instance.MyUserInfo_.nick_name_ = data_json["nick"].str;

        // Profile and top HUD are refreshed so the new name and balance show immediately.
        OutGameMgr_Temp.inst_.ui_profile.refresh_profile_info();
        OutGameMgr_Temp.inst_.ui_top_hud.update_title_info();


        open_ui(false);
    }

    #endregion
}

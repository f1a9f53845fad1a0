/*
 * A popup that lists the owned heroes as selectable icons. It is rebuilt on each open with the
 * current representative marked. Icons report choices through on_icon_select_changed. Confirming a
 * new choice sends a profile_imageupdate request. On success the response stores the server's
 * rep_hero value, refreshes the top HUD and calls the parent ProfileWindow, which closes this
 * popup. ref_parent_ is overwritten on every open_ui call, including closes, which reset it to
 * null. It is therefore only set while the popup stays open.
 */
using System.Collections.Generic;
using UnityEngine;
using Firebase.Analytics;
using Stopwatch = System.Diagnostics.Stopwatch;

public class UserIconSelectList : CtrUiPan
{
    [SerializeField] DefaultUserIcon default_item_;
    [SerializeField] ProfileWindow ref_parent_;
    [SerializeField] Transform contents_parent_;

    /// <summary>
    /// Keyed by char_id_. Adding a duplicate id throws, so each hero may appear only once in the
    /// sorted list.
    /// </summary>
    Dictionary<int, DefaultUserIcon> dic_icon_;

    /// <summary>
    /// Only on_icon_select_changed sets this. Null means nothing was chosen, and confirming then
    /// just closes the popup.
    /// </summary>
    DefaultUserIcon selected_icon_ = null;

    void Awake()
    {
        default_item_.gameObject.SetActive(false);
    }

    public void open_ui(bool _open, ProfileWindow _parent = null)
    {
        ref_parent_ = _parent;

        this.gameObject.SetActive(_open);
        if (_open)
        {
            AppUtil.AppLog("Click_TopHUD_Profile_ChangeIcon", "Choice", "Open");
            create_hero_icon_list();
        }
    }

    public void on_close()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
        this.open_ui(false);
    }

    public void on_icon_select_complete()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

        if (null == selected_icon_)
        {
            this.open_ui(false);
            return;
        }

        int curr_rep_hero = NetDataMgr.Instance.MyUserInfo_.rep_hero_;
        // Confirming the hero that is already the representative closes the popup without a
        // request.
        if (selected_icon_.hero_id == curr_rep_hero)
        {
            this.open_ui(false);
            return;
        }

        Dictionary<string, object> req_protocol = new Dictionary<string, object>();
        req_protocol.Add("pg", "profile_imageupdate");
        req_protocol.Add("gsn", NetDataMgr.Instance.MyGsn_);
        req_protocol.Add("rep_hero", selected_icon_.hero_id.ToString());

        // The wait message stays up until on_response_rep_hero_update hides it.
        SystemMsg.show_wait_msg(true);
        ServerConnectMgr.Instance.WebAPI(req_protocol, on_response_rep_hero_update);

        AppUtil.AppLog("Click_TopHUD_Profile_ChangeIcon", "Choice", "Change");
    }

    /// <summary>
    /// Every icon whose id differs is deselected and the matching one becomes selected_icon_. If no
    /// icon matches, the previous selection is kept.
    /// </summary>
    public void on_icon_select_changed(int _id)
    {
        foreach (var elem in dic_icon_.Values)
        {
            if (_id != elem.hero_id)
            {
                elem.set_selected(false);
            }
            else
            {
                selected_icon_ = elem;
            }
        }
    }

    // Nav.
    public override void InitView()
    {
        base.InitView();
    }

    public override bool CheckBackKey()
    {
        if (false == isStart)
        {
            return false;
        }

        // The popup closes only when active, so the back key falls through when it is hidden.
        if (true == this.gameObject.activeSelf)
        {
            AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
            this.open_ui(false);
            return true;
        }

        return false;
    }

    // Util.
    private void create_hero_icon_list()
    {
        // The first call allocates the dictionary. Later calls destroy the icons from the previous
        // open.
        if (null != dic_icon_)
        {
            foreach (var elem in dic_icon_.Values)
            {
                GameObject.Destroy(elem.gameObject);
            }
            dic_icon_.Clear();
        }
        else
        {
            dic_icon_ = new Dictionary<int, DefaultUserIcon>();
        }

        List<NetHeroInfo> sorted_hero_list = CharacterSorter.get_sorted_own_hero_list(NetDataMgr.Instance.Dic_HeroInfo_);
        // The current representative's entry is fetched once and compared with == against each
        // sorted entry to set the initial mark.
        NetHeroInfo my_hero_info = NetDataMgr.Instance.Dic_HeroInfo_[NetDataMgr.Instance.MyUserInfo_.rep_hero_];
        foreach (var hero_info in sorted_hero_list)
        {
            DefaultUserIcon icon_item = GameObject.Instantiate(default_item_, contents_parent_);
            icon_item.set_data(this, hero_info.char_id_, (my_hero_info == hero_info));
            dic_icon_.Add(hero_info.char_id_, icon_item);
        }
    }

    // 서버 통신
    void on_response_rep_hero_update(bool _is_success, JSONObject _resp)
    {
        // The wait message is hidden first, so every outcome below runs without it.
        SystemMsg.show_wait_msg(false);
        if (false == _is_success)
        {
            // On a transport failure, a message is shown and confirming it restarts the
            // application.
            SystemMsg.show_msg(2000004, () =>
            {
                AppUtil.RestartApplication();
            });
            return;
        }

        JSONObject resp_data = _resp["data"];
        // A result other than "success" shows the server's error code and leaves the
        // representative unchanged.
        if ("success" != _resp["result"].str)
        {
            SystemMsg.net_error(resp_data["code"].str, MsgTy.kOK, null);
            return;
        }

        // The new value is parsed from the server's reply, not taken from selected_icon_.
        NetDataMgr.Instance.MyUserInfo_.rep_hero_ = int.Parse(resp_data["rep_hero"].str);
        OutGameMgr_Temp.inst_.ui_top_hud.update_title_info();

        // The parent closes this popup and updates its own icon.
        ref_parent_.on_select_rep_hero(NetDataMgr.Instance.MyUserInfo_.rep_hero_);
    }
}

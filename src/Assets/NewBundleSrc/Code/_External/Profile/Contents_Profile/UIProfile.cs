/*
 * A two-tab container that switches between the profile window and the post window. Opening always
 * lands on the profile tab, which refreshes the profile data. Closing tells OutGameMgr_Temp to
 * check for an empty menu and has the post window run mark_clear_downloads. The back key goes
 * first to the profile window, then to the post window, and only then closes this panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIProfile : CtrUiPan
{
    [SerializeField] ProfileWindow profile_window_;
    [SerializeField] PostWindow post_window_;
    [SerializeField] List<GameObject> tab_profile_;
    [SerializeField] List<GameObject> tab_post_;
    [SerializeField] GameObject post_new_noti_;

    public void open_ui(bool _open)
    {
        gameObject.SetActive(_open);

        if (false == _open)
        {
            OutGameMgr_Temp.inst_.check_empty_menu_ui();
            post_window_.mark_clear_downloads();
        }
        else
        {
            // Opening goes through the tab handler, so it also plays the button sound and
            // refreshes profile data.
            on_tab_profile();
        }
    }

    public void recreate_post_list()
    {
        post_window_.create_post_list();
    }
    
    public void update_post_state(int _post_seq)
    {
        post_window_.update_post_state(_post_seq);
    }

    /// <summary>
    /// Called from outside to show or hide the new-post badge.
    /// </summary>
    public void update_post_new_notify(bool _enable)
    {
        post_new_noti_.SetActive(_enable);
    }

    public void refresh_profile_info()
    {
        profile_window_.refresh_profile_info();
    }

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

        // 팝업들 처리.
        if (true == profile_window_.CheckBackKey())
        {
            return true;
        }
        // The post window is checked after the profile window's popups.
        if (true == post_window_.CheckBackKey())
        {
            return true;
        }
        
        // The panel closes only when it is active; otherwise the key is left unhandled.
        if (true == gameObject.activeSelf)
        {
            AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
            open_ui(false);
            return true;
        }

        return false;
    }

    // UI Nav.
    public void on_tab_profile()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

        set_tab_on(tab_profile_, true);
        set_tab_on(tab_post_, false);

        // The data is refreshed before the window is shown, so it never appears with stale values.
        profile_window_.refresh_profile_info();
        profile_window_.open_ui(true);
        post_window_.open_ui(false);
    }

    public void on_tab_post()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

        set_tab_on(tab_profile_, false);
        set_tab_on(tab_post_, true);

        profile_window_.open_ui(false);
        post_window_.open_ui(true);
    }

    public void on_btn_close()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
        this.open_ui(false);
    }

    /// <summary>
    /// Each tab list needs at least two objects. Index 0 shows when the tab is selected and index 1
    /// shows otherwise.
    /// </summary>
    void set_tab_on(List<GameObject> _tabs, bool _on)
    {
        _tabs[0].SetActive(_on);
        _tabs[1].SetActive(!_on);
    }
}

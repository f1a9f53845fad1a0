/*
 * Drives a popup with a news tab and a more-games tab. Opening it always selects the news tab,
 * which switches the tab graphics, shows the news list and logs the visit. The more-games tab
 * instead opens an external developer page chosen by platform, while the news tab stays shown as
 * selected. set_tab_on switches a pair of objects per tab.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupNewsMoreGame : CtrUiPan
{
    [SerializeField]
    List<GameObject> tab_news_;

    [SerializeField]
    List<GameObject> tab_more_game_;

    [SerializeField]
    GameObject more_game_list_;

    [SerializeField]
    GameObject news_list_;

    public void         open_ui(bool _open)
    {
        gameObject.SetActive(_open);

        if (_open)
        {
            // on_tab_news also plays the button sound, so the sound plays each time the popup
            // opens.
            on_tab_news();
        }
    }

    public void on_btn_close()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

        open_ui(false);
    }

    public void on_btn_more_list()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
    }

    public void         on_tab_news()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

        set_tab_on(tab_news_, true);
        set_tab_on(tab_more_game_, false);

        AppUtil.AppLog("Click_BotHUD_BattleMode_News", string.Empty, string.Empty);

        news_list_.SetActive(true);
        more_game_list_.SetActive(false);
    }

    public void         on_tab_moregame()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

        // Any platform other than Android, including the editor, takes the second branch.
        if (RuntimePlatform.Android == Application.platform)
        {
            AppUtil.AppLog("Click_BotHUD_BattleMode_Moregames", string.Empty, string.Empty);

            set_tab_on(tab_news_, true);
            set_tab_on(tab_more_game_, false);
            Application.OpenURL("https://android.store.example/developer");
        }
        else
        {
            set_tab_on(tab_news_, true);
            set_tab_on(tab_more_game_, false);
            Application.OpenURL("https://ios.store.example/developer");
            AppUtil.AppLog("Click_BotHUD_BattleMode_Moregames", string.Empty, string.Empty);
        }
    }

    public void         on_btn_more_game_more_click()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

        Application.OpenURL("https://android.store.example/developer");
    }

    public override bool CheckBackKey()
    {
        // 네이티브 백키 처리!!
        if (false == isStart)
        {
            return false;
        }

        if (true == gameObject.activeSelf)
        {
            AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

            open_ui(false);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Each list needs at least two entries. Index 0 is shown when the tab is on and index 1 when
    /// it is off, so the two always show opposite states.
    /// </summary>
    void        set_tab_on(List<GameObject> _tabs, bool _on)
    {
        _tabs[0].SetActive(_on);
        _tabs[1].SetActive(!_on);
    }
}

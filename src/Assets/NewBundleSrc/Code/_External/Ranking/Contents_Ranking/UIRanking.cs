/*
 * A container with weekly and total ranking tabs. Opening always starts on the weekly tab, and
 * closing tells OutGameMgr_Temp to check for an empty menu. The back key closes the panel when it
 * is active, without the button sound the tab handlers play.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIRanking : CtrUiPan
{
    [SerializeField] List<GameObject> tab_week_;
    [SerializeField] List<GameObject> tab_total_;
    [SerializeField] WeekRankingPage week_page_;
    [SerializeField] TotalRankingPage total_page_;
    [SerializeField] public UIButtomBar ui_buttom;

    public void open_ui(bool _open)
    {
        gameObject.SetActive(_open);
        if (false == _open)
        {
            OutGameMgr_Temp.inst_.check_empty_menu_ui();
        }
        else
        {
            // Opening goes through the tab handler, so it also plays the button sound.
            on_tab_week_click();
        }
    }

    public void on_tab_total_click()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

        set_tab_on(tab_total_, true);
        set_tab_on(tab_week_, false);

        week_page_.open_ui(false);
        total_page_.open_ui(true);
    }

    public void on_tab_week_click()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

        set_tab_on(tab_total_, false);
        set_tab_on(tab_week_, true);

        week_page_.open_ui(true);
        total_page_.open_ui(false);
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

        if (true == this.gameObject.activeSelf)
        {
            open_ui(false);
            return true;
        }
        return false;
    }

    // Local Util.
    void set_tab_on(List<GameObject> _tabs, bool _on)
    {
        _tabs[0].SetActive(_on);
        _tabs[1].SetActive(!_on);
    }
}

/*
 * League panel with my-league and total-league tabs, a reward popup and a grade-info popup. When
 * opened for a league event, open_ui shows the reward popup alone; otherwise it selects the
 * my-league tab. Closing hands control back to OutGameMgr_Temp, so the lobby falls back to battle
 * modes when nothing else is open.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UILeague : CtrUiPan
{
    [SerializeField] private MyLeaguePage my_league_ = null;
    [SerializeField] private TotalLeaguePage total_league_ = null;
    [SerializeField] private PopupLeagueReward reward_event_ = null;
    [SerializeField] private List<GameObject> tab_my_league_ = null;
    [SerializeField] private List<GameObject> tab_total_league_ = null;
    [SerializeField] private PopupLeagueGradeInfo grade_info_ = null;

    public void open_ui(bool _open, bool _is_open_by_reward = false)
    {
        gameObject.SetActive(_open);
        // The manager is asked only after deactivation, so this panel is no longer counted as
        // open.
        if (false == _open)
        {
            OutGameMgr_Temp.inst_.check_empty_menu_ui();
            reward_event_.open_ui(false);
        }
        else
        {
            grade_info_.open_ui(false, string.Empty);
            if (_is_open_by_reward)
            {
                total_league_.open_ui(false);
                my_league_.open_ui(false);
                reward_event_.open_ui(true);
            }
            else
            {
                reward_event_.open_ui(false);
                // Reuses the tab handler, so a normal open also plays the button sound.
                on_tab_my_league();
            }
        }
    }
    public void on_btn_close()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
        open_ui(false, false);
    }
    public void on_tab_my_league()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
        set_tab_on(tab_my_league_, true);
        set_tab_on(tab_total_league_, false);
        my_league_.open_ui(true);
        total_league_.open_ui(false);
    }
    public void on_tab_total_league()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
        set_tab_on(tab_my_league_, false);
        set_tab_on(tab_total_league_, true);
        my_league_.open_ui(false);
        total_league_.open_ui(true);
    }
    public void on_btn_grade_info()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
        grade_info_.open_ui(true, my_league_.league_limit_time);
    }

    public override void InitView()
    {
        base.InitView();
    }

    public override bool CheckBackKey()
    {
        // Until the base class reports isStart, the key is left to other handlers. After that, an
        // open reward popup gets the key first, and otherwise the panel closes itself.
        if (false == isStart)
            return false;

        if (reward_event_.CheckBackKey())
            return true;

        if (this.gameObject.activeSelf)
        {
            open_ui(false, false);
            return true;
        }
        return false;
    }

    private void set_tab_on(List<GameObject> _tabs, bool _on)
    {
        // Each tab list needs at least two objects: element 0 shows the selected state and element
        // 1 the unselected state.
        _tabs[0].SetActive(_on);
        _tabs[1].SetActive(!_on);
    }
}

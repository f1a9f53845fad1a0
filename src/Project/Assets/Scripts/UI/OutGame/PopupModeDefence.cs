/*
 * Runs the defence mode popup: it shows how much of the mode's bonus gold is still available,
 * shows a countdown to the next refresh, and starts hero selection and matchmaking for team
 * defense. Opening fills ref_info_ from the lobby data, and Update then redraws the countdown
 * about once per real second. When the countdown runs out, the popup asks for fresh lobby data.
 * Joining opens the shared hero select popup with a callback that closes it and starts the match
 * with the chosen hero.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupModeDefence : CtrUiPan
{
    const int       REMAIN_TIME_FORMAT = 18020003;
    const float     UPDATE_INTERVAL = 1.0f;

    [SerializeField]
    Text txt_gold_income_;

    [SerializeField]
    Text txt_refresh_timer_;

    [SerializeField]
    Slider gold_income_gage_;

    NetBattleModeInfo         ref_info_;
    /// <summary>
    /// Compared with Time.realtimeSinceStartup, so the one-second cadence is not affected by
    /// Time.timeScale.
    /// </summary>
    float                     next_update_time_;
    string                    format_str_ = string.Empty;

    void        Update()
    {
        if (Time.realtimeSinceStartup > next_update_time_)
        {
            next_update_time_ = UPDATE_INTERVAL + Time.realtimeSinceStartup;

            update_refresh_time();
        }
    }

    public void open_ui(bool _open)
    {
        gameObject.SetActive(_open);

        if (_open)
        {
            AppUtil.AppLog("Click_BotHUD_BattleMode_Mode_Btn", "Mode", eBATTLE_MODE.kDefence.ToString());

            update_mode_info();
            update_refresh_time();
        }
    }

    public void update_mode_info()
    {
        ref_info_ = NetDataMgr.Instance.Dic_BattleModeInfo_[eBATTLE_MODE.kDefence];

        BattleModeTableData tbl_mode =
            JsonTableMgr.inst_.FindBattleModeByID((int)ref_info_.mode_id_);

        // bonus_gold_ is subtracted from the table total. For example, BonusGold_ 1000 and
        // bonus_gold_ 300 give 700, shown as 700/1000 with the slider at 700 of 1000.
        int cur_amount = tbl_mode.BonusGold_ - (int)ref_info_.bonus_gold_;

        AppUtil.SetSliderValue(gold_income_gage_, cur_amount, tbl_mode.BonusGold_);

        txt_gold_income_.text = string.Format("{0}/{1}", cur_amount, tbl_mode.BonusGold_);
    }

    public void update_refresh_time()
    {
        // There is nothing to count down until update_mode_info has stored the mode info.
        if (null == ref_info_)
        {
            return;
        }

        TimeSpan remain_span = AppUtil.GetRemainTimeSpan(ref_info_.refresh_time_, true);

        if (0 >= remain_span.Ticks)
        {
            // 갱신 타임!!
            OutGameMgr_Temp.inst_.request_refresh_lobby_data();

            txt_refresh_timer_.text = string.Empty;
            return;
        }

        // The localized format is fetched once and then reused; it receives the hours as {0} and
        // the minutes as {1}.
        if (true == string.IsNullOrEmpty(format_str_))
        {
            format_str_ = JsonTableMgr.inst_.get_localize_str(REMAIN_TIME_FORMAT);
        }

        txt_refresh_timer_.text = string.Format(format_str_, remain_span.Hours.ToString(), remain_span.Minutes);
    }

    public void on_btn_close()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

        open_ui(false);
    }

    public void on_btn_join_game_click()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

        AppUtil.AppLog("Click_BotHUD_BattleMode_Mode_Enter", "Mode", eBATTLE_MODE.kDefence.ToString());

        // 팝업 오픈
        OutGameMgr_Temp.inst_.ui_battle.hero_select_ui.open_ui(true, delegate (int _hero_id) {

            AppUtil.AppLog("Click_BotHUD_BattleMode_Mode_ChrSelect", "Character", _hero_id, "Mode", (int)CtrUi_Battle.GameMode.TeamDefense);

            OutGameMgr_Temp.inst_.ui_battle.hero_select_ui.open_ui(false);

            OutGameMgr_Temp.inst_.Ctr_BattleMatch.StartMatch(_hero_id, CtrUi_Battle.GameMode.TeamDefense);
        });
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
}

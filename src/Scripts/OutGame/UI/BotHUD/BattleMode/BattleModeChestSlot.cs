/*
 * Holds the widgets and state of one timed chest slot, drawn inside BattleModeChestGroup's list.
 * set_chest first resets the slot to its empty view, then shows either the waiting group (locked
 * chest, full duration) or the running group (counting down, or already open). The group's
 * once-per-second Update calls update_time_info, which redraws the remaining time and jewel cost.
 * When the time runs out, it asks the group to redraw everything from the server data.
 */
using UnityEngine;
using UnityEngine.UI;
using System;


[Serializable]
public class BattleModeChestSlot
{
    public enum eChestState
    {
        kError = -1,
        kWait = 0,
        kTimeRunning = 1,
        kCounter = 2,
        kAdsOpen = 3,
        kComplete = 4,
    }

    public GameObject empty_slot_;

    public GameObject wait_group_;
    public GameObject running_group_;
    public GameObject open_group_;

    public Text wait_time_remain_;
    public Image wait_chest_icon_;

    public GameObject unlock_guide_;
    public GameObject lock_guide_;

    public Text running_ads_sub_time_;
    public Text running_time_remain_;
    public Text running_jewel_cost_;
    public Image running_chest_icon_;
    public GameObject running_ads_guide_;

    public Image open_chest_icon_;

    public Button btn_slot_;

    /// <summary>
    /// Runtime values for the current chest. They are hidden from the inspector and rewritten by
    /// set_chest.
    /// </summary>
    [HideInInspector]
    public int chest_id_;
    [HideInInspector]
    public int chest_slot_id_;
    [HideInInspector]
    public eChestState state_ = eChestState.kError;
    [HideInInspector]
    public string open_time_ = string.Empty;

    /// <summary>
    /// Back to the empty, non-clickable view. state_ returns to kError and open_time_ to empty, so
    /// the countdown logic stays idle until a running chest is set.
    /// </summary>
    public void clear_state()
    {
        state_ = eChestState.kError;
        open_time_ = string.Empty;
        btn_slot_.interactable = false;

        empty_slot_.SetActive(true);

        wait_group_.SetActive(false);
        running_group_.SetActive(false);
        open_group_.SetActive(false);
    }
    public void set_chest(ChestTableData _tbl, NetChestInfo _net_info)
    {
        clear_state();
        // A chest id of 0 or less is an empty slot, so the slot stays in the view clear_state set.
        if (0 >= _net_info.chest_id_)
        {
            //신청 가능한 빈 상태의 슬롯
            return;
        }

        chest_id_ = _tbl.ChestID_;
        chest_slot_id_ = _net_info.chest_slot_id_;
        btn_slot_.interactable = true;

        set_icon(_tbl.ChestGrade_);

        // Only locked and timer chests get a group. For other types the slot shows just its icon
        // and a clickable button.
        switch (_net_info.complete_type_)
        {
            case NetChestInfo.TYPE_LOCK:
                set_wait_state(_tbl);
                break;
            case NetChestInfo.TYPE_TIMER:
                set_running_state(_tbl, _net_info);
                break;
            default:
                break;
        }
    }

    public void update_time_info()
    {
        // Runs when an open time is stored or the state is kTimeRunning. Both come from
        // set_running_state.
        if(false == string.IsNullOrEmpty(open_time_) 
            || eChestState.kTimeRunning == state_)
        {
            TimeSpan remain_time = AppUtil.GetRemainTimeSpan(open_time_);
            // At zero or less, the whole group is redrawn, which moves this slot to its open view.
            if (0 >= remain_time.Ticks)
            {
                // 타이머가 끝났으면 갱신 요청
                OutGameMgr_Temp.inst_.ui_battle.chest_group.update_chest_info();
            }
            else
            {
                running_time_remain_.text = string.Format("{0:0}:{1:00}:{2:00}",
                    (int)remain_time.TotalHours, remain_time.Minutes, remain_time.Seconds);

                if(null != running_jewel_cost_)
                {
                    var minutes = (int)remain_time.TotalMinutes;
                    // One jewel for each started 10 minutes: 25 minutes left gives 25/10 + 1 = 3,
                    // and 59 seconds left gives 0 + 1 = 1.
                    int jewel_cost = (minutes / 10) + 1;
                    running_jewel_cost_.text = jewel_cost.ToString();
                }
            }
        }
    }

    void set_icon(int _chest_grade)
    {
        Sprite icon = null;
        // A grade of 1 uses index 0. An empty icon key leaves all three icons with no sprite.
        string icon_str = Const.ChestGradeIcons[_chest_grade - 1];
        if(false == string.IsNullOrEmpty(icon_str))
        {
            icon = IconSprList.inst_.icon_[icon_str];
        }

        wait_chest_icon_.sprite = icon;
        running_chest_icon_.sprite = icon;
        open_chest_icon_.sprite = icon;
    }

    void set_wait_state(ChestTableData _tbl)
    {
        wait_group_.SetActive(true);

        state_ = eChestState.kWait;

        // 잠긴상태의 시간 표시
        // 표시만 하고 계산은 다음 갱신때 진행
        TimeSpan remain_time = new TimeSpan(0, _tbl.OpenTime_, 0);
        wait_time_remain_.text = string.Format("{0:0}:{1:00}:{2:00}",
                    (int)remain_time.TotalHours, remain_time.Minutes, remain_time.Seconds);

        // 현재 잠금 상태인지
        bool other_running = NetDataMgr.Instance.IsOtherChestRunning(chest_slot_id_);

        unlock_guide_.SetActive(!other_running);
        lock_guide_.SetActive(other_running);
    }

    void set_running_state(ChestTableData _tbl, NetChestInfo _net)
    {
        open_time_ = _net.open_time_;

        running_group_.SetActive(true);

        TimeSpan remain_time = AppUtil.GetRemainTimeSpan(open_time_);
        // A chest whose time has already passed goes straight to the open view, and state_ becomes
        // kComplete.
        if (0 > remain_time.Ticks)
        {
            set_open_state();
            return;
        }

        state_ = eChestState.kTimeRunning;

        running_time_remain_.text = string.Format("{0:0}:{1:00}:{2:00}",
                    (int)remain_time.TotalHours, remain_time.Minutes, remain_time.Seconds);

        int cut_minutes = JsonTableMgr.inst_.common_.GetAdChestTimeCut(0);
        TimeSpan cut_span = new TimeSpan(0, cut_minutes, 0);
        // The hours sign is flipped and then truncated: a 90-minute cut shows as "-1:30:00", and a
        // 30-minute cut shows as "0:30:00".
        running_ads_sub_time_.text = string.Format("{0:0}:{1:00}:{2:00}",
                    (int)-cut_span.TotalHours, cut_span.Minutes, cut_span.Seconds);

        string save_key = string.Format("Chest{0}Ads", chest_slot_id_);
        // A PlayerPrefs key per slot id, for example "Chest3Ads". The ad guide shows only while
        // that stored value is 0 or missing.
        running_ads_guide_.SetActive(0 < PlayerPrefs.GetInt(save_key, 0) ? false : true);

        // Fills the jewel cost right away, without waiting for the next timer tick.
        update_time_info();
    }

    void set_open_state()
    {
        state_ = eChestState.kComplete;

        running_group_.SetActive(false);
        open_group_.SetActive(true);
    }
}

/*
 * Drives the battle-mode chest bar: one free chest, one play-count chest, and a list of timed
 * chest slots. update_chest_info walks the chest info dictionary held by NetDataMgr and sends each
 * entry to the free, play or timed handler according to its slot id. Update refreshes the
 * countdown texts once per interval. Every open path ends in request_open_chest. Its response
 * changes the stored NetChestInfo, redraws the whole group from the dictionary, and opens the
 * result popup.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using System;


public class BattleModeChestGroup : MonoBehaviour
{
    /// <summary>
    /// Seconds between countdown refreshes. Timer texts show whole seconds, so a refresh every
    /// second is enough.
    /// </summary>
    const float CHEST_UPDATE_INTERVAL = 1.0f;
    const int STR_OPEN_ID = 17000007;

    /// <summary>
    /// Real-time moment of the next refresh. It starts at 0, so the first Update refreshes at once.
    /// </summary>
    float next_chest_update_time_ = 0;

    [SerializeField]
    List<BattleModeChestSlot> chest_uis_;
    [SerializeField]
    Image free_chest_icon_;
    [SerializeField]
    Text txt_free_chest_timer_;
    [SerializeField]
    GameObject free_disable_state_;
    [SerializeField]
    GameObject free_ads_state_;
    ChestTableData tbl_free_chest_;
    NetChestInfo net_free_chest_;

    [SerializeField]
    Image play_chest_icon_;
    [SerializeField]
    Text txt_play_chest_counter_;
    [SerializeField]
    GameObject play_disable_state_;

    ChestTableData tbl_play_chest_;
    NetChestInfo net_play_chest_;

    public BattleModeChestGroup() { }

    /// <summary>
    /// Uses realtimeSinceStartup, so the refresh rate does not follow Time.timeScale.
    /// </summary>
    void Update()
    {
        // 1.0초 마다 남은 시간 업데이트
        if(Time.realtimeSinceStartup > next_chest_update_time_)
        {
            next_chest_update_time_ = Time.realtimeSinceStartup + CHEST_UPDATE_INTERVAL;

            // 무료상자 시간 표시 업데이트
            update_free_chest_timer();

            // 시간 상자 슬롯 시간 표시 업데이트
            foreach(var chest_slot in chest_uis_)
            {
                chest_slot.update_time_info();
            }
        }
    }

    /// <summary>
    /// Slot ids decide the target. Id 1 is the free chest, id 2 is the play chest, and any other id
    /// is a timed slot. Timed slots are drawn through chest_uis_ at index id minus 3.
    /// </summary>
    public void update_chest_info()
    {
        Dictionary<int, NetChestInfo> dic_chest_info = NetDataMgr.Instance.Dic_ChestInfo_;
        ChestTableData chest_tbl = null;
        foreach (var net_info in dic_chest_info.Values)
        {
            // A chest id of 0 marks an empty slot, so no table row is looked up and null is passed
            // on.
            if (0 != net_info.chest_id_)
            {
                chest_tbl = JsonTableMgr.inst_.FindChestByID(net_info.chest_id_);
            }
            else
            {
                chest_tbl = null;
            }

            if (1 == net_info.chest_slot_id_)
            {
                // 무료 상자 세팅
                set_free_chest_info(chest_tbl, net_info);
            }
            else if (2 == net_info.chest_slot_id_)
            {
                // 실시간 보상
                set_play_chest_info(chest_tbl, net_info);
            }
            else
            {
                // 시간 상자들
                int chest_slot_index = net_info.chest_slot_id_ - 3;
                // Example: slot id 3 goes to chest_uis_[0] and slot id 5 to chest_uis_[2]. The
                // serialized list has to match this order.
                chest_uis_[chest_slot_index].set_chest(chest_tbl, net_info);
            }
        }
    }
    public void on_btn_chest_free_click()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

        // An ad-type free chest opens after a finished rewarded ad. A timer-type free chest is
        // opened only once its time has run out.
        if (NetChestInfo.TYPE_ADS_OPEN == net_free_chest_.complete_type_)
        {
            //광고 받기
            AppUtil.AppLog("Click_BotHUD_BattleMode_FreeChest_Ad");
            // When no video ad is available, a message is shown and no ad is requested.
            if (false == TORREREN_AppHelper.Instance.isVideoAdsAble)
            {
                SystemMsg.show_msg(2000029, MsgTy.kOK);
                return;
            }

            TORREREN_AppHelper.Instance.ShowRewardedAds(on_free_chest_ads_show_complete);
        }
        else if (NetChestInfo.TYPE_TIMER == net_free_chest_.complete_type_)
        {
            //그냥 요청날리기
            TimeSpan remain_time = AppUtil.GetRemainTimeSpan(net_free_chest_.open_time_);
            // Strictly below zero: a click at exactly zero remaining time does nothing. The slot
            // click below accepts zero.
            if (0 > remain_time.Ticks)
            {
                request_open_chest(net_free_chest_.chest_slot_id_, net_free_chest_.chest_id_);
            }
        }
    }
    public void on_btn_chest_play_click()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

        //just request
        if (net_play_chest_.cur_play_cnt_ >= tbl_play_chest_.OpenTime_)
        {
            request_open_chest(net_play_chest_.chest_slot_id_, net_play_chest_.chest_id_);
        }
    }
    public void on_btn_chest_slot_click(int _slot_index)
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

        BattleModeChestSlot chest_slot = chest_uis_[_slot_index];
        // The slot's chest_slot_id_ is set by BattleModeChestSlot.set_chest and is the key into
        // the same dictionary.
        NetChestInfo chest_info = NetDataMgr.Instance.Dic_ChestInfo_[chest_slot.chest_slot_id_];

        TimeSpan remain_time = AppUtil.GetRemainTimeSpan(chest_info.open_time_);
        // A timer chest whose time is up opens directly. Any other state opens the cost popup with
        // this chest's data.
        if (NetChestInfo.TYPE_TIMER == chest_info.complete_type_ && 0 >= remain_time.Ticks)
        {
            // 시간이 모두 지났을때만 오픈 가능
            AppUtil.AppLog("Click_BotHUD_BattleMode_Chest_CountDown", "Choice", "Open");
            request_open_chest(chest_info.chest_slot_id_, chest_info.chest_id_);
        }
        else
        {
            // spot up 팝업 오픈
            OutGameMgr_Temp.inst_.popup_chest_cost.open_ui(true);
            OutGameMgr_Temp.inst_.popup_chest_cost.set_open_data(chest_info);
        }
    }


    /// <summary>
    /// The chest is requested only when the ad reports it ran to completion. Otherwise a message is
    /// shown.
    /// </summary>
    void on_free_chest_ads_show_complete(bool _is_complete)
    {
        if (true == _is_complete)
        {
            // open 요청
            request_open_chest(net_free_chest_.chest_slot_id_, net_free_chest_.chest_id_);
        }
        else
        {
            SystemMsg.show_msg(2000030, MsgTy.kOK);
        }
    }
    void set_free_chest_info(ChestTableData _tbl, NetChestInfo _net_info)
    {
        tbl_free_chest_ = _tbl;
        net_free_chest_ = _net_info;

        // Timer chests show the disabled overlay until update_free_chest_timer finds the time has
        // passed. Ad chests show the ad state at once.
        if (NetChestInfo.TYPE_TIMER == _net_info.complete_type_)
        {
            free_disable_state_.SetActive(true);
            free_ads_state_.SetActive(false);
        }
        else if (NetChestInfo.TYPE_ADS_OPEN == _net_info.complete_type_)
        {
            AppUtil.AppLog("Appear_FreeChest_Ad");
            free_disable_state_.SetActive(false);
            free_ads_state_.SetActive(true);
        }

        // A grade of 1 uses index 0 of ChestGradeIcons. The sprite is swapped only when the
        // current sprite's name differs from that key.
        if(free_chest_icon_.sprite.name != Const.ChestGradeIcons[tbl_free_chest_.ChestGrade_ - 1])
        {
            free_chest_icon_.sprite = IconSprList.inst_.icon_[Const.ChestGradeIcons[tbl_free_chest_.ChestGrade_ - 1]];
        }
        update_free_chest_timer();
    }
    void update_free_chest_timer()
    {
        // Returns early when there is no free chest yet or no open time, as with ad chests.
        if (null == net_free_chest_ || string.IsNullOrEmpty(net_free_chest_.open_time_))
        {
            return;
        }

        TimeSpan remain_time = AppUtil.GetRemainTimeSpan(net_free_chest_.open_time_);
        // When the time is up, only the overlay is hidden. The timer text keeps its last value.
        if (0 > remain_time.Ticks)
        {
            free_disable_state_.SetActive(false);
        }
        else
        {
            // Hours are totals, so 1 day 2 h 5 min 3 s shows as "26:05:03".
            txt_free_chest_timer_.text = string.Format("{0:0}:{1:00}:{2:00}",
                    (int)remain_time.TotalHours, remain_time.Minutes, remain_time.Seconds);
        }
    }

    void set_play_chest_info(ChestTableData _tbl, NetChestInfo _net_info)
    {
        tbl_play_chest_ = _tbl;
        net_play_chest_ = _net_info;

        if (play_chest_icon_.sprite.name != Const.ChestGradeIcons[tbl_play_chest_.ChestGrade_ - 1])
        {
            play_chest_icon_.sprite = IconSprList.inst_.icon_[Const.ChestGradeIcons[tbl_play_chest_.ChestGrade_ - 1]];
        }

        // Once the count is reached, the localized "open" string replaces the "count/required"
        // text, for example "3/5".
        if (net_play_chest_.cur_play_cnt_ >= tbl_play_chest_.OpenTime_)
        {
            txt_play_chest_counter_.text = JsonTableMgr.inst_.get_localize_str(STR_OPEN_ID);
            play_disable_state_.SetActive(false);
        }
        else
        {
            txt_play_chest_counter_.text = string.Format("{0}/{1}",
                net_play_chest_.cur_play_cnt_, tbl_play_chest_.OpenTime_);
            play_disable_state_.SetActive(true);
        }
    }

    void request_open_chest(int _chest_slot, int _chest_id)
    {
        Dictionary<string, object> dic_struct = new Dictionary<string, object>();
        dic_struct.Add("pg", "chest_open");
        dic_struct.Add("gsn", NetDataMgr.Instance.MyGsn_);
        dic_struct.Add("slot_id", _chest_slot.ToString());
        dic_struct.Add("chest_id", _chest_id.ToString());
        // "nowYN" is always "N" from this class. All three open paths go through here.
        dic_struct.Add("nowYN", "N");

        ServerConnectMgr.Instance.WebAPI(dic_struct, on_response_open_chest);

        SystemMsg.show_wait_msg(true);
    }

    void on_response_open_chest(bool _is_success, JSONObject _resp)
    {
        SystemMsg.show_wait_msg(false);

        if (false == _is_success)
        {
            SystemMsg.show_msg(2000004
                                , () => { AppUtil.RestartApplication(); });
            return;
        }

        JSONObject data = _resp["data"];
        if ("success" != _resp["result"].str)
        {
            SystemMsg.net_error(data["code"].str, MsgTy.kOK);
            return;
        }

        // The server's slot and chest ids are used to find and update the stored chest. The
        // clicked values are not used here.
        int res_chest_id = int.Parse(data["chest_id"].str);
        int res_slot_id = int.Parse(data["slot_id"].str);
        int res_ad_state = int.Parse(data["ad"].str);

        NetChestInfo open_chest_info = NetDataMgr.Instance.Dic_ChestInfo_[res_slot_id];
        // The old chest id is saved before refresh_chest_data, because the result popup needs the
        // chest that was opened, not the one that replaces it.
        int org_chest_id = open_chest_info.chest_id_;
        open_chest_info.refresh_chest_data(res_chest_id, res_ad_state);

        // Redraws the free, play and timed slots from the updated dictionary.
        OutGameMgr_Temp.inst_.ui_battle.chest_group.update_chest_info();

        //결과 표시
        OutGameMgr_Temp.inst_.popup_chest_seq.open_ui(true);
        OutGameMgr_Temp.inst_.popup_chest_seq.set_2x_enable_chest_mode(org_chest_id, data);
    }
}

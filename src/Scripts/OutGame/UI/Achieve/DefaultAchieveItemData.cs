/*
 * Shows one achievement row and lets the player claim its reward. set_data looks up the quest row
 * for the achievement's id and step, fills in the texts, the icon and the first reward, then calls
 * update_status. update_status puts the row in one of three views: completed badge, claim button,
 * or progress bar. Clicking the claim button sends an "achievement_complete" request when the
 * count has reached the goal. The response updates the player's money, the achievement's status
 * and step, and then calls set_data again with _is_create false, so the completion tween is kept.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;


public class DefaultAchieveItemData : MonoBehaviour
{
    [SerializeField]
    Text txt_title_;
    [SerializeField]
    Text txt_desc_;
    [SerializeField]
    Text txt_count_;

    [SerializeField]
    Slider progress_bar_;

    [SerializeField]
    GameObject complete_;
    [SerializeField]
    GameObject get_reward_btn_;

    [SerializeField]
    GameObject reward_group_;
    [SerializeField]
    Text txt_reward_;
    [SerializeField]
    Image reward_icon_;
    [SerializeField]
    Image archive_icon_;

    [SerializeField]
    Button btn_;

    /// <summary>
    /// Quest row for the achievement's current id and step. It is replaced on every set_data call,
    /// so after a claim it points at the next step's row.
    /// </summary>
    QuestTableData tbl_achieve_;
    NetAchieveInfo net_achieve_;

    /// <summary>
    /// True only while update_status has left the row in the claimable view, where the goal is
    /// reached but the reward is not yet taken.
    /// </summary>
    public bool is_get_enabled
    {
        get => btn_.interactable;
    }


    public void set_data(NetAchieveInfo _net_achieve, bool _is_create = true)
    {
        gameObject.SetActive(true);

        net_achieve_ = _net_achieve;
        // The lookup uses the step as well as the id, so one achievement gives a different row,
        // goal and title for each step.
        tbl_achieve_ = JsonTableMgr.inst_.FindQuestByID(net_achieve_.achieve_id_, net_achieve_.step_);
        List<QuestRewardTableData> list_reward = JsonTableMgr.inst_.FindQuestRewardListByID(tbl_achieve_.QuestRewardID_);

        string title_str = JsonTableMgr.inst_.get_localize_str(tbl_achieve_.QuestTitle_);
        // The localized title and description are format strings: {0} gets the step number in the
        // title and the goal count in the description.
        txt_title_.text = string.Format(title_str, tbl_achieve_.QuestStep_);
        string desc_str = JsonTableMgr.inst_.get_localize_str(tbl_achieve_.QuestDescription_);
        txt_desc_.text = string.Format(desc_str, tbl_achieve_.QuestCount_);

        archive_icon_.sprite = IconSprList.inst_.icon_[tbl_achieve_.QuestIcon_];
        // Only the first reward in the list is shown. An empty list hides the whole reward group.
        if (1 <= list_reward.Count)
        {
            reward_group_.SetActive(true);
            set_reward_data(list_reward[0], txt_reward_, reward_icon_);
        }
        else
        {
            reward_group_.SetActive(false);
        }

        update_status(_is_create);
    }

    public void on_btn_get_reward_click()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.quest_complete_);

        // Repeats the claimable check from update_status, so no request is sent while the count is
        // still below the goal.
        if (net_achieve_.cur_cnt_ >= tbl_achieve_.QuestCount_)
        {
            var dic_struct = new Dictionary<string, object>();
            dic_struct.Add("pg", "achievement_complete");
            dic_struct.Add("gsn", NetDataMgr.Instance.MyGsn_);
            dic_struct.Add("id", net_achieve_.achieve_id_.ToString());

            ServerConnectMgr.Instance.WebAPI(dic_struct, on_response_achieve_complete);
            SystemMsg.show_wait_msg(true);
        }
    }

    /// <summary>
    /// Puts the completed badge at full scale and removes its tween component. update_status gives
    /// the same end state directly when a row is built already completed.
    /// </summary>
    public void on_tween_complete()
    {
        complete_.transform.localScale = Vector3.one;
        DOTweenAnimation tween = complete_.GetComponent<DOTweenAnimation>();
        Destroy(tween);
    }

    void set_reward_data(QuestRewardTableData _tbl, Text _txt_reward, Image _icon)
    {
        // 아이템 타입
        // 재화 정보
        string icon_str = "0";
        // Maps the reward's resource type to an icon key. Any other type keeps the key "0".
        if (eResType.kJewel == (eResType)_tbl.ItemType_)
            icon_str = "icon_jewel";
        else if (eResType.kGold == (eResType)_tbl.ItemType_)
            icon_str = "icon_coin";
        else if (eResType.kCash == (eResType)_tbl.ItemType_)
            icon_str = "icon_summon";

        _icon.sprite = IconSprList.inst_.icon_[icon_str];
        _txt_reward.text = _tbl.ItemCount_.ToString();
    }

    /// <summary>
    /// The order of checks matters: a COMPLETE status wins even when the count is at or over the
    /// goal. The claim button is shown only while the count has reached the goal and the status is
    /// not COMPLETE.
    /// </summary>
    void update_status(bool _is_create)
    {
        // 진행도 상태 처리
        if (NetAchieveInfo.COMPLETE == net_achieve_.status_)
        {
            // 완료 상태
            progress_bar_.gameObject.SetActive(false);
            complete_.SetActive(true);
            get_reward_btn_.SetActive(false);
            btn_.interactable = false;

            // 성공 애니메이션
            DOTweenAnimation tween = complete_.GetComponent<DOTweenAnimation>();
            if(null != tween)
            {
                // On a fresh build the tween is removed and the scale set, so an already-completed
                // row shows without animating. After a claim (_is_create false) the tween stays so
                // it can play.
                if(_is_create)
                {
                    complete_.transform.localScale = Vector3.one;
                    Destroy(tween);
                }
            }
        }
        else if (tbl_achieve_.QuestCount_ <= net_achieve_.cur_cnt_)
        {
            // 보상 받기 버튼 활성화 상태
            progress_bar_.gameObject.SetActive(false);
            complete_.SetActive(false);
            get_reward_btn_.SetActive(true);
            btn_.interactable = true;
        }
        else
        {
            // 진행도 표시 상태
            progress_bar_.gameObject.SetActive(true);
            complete_.SetActive(false);
            get_reward_btn_.SetActive(false);
            btn_.interactable = false;

            // Example: 3 done of a goal of 10 sets the slider from these two values and shows
            // "3/10".
            AppUtil.SetSliderValue(progress_bar_, net_achieve_.cur_cnt_, tbl_achieve_.QuestCount_);
            txt_count_.text = string.Format("{0}/{1}", net_achieve_.cur_cnt_, tbl_achieve_.QuestCount_);
        }
    }

    void on_response_achieve_complete(bool _is_success, JSONObject _resp)
    {
        SystemMsg.show_wait_msg(false);

        // A failed transport shows a message whose callback restarts the application.
        if (false == _is_success)
        {
            SystemMsg.show_msg(2000004, () => { AppUtil.RestartApplication(); });
            return;
        }

        JSONObject data = _resp["data"];
        if ("success" != _resp["result"].str)
        {
            SystemMsg.net_error(data["code"].str, MsgTy.kOK);
            return;
        }

        // The server returns the player's new balance for one currency type. Only gold and jewel
        // are stored locally; other types are ignored here.
        int cur_money_ty = int.Parse(data["curMoneyType"].str);
        long cur_money = long.Parse(data["curMoney"].str);
        if (eResType.kGold == (eResType)cur_money_ty)
        {
            NetDataMgr.Instance.MyUserInfo_.gold_ = cur_money;
        }
        else if (eResType.kJewel == (eResType)cur_money_ty)
        {
            NetDataMgr.Instance.MyUserInfo_.jewel_ = cur_money;
        }

        net_achieve_.status_ = int.Parse(data["status"].str);
        net_achieve_.step_ = int.Parse(data["curStep"].str);

        QuestTableData next_achieve = JsonTableMgr.inst_.FindQuestByID(net_achieve_.achieve_id_, net_achieve_.step_);
        // The pending-completion counter goes down when the new step's goal is above the current
        // count, or when the achievement is fully complete. If the current count already meets the
        // next step's goal, the achievement stays claimable and the counter is unchanged.
        if(next_achieve.QuestCount_ > net_achieve_.cur_cnt_
            || NetAchieveInfo.COMPLETE == net_achieve_.status_)
        {
            // 다음 레벨의 업적 조건에 못 미치는 경우
            NetDataMgr.Instance.MyUserInfo_.achievement_complete_cnt_ -= 1;
            OutGameMgr_Temp.inst_.ui_battle.update_quest_achieve_notify();
        }
        OutGameMgr_Temp.inst_.ui_top_hud.update_title_info();
        // Re-renders with _is_create false, so a newly completed badge keeps its tween.
        set_data(net_achieve_, false);
    }
}

/*
 * Drives one quest row in a list. set_data binds a server quest record to its table row, then
 * fills the title, description, icon and up to two reward slots. update_quest_state then picks one
 * of three looks: claimed, claimable or in progress. Claiming sends a quest_complete web request.
 * A success response writes back the returned currency, marks the quest COMPLETE, lowers the
 * user's pending-claim count and refreshes other screens. set_data must run first, since every
 * other method reads tbl_quest_ and net_quest_.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class DefaultQuestItemData : MonoBehaviour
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
    GameObject reward1_group_;

    [SerializeField]
    GameObject reward2_group_;

    [SerializeField]
    GameObject get_reward_btn_;

    [SerializeField]
    GameObject complete_;

    [SerializeField]
    Text txt_reward1_;

    [SerializeField]
    Text txt_reward2_;

    [SerializeField]
    Image reward1_icon_;

    [SerializeField]
    Image reward2_icon_;

    [SerializeField]
    Image archive_icon_;

    [SerializeField]
    Button btn_;

    /// <summary>
    /// Both are set only by set_data and stay null until it runs.
    /// </summary>
    QuestTableData      tbl_quest_;
    NetQuestInfo        net_quest_;

    public void        set_data(NetQuestInfo _net)
    {
        gameObject.SetActive(true);

        JsonTableMgr tbl_mgr = JsonTableMgr.inst_;

        net_quest_ = _net;

        tbl_quest_ = tbl_mgr.FindQuestByID(_net.quest_id_);
        // The table can list any number of rewards, but the row has only two slots.
        List<QuestRewardTableData> tbl_rewards = tbl_mgr.FindQuestRewardListByID(tbl_quest_.QuestRewardID_);

        txt_title_.text = tbl_mgr.get_localize_str(tbl_quest_.QuestTitle_);

        string str_localize = tbl_mgr.get_localize_str(tbl_quest_.QuestDescription_);
        // The localized description is a format string that gets QuestCount_ as {0}; for example,
        // a text of "Win {0} games" with a count of 5 shows "Win 5 games".
        txt_desc_.text = string.Format(str_localize, tbl_quest_.QuestCount_);

        // QuestIcon_ is used directly as a key into the shared icon dictionary.
        archive_icon_.sprite = IconSprList.inst_.icon_[tbl_quest_.QuestIcon_];

        // With zero rewards both groups are hidden, with one only the first shows, and with three
        // or more the extras are not shown.
        if (1 <= tbl_rewards.Count)
        {
            reward1_group_.SetActive(true);
            set_reward_data(tbl_rewards[0], txt_reward1_, reward1_icon_);
        }
        else
        {
            reward1_group_.SetActive(false);
        }

        if (2 <= tbl_rewards.Count)
        {
            reward2_group_.SetActive(true);
            set_reward_data(tbl_rewards[1], txt_reward2_, reward2_icon_);
        }
        else
        {
            reward2_group_.SetActive(false);
        }

        // Passing true marks a row that is being built, so a quest that is already claimed shows
        // its stamp at once with no animation.
        update_quest_state(true);
    }
    public void             update_quest_state(bool _is_create)
    {
        // COMPLETE is checked before the count, so a claimed quest whose count still meets the
        // target shows the stamp and not the claim button.
        if (net_quest_.status_ == NetQuestInfo.COMPLETE)
        {
            progress_bar_.gameObject.SetActive(false);
            complete_.SetActive(true);
            get_reward_btn_.SetActive(false);

            btn_.interactable = false;

            DOTweenAnimation tweenComp = complete_.GetComponent<DOTweenAnimation>();

            if (null != tweenComp)
            {
                // When the row is being built, the stamp is snapped to full scale and its tween
                // removed. After a live claim (false), the tween is left on the object, and
                // on_tween_complete removes it later.
                if (true == _is_create)
                {
                    complete_.transform.localScale = Vector3.one;

                    Destroy(tweenComp);
                }
            }
        }
        else if (tbl_quest_.QuestCount_ <= net_quest_.cur_cnt_)
        {
            // Claimable means the count has reached the target but the quest has not been claimed.
            // This is the only state where the button is interactable.
            progress_bar_.gameObject.SetActive(false);
            complete_.SetActive(false);
            get_reward_btn_.SetActive(true);

            btn_.interactable = true;
        }
        else
        {
            // In progress with, for example, 3 of 10 done, the slider is set from 3 and 10 and the
            // text reads "3/10".
            progress_bar_.gameObject.SetActive(true);
            complete_.SetActive(false);
            get_reward_btn_.SetActive(false);

            btn_.interactable = false;

            AppUtil.SetSliderValue(progress_bar_, net_quest_.cur_cnt_, tbl_quest_.QuestCount_);
            txt_count_.text = string.Format("{0}/{1}", net_quest_.cur_cnt_, tbl_quest_.QuestCount_);
        }
    }

    /// <summary>
    /// Reads the button state, so it is true only while the quest is claimable.
    /// </summary>
    public bool is_get_enabled
    {
        get => btn_.interactable;
    }

    public void on_btn_get_reward_click()
    {
        // The sound plays before the count guard, so it plays even when the click is ignored.
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.quest_complete_);

        if (net_quest_.cur_cnt_ < tbl_quest_.QuestCount_)
        {
            return;
        }

        // 퀘스트 완료!
        Dictionary<string, object> query = new Dictionary<string, object>();

        query.Add("pg", "quest_complete");
        query.Add("gsn", NetDataMgr.Instance.MyGsn_);
        query.Add("id", net_quest_.quest_id_.ToString());

        // The reply arrives in on_response_quest_complete. The wait message stays up until that
        // callback hides it.
        ServerConnectMgr.Instance.WebAPI(query, on_response_quest_complete);

        SystemMsg.show_wait_msg(true);
    }
    void                    on_response_quest_complete(bool _is_success, JSONObject _resp)
    {
        SystemMsg.show_wait_msg(false);

        // A failed transport shows a message whose callback restarts the app.
        if (false == _is_success)
        {
            SystemMsg.show_msg(2000004, delegate () { 
                AppUtil.RestartApplication();
            });
            return;
        }

        JSONObject data = _resp["data"];

        // The server can answer but still refuse; its error code is then read from data.
        if ("success" != _resp["result"].str)
        {
            SystemMsg.net_error(data["code"].str, MsgTy.kOK);
            return;
        }

        // 화폐량은 무조건 갱신해줘야 한다!
        int cur_money_ty = int.Parse(data["curMoneyType"].str);
        long cur_money = long.Parse(data["curMoney"].str);

        // Only gold and jewel types update a balance; any other currency type in the reply is
        // ignored.
        if (eResType.kGold == (eResType)cur_money_ty)
        {
            NetDataMgr.Instance.MyUserInfo_.gold_ = cur_money;
        }
        else if (eResType.kJewel == (eResType)cur_money_ty)
        {
            NetDataMgr.Instance.MyUserInfo_.jewel_ = cur_money;
        }


        net_quest_.status_ = NetQuestInfo.COMPLETE;

        // The local pending count is lowered before on_quest_completed and the UI refreshes below,
        // so they read the new value.
        NetDataMgr.Instance.MyUserInfo_.quest_complete_cnt_--;
        NetDataMgr.Instance.on_quest_completed();

        OutGameMgr_Temp.inst_.ui_battle.quest_achieve.update_quest_cnt();
        OutGameMgr_Temp.inst_.ui_top_hud.update_title_info(); // 타이틀의 FINISH에 건수가 표시됨.
        OutGameMgr_Temp.inst_.ui_battle.update_quest_achieve_notify();

        // false keeps the stamp's tween so the claim can animate.
        update_quest_state(false);
    }

    void                    set_reward_data(QuestRewardTableData _tbl, Text _txt_reward, Image _icon)
    {
        // If the type is not jewel, gold or cash, the key stays "0".
        string icon_res = "0";

        if (eResType.kJewel == (eResType)_tbl.ItemType_)
        {
            icon_res = "icon_jewel";
        }
        else if (eResType.kGold == (eResType)_tbl.ItemType_)
        {
            icon_res = "icon_coin";
        }
        else if (eResType.kCash == (eResType)_tbl.ItemType_)
        {
            icon_res = "icon_summon";
        }

        _icon.sprite = IconSprList.inst_.icon_[icon_res];
        _txt_reward.text = _tbl.ItemCount_.ToString();
    }

    /// <summary>
    /// Resets the stamp to full scale and removes its tween, so that later calls to
    /// update_quest_state find no tween on the stamp.
    /// </summary>
    public void on_tween_complete()
    {
        complete_.transform.localScale = Vector3.one;

        DOTweenAnimation tweenComp = complete_.GetComponent<DOTweenAnimation>();
        Destroy(tweenComp);
    }
}

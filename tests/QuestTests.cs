/*
 * Tests the quest and achievement popup. Progress comes from results posted to the server, rewards
 * are claimed through the items' buttons, and the client's user info is compared with what the
 * server reports after a refresh or a saved restart. Private fields of the popup and its list
 * items are read and set by reflection. item searches the cached list that the caller names for
 * the entry whose quest or achievement id matches. open_quests opens the popup on one tab and
 * returns once the wait message hides.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class QuestTests : TestEnv
{
    static PopupQuestAchieve open_quests(OutGameMgr_Temp _mgr, bool _achievements)
    {
        _mgr.ui_battle.on_btn_quest_achieve_click();
        PopupQuestAchieve popup = Object.FindObjectOfType<PopupQuestAchieve>();
        if (_achievements) popup.on_tab_achieve(); else popup.on_tab_quest();
        Assert.True(Engine.RunUntil(() => !SystemMsg.inst_.gameObject.activeSelf, 10f));
        return popup;
    }

    static T item<T>(PopupQuestAchieve _popup, string _list, int _id) where T : Component
    {
        // The field is read as a plain IEnumerable and then cast, so one helper serves both the
        // quest list and the achievement list.
        var items = (System.Collections.IEnumerable)typeof(PopupQuestAchieve).GetField(_list, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_popup);
        // A quest item's id comes from its net_quest_ field, and any other item is read as an
        // achievement item through net_achieve_.
        return items.Cast<T>().First(i => _id == (int)(i is DefaultQuestItemData
            ? ((NetQuestInfo)typeof(DefaultQuestItemData).GetField("net_quest_", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(i)).quest_id_
            : ((NetAchieveInfo)typeof(DefaultAchieveItemData).GetField("net_achieve_", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(i)).achieve_id_));
    }

    [Fact]
    public void a_game_counts_for_the_daily_quests_whose_reward_is_taken_once()
    {
        StartServer();
        OutGameMgr_Temp mgr = run_to_lobby();
        PopupQuestAchieve first = open_quests(mgr, false);
        // A new user starts with every daily quest at zero.
        Assert.All(NetDataMgr.Instance.Dic_QuestInfo_.Values, q => Assert.Equal(0, q.cur_cnt_));
        // the popup stays open past midnight: its countdown runs to the next one
        typeof(PopupQuestAchieve).GetField("quest_reset_time_", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(first, System.DateTime.Today);
        // Running 1.2 seconds lets the countdown update before its text is read.
        Engine.Run(1.2f);
        Assert.DoesNotContain("-", ((UnityEngine.UI.Text)typeof(PopupQuestAchieve).GetField("txt_quest_reset_limit_", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(first)).text);
        Assert.Equal(3, NetDataMgr.Instance.Dic_QuestInfo_.Count);

        // a single game (its result) counts a battle
        System.Collections.Generic.Dictionary<string, object> result = new System.Collections.Generic.Dictionary<string, object>
            { { "pg", "game_singleresult" }, { "gsn", NetDataMgr.Instance.MyGsn_ }, { "mode", 1 }, { "map_idx", 0 }, { "win", 2 }, { "mvp", "0" } };
        bool answered = false;
        // The callback stores the ok flag, so a failed request makes the wait below time out.
        ServerConnectMgr.Instance.WebAPI(result, (ok, json) => answered = ok);
        Assert.True(Engine.RunUntil(() => answered, 10f));

        PlayerPrefs.Save();
        ResetGame();
        mgr = run_to_lobby();
        // After a saved restart, the lobby reports one finished quest.
        Assert.Equal(1, NetDataMgr.Instance.MyUserInfo_.quest_complete_cnt_);
        PopupQuestAchieve popup = open_quests(mgr, false);
        Assert.Equal(1, NetDataMgr.Instance.Dic_QuestInfo_[1].cur_cnt_);
        long gold = NetDataMgr.Instance.MyUserInfo_.gold_;
        DefaultQuestItemData battles = item<DefaultQuestItemData>(popup, "cached_quest_item_", 1);
        battles.on_btn_get_reward_click();
        // The wait ends when the server's answer sets quest 1's status to 2.
        Assert.True(Engine.RunUntil(() => NetDataMgr.Instance.Dic_QuestInfo_[1].status_ == 2, 10f));
        QuestRewardTableData reward = JsonTableMgr.inst_.FindQuestRewardListByID(JsonTableMgr.inst_.FindQuestByID(1).QuestRewardID_)[0];
        // Gold rises by exactly the count of the first reward entry. For example, 500 gold and a
        // reward of 200 give 700.
        Assert.Equal(gold + reward.ItemCount_, NetDataMgr.Instance.MyUserInfo_.gold_);
        // Claiming also counts toward quest 11200001.
        Assert.Equal(1, NetDataMgr.Instance.Dic_QuestInfo_[11200001].cur_cnt_);
        // the answer updated all that the reward gave: the server's user reads the same
        long jewel = NetDataMgr.Instance.MyUserInfo_.jewel_;
        // Gold is zeroed locally before the refresh, so the new total and the unchanged jewels
        // must both come from the server.
        NetDataMgr.Instance.MyUserInfo_.gold_ = 0;
        mgr.request_refresh_lobby_data();
        Assert.True(Engine.RunUntil(() => NetDataMgr.Instance.MyUserInfo_.gold_ != 0 && !SystemMsg.inst_.gameObject.activeSelf, 10f));
        Assert.Equal(gold + reward.ItemCount_, NetDataMgr.Instance.MyUserInfo_.gold_);
        Assert.Equal(jewel, NetDataMgr.Instance.MyUserInfo_.jewel_);

        // taken already: the server refuses
        battles.on_btn_get_reward_click();
        Assert.True(Engine.RunUntil(() => Engine.DumpScreen().Contains(JsonTableMgr.inst_.get_localize_str(2000014)), 10f));
        Assert.Equal(gold + reward.ItemCount_, NetDataMgr.Instance.MyUserInfo_.gold_);
    }

    [Fact]
    public void an_achievement_steps_reward_is_given_and_the_next_step_shows()
    {
        StartServer();
        OutGameMgr_Temp mgr = run_to_lobby();
        // a third hero (by a coupon's mail) finishes the hero collector's first step
        mgr.ui_setting.open_ui(true);
        mgr.ui_setting.on_btn_coupon_input();
        PopupCouponInput coupon = mgr.ui_setting.GetComponentInChildren<PopupCouponInput>(true);
        coupon.GetComponentInChildren<UnityEngine.UI.InputField>(true).text = "WELCOME";
        coupon.on_btn_coupon_get_click();
        // The popup closes once the code is accepted.
        Assert.True(Engine.RunUntil(() => !coupon.gameObject.activeSelf, 10f));
        mgr.ui_top_hud.on_btn_profile_click();
        mgr.ui_profile.on_tab_post();
        Assert.True(Engine.RunUntil(() => NetDataMgr.Instance.Dic_PostInfo_.Count == 1 && !SystemMsg.inst_.gameObject.activeSelf, 10f));
        PostDetail detail = mgr.ui_profile.GetComponentInChildren<PostDetail>(true);
        mgr.ui_profile.GetComponentInChildren<PostWindow>(true).on_post_item_click(NetDataMgr.Instance.Dic_PostInfo_.Keys.First());
        // Receiving the mail gives the coupon's hero, and its chest opens through the sequence.
        detail.on_btn_get_item_click();
        tap_through_sequence(mgr);
        mgr.popup_chest_result.on_btn_reward_confirm();
        Assert.True(Engine.RunUntil(() => NetDataMgr.Instance.Dic_PostInfo_.Count == 0 && !detail.gameObject.activeSelf, 10f));
        mgr.ui_profile.on_btn_close();

        PopupQuestAchieve popup = open_quests(mgr, true);
        NetAchieveInfo collector = NetDataMgr.Instance.Dic_AchieveInfo_[3];
        Assert.Equal(1, collector.step_);
        // Progress equals the number of heroes owned. It is compared with the live count because
        // the chest may add another hero.
        Assert.Equal(NetDataMgr.Instance.Dic_HeroInfo_.Count, collector.cur_cnt_);   // the chest may bring a fourth hero
        long gold = NetDataMgr.Instance.MyUserInfo_.gold_;
        item<DefaultAchieveItemData>(popup, "cached_achieve_item_", 3).on_btn_get_reward_click();
        // Claiming moves the achievement from step 1 to step 2 and pays step 1's first reward
        // entry in gold.
        Assert.True(Engine.RunUntil(() => collector.step_ == 2, 10f));
        Assert.Equal(gold + JsonTableMgr.inst_.FindQuestRewardListByID(JsonTableMgr.inst_.FindQuestByID(3, 1).QuestRewardID_)[0].ItemCount_, NetDataMgr.Instance.MyUserInfo_.gold_);
        // Status is 1 only if the count already reaches step 2's target, and 0 otherwise.
        Assert.Equal(collector.cur_cnt_ >= JsonTableMgr.inst_.FindQuestByID(3, 2).QuestCount_ ? 1 : 0, collector.status_);
        // Achievement 4's count stays at zero.
        Assert.Equal(0, NetDataMgr.Instance.Dic_AchieveInfo_[4].cur_cnt_);
    }
}

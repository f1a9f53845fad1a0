/*
 * Drives the lobby's chest flow after StartServer and run_to_lobby. A locked chest clicked at slot
 * index 0 is unlocked through its cost popup and its timer is checked, then it is opened at once
 * for jewels, and gold, jewels and hero stones are compared with the result popup. With no jewels,
 * the buy-now path raises a system message that leads to the shop. A new user's chest tutorial
 * unlocks the first chest and stores its PlayerPrefs flag. Every test reads the chest's state from
 * key 3 of Dic_ChestInfo_.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ChestTests : TestEnv
{
    /// <summary>
    /// A getter rather than a cached field, so each check reads whatever entry the dictionary holds
    /// at that moment.
    /// </summary>
    static NetChestInfo slot3 { get { return NetDataMgr.Instance.Dic_ChestInfo_[3]; } }

    [Fact]
    public void a_chest_unlocked_then_opened_with_jewels_gives_its_reward_through_the_sequence()
    {
        StartServer();
        OutGameMgr_Temp mgr = run_to_lobby();
        long jewel = NetDataMgr.Instance.MyUserInfo_.jewel_;

        // a locked chest: its popup unlocks it and its slot's timer runs on the server's clock, whatever the local time zone
        System.Environment.SetEnvironmentVariable("TZ", "Asia/Seoul");
        System.TimeZoneInfo.ClearCachedData();
        try
        {
            mgr.ui_battle.chest_group.on_btn_chest_slot_click(0);
            Assert.True(mgr.popup_chest_cost.gameObject.activeSelf);
            mgr.popup_chest_cost.on_btn_unlock_click();
            Assert.True(Engine.RunUntil(() => slot3.complete_type_ == NetChestInfo.TYPE_TIMER, 10f));
            Engine.Run(1.5f);
            // The pattern accepts 2:50:00 to 2:59:59, so a remaining time shifted by the nine-hour
            // zone offset fails it.
            Assert.Matches("running_time_remain_ \"2:5\\d:\\d\\d\"", Engine.DumpScreen());
        }
        finally
        {
            System.Environment.SetEnvironmentVariable("TZ", null);
            System.TimeZoneInfo.ClearCachedData();
        }

        // opened now, for the jewels its time left costs
        mgr.ui_battle.chest_group.on_btn_chest_slot_click(0);
        mgr.popup_chest_cost.on_btn_cost_open_click();
        tap_through_sequence(mgr);

        Assert.Equal(0, slot3.chest_id_);
        var cards = mgr.popup_chest_result.GetComponentsInChildren<UnityEngine.UI.Text>().Where(t => t.name == "txt_count_").ToList();
        Assert.NotEmpty(cards);
        // The first txt_count_ card is taken as the gold card. For example, a tutorial reward of
        // 100 and a card reading 250 must leave 350 gold.
        long gold = long.Parse(cards[0].text);
        Assert.Equal(JsonTableMgr.inst_.common_.Get(0).TutoReward_Gold_ + gold, NetDataMgr.Instance.MyUserInfo_.gold_);
        Assert.True(NetDataMgr.Instance.MyUserInfo_.jewel_ < jewel);
        Assert.Contains(NetDataMgr.Instance.Dic_HeroInfo_.Values, h => h.stone_ > 0);
        mgr.popup_chest_result.on_btn_reward_confirm();
        Assert.Contains("txt_gold_ \"" + NetDataMgr.Instance.MyUserInfo_.gold_ + "\"", Engine.DumpScreen());
    }

    [Fact]
    public void opening_now_with_too_few_jewels_offers_the_shop()
    {
        StartServer();
        OutGameMgr_Temp mgr = run_to_lobby();
        // Only the client's jewel count is zeroed, so buying now can't be afforded.
        NetDataMgr.Instance.MyUserInfo_.jewel_ = 0;

        mgr.ui_battle.chest_group.on_btn_chest_slot_click(0);
        mgr.popup_chest_cost.on_btn_unlock_buy_now_click();
        Assert.True(SystemMsg.inst_.gameObject.activeSelf);
        // Message 1000005 is a format string filled in with text 15000002.
        Assert.Contains(string.Format(JsonTableMgr.inst_.get_localize_str(1000005), JsonTableMgr.inst_.get_localize_str(15000002)), Engine.DumpScreen());
        SystemMsg.inst_.on_btn_yes_or_ok_click();
        Assert.True(mgr.ui_shop.gameObject.activeSelf);
        // Turning to the shop leaves the chest locked.
        Assert.Equal(NetChestInfo.TYPE_LOCK, slot3.complete_type_);
    }

    [Fact]
    public void a_new_users_chest_tutorial_unlocks_the_first_chest_then_points_at_the_gem_battle()
    {
        StartServer();
        run_to_lobby(true);
        // A short run lets the tutorial come up before inst_ is checked.
        Engine.Run(0.2f);
        Assert.NotNull(ChestUITutorial.inst_);

        ChestUITutorial.inst_.on_btn_slot1_click();
        ChestUITutorial.inst_.on_btn_unlock_click();
        Assert.True(Engine.RunUntil(() => slot3.complete_type_ == NetChestInfo.TYPE_TIMER, 10f));
        Assert.Equal(1, PlayerPrefs.GetInt("Chest1Tutorial", 0));
        // play_mode_ui_ on screen is taken as the pointer to the gem battle named in the test.
        Assert.Contains("play_mode_ui_", Engine.DumpScreen());
    }
}

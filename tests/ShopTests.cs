using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ShopTests : TestEnv
{
    /// <summary>
    /// A property, so each check reads the user info NetDataMgr holds at that moment rather than
    /// one captured earlier.
    /// </summary>
    static NetUserInfo user { get { return NetDataMgr.Instance.MyUserInfo_; } }

    /// <summary>The lobby's shop tab opened, with its groups filled.</summary>
    static OutGameMgr_Temp open_shop()
    {
        OutGameMgr_Temp mgr = run_to_lobby();
        mgr.ui_battle.ui_buttom.on_btn_shop_click();
        Assert.True(Engine.RunUntil(() => !SystemMsg.inst_.gameObject.activeSelf, 10f));
        return mgr;
    }

    /// <summary>
    /// Passing true includes inactive children, so groups on tabs not currently showing are found
    /// too.
    /// </summary>
    static T group<T>(OutGameMgr_Temp _mgr) where T : Component { return _mgr.ui_shop.GetComponentInChildren<T>(true); }

    /// <summary>Answers yes to the question shown, then runs until the server's answer is in.</summary>
    static void yes_and_wait(System.Func<bool> _done)
    {
        // Fails early if the action did not ask for confirmation, since there would be nothing to
        // answer yes to.
        Assert.True(SystemMsg.inst_.gameObject.activeSelf);
        SystemMsg.inst_.on_btn_yes_or_ok_click();
        Assert.True(Engine.RunUntil(_done, 10f));
    }

    [Fact]
    public void a_today_hero_bought_with_gold_is_sold_out_and_the_list_refreshes_for_jewels()
    {
        StartServer();
        OutGameMgr_Temp mgr = open_shop();
        ShopTodayGroup today = group<ShopTodayGroup>(mgr);
        // The private list of today's offers is read through reflection; slot 0 is the one bought
        // below.
        var slot = ((List<ShopTodayGroup.ShopItemData>)typeof(ShopTodayGroup).GetField("shop_datas_", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(today))[0];
        long gold = user.gold_;
        int hero = slot.tbl_shop_.ItemID_;

        today.on_btn_today_item_buy(0);
        // Waits for gold to drop by exactly the price: with 1000 gold and a price of 300, it runs
        // until gold is 700.
        yes_and_wait(() => user.gold_ == gold - (long)slot.tbl_shop_.Price_);
        Assert.Equal(slot.tbl_shop_.ItemCount_, NetDataMgr.Instance.Dic_HeroInfo_[hero].stone_);
        // "Today0Bought" marks slot 0 as sold out; the refresh below must set it back to 0.
        Assert.Equal(1, PlayerPrefs.GetInt("Today0Bought"));
        Assert.Contains(JsonTableMgr.inst_.get_localize_str(15030009), Engine.DumpScreen());

        long jewel = user.jewel_;
        today.on_btn_refresh_list();
        yes_and_wait(() => user.jewel_ < jewel);
        // Shop row 28 holds the refresh price, which must be the exact jewel cost.
        Assert.Equal(jewel - (long)JsonTableMgr.inst_.FindShopDataByID(28).Price_, user.jewel_);
        Assert.Equal(0, PlayerPrefs.GetInt("Today0Bought"));
    }

    [Fact]
    public void gold_is_bought_with_jewels_and_a_shortage_names_jewels_and_leads_to_the_cash_shop()
    {
        StartServer();
        OutGameMgr_Temp mgr = open_shop();
        ShopGoldGroup gold_group = group<ShopGoldGroup>(mgr);
        // The test pairs shop row 9 with gold button index 1 for both the price and the amount.
        ShopTableData product = JsonTableMgr.inst_.FindShopDataByID(9);
        long gold = user.gold_, jewel = user.jewel_;

        gold_group.on_btn_buy_gold_click(1);
        yes_and_wait(() => user.gold_ == gold + product.ItemCount_);
        Assert.Equal(jewel - (long)product.Price_, user.jewel_);

        // Zeroing jewels locally forces the shortage; the message expected formats the jewel name,
        // string 15000002, into string 1000005.
        user.jewel_ = 0;
        gold_group.on_btn_buy_gold_click(1);
        Assert.Contains(string.Format(JsonTableMgr.inst_.get_localize_str(1000005), JsonTableMgr.inst_.get_localize_str(15000002)), Engine.DumpScreen());
        SystemMsg.inst_.on_btn_yes_or_ok_click();
        // After the shortage message is closed, gold still shows only the first purchase.
        Assert.Equal(gold + product.ItemCount_, user.gold_);
    }

    [Fact]
    public void a_chest_bought_with_jewels_opens_through_its_sequence()
    {
        StartServer();
        OutGameMgr_Temp mgr = open_shop();
        long jewel = user.jewel_;

        group<ShopChestGroup>(mgr).on_btn_chest_buy_click(0);
        mgr.popup_chest_cost.on_btn_shop_buy_click();
        tap_through_sequence(mgr);
        // This is a lower bound: jewels may not have fallen by more than row 12's price.
        Assert.True(user.jewel_ >= jewel - (long)JsonTableMgr.inst_.FindShopDataByID(12).Price_);
        Assert.True(user.gold_ > JsonTableMgr.inst_.common_.Get(0).TutoReward_Gold_);
    }

    [Fact]
    public void jewels_and_packages_go_through_the_store_which_answers_unpaid()
    {
        StartServer();
        OutGameMgr_Temp mgr = open_shop();
        long jewel = user.jewel_;

        group<ShopJewelGroup>(mgr).on_btn_jewel_buy_click(0);
        // The jewel purchase ends in message 2000005 once the store answers.
        Assert.True(Engine.RunUntil(() => SystemMsg.inst_.gameObject.activeSelf, 5f));
        Assert.Contains(JsonTableMgr.inst_.get_localize_str(2000005), Engine.DumpScreen());
        SystemMsg.inst_.on_btn_yes_or_ok_click();

        mgr.ui_shop.on_package_buy_click(1);
        Assert.True(Engine.RunUntil(() => SystemMsg.inst_.gameObject.activeSelf, 5f));
        // Neither store purchase changed the jewel balance.
        Assert.Equal(jewel, user.jewel_);
    }
}

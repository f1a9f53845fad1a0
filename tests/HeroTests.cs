/*
 * Tests the hero screens after StartServer and run_to_lobby. A tier-1 hero's stones are bought
 * from today's shop; its health upgrade costs the table's gold and stones, and the new level
 * survives a restart. A starter hero short of stones gets the shop guide and a refusal. The detail
 * popup fills its labels differently for an owned and an unowned hero. text finds a label by name,
 * and open_upgrade walks the character tab, hero selection and detail popup to the upgrade popup
 * that later calls act on.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class HeroTests : TestEnv
{
    static string text(Component _root, string _name)
    {
        // Passing true includes inactive children, so labels in hidden panels are found. First
        // throws when no label has the name, so a renamed label fails the test with an exception.
        return _root.GetComponentsInChildren<UnityEngine.UI.Text>(true).First(t => t.name == _name).text;
    }

    /// <summary>The heroes tab, the hero's detail and its upgrade popup opened.</summary>
    static PopupHeroUpgrade open_upgrade(OutGameMgr_Temp _mgr, int _hero_id)
    {
        _mgr.ui_battle.ui_buttom.on_btn_character_click();
        _mgr.ui_character.on_hero_selected(_hero_id);
        PopupHeroDetail detail = Object.FindObjectOfType<PopupHeroDetail>();
        detail.on_btn_hero_upgrade();
        // Later calls act on this popup, so the test stops here if it did not open.
        Assert.True(_mgr.ui_character.hero_upgrade_ui.is_open());
        return _mgr.ui_character.hero_upgrade_ui;
    }

    [Fact]
    public void an_upgrade_takes_gold_and_stones_and_raises_the_level_on_both_sides()
    {
        StartServer();
        OutGameMgr_Temp mgr = run_to_lobby();
        // stones for a tier-1 hero from today's shop
        mgr.ui_battle.ui_buttom.on_btn_shop_click();
        // Waits until no system message covers the shop.
        Assert.True(Engine.RunUntil(() => !SystemMsg.inst_.gameObject.activeSelf, 10f));
        ShopTodayGroup today = mgr.ui_shop.GetComponentInChildren<ShopTodayGroup>(true);
        // PlayerPrefs Today0 to Today3 hold the shop data IDs of the four today slots, and the
        // first slot whose item is a tier-1 character is picked. First throws if there is none.
        int slot = Enumerable.Range(0, 4).First(i => JsonTableMgr.inst_.FindCharacterByID(JsonTableMgr.inst_.FindShopDataByID(PlayerPrefs.GetInt("Today" + i)).ItemID_).Tier_ == 1);
        int hero_id = JsonTableMgr.inst_.FindShopDataByID(PlayerPrefs.GetInt("Today" + slot)).ItemID_;
        today.on_btn_today_item_buy(slot);
        SystemMsg.inst_.on_btn_yes_or_ok_click();
        Assert.True(Engine.RunUntil(() => NetDataMgr.Instance.Dic_HeroInfo_.ContainsKey(hero_id) && NetDataMgr.Instance.Dic_HeroInfo_[hero_id].stone_ > 0, 10f));
        NetHeroInfo hero = NetDataMgr.Instance.Dic_HeroInfo_[hero_id];
        int stones = hero.stone_;
        long gold = NetDataMgr.Instance.MyUserInfo_.gold_;
        // The cost row is keyed 1, 2, matching a tier-1 hero and the health level 2 awaited below.
        // For example, 5000 gold and an Upgrade_Gold_ of 1000 must leave 4000.
        CharacterUpgradeTableData cost = JsonTableMgr.inst_.FindCharacterUpgradeData(1, 2);

        PopupHeroUpgrade upgrade = open_upgrade(mgr, hero_id);
        // SKILL_TY_CON is the choice that must raise health_lv_.
        upgrade.on_btn_upgrade_click(PopupHeroUpgrade.SKILL_TY_CON);
        Assert.True(Engine.RunUntil(() => hero.health_lv_ == 2, 10f));
        Assert.Equal(gold - cost.Upgrade_Gold_, NetDataMgr.Instance.MyUserInfo_.gold_);
        Assert.Equal(stones - cost.Upgrade_HeroStone_, hero.stone_);
        Assert.Contains(JsonTableMgr.inst_.get_localize_str(16080026), Engine.DumpScreen());

        // the server kept it: a new start reads the same levels and money
        PlayerPrefs.Save();
        ResetGame();
        run_to_lobby();
        NetHeroInfo again = NetDataMgr.Instance.Dic_HeroInfo_[hero_id];
        // Only health rose to 2; primary and super stay at 1.
        Assert.Equal(new[] { 2, 1, 1, stones - cost.Upgrade_HeroStone_ }, new[] { again.health_lv_, again.primary_lv_, again.super_lv_, again.stone_ });
        Assert.Equal(gold - cost.Upgrade_Gold_, NetDataMgr.Instance.MyUserInfo_.gold_);
    }

    [Fact]
    public void too_few_stones_show_the_guide_to_todays_shop_and_the_server_refuses_the_upgrade()
    {
        StartServer();
        OutGameMgr_Temp mgr = run_to_lobby();
        int hero_id = JsonTableMgr.inst_.common_.Get(0).TutoReward_Char_1_;
        PopupHeroUpgrade upgrade = open_upgrade(mgr, hero_id);

        // Opens the damage info, and Single fails unless exactly one shop guide is under the
        // popup.
        upgrade.on_btn_dmg_popup_info();
        HeroUpgradeShopGuide guide = upgrade.GetComponentsInChildren<HeroUpgradeShopGuide>().Single();
        Assert.Equal(string.Format(JsonTableMgr.inst_.get_localize_str(1000005), JsonTableMgr.inst_.get_localize_str(15000003)), text(guide, "txt_guide_desc_"));

        upgrade.on_btn_upgrade_click(PopupHeroUpgrade.SKILL_TY_DMG);
        // The loading image must be gone as well, so the message checked is the refusal and not a
        // wait.
        Assert.True(Engine.RunUntil(() => SystemMsg.inst_.gameObject.activeSelf && !Engine.DumpScreen().Contains("loading_img_"), 10f));
        // The refused damage upgrade leaves primary_lv_ at 1.
        Assert.Equal(1, NetDataMgr.Instance.Dic_HeroInfo_[hero_id].primary_lv_);
        SystemMsg.inst_.on_btn_yes_or_ok_click();

        guide.on_btn_guide_click();
        Assert.True(mgr.ui_shop.gameObject.activeSelf);
    }

    [Fact]
    public void the_detail_shows_an_owned_heros_levels_and_an_unowned_heros_base_stats()
    {
        StartServer();
        OutGameMgr_Temp mgr = run_to_lobby();
        mgr.ui_battle.ui_buttom.on_btn_character_click();
        PopupHeroDetail detail;

        CharacterTableData owned = JsonTableMgr.inst_.FindCharacterByID(JsonTableMgr.inst_.common_.Get(0).TutoReward_Char_1_);
        mgr.ui_character.on_hero_selected(owned.CharacterID_);
        detail = Object.FindObjectOfType<PopupHeroDetail>();
        // The owned hero's HP is computed for level 1 and formatted with no decimals; the unowned
        // hero's HP below is the table's raw value.
        Assert.Equal(JsonTableMgr.GetMaxHp(owned, 1).ToString("0"), text(detail, "txt_hp_"));
        Assert.Equal(JsonTableMgr.inst_.get_localize_str(16090001), text(detail, "txt_grade_"));
        Assert.Equal("1", text(detail, "txt_card_level_"));

        CharacterTableData unowned = JsonTableMgr.inst_.FindCharacterByID(201021);
        // The detail object found above is reused, so selecting another hero must refill the same
        // popup.
        mgr.ui_character.on_hero_selected(unowned.CharacterID_);
        Assert.Equal(unowned.Hp_.ToString(), text(detail, "txt_hp_"));
        // An unowned hero shows "-" for trophies.
        Assert.Equal("-", text(detail, "txt_trophy_"));
        Assert.Equal(JsonTableMgr.inst_.get_localize_str(16090004), text(detail, "txt_grade_"));
    }
}

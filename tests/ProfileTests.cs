/*
 * Tests the profile, settings and mailbox flows of the lobby against the test server. Changes are
 * made through the popups' button handlers and checked in the client's user info and, after a
 * saved restart, in what the server sends back. redeem enters a coupon code and waits until the
 * coupon popup closes or a message text appears. open_posts opens the mailbox tab and returns its
 * window once the wait message hides. Coupons are how mails reach the mailbox in these tests.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ProfileTests : TestEnv
{
    static NetUserInfo user { get { return NetDataMgr.Instance.MyUserInfo_; } }

    static OutGameMgr_Temp open_profile()
    {
        OutGameMgr_Temp mgr = run_to_lobby();
        mgr.ui_top_hud.on_btn_profile_click();
        Assert.True(mgr.ui_profile.gameObject.activeSelf);
        return mgr;
    }

    /// <summary>
    /// Passing true includes inactive children, so panels not yet shown are found.
    /// </summary>
    static T find<T>(OutGameMgr_Temp _mgr) where T : Component { return _mgr.ui_profile.GetComponentInChildren<T>(true); }

    /// <summary>Redeems a coupon code from the settings' coupon popup and waits for the answer.</summary>
    static void redeem(OutGameMgr_Temp _mgr, string _code)
    {
        PopupCouponInput coupon = _mgr.ui_setting.GetComponentInChildren<PopupCouponInput>(true);
        _mgr.ui_setting.open_ui(true);
        _mgr.ui_setting.on_btn_coupon_input();
        coupon.GetComponentInChildren<InputField>(true).text = _code;
        coupon.on_btn_coupon_get_click();
        // Either ending counts: a closed popup for an accepted code, or a shown message for a
        // refused one.
        Assert.True(Engine.RunUntil(() => !coupon.gameObject.activeSelf || Engine.DumpScreen().Contains("lb_msg_ \""), 10f));
    }

    /// <summary>Opens the mailbox tab and waits for the list.</summary>
    static PostWindow open_posts(OutGameMgr_Temp _mgr)
    {
        _mgr.ui_top_hud.on_btn_profile_click();
        _mgr.ui_profile.on_tab_post();
        Assert.True(Engine.RunUntil(() => !SystemMsg.inst_.gameObject.activeSelf, 10f));
        return find<PostWindow>(_mgr);
    }

    [Fact]
    public void a_new_users_level_and_the_representative_hero_and_nickname_go_through_the_server()
    {
        StartServer();
        OutGameMgr_Temp mgr = open_profile();
        ProfileWindow profile = find<ProfileWindow>(mgr);
        // A new user has 0 exp, so the label reads 0 over the exp needed at level 1.
        Assert.Equal("0/" + JsonTableMgr.inst_.user_level_.GetNecessaryExp(1), profile.GetComponentsInChildren<Text>(true).First(t => t.name == "txt_exp_").text);

        // The second tutorial hero is used because a new user already owns it.
        int other = JsonTableMgr.inst_.common_.Get(0).TutoReward_Char_2_;
        profile.on_btn_user_rep_hero_change();
        UserIconSelectList icons = find<UserIconSelectList>(mgr);
        // Selecting and then completing sends the new representative hero to the server.
        icons.on_icon_select_changed(other);
        icons.on_icon_select_complete();
        Assert.True(Engine.RunUntil(() => user.rep_hero_ == other, 10f));

        long jewel = user.jewel_;
        profile.on_change_nick_name();
        PopupNickNameChange nick = find<PopupNickNameChange>(mgr);
        nick.GetComponentInChildren<InputField>(true).text = "Hero7";
        // OK on the nickname popup asks for confirmation, and the system message's OK sends the
        // change.
        nick.on_btn_ok();
        SystemMsg.inst_.on_btn_yes_or_ok_click();
        Assert.True(Engine.RunUntil(() => user.nick_name_ == "Hero7", 10f));
        // The change costs the price of the first nickname-change shop entry in jewels. For
        // example, 100 jewels and a price of 30 leave 70.
        Assert.Equal(jewel - (long)JsonTableMgr.inst_.FindShopDataByCategory(eShopCategory.kNickChange)[0].Price_, user.jewel_);
        Assert.Contains("txt_nick_name_ \"Hero7\"", Engine.DumpScreen());

        // kept by the server
        PlayerPrefs.Save();
        // A saved restart reads both values back from the server.
        ResetGame();
        run_to_lobby();
        Assert.Equal(new object[] { "Hero7", other }, new object[] { user.nick_name_, user.rep_hero_ });

        // too few jewels: the popup offers the shop
        mgr = open_profile();
        // Zero jewels set locally make the confirmation lead to the shop, and the nickname stays
        // Hero7.
        user.jewel_ = 0;
        find<ProfileWindow>(mgr).on_change_nick_name();
        nick = find<PopupNickNameChange>(mgr);
        nick.GetComponentInChildren<InputField>(true).text = "Hero8";
        nick.on_btn_ok();
        SystemMsg.inst_.on_btn_yes_or_ok_click();
        Assert.True(mgr.ui_shop.gameObject.activeSelf);
        Assert.Equal("Hero7", user.nick_name_);
    }

    [Fact]
    public void a_coupon_sends_its_items_to_the_mailbox_once_and_an_unknown_code_is_refused()
    {
        StartServer();
        OutGameMgr_Temp mgr = run_to_lobby();
        redeem(mgr, "WELCOME");
        PostWindow posts = open_posts(mgr);
        // Single throws unless exactly one mail arrived.
        NetPostInfo post = NetDataMgr.Instance.Dic_PostInfo_.Values.Single();
        // The WELCOME mail holds four items.
        Assert.Equal(4, post.items_.Count);

        // A code is accepted once. A second use shows one message, and an unknown code shows
        // another.
        redeem(mgr, "WELCOME");
        Assert.Contains(JsonTableMgr.inst_.get_localize_str(2000028), Engine.DumpScreen());
        SystemMsg.inst_.on_btn_yes_or_ok_click();
        redeem(mgr, "NOSUCHCODE");
        Assert.Contains(JsonTableMgr.inst_.get_localize_str(2000027), Engine.DumpScreen());
        SystemMsg.inst_.on_btn_yes_or_ok_click();
        // An empty code shows yet another message.
        redeem(mgr, "");
        Assert.Contains(JsonTableMgr.inst_.get_localize_str(10000027), Engine.DumpScreen());
    }

    [Fact]
    public void receiving_a_posts_items_gives_them_and_a_post_without_items_is_deleted()
    {
        StartServer();
        OutGameMgr_Temp mgr = run_to_lobby();
        redeem(mgr, "WELCOME");
        // HELLO adds a mail with no items, which is used as the note below.
        redeem(mgr, "HELLO");
        PostWindow posts = open_posts(mgr);
        Assert.Equal(2, NetDataMgr.Instance.Dic_PostInfo_.Count);
        NetPostInfo gift = NetDataMgr.Instance.Dic_PostInfo_.Values.First(p => p.items_.Count > 0);
        NetPostInfo note = NetDataMgr.Instance.Dic_PostInfo_.Values.First(p => p.items_.Count == 0);
        long gold = user.gold_, jewel = user.jewel_;

        posts.on_post_item_click(gift.post_seq_);
        Assert.True(Engine.RunUntil(() => gift.status_ == NetPostInfo.READ_POST, 10f));
        PostDetail detail = find<PostDetail>(mgr);
        // post_items_ is private, so reflection reaches the detail's item slots to check which of
        // them show a count.
        var items = (System.Collections.Generic.List<PostDetail.PostItem>)typeof(PostDetail).GetField("post_items_", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(detail);
        Assert.Contains(items, i => i.txt_count_.gameObject.activeInHierarchy);
        detail.on_btn_get_item_click();
        // the chest among the items opens through its sequence
        tap_through_sequence(mgr);
        // Confirming the chest result lets the receive finish, which removes the mail and closes
        // the detail.
        mgr.popup_chest_result.on_btn_reward_confirm();
        Assert.True(Engine.RunUntil(() => !NetDataMgr.Instance.Dic_PostInfo_.ContainsKey(gift.post_seq_) && !detail.gameObject.activeSelf, 10f));
        // The checks are lower bounds because the chest may add more gold, jewels or stones.
        Assert.True(user.gold_ >= gold + 1000);
        Assert.True(user.jewel_ >= jewel + 100);
        Assert.True(NetDataMgr.Instance.Dic_HeroInfo_[201003].stone_ >= 10);
        // After the receive, no slot shows a count.
        Assert.DoesNotContain(items, i => i.txt_count_.gameObject.activeInHierarchy);

        // a post without items shows none of the last one's
        posts.on_post_item_click(note.post_seq_);
        // Opening the item-less note must not show the previous mail's counts in the reused slots.
        Assert.DoesNotContain(items, i => i.txt_count_.gameObject.activeInHierarchy);
        detail.on_btn_delete_post_click();
        Assert.True(Engine.RunUntil(() => NetDataMgr.Instance.Dic_PostInfo_.Count == 0, 10f));
        // Deleting the last mail leaves the list empty and shows its message.
        Assert.Contains(JsonTableMgr.inst_.get_localize_str(8020012), Engine.DumpScreen());
    }
}

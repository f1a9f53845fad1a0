/*
 * Tests the lobby scene reached after the intro. Its user data comes from the server and equals
 * the tutorial reward values. The tab buttons and the Escape key switch the lobby's UI panels, and
 * failing lobby checks show an error message instead of going on. The error test redirects Console
 * output into a buffer for its duration, restores it in finally, and then fails if any logged text
 * contains an exception.
 */
using UnityEngine;
using Xunit;

public class LobbyTests : TestEnv
{
    [Fact]
    public void lobby_opens_with_the_servers_user_data()
    {
        StartServer();
        run_to_lobby();

        NetDataMgr net = NetDataMgr.Instance;
        CommonTableData common = JsonTableMgr.inst_.common_.Get(0);
        Assert.Equal(common.TutoReward_Gold_, net.MyUserInfo_.gold_);
        Assert.Equal(common.TutoReward_Jewel_, net.MyUserInfo_.jewel_);
        // A new user holds exactly the two tutorial reward heroes, in this order.
        Assert.Equal(new[] { common.TutoReward_Char_1_, common.TutoReward_Char_2_ }, net.Dic_HeroInfo_.Keys);
        Assert.Equal(6, net.Dic_ChestInfo_.Count);
        Assert.Equal(3, net.Dic_BattleModeInfo_.Count);

        string screen = Engine.DumpScreen();
        // The screen dump is matched in the form object name, space, quoted text.
        Assert.Contains("txt_nick_name_ \"" + net.MyUserInfo_.nick_name_ + "\"", screen);
        Assert.Contains("txt_gold_ \"" + common.TutoReward_Gold_ + "\"", screen);
        Assert.Contains("ui_battle_modes(Clone)", screen);

        // the lobby's refresh reads the user again from the server
        net.MyUserInfo_.gold_ = 0;
        OutGameMgr_Temp.inst_.request_refresh_lobby_data();
        Assert.True(Engine.RunUntil(() => net.MyUserInfo_.gold_ == common.TutoReward_Gold_ && !SystemMsg.inst_.gameObject.activeSelf, 10f));
    }

    [Fact]
    public void tabs_switch_the_lobby_ui_and_the_back_key_closes_it_then_asks_to_leave()
    {
        StartServer();
        OutGameMgr_Temp mgr = run_to_lobby();

        mgr.ui_battle.ui_buttom.on_btn_shop_click();
        Assert.True(mgr.ui_shop.gameObject.activeSelf);
        Assert.False(mgr.ui_battle.gameObject.activeSelf);
        // Opening the shop sends a request, so the test waits for the wait message to close before
        // switching tabs.
        Assert.True(Engine.RunUntil(() => !SystemMsg.inst_.gameObject.activeSelf, 10f));

        mgr.ui_shop.ui_buttom.on_btn_character_click();
        Assert.True(mgr.ui_character.gameObject.activeSelf);
        Assert.False(mgr.ui_shop.gameObject.activeSelf);
        // A short run lets the panel switch settle before the key press.
        Engine.Run(0.1f);

        // The first Escape closes the character panel and returns to the battle panel. A second
        // Escape on the battle panel opens the leave prompt.
        Input.PressKey(KeyCode.Escape);
        Engine.Run(0.1f);
        Assert.False(mgr.ui_character.gameObject.activeSelf);
        Assert.True(mgr.ui_battle.gameObject.activeSelf);

        Input.PressKey(KeyCode.Escape);
        Engine.Run(0.1f);
        Assert.True(SystemMsg.inst_.gameObject.activeSelf);
        Assert.Contains(JsonTableMgr.inst_.get_localize_str(21000006), Engine.DumpScreen());

        SystemMsg.inst_.on_btn_yes_or_ok_click();
        // OK on the leave prompt requests that the application quit.
        Assert.True(Application.IsQuitRequested);
    }

    [Fact]
    public void a_lobby_check_that_is_refused_or_unanswered_shows_its_error_and_goes_no_further()
    {
        StartServer();
        run_to_lobby();
        string gsn = NetDataMgr.Instance.MyGsn_, nick = NetDataMgr.Instance.MyUserInfo_.nick_name_;
        System.IO.TextWriter console = System.Console.Out;
        System.IO.StringWriter log = new System.IO.StringWriter();
        System.Console.SetOut(log);
        try
        {
            // a gsn that the server does not know: the first check is refused, the user kept, and OK restarts
            NetDataMgr.Instance.MyGsn_ = "999999";
            // Reloading the lobby scene starts its first check again, now with the changed gsn.
            Engine.LoadScene("OutGameTemp");
            Assert.True(Engine.RunUntil(() => Engine.DumpScreen().Contains(NetErrorCode.GetSysMsgByErrorCode(4)), 10f));
            // The short extra run gives any later step time to happen, so an unchanged nickname
            // shows that nothing went further.
            Engine.Run(0.5f);
            Assert.Equal(nick, NetDataMgr.Instance.MyUserInfo_.nick_name_);
            SystemMsg.inst_.on_btn_yes_or_ok_click();
            Assert.True(Engine.RunUntil(() => Engine.ActiveScene == "QuitScene", 5f));

            // the server gone: the first check and a refresh show the network error
            NetDataMgr.Instance.MyGsn_ = gsn;
            StartServer();
            Engine.LoadScene("OutGameTemp");
            Assert.True(Engine.RunUntil(() => Engine.DumpScreen().Contains(JsonTableMgr.inst_.get_localize_str(2000004)), 10f));
            // Hiding the first error message lets the next wait match a message shown again by the
            // refresh.
            SystemMsg.inst_.gameObject.SetActive(false);
            OutGameMgr_Temp.inst_.request_refresh_lobby_data();
            Assert.True(Engine.RunUntil(() => Engine.DumpScreen().Contains(JsonTableMgr.inst_.get_localize_str(2000004)), 10f));
        }
        finally
        {
            System.Console.SetOut(console);
        }
        // The assert runs after the console is restored, so only what the game logged is searched.
        Assert.DoesNotContain("Exception: ", log.ToString());
    }
}

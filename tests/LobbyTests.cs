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
        Assert.Equal(new[] { common.TutoReward_Char_1_, common.TutoReward_Char_2_ }, net.Dic_HeroInfo_.Keys);
        Assert.Equal(6, net.Dic_ChestInfo_.Count);
        Assert.Equal(3, net.Dic_BattleModeInfo_.Count);

        string screen = Engine.DumpScreen();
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
        Assert.True(Engine.RunUntil(() => !SystemMsg.inst_.gameObject.activeSelf, 10f));

        mgr.ui_shop.ui_buttom.on_btn_character_click();
        Assert.True(mgr.ui_character.gameObject.activeSelf);
        Assert.False(mgr.ui_shop.gameObject.activeSelf);
        Engine.Run(0.1f);

        Input.PressKey(KeyCode.Escape);
        Engine.Run(0.1f);
        Assert.False(mgr.ui_character.gameObject.activeSelf);
        Assert.True(mgr.ui_battle.gameObject.activeSelf);

        Input.PressKey(KeyCode.Escape);
        Engine.Run(0.1f);
        Assert.True(SystemMsg.inst_.gameObject.activeSelf);
        Assert.Contains(JsonTableMgr.inst_.get_localize_str(21000006), Engine.DumpScreen());

        SystemMsg.inst_.on_btn_yes_or_ok_click();
        Assert.True(Application.IsQuitRequested);
    }
}

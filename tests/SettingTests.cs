using UnityEngine;
using Xunit;

public class SettingTests : TestEnv
{
    /// <summary>The program ends (its prefs saved) and starts again, to the lobby.</summary>
    static OutGameMgr_Temp restart_program()
    {
        // The save must come before ResetGame, which nulls the self-typed singletons, so the
        // rebuilt managers read this session's choices.
        PlayerPrefs.Save();
        ResetGame();
        return run_to_lobby();
    }

    [Fact]
    public void a_toggle_turned_off_stays_off_after_a_restart()
    {
        StartServer();
        OutGameMgr_Temp mgr = run_to_lobby();
        mgr.ui_top_hud.on_btn_setting_click();
        // Sound and music are switched off while vibration is left alone, so vibration's on image
        // after the restart serves as a control.
        mgr.ui_setting.on_tgl_btn_sound();
        mgr.ui_setting.on_tgl_btn_bgm();
        Assert.True(AudioMgr.Instance.MuteSFX);

        mgr = restart_program();
        // This is checked before the settings panel opens, so the mute comes from the reloaded
        // prefs rather than from the panel.
        Assert.True(AudioMgr.Instance.MuteSFX);
        mgr.ui_top_hud.on_btn_setting_click();
        string screen = Engine.DumpScreen();
        Assert.DoesNotContain("sound_on_", screen);
        Assert.DoesNotContain("bgm_on_", screen);
        Assert.Contains("vive_on_", screen);
    }

    [Fact]
    public void a_language_picked_restarts_the_game_in_that_language()
    {
        StartServer();
        OutGameMgr_Temp mgr = run_to_lobby();
        mgr.ui_top_hud.on_btn_setting_click();
        mgr.ui_setting.on_btn_language_select();
        // The language goes in as a SystemLanguage value cast to int, the same number later
        // expected under the "Language" pref.
        mgr.ui_setting.GetComponentInChildren<PopupLanguage>().on_language_item_select((int)SystemLanguage.Korean);
        // The restart only happens once this confirmation is answered; the waits below follow it
        // through the intro and back to the lobby.
        SystemMsg.inst_.on_btn_yes_or_ok_click();

        Assert.True(Engine.RunUntil(() => Engine.ActiveScene == "IntroScene", 10f));
        Assert.True(Engine.RunUntil(() => Engine.ActiveScene == "OutGameTemp" && !SystemMsg.inst_.gameObject.activeSelf, 20f));
        Assert.Equal((int)SystemLanguage.Korean, PlayerPrefs.GetInt("Language"));
        // A Korean string for id 15000001 shows the string table was reloaded in the picked
        // language, not only the pref written.
        Assert.Equal("골드", JsonTableMgr.inst_.get_localize_str(15000001));
        Engine.Run(0.5f);
        Assert.Contains("시간", Engine.DumpScreen());
    }

    [Fact]
    public void the_review_popup_shows_at_the_configs_lobby_entry_after_a_won_game()
    {
        StartServer(ServerConfig(c => c.Replace("\"review_turn\": 4", "\"review_turn\": 2")));
        // the lobby entries counted since the program started
        typeof(OutGameMgr_Temp).GetField("game_play_cnt_", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, -1);
        run_to_lobby();
        Assert.False(Engine.DumpScreen().Contains("popup_review"));

        // the second lobby entry after a lost game: not yet
        ServerConnectMgr.Instance.LastGameWin = false;
        Engine.LoadScene("OutGameTemp");
        Assert.True(Engine.RunUntil(() => OutGameMgr_Temp.inst_.ui_battle.gameObject.activeSelf && !SystemMsg.inst_.gameObject.activeSelf, 10f));
        Engine.Run(0.2f);
        Assert.False(Engine.DumpScreen().Contains("popup_review"));

        // The third entry, after a win, must show the popup, so the turn count alone did not bring
        // it up on the lost entry.
        ServerConnectMgr.Instance.LastGameWin = true;
        Engine.LoadScene("OutGameTemp");
        Assert.True(Engine.RunUntil(() => Engine.DumpScreen().Contains("popup_review"), 10f));
        Object.FindObjectOfType<PopupReview>().on_btn_yes_click();
        Assert.NotNull(Application.LastOpenedURL);
        // Answering yes opens a URL and records the review in the "Review" pref.
        Assert.Equal(1, PlayerPrefs.GetInt("Review"));
    }
}

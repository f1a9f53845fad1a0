/*
 * Drives the intro scene against the test server and checks where it ends: the tutorial scene on a
 * first run, the lobby once the tutorial flag is set, or a system message for maintenance, a
 * required update or an unreachable server. Each test goes through run_intro, which registers an
 * empty target scene, loads the intro and stops at whichever comes first, the target scene or an
 * active message.
 */
using UnityEngine;
using Xunit;

public class IntroTests : TestEnv
{
    /// <summary>Runs the intro from IntroScene until it loads the next scene (true) or shows a message.</summary>
    static bool run_intro(string _next_scene)
    {
        Engine.RegisterScene(_next_scene, () => { });
        Engine.LoadScene("IntroScene");
        // The wait is capped at 20 seconds. A message shown before the scene switch ends the wait
        // early and makes the result false.
        Engine.RunUntil(() => Engine.ActiveScene == _next_scene || (SystemMsg.inst_ != null && SystemMsg.inst_.gameObject.activeSelf), 20f);
        return Engine.ActiveScene == _next_scene;
    }

    [Fact]
    public void intro_downloads_tables_logs_in_and_opens_the_tutorial_then_the_lobby()
    {
        StartServer();
        Assert.True(run_intro("InGameScene_TUTO"));
        // An empty default makes the NotEqual below fail when login stored no gsn.
        string gsn = PlayerPrefs.GetString("USER_GSN", string.Empty);
        Assert.NotEqual(string.Empty, gsn);
        Assert.Equal(gsn, NetDataMgr.Instance.MyGsn_);
        Assert.True(JsonTableMgr.inst_.string_local_.is_binary_load_);
        Assert.NotNull(AppUtil.LoadBinaryData(ConfigData.CONFIG_FILE_NAME));
        Assert.True(TableDataMgr.Instance.TD_CharacterInfo.ContainsKey("C_001"));

        // With TUTO set to 1 the same intro goes to the lobby scene instead of the tutorial. The
        // stored gsn must stay unchanged, so no second account is made.
        PlayerPrefs.SetInt("TUTO", 1);
        Assert.True(run_intro("OutGameTemp"));
        Assert.Equal(gsn, PlayerPrefs.GetString("USER_GSN", string.Empty));
    }

    [Fact]
    public void intro_stops_at_maintenance_and_at_a_required_update()
    {
        // The server config is edited as raw text, so the replaced substring must match the
        // config's spacing exactly or nothing changes.
        StartServer(ServerConfig(c => c.Replace("\"onoff\": \"0\"", "\"onoff\": \"1\"")));
        Assert.False(run_intro("InGameScene_TUTO"));
        Assert.Contains("Server maintenance from 2026-12-10 02:00 to 2026-12-10 04:00.", Engine.DumpScreen());

        ResetGame();
        // Pinning the app version to 1.0.0 while the server asks for 1.2.0 makes the update check
        // stop the intro.
        Application.version = "1.0.0";
        StartServer(ServerConfig(c => c.Replace("\"version\": \"1.0.0\"", "\"version\": \"1.2.0\"")));
        Assert.False(run_intro("InGameScene_TUTO"));
        Assert.Contains(JsonTableMgr.inst_.get_localize_str(2000002), Engine.DumpScreen());
    }

    [Fact]
    public void intro_shows_the_network_error_when_the_server_is_down()
    {
        // Port 9 on localhost has no game server, so the first request fails.
        System.Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:9");
        Assert.False(run_intro("InGameScene_TUTO"));
        Assert.Contains("NETWORK ERROR!", Engine.DumpScreen());

        // OK restarts the game: the quit scene clears the managers and the intro starts again
        SystemMsg.inst_.on_btn_yes_or_ok_click();
        Assert.True(Engine.RunUntil(() => Engine.ActiveScene == "QuitScene", 5f));
        Assert.True(Engine.RunUntil(() => Engine.ActiveScene == "IntroScene", 5f));
        Assert.Null(JsonTableMgr.inst_);
        Assert.Equal(0, PlayerPrefs.GetInt("RESTARTGAME", 0));
    }
}

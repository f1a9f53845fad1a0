using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// the engine and the game keep static singletons: one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from Engine.Reset, the game's singletons dropped and the Player's registry,
/// with its own empty persistent data folder; StartServer runs the stand-in server on a free port.
/// </summary>
public abstract class TestEnv : IDisposable
{
    protected readonly string data_path_;
    Process server_;

    protected TestEnv()
    {
        // A fresh folder under the temp path for each test, so saved data from one test never
        // reaches the next.
        data_path_ = Path.Combine(Path.GetTempPath(), "pha-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data_path_);
        // Sets this folder as the game's persistent data path for the test.
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", data_path_);
        ResetGame();
    }

    /// <summary>A new start of the program: the engine and the game's singletons from nothing.</summary>
    protected static void ResetGame()
    {
        Engine.Reset();
        // Every static field typed as its own declaring class is treated as a singleton and set to
        // null. Readonly and const fields are left alone because they cannot be set this way.
        foreach (Type type in typeof(JsonTableMgr).Assembly.GetTypes())
            foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (f.FieldType == type && !f.IsInitOnly && !f.IsLiteral)
                    f.SetValue(null, null);
        // The registry is filled again only after the singletons are cleared.
        GameRegistry.RegisterAll();
    }

    /// <summary>From IntroScene with the tutorials done (or, _new_user, the lobby's chest and play tutorials to come), until the lobby shows the battle modes.</summary>
    protected static OutGameMgr_Temp run_to_lobby(bool _new_user = false)
    {
        // With TUTO at 1 the intro goes on to the lobby rather than into the tutorial game.
        PlayerPrefs.SetInt("TUTO", 1);
        if (!_new_user)
        {
            PlayerPrefs.SetInt("PlayTotorial", 1);
            PlayerPrefs.SetInt("Chest1Tutorial", 1);
        }
        Engine.LoadScene("IntroScene");
        // Also waits for SystemMsg to close, so no message box lies over the lobby when it is
        // returned.
        Assert.True(Engine.RunUntil(() => Engine.ActiveScene == "OutGameTemp" && OutGameMgr_Temp.inst_ != null
            && OutGameMgr_Temp.inst_.ui_battle.gameObject.activeSelf && !SystemMsg.inst_.gameObject.activeSelf, 20f));
        return OutGameMgr_Temp.inst_;
    }

    /// <summary>From the lobby: the mode's popup, join, and the first tutorial hero.</summary>
    protected static void pick_mode_and_hero(OutGameMgr_Temp _mgr, int _mode_num)
    {
        _mgr.ui_battle.on_btn_mode_click(_mode_num);
        // Mode 0 and 1 have their own popups; any other number is taken as battle royale.
        CtrUiPan popup = _mode_num == 0 ? (CtrUiPan)UnityEngine.Object.FindObjectOfType<PopupModeSmashGrap>() : _mode_num == 1 ? (CtrUiPan)UnityEngine.Object.FindObjectOfType<PopupModeDefence>() : UnityEngine.Object.FindObjectOfType<PopupModeBattleRoyale>();
        // Called by name, so the same call works for whichever of the three popup types was found.
        popup.GetType().GetMethod("on_btn_join_game_click").Invoke(popup, null);
        UnityEngine.Object.FindObjectOfType<PopupBattleModeHeroSelect>().on_hero_selected(JsonTableMgr.inst_.common_.Get(0).TutoReward_Char_1_);
    }

    /// <summary>Taps through the chest open sequence until the result popup shows.</summary>
    protected static void tap_through_sequence(OutGameMgr_Temp _mgr)
    {
        Assert.True(Engine.RunUntil(() =>
        {
            // Taps only while the sequence is showing, and checks again on every frame until the
            // result popup appears.
            if (_mgr.popup_chest_seq.gameObject.activeSelf)
                _mgr.popup_chest_seq.on_tab_next_click();
            return _mgr.popup_chest_result.gameObject.activeSelf;
        }, 20f));
    }

    public static string RepoRoot
    {
        get
        {
            string dir = AppContext.BaseDirectory;
            // Walks up from the test binaries until it reaches the folder holding the solution
            // file.
            while (!File.Exists(Path.Combine(dir, "PocketHeroesArena.sln")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }
    }

    /// <summary>Starts the stand-in server (with these config values, if given) and points the game at it.</summary>
    protected void StartServer(string _config_json = null)
    {
        // A second call replaces a server that is still running.
        if (server_ != null && !server_.HasExited)
            server_.Kill();
        ProcessStartInfo info = new ProcessStartInfo("node", Path.Combine(RepoRoot, "stubs", "server", "server.js"))
        {
            RedirectStandardOutput = true,
            UseShellExecute = false,
        };
        // Port 0 leaves the choice of a free port to the OS.
        info.Environment["PORT"] = "0";
        if (_config_json != null)
        {
            string config = Path.Combine(data_path_, "server-config.json");
            File.WriteAllText(config, _config_json);
            info.Environment["CONFIG_FILE"] = config;
        }
        server_ = Process.Start(info);
        string line = server_.StandardOutput.ReadLine();
        string url = line.Substring(line.IndexOf("http://"));
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
        // A local copy, so the reader keeps this process even after server_ is replaced.
        Process server = server_;
        // Drains the rest of the output so the server does not stall on a full pipe.
        System.Threading.Tasks.Task.Run(() => server.StandardOutput.ReadToEnd());
    }

    /// <summary>The stand-in server's config.json with these values replaced.</summary>
    protected static string ServerConfig(Func<string, string> _change)
    {
        // _change gets the whole file text and returns the new text, for example through a string
        // Replace.
        return _change(File.ReadAllText(Path.Combine(RepoRoot, "stubs", "server", "config.json")));
    }

    public virtual void Dispose()
    {
        if (server_ != null && !server_.HasExited)
            server_.Kill();
        // Cleared so the next test cannot reach a server that has been killed.
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
        Engine.Reset();
        // An IOException from a folder still in use is ignored.
        try { Directory.Delete(data_path_, true); } catch (IOException) { }
    }
}

/*
 * These tests drive the first-run tutorial. From IntroScene with no tutorial pref, the game enters
 * InGameScene_TUTO. The test holds input axes, clicks the enemy's screen position and presses the
 * tutorial buttons, checking the private Step_Tuto counter at each stage. It follows the reward
 * and the nickname popup, which turns down an empty name and accepts a real one. It also covers
 * the skip path, which asks for a nickname, and a replay from the settings, which sets TUTO to 2
 * and returns home on skip.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TutorialTests : TestEnv
{
    /// <summary>
    /// Read through reflection on each call, so RunUntil conditions see the step as it changes.
    /// </summary>
    static int step(InGameMgr_TUTO _game) { return (int)typeof(InGameMgr_TUTO).GetField("Step_Tuto", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_game); }
    static GameObject nick_popup(InGameMgr_TUTO _game) { return (GameObject)typeof(InGameMgr_TUTO).GetField("Pan_NickChange", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_game); }

    /// <summary>A first start: from the intro into the tutorial game, at its first step.</summary>
    static InGameMgr_TUTO start_tutorial()
    {
        // Unlike run_to_lobby, this sets no TUTO pref, so the intro leads into the tutorial scene.
        Engine.LoadScene("IntroScene");
        Assert.True(Engine.RunUntil(() => Engine.ActiveScene == "InGameScene_TUTO" && InGameMgr.Instance != null && step((InGameMgr_TUTO)InGameMgr.Instance) == 1, 30f));
        return (InGameMgr_TUTO)InGameMgr.Instance;
    }

    /// <summary>Clicks at the enemy's place on the screen (a shot, or the skill when it is armed).</summary>
    static void click_enemy(InGameMgr _game)
    {
        // With no enemy left, the click lands on the world point five units up, so the loop keeps
        // running after the enemy's death.
        Input.Click(Camera.main.WorldToScreenPoint(_game.List_Enemy.Count > 0 ? _game.List_Enemy[0].transform.position : Vector3.up * 5f));
        Engine.Run(0.1f);
    }

    [Fact]
    public void the_first_run_plays_the_tutorial_to_its_reward_and_the_nickname_then_the_lobby()
    {
        StartServer();
        InGameMgr_TUTO game = start_tutorial();
        Ctr_Chr enemy = game.List_Enemy[0];
        // The tutorial enemy's max HP is expected to be 1200.
        Assert.Equal(1200f, enemy.MaxHp);

        // move to the marked spot, then into the grass
        Input.HoldAxis("Vertical", 1f);
        Assert.True(Engine.RunUntil(() => step(game) == 2, 20f));
        // The forward axis stays held through step 2's panel being closed, so the hero goes on
        // into the grass for step 3.
        Engine.Run(0.6f);
        game.BtnClick_CloseTutoPan();
        Assert.True(Engine.RunUntil(() => step(game) == 3, 20f));
        // The axis is released only once step 3 is reached.
        Input.HoldAxis("Vertical", 0f);
        Engine.Run(0.3f);
        game.BtnClick_CloseTutoPan();
        // attack until the enemy is hurt and the skill is full
        Assert.True(Engine.RunUntil(() => { click_enemy(game); return step(game) == 4; }, 30f));
        game.BtnClick_TutoSkill();
        // TUTO is already 1 once the skill is used, before the game has ended.
        Assert.Equal(1, PlayerPrefs.GetInt("TUTO"));
        // finish the enemy: its death ends the game with the tutorial's rewards
        Assert.True(Engine.RunUntil(() => { click_enemy(game); return game.GameResultJson != null; }, 40f));
        // The result's winGold must equal the common table's tutorial gold reward as text.
        Assert.Equal(JsonTableMgr.inst_.common_.Get(0).TutoReward_Gold_.ToString(), game.GameResultJson.GetField("winGold").str);

        game.BtnClick_TutoReward();
        Assert.True(Engine.RunUntil(() => Engine.DumpScreen().Contains("Obj_BtnHome"), 20f));
        game.BtnClick_TutoRewardEnd();
        PopupNickNameChange popup = nick_popup(game).GetComponent<PopupNickNameChange>();
        // An empty name must be turned down with message 6010001, which is closed before the
        // retry.
        popup.GetComponentInChildren<InputField>(true).text = string.Empty;
        popup.on_btn_ok();
        Assert.Contains(JsonTableMgr.inst_.get_localize_str(6010001), Engine.DumpScreen());
        SystemMsg.inst_.on_btn_yes_or_ok_click();

        popup.GetComponentInChildren<InputField>(true).text = "Rookie";
        popup.on_btn_ok();
        // The lobby wait also requires the nickname field to show "Rookie", so the name went
        // through to the user data.
        Assert.True(Engine.RunUntil(() => Engine.ActiveScene == "OutGameTemp" && OutGameMgr_Temp.inst_ != null && !SystemMsg.inst_.gameObject.activeSelf
            && Engine.DumpScreen().Contains("txt_nick_name_ \"Rookie\""), 20f));
        Assert.Equal(1, PlayerPrefs.GetInt("TUTO"));
    }

    [Fact]
    public void a_skip_asks_for_the_nickname_and_a_replay_from_the_settings_returns_home_at_once()
    {
        StartServer();
        InGameMgr_TUTO game = start_tutorial();
        game.BtnClick_TutoSkip();
        Assert.True(nick_popup(game).activeSelf);
        // A skip sets both TUTO and TUTOSKIPNICK to 1; accepting a nickname clears TUTOSKIPNICK
        // back to 0.
        Assert.Equal(new[] { 1, 1 }, new[] { PlayerPrefs.GetInt("TUTO"), PlayerPrefs.GetInt("TUTOSKIPNICK") });
        PopupNickNameChange popup = nick_popup(game).GetComponent<PopupNickNameChange>();
        popup.GetComponentInChildren<InputField>(true).text = "Skipper";
        popup.on_btn_ok();
        Assert.True(Engine.RunUntil(() => Engine.ActiveScene == "OutGameTemp" && OutGameMgr_Temp.inst_ != null && !SystemMsg.inst_.gameObject.activeSelf, 20f));
        Assert.Equal(0, PlayerPrefs.GetInt("TUTOSKIPNICK"));

        // the settings' replay: TUTO 2, and a skip goes home without a nickname
        OutGameMgr_Temp.inst_.ui_setting.on_btn_tutorial_replay();
        Assert.True(Engine.RunUntil(() => Engine.ActiveScene == "InGameScene_TUTO" && InGameMgr.Instance != null && step((InGameMgr_TUTO)InGameMgr.Instance) == 1, 20f));
        game = (InGameMgr_TUTO)InGameMgr.Instance;
        game.BtnClick_TutoSkip();
        // On a replay the skip shows no nickname popup and goes straight home.
        Assert.False(nick_popup(game).activeSelf);
        Assert.True(Engine.RunUntil(() => Engine.ActiveScene == "OutGameTemp", 10f));
        Assert.Equal(2, PlayerPrefs.GetInt("TUTO"));
    }
}

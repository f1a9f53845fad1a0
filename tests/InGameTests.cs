/*
 * Plays the three in-game modes from the lobby after StartServer. play_single picks a mode and
 * hero, waits for the scene and InGameMgr, shortens the match through the private SetGameTime
 * field, then waits for the clock to start. to_result_and_home waits for the result JSON, taps
 * reward and home, and waits for the lobby with no system message showing. field reads private
 * fields by name, so panels and labels that InGameMgr doesn't expose can be checked. The tests
 * then drive input, damage or result values and check shots, hit points, ranks, points and
 * rewards.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class InGameTests : TestEnv
{
    /// <summary>
    /// Indexed by the mode number given to play_single: 0 for the gem battle, 1 for team defence
    /// and 2 for battle royale, as the tests use them.
    /// </summary>
    static readonly string[] SCENES = { "InGameScene_TJB", "InGameScene_TDB", "InGameScene_BR" };

    static object field(object _owner, string _name)
    {
        // Walks up the base types with DeclaredOnly, because GetField with NonPublic doesn't
        // return private fields declared in a base class. It gives null when no class has the
        // name, and a null owner throws.
        for (System.Type t = _owner.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(_name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (f != null) return f.GetValue(_owner);
        }
        return null;
    }

    /// <summary>From the lobby: a mode's popup, join, the first tutorial hero; the game loads (with a short game time) and starts,
    /// the player, who held still, unhurt by the others during the load.</summary>
    static InGameMgr play_single(int _mode_num, float _game_time)
    {
        pick_mode_and_hero(run_to_lobby(), _mode_num);
        Assert.True(Engine.RunUntil(() => Engine.ActiveScene == SCENES[_mode_num] && InGameMgr.Instance != null, 15f));
        // Set while the game is still loading, before the clock check below passes.
        typeof(InGameMgr).GetField("SetGameTime", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(InGameMgr.Instance, _game_time);
        Assert.True(Engine.RunUntil(() => InGameMgr.Instance.LeftgameTime > 0f, 15f));
        Ctr_Chr player = InGameMgr.Instance.Chr_Player;
        // The player held still during the load, so full hit points show no one hurt them.
        Assert.Equal(player.MaxHp, player.leftHp);
        return InGameMgr.Instance;
    }

    /// <summary>Plays on to the result, taps the reward and home, back to the lobby.</summary>
    static void to_result_and_home(InGameMgr _game)
    {
        Assert.True(Engine.RunUntil(() => _game.GameResultJson != null, 60f));
        _game.BtnClickReward();
        // Reward panel's home button, reached through two private fields.
        GameObject home = (GameObject)field(field(_game, "CtrReward"), "Obj_BtnHome");
        Assert.True(Engine.RunUntil(() => home.activeInHierarchy, 20f));
        _game.BtnClickHome();
        // The lobby counts as back only once its battle tab shows and no system message covers it.
        Assert.True(Engine.RunUntil(() => Engine.ActiveScene == "OutGameTemp" && OutGameMgr_Temp.inst_ != null && OutGameMgr_Temp.inst_.ui_battle.gameObject.activeSelf && !SystemMsg.inst_.gameObject.activeSelf, 20f));
    }

    [Fact]
    public void the_gem_battle_plays_with_the_player_and_bots_to_its_rewards_in_the_lobby()
    {
        StartServer();
        InGameMgr game = play_single(0, 12f);
        Ctr_Chr player = game.Chr_Player;
        // A million hit points keep the bots' fire from ending the run.
        player.SetCustomHp(1e6f, false);
        Vector3 start = player.transform.position;

        // the desktop player moves with the axes and shoots with the mouse
        Input.HoldAxis("Vertical", 1f);
        Engine.Run(0.5f);
        Input.HoldAxis("Vertical", 0f);
        // Holding Vertical at 1 for half a second must carry the player more than 0.5 units up.
        Assert.True(player.transform.position.y > start.y + 0.5f);
        Camera cam = Camera.main;
        // The point three units above the player is converted to screen coordinates; the button
        // goes down this frame and up the next.
        Input.Click(cam.WorldToScreenPoint(player.transform.position + new Vector3(0f, 3f, 0f)));
        Engine.Run(0.2f);
        // A single click must fire exactly one shot.
        Assert.Equal(1, player.Cnt_Total_FireShot);
        // the bots move and shoot
        Engine.Run(3f);
        Assert.Contains(game.List_Enemy, bot => bot.Cnt_Total_FireShot > 0);
        // Twenty gems for the player's side; in the last test one call adds one point, so the
        // player's team ends ahead.
        for (int i = 0; i < 20; ++i)
            player.GetJam(-1);

        // the won game shows the win text alone
        Assert.True(Engine.RunUntil(() => game.GameResultJson != null, 60f));
        Ctr_ResultTeam teams = Object.FindObjectOfType<Ctr_ResultTeam>();
        Assert.True(Engine.RunUntil(() => ((GameObject)field(teams, "Pan_TextWin")).activeInHierarchy, 5f));
        Assert.False(((GameObject)field(teams, "Pan_TextLose")).activeInHierarchy || ((GameObject)field(teams, "Pan_TextDraw")).activeInHierarchy);
        long gold = NetDataMgr.Instance.MyUserInfo_.gold_;
        to_result_and_home(game);
        // The result stays on this game object after the return to the lobby.
        JSONObject result = game.GameResultJson;
        // the hero played gets the game's trophies too
        Assert.Equal(int.Parse(result.GetField("trophy").str), NetDataMgr.Instance.Dic_HeroInfo_[player.DataChrInfo.chrInfo.CharacterID_].trophy_);
        Assert.Equal(int.Parse(result.GetField("accExp").str), NetDataMgr.Instance.MyUserInfo_.total_exp_);
        // Result values arrive as strings and are parsed. Gold must rise by their sum; for
        // example, winGold 1000, mvpGold 20 and boosterGold 10 add 1030.
        Assert.Equal(gold + int.Parse(result.GetField("winGold").str) + int.Parse(result.GetField("mvpGold").str) + int.Parse(result.GetField("boosterGold").str),
            NetDataMgr.Instance.MyUserInfo_.gold_);
    }

    [Fact]
    public void team_defence_plays_with_towers_and_turrets_to_its_result()
    {
        StartServer();
        InGameMgr_TDB game = (InGameMgr_TDB)play_single(1, 12f);
        // Two turrets with data must stand on the player's side.
        Assert.Equal(2, game.List_Alliance.Count(c => c.NowChrType == Ctr_Chr.ChrType.Turret && c.DataChrInfo != null));
        Assert.Contains(game.List_HitAbleChest, chest => chest == game.TowerEnemy);

        // the others hold still: a shot of the player beside the enemy tower hits it once, its spent bullet out of play
        Ctr_Chr player = game.Chr_Player;
        // Automatic targeting is turned off for everyone, so only the player's shot can change the
        // tower's hit points.
        foreach (Ctr_Chr chr in game.List_Alliance.Concat(game.List_Enemy))
            chr.AutoTargeting = false;
        player.SetCustomHp(1e6f, false);
        // The player stands four units to the right of the enemy tower.
        player.transform.position = game.TowerEnemy.transform.position + new Vector3(4f, 0f, 0f);
        Engine.Run(1f);
        float hp = game.TowerEnemy.leftHp;
        Input.Click(Camera.main.WorldToScreenPoint(game.TowerEnemy.transform.position));
        Engine.Run(3f);
        // Exactly one bullet's damage; for example, 1000 hit points and a BulletDamage_ of 50 must
        // leave 950.
        Assert.Equal(hp - player.DataChrInfo.bulletInfo.BulletDamage_, game.TowerEnemy.leftHp);

        // the tower falls once, though another shot reaches it before it opens
        float cam_y = game.FollowCam.Offset.y;
        // Damage equal to its remaining hit points, then 100 more. The camera offset's y must then
        // have moved by exactly 1.
        game.TowerEnemy.UpdateHitDamage(game.TowerEnemy.leftHp);
        game.TowerEnemy.UpdateHitDamage(100f);
        Engine.Run(0.1f);
        Assert.Equal(1f, Mathf.Abs(game.FollowCam.Offset.y - cam_y));

        // the result brings a grade-1 chest and the exp of the table's last level: the chest shows, the exp counts to its end
        Assert.True(Engine.RunUntil(() => game.GameResultJson != null, 60f));
        System.Collections.Generic.List<UserLevelTableData> levels = JsonTableMgr.inst_.user_level_.tables_;
        // The player is put on the table's last level with exp 500 short of its total.
        NetDataMgr.Instance.MyUserInfo_.level_ = levels.Count - 1;
        NetDataMgr.Instance.MyUserInfo_.total_exp_ = levels[levels.Count - 1].AccumulateExp_ - 500;
        // The result claims 100 past that total, so the shown gain is (A + 100) − (A − 500) = 600;
        // for example, A = 50000 gives 50100 − 49500.
        game.GameResultJson.GetField("accExp").str = (levels[levels.Count - 1].AccumulateExp_ + 100).ToString();
        game.GameResultJson.GetField("chestReceive").str = "1";
        // These values, like all in the result, are written as strings.
        game.GameResultJson.GetField("chestGrade").str = "1";
        game.BtnClickReward();
        Engine.Run(0.1f);
        object reward = field(game, "CtrReward");
        Assert.True(Engine.RunUntil(() => ((GameObject)field(reward, "Obj_BtnHome")).activeInHierarchy, 20f));
        Assert.True(((GameObject)field(reward, "Pan_RewardChest")).activeSelf);
        Assert.Equal("+600", ((UnityEngine.UI.Text)field(reward, "lbl_getExp")).text);
        to_result_and_home(game);
        Assert.True(NetDataMgr.Instance.MyUserInfo_.total_exp_ > 0);
    }

    [Fact]
    public void battle_royale_ranks_the_player_by_those_left_and_the_poison_closes()
    {
        StartServer();
        InGameMgr game = play_single(2, 20f);
        game.Chr_Player.SetCustomHp(1e6f, false);
        Engine.Run(1f);
        // all but two of the others fall: the player, dying then, ranks No. 3, in the reward table's middle row
        foreach (Ctr_Chr bot in game.List_Enemy.Where(c => c.NowState != Ctr_Chr.ChrState.dead).Skip(2).ToList())
            bot.HitDamage(1e7f, game.Chr_Player, true);
        int alive = game.List_Enemy.Count(c => c.NowState != Ctr_Chr.ChrState.dead);
        Assert.NotEqual(Ctr_Chr.ChrState.dead, game.Chr_Player.NowState);
        game.Chr_Player.HitDamage(1e7f, game.List_Enemy[0], false);
        Assert.Equal(Ctr_Chr.ChrState.dead, game.Chr_Player.NowState);
        // The rank is those left plus one; two bots alive give "No. 3".
        Assert.Equal("No. " + (alive + 1), ((UnityEngine.UI.Text)field(game, "lbl_resultRank")).text);
        // Some poison object must turn active within 15 seconds.
        Assert.True(Engine.RunUntil(() => ((System.Collections.Generic.List<GameObject>)field(game, "List_Poison")).Any(p => p.activeSelf), 15f));
        to_result_and_home(game);
        Assert.Equal("0", game.GameResultJson.GetField("trophy").str);
    }

    [Fact]
    public void a_hit_lowers_hp_a_death_counts_the_kill_and_respawns_and_a_gem_counts_for_the_team()
    {
        StartServer();
        // A 60-second match, so neither the respawn nor the points race the clock.
        InGameMgr_TJB game = (InGameMgr_TJB)play_single(0, 60f);
        Ctr_Chr player = game.Chr_Player, bot = game.List_Enemy.First(c => c.NowState != Ctr_Chr.ChrState.dead);
        // A million hit points make the 100 damage below exact and keep the bot alive through it.
        bot.SetCustomHp(1e6f, false);
        float hp = bot.leftHp;

        bot.HitDamage(100f, player, true);
        Assert.Equal(hp - 100f, bot.leftHp);
        // 1e7 damage exceeds the million, so the bot dies.
        bot.HitDamage(1e7f, player, true);
        Assert.Equal(Ctr_Chr.ChrState.dead, bot.NowState);
        Assert.Equal(1, player.Cnt_Total_Kill);
        Assert.Equal(1, bot.Cnt_Total_Death);
        // The bot must respawn within eight seconds with at least 99% of its hit points.
        Assert.True(Engine.RunUntil(() => bot.NowState != Ctr_Chr.ChrState.dead, 8f));
        Assert.True(bot.leftHp > bot.MaxHp * 0.99f);

        int alliance = game.Point_Alliance, enemy = game.Point_Enemy;
        // One gem gives one point to the player's side, and two gems from an enemy give two to the
        // enemy side.
        player.GetJam(-1);
        Assert.Equal(alliance + 1, game.Point_Alliance);
        game.List_Enemy[1].GetJam(-1);
        game.List_Enemy[1].GetJam(-1);
        Assert.Equal(enemy + 2, game.Point_Enemy);
    }
}

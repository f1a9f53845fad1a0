/*
 * Tests matchmaking from the lobby. Picking a mode and hero opens the match panel and ends in the
 * mode's in-game scene, which is registered as an empty scene. ServerConnectMgr's shared instance
 * holds the room state checked afterwards: user gsn, room users and their info, room id and map
 * index. second_player opens a separate Socket.IO connection to the same socket server, sends
 * MATCH_REQUEST once it opens, and records the MATCH_INFO and MATCH_TIMEOUT events it receives, so
 * one test can make a two-player match.
 */
using System.Collections.Generic;
using System.Linq;
using SocketIO;
using UnityEngine;
using Xunit;

public class MatchTests : TestEnv
{
    static ServerConnectMgr room { get { return ServerConnectMgr.Instance; } }

    /// <summary>A second player's socket, queued for a match on the channel.</summary>
    static List<SocketIOEvent> second_player(string _gsn, int _channel, int _char_id)
    {
        List<SocketIOEvent> got = new List<SocketIOEvent>();
        SocketIOComponent socket = new GameObject("second_player").AddComponent<SocketIOComponent>();
        socket.url = string.Format("http://{0}:{1}", room.SocketServerIP, room.SocketServerPort);
        foreach (string ev in new[] { "MATCH_INFO", "MATCH_TIMEOUT" })
            socket.On(ev, got.Add);
        socket.On("open", e =>
        {
            JSONObject req = new JSONObject();
            req.AddField("gsn", _gsn);
            req.AddField("channelno", _channel);
            req.AddField("char_selection", _char_id);
            socket.Emit("MATCH_REQUEST", req);
        });
        socket.Connect();
        // The list is returned empty and only fills once the engine runs.
        return got;
    }

    [Fact]
    public void a_level_one_user_gets_a_single_gem_battle_with_its_hero_and_a_map()
    {
        StartServer();
        OutGameMgr_Temp mgr = run_to_lobby();
        Engine.RegisterScene("InGameScene_TJB", () => { });

        pick_mode_and_hero(mgr, 0);
        Assert.True(mgr.Ctr_BattleMatch.gameObject.activeSelf);
        Assert.True(Engine.RunUntil(() => Engine.ActiveScene == "InGameScene_TJB", 10f));
        // A level-one user's game is single-player: no own gsn is set, and the only room user is
        // keyed Player.
        Assert.Equal(string.Empty, room.UserGsn);
        ServerConnectMgr.RoomUserInfo player = room.Dic_RoomUserInfo["Player"];
        Assert.Equal(new object[] { "C_001", 1, NetDataMgr.Instance.MyUserInfo_.nick_name_ }, new object[] { player.chr, player.lv_hp, player.nick });
        // The map index is chosen by the game, and any value from 0 to 2 passes.
        Assert.InRange(room.NowMapIdx, 0, 2);
    }

    [Fact]
    public void battle_royale_takes_its_entry_fee_and_a_short_purse_is_offered_the_shop()
    {
        StartServer();
        OutGameMgr_Temp mgr = run_to_lobby();
        Engine.RegisterScene("InGameScene_BR", () => { });
        BattleModeTableData br = JsonTableMgr.inst_.FindBattleModeByID((int)eBATTLE_MODE.kBattleRoyal);
        // Gold is read before the match so that the fee can be checked after a restart.
        long gold = NetDataMgr.Instance.MyUserInfo_.gold_;

        pick_mode_and_hero(mgr, 2);
        Assert.True(Engine.RunUntil(() => Engine.ActiveScene == "InGameScene_BR", 10f));
        PlayerPrefs.Save();
        // A saved restart reads gold back from the server, so the fee was charged there. For
        // example, 1000 gold and a fee of 100 leave 900.
        ResetGame();
        mgr = run_to_lobby();
        Assert.Equal(gold - br.EntryFee_, NetDataMgr.Instance.MyUserInfo_.gold_);

        // One gold short of the fee makes the join button show the shortage message instead of
        // matching.
        NetDataMgr.Instance.MyUserInfo_.gold_ = br.EntryFee_ - 1;
        mgr.ui_battle.on_btn_mode_click(2);
        Object.FindObjectOfType<PopupModeBattleRoyale>().on_btn_join_game_click();
        Assert.Contains(string.Format(JsonTableMgr.inst_.get_localize_str(1000005), JsonTableMgr.inst_.get_localize_str(15000001)), Engine.DumpScreen());
        // OK on that message opens the shop, and the match panel stays closed.
        SystemMsg.inst_.on_btn_yes_or_ok_click();
        Assert.True(mgr.ui_shop.gameObject.activeSelf);
        Assert.False(mgr.Ctr_BattleMatch.gameObject.activeSelf);
    }

    [Fact]
    public void two_players_queued_on_a_channel_are_matched_into_one_room()
    {
        StartServer();
        OutGameMgr_Temp mgr = run_to_lobby();
        Engine.RegisterScene("InGameScene_TDB", () => { });
        // Raising the level to the multi-match threshold sends the player into the shared queue
        // instead of a single game.
        NetDataMgr.Instance.MyUserInfo_.level_ = JsonTableMgr.inst_.common_.GetMultiMatch_Level(0);

        pick_mode_and_hero(mgr, 1);
        Assert.Contains("lbl_modeName \"Team Defence\"", Engine.DumpScreen());
        // The second player queues on the Team Defence channel, the mode picked with index 1, so
        // the server can pair the two.
        List<SocketIOEvent> other = second_player("200002", (int)CtrUi_Battle.GameMode.TeamDefense, 201002);
        Assert.True(Engine.RunUntil(() => Engine.ActiveScene == "InGameScene_TDB", 10f));

        Assert.Equal(NetDataMgr.Instance.MyGsn_, room.UserGsn);
        // Sorting makes the comparison independent of the order in which the server listed the
        // users.
        Assert.Equal(new[] { "200002", NetDataMgr.Instance.MyGsn_ }, room.List_RoomUserGsn.OrderByDescending(g => g));
        Assert.Equal("C_002", room.Dic_RoomUserInfo["200002"].chr);
        Assert.True(Engine.RunUntil(() => other.Count > 0, 5f));
        Assert.Equal("MATCH_INFO", other[0].name);
        // The second player was sent the same room id.
        Assert.Equal(room.NowRoomID, other[0].data.GetField("roomid").str);
    }

    [Fact]
    public void a_player_left_alone_times_out_into_a_single_game_and_a_cancel_ends_the_match()
    {
        StartServer();
        OutGameMgr_Temp mgr = run_to_lobby();
        Engine.RegisterScene("InGameScene_TJB", () => { });
        NetDataMgr.Instance.MyUserInfo_.level_ = JsonTableMgr.inst_.common_.GetMultiMatch_Level(0);

        pick_mode_and_hero(mgr, 0);
        // The test waits for the socket login, lets the queue run 1.5 seconds, and then cancels.
        Assert.True(Engine.RunUntil(() => room.isLoginSIO, 10f));
        Engine.Run(1.5f);
        mgr.Ctr_BattleMatch.BtnClickMatchCancel();
        Assert.True(Engine.RunUntil(() => !mgr.Ctr_BattleMatch.gameObject.activeSelf, 5f));
        // Cancelling logs the socket out as well as closing the panel.
        Assert.False(room.isLoginSIO);

        pick_mode_and_hero(mgr, 0);
        // With no second player, the second queue times out into a single game. The longer
        // 15-second wait covers that timeout.
        Assert.True(Engine.RunUntil(() => Engine.ActiveScene == "InGameScene_TJB", 15f));
        Assert.True(room.Dic_RoomUserInfo.ContainsKey("Player"));
    }
}

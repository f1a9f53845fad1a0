using System.Collections.Generic;
using System.Linq;
using SocketIO;
using UnityEngine;
using Xunit;

public class RoomTests : TestEnv
{
    /// <summary>A socket of another player (not the game client): its events in order; it joins the room it is matched to.</summary>
    class Peer
    {
        public readonly SocketIOComponent socket;
        public readonly List<SocketIOEvent> got = new List<SocketIOEvent>();
        public readonly string gsn;
        public Peer(string _gsn)
        {
            gsn = _gsn;
            socket = new GameObject("peer_" + _gsn).AddComponent<SocketIOComponent>();
            Object.DontDestroyOnLoad(socket.gameObject);     // another player's program: it outlives the game client's scenes
            socket.url = string.Format("http://{0}:{1}", ServerConnectMgr.Instance.SocketServerIP, ServerConnectMgr.Instance.SocketServerPort);
            socket.On("open", got.Add);
            socket.On("MATCH_INFO", e => send("JOIN_ROOM", "roomid", e.data.GetField("roomid").str));
            socket.Connect();
        }
        public void send(string _ev, params string[] _fields)
        {
            JSONObject data = new JSONObject();
            data.AddField("gsn", gsn);
            // The fields are read as name, value pairs after gsn; an odd last name is dropped.
            for (int i = 0; i + 1 < _fields.Length; i += 2)
                data.AddField(_fields[i], _fields[i + 1]);
            socket.Emit(_ev, data);
        }
        public void request_match(int _channel)
        {
            JSONObject req = new JSONObject();
            req.AddField("gsn", gsn);
            req.AddField("channelno", _channel);
            // The peer always matches with hero 201002.
            req.AddField("char_selection", 201002);
            socket.Emit("MATCH_REQUEST", req);
        }
    }

    /// <summary>
    /// The culture before the test, restored in Dispose.
    /// </summary>
    System.Globalization.CultureInfo culture_;

    public override void Dispose()
    {
        // It stays null if the test did not get as far as changing it.
        if (culture_ != null)
            System.Globalization.CultureInfo.CurrentCulture = culture_;
        base.Dispose();
    }

    [Fact]
    public void a_room_game_between_the_game_client_and_another_player_runs_to_its_result()
    {
        culture_ = System.Globalization.CultureInfo.CurrentCulture;
        // German writes decimals with a comma, which the gem position check below depends on.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        StartServer();
        OutGameMgr_Temp mgr = run_to_lobby();
        // Raises the client to the level the multi match needs.
        NetDataMgr.Instance.MyUserInfo_.level_ = JsonTableMgr.inst_.common_.GetMultiMatch_Level(0);
        Peer other = new Peer("300002");
        Assert.True(Engine.RunUntil(() => other.got.Any(e => e.name == "open"), 10f));
        other.request_match((int)CtrUi_Battle.GameMode.TeamJamBattle);     // first in the queue: the other player is the bot master
        pick_mode_and_hero(mgr, 0);

        // LeftgameTime above zero marks the game's timer as running.
        Assert.True(Engine.RunUntil(() => Engine.ActiveScene == "InGameScene_TJB" && InGameMgr.Instance != null && InGameMgr.Instance.LeftgameTime > 0f, 20f));
        InGameMgr game = InGameMgr.Instance;
        // Shortens the game to 10 seconds.
        game.LeftgameTime = 10f;    // a short game
        Assert.Equal("300002", game.NowBotMaster);
        Ctr_Chr remote = game.List_Alliance.Concat(game.List_Enemy).Single(c => c.UserGsn == "300002");
        // A MOVE sent over HIPASS from the peer must bring its character to (2, 1). Vector2
        // ignores z.
        JSONObject move = JSONObject.Create("{\"tag\":\"MOVE\",\"gsn\":\"300002\",\"cPos\":{\"x\":2.0,\"y\":1.0,\"z\":90.0}}");
        other.socket.Emit("HIPASS", move);
        Assert.True(Engine.RunUntil(() => Vector2.Distance(remote.transform.position, new Vector2(2f, 1f)) < 0.3f, 5f));

        // the bot master leaves: USER_OUT, then BOT_MATER makes the game client the master, which plays the other's
        // hero and spawns the gems (its own HISYNC, back to it)
        int last_jam = game.Cnt_DropJam;
        other.socket.Close();
        Assert.True(Engine.RunUntil(() => game.NowBotMaster == NetDataMgr.Instance.MyGsn_ && remote.AiMasterGSN == NetDataMgr.Instance.MyGsn_ && remote.isPlayer, 5f));
        // A gem spawned after the master change has an index above the last one counted.
        Assert.True(Engine.RunUntil(() => game.Trans_NodeWorld.GetComponentsInChildren<Ctr_Chest>().Any(c => c.idx_Chest > last_jam), 5f));
        // on a device that writes decimals with a comma, the gem lands where it was spawned (within 1.5 of the centre)
        Engine.Run(0.3f);
        Ctr_Chest gem = game.Trans_NodeWorld.GetComponentsInChildren<Ctr_Chest>().First(c => c.idx_Chest > last_jam);
        Assert.True(Mathf.Abs(gem.transform.position.x) <= 1.5f && Mathf.Abs(gem.transform.position.y) <= 1.5f);

        // the game client's player, with the most gems, is the MVP: the result names it and pays its gold
        game.Chr_Player.SetCustomHp(1e6f, false);
        for (int i = 1; i <= 10; ++i)
        {
            game.Chr_Player.GetJam(-1);
            // Waits for each gem in turn, ten in all, so the count reaches 10.
            Assert.True(Engine.RunUntil(() => game.Chr_Player.Cnt_HasJam >= i, 5f));
        }
        // Allows 40 seconds for the shortened game to end and its result to arrive.
        Assert.True(Engine.RunUntil(() => game.GameResultJson != null, 40f));
        Assert.Equal(game.Chr_Player, game.Chr_MVP);
        // mvpGold arrives as a string, so the check is against "0".
        Assert.NotEqual("0", game.GameResultJson.GetField("mvpGold").str);
    }
}

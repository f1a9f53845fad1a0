using System.Collections.Generic;
using System.Linq;
using SocketIO;
using UnityEngine;
using Xunit;

public class RoomTests : TestEnv
{
    /// <summary>A socket of a player (not the game client): its events by name, in order.</summary>
    class Peer
    {
        public readonly SocketIOComponent socket;
        public readonly List<SocketIOEvent> got = new List<SocketIOEvent>();
        public readonly string gsn;
        public Peer(string _gsn, bool _join_on_match)
        {
            gsn = _gsn;
            socket = new GameObject("peer_" + _gsn).AddComponent<SocketIOComponent>();
            Object.DontDestroyOnLoad(socket.gameObject);     // another player's program: it outlives the game client's scenes
            socket.url = string.Format("http://{0}:{1}", ServerConnectMgr.Instance.SocketServerIP, ServerConnectMgr.Instance.SocketServerPort);
            foreach (string ev in new[] { "open", "MATCH_INFO", "JOIN_ROOM", "START", "HIPASS", "HISYNC" })
                socket.On(ev, got.Add);
            if (_join_on_match)
                socket.On("MATCH_INFO", e => send("JOIN_ROOM", "roomid", e.data.GetField("roomid").str));
            socket.Connect();
        }
        public void send(string _ev, params string[] _fields)
        {
            JSONObject data = new JSONObject();
            data.AddField("gsn", gsn);
            for (int i = 0; i + 1 < _fields.Length; i += 2)
                data.AddField(_fields[i], _fields[i + 1]);
            socket.Emit(_ev, data);
        }
        public void request_match(int _channel)
        {
            JSONObject req = new JSONObject();
            req.AddField("gsn", gsn);
            req.AddField("channelno", _channel);
            req.AddField("char_selection", 201002);
            socket.Emit("MATCH_REQUEST", req);
        }
        public IEnumerable<SocketIOEvent> events(string _name, string _tag = null)
        {
            return got.Where(e => e.name == _name && (_tag == null || e.data.GetField("tag").str == _tag));
        }
    }

    [Fact]
    public void the_realtime_server_starts_a_room_once_all_joined_and_relays_hipass_to_the_others_and_hisync_to_all()
    {
        StartServer();
        run_to_lobby();      // the config (host, port) that the game client reads
        Peer a = new Peer("300001", true), b = new Peer("300002", true);
        Assert.True(Engine.RunUntil(() => a.got.Any(e => e.name == "open") && b.got.Any(e => e.name == "open"), 10f));
        a.request_match(1);
        Engine.Run(0.3f);
        b.request_match(1);
        Assert.True(Engine.RunUntil(() => a.events("START").Any() && b.events("START").Any(), 10f));
        Assert.Equal(1, a.events("START").Count());
        Assert.Equal("300001", a.events("START").First().data.GetField("userlist").list[0].str);

        a.send("HIPASS", "tag", "MOVE");
        a.send("HISYNC", "tag", "LIFE");
        Assert.True(Engine.RunUntil(() => b.events("HISYNC", "LIFE").Any() && a.events("HISYNC", "LIFE").Any(), 10f));
        Assert.Equal("300001", b.events("HIPASS", "MOVE").Single().data.GetField("sender").str);
        Assert.Empty(a.events("HIPASS"));
        Assert.Equal("300001", a.events("HISYNC", "LIFE").Single().data.GetField("sender").str);

        // the bot master leaves: the other gets USER_OUT and becomes the bot master
        a.socket.Close();
        Assert.True(Engine.RunUntil(() => b.events("HISYNC", "BOT_MATER").Any(), 10f));
        Assert.Equal("300001", b.events("HISYNC", "USER_OUT").Single().data.GetField("gsn").str);
        Assert.Equal("300002", b.events("HISYNC", "BOT_MATER").Single().data.GetField("gsn").str);
    }

    [Fact]
    public void a_room_game_between_the_game_client_and_another_player_runs_to_its_result()
    {
        StartServer();
        OutGameMgr_Temp mgr = run_to_lobby();
        NetDataMgr.Instance.MyUserInfo_.level_ = JsonTableMgr.inst_.common_.GetMultiMatch_Level(0);
        pick_mode_and_hero(mgr, 0);
        Assert.True(Engine.RunUntil(() => ServerConnectMgr.Instance.isLoginSIO, 10f));
        Engine.Run(1.5f);
        Peer other = new Peer("300002", true);
        Assert.True(Engine.RunUntil(() => other.got.Any(e => e.name == "open"), 10f));
        other.request_match((int)CtrUi_Battle.GameMode.TeamJamBattle);

        // the game client is the bot master: it fills the room with bots, and the other player moves
        Assert.True(Engine.RunUntil(() => Engine.ActiveScene == "InGameScene_TJB" && InGameMgr.Instance != null && InGameMgr.Instance.LeftgameTime > 0f, 20f));
        InGameMgr game = InGameMgr.Instance;
        game.LeftgameTime = 10f;    // a short game
        Assert.Equal(NetDataMgr.Instance.MyGsn_, game.NowBotMaster);
        Assert.Equal(6, game.List_Alliance.Count + game.List_Enemy.Count);
        Ctr_Chr remote = game.List_Alliance.Concat(game.List_Enemy).Single(c => c.UserGsn == "300002");
        JSONObject move = JSONObject.Create("{\"tag\":\"MOVE\",\"gsn\":\"300002\",\"cPos\":{\"x\":2.0,\"y\":1.0,\"z\":90.0}}");
        other.socket.Emit("HIPASS", move);
        Assert.True(Engine.RunUntil(() => Vector2.Distance(remote.transform.position, new Vector2(2f, 1f)) < 0.3f, 5f));

        Assert.True(Engine.RunUntil(() => game.GameResultJson != null, 40f));
        Assert.Contains(other.events("HISYNC", "BOTADD"), e => e.data.GetField("bots").list.Count == 4);
    }
}

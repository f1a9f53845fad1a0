/*
 * Runs a team jam-collecting match: it loads either a solo game with bots or a server room, places
 * six or fewer characters on alternating spawn slots, and sorts them into alliance and enemy
 * lists. During play, JamCountUpdate adds up each team's held jams. Those totals drive the HUD
 * gauges and a countdown that ends the match once a team holds ten or more jams. GameTimeOver
 * picks an MVP and, one second later, GameResultAct_Invoke posts the result to the web API, whose
 * callback plays the result animation. Cnt_LeftCountdown, Point_Alliance and Point_Enemy are
 * shared between these steps, and their timers are started and cancelled by name through Invoke.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class InGameMgr_TJB : InGameMgr {

    /// <summary>
    /// Static accessor set in Awake; if more than one instance awakens, the last one wins.
    /// </summary>
    public static InGameMgr_TJB Instance_;

    [SerializeField]
    private Text lbl_TeamHp_Blue;
    [SerializeField]
    private Text lbl_TeamHp_Red;
    [SerializeField]
    private Image img_TeamGuage_Blue;
    [SerializeField]
    private Image img_TeamGuage_Red;
    [SerializeField]
    private AudioClip snd_ticktok;

    /// <summary>
    /// Countdown state: 16 means idle, 15 down to 0 are the seconds shown, and -1 ends the match;
    /// JamCountUpdate checks for a value above 15 to start the countdown only once.
    /// </summary>
    private int Cnt_LeftCountdown = 16;


    protected override void Awake()
    {
        base.Awake();
        Instance_ = this;
    }

    protected override IEnumerator SigleGameLoad_Routine()
    {
        Obj_PanLoading.SetActive(true);
        // Polls once per frame until table data has loaded, so nothing below runs before that.
        while (TableDataMgr.Instance.isLoadComplete == false) { yield return null; }

        ServerConnectMgr.RoomUserInfo playerInfo = null;
        // Reuses an existing "Player" room entry, or else creates one with a random open
        // character; Random.Range with ints excludes the upper bound, so any index of a non-empty
        // OpenChrIDs can be drawn.
        if (ServerConnectMgr.Instance.Dic_RoomUserInfo.ContainsKey("Player") == false) {
            playerInfo = new ServerConnectMgr.RoomUserInfo
            {
                nick = "Player",
                chr = OpenChrIDs[UnityEngine.Random.Range(0, OpenChrIDs.Length)]
            };
            ServerConnectMgr.Instance.Dic_RoomUserInfo.Add("Player", playerInfo);
        }
        else {
            playerInfo = ServerConnectMgr.Instance.Dic_RoomUserInfo["Player"];
        }

        CheckAbleBot(playerInfo.chr, playerInfo.lv_hp, playerInfo.lv_pr, playerInfo.lv_sp);

        // Below this beginner level the player is always put on team A, enemy bots cannot be
        // C_006, and enemy attack is scaled to 0.7.
        int beUserLv = JsonTableMgr.inst_.common_.GetBeginner_Level(0);
        if (NetDataMgr.Instance.MyUserInfo_.level_ < beUserLv) {
            ServerConnectMgr.Instance.isTeamA = true;	// Team A 가 초보 유저 팀으로 세팅
        }
        else {
            // Random.Range(0, 1000) < 700 puts the player on team A in 70% of games.
            ServerConnectMgr.Instance.isTeamA = (UnityEngine.Random.Range(0, 1000) < 700);	// 내가 A팀 일 확률
        }

        yield return new WaitForSeconds(0.5f);

        string nowBotChrId = "C_001";
        List<string> list_AddEnemy = new List<string>();
        // Six slots: when isTeamA is true, even slots 0, 2 and 4 are allies with the player at 0;
        // otherwise odd slots 1, 3 and 5 are allies with the player at 1, and the even slots are
        // enemies.
        for (int spawnCnt = 0; spawnCnt < 6; spawnCnt++)
        {
            Ctr_Chr nowUser = null;
            if ((ServerConnectMgr.Instance.isTeamA && spawnCnt == 0) || (!ServerConnectMgr.Instance.isTeamA && spawnCnt == 1))
            {
                nowUser = GetPoolChr(playerInfo.chr);
                Chr_Player = nowUser;
                Chr_Player.isPlayer = true;
                Chr_Player.AutoTargeting = false;
                Chr_Player.SetNickName(playerInfo.nick, playerInfo.country);
            }
            else
            {
                nowBotChrId = GetAbleBotChrId(playerInfo.chr);
                // Same parity test as the enemy branch below: enemy bots are redrawn until their
                // character is not already in list_AddEnemy, so the three enemies are distinct
                // characters, and for beginners are not C_006.
                if ((ServerConnectMgr.Instance.isTeamA && spawnCnt % 2 > 0) || (ServerConnectMgr.Instance.isTeamA == false && spawnCnt % 2 == 0))
                {
                    // 적팀 == 봇팀이라서 꼭 봇으로 채우기
                    while ((NetDataMgr.Instance.MyUserInfo_.level_ < beUserLv && nowBotChrId.Equals("C_006"))
                        || list_AddEnemy.Contains(nowBotChrId) == true)
                    {
                        nowBotChrId = GetAbleBotChrId(playerInfo.chr);
                    }
                    list_AddEnemy.Add(nowBotChrId);
                }

                nowUser = GetPoolChr(nowBotChrId);
                nowUser.AutoTargeting = true;
                // Nicknames are drawn without replacement, and both parallel lists are cut at the
                // same index so each name keeps its country; once the names run out, a "G_" name
                // with a six-digit number from 100000 to 999999 is used.
                if (List_BotNickname.Count > 0)
                {
                    int rndIdx = UnityEngine.Random.Range(0, List_BotNickname.Count);
                    nowUser.SetNickName(List_BotNickname[rndIdx], List_BotCountry[rndIdx]);
                    List_BotNickname.RemoveAt(rndIdx);
                    List_BotCountry.RemoveAt(rndIdx);
                }
                else {
                    nowUser.SetNickName("G_" + UnityEngine.Random.Range(100000, 1000000), "g9");
                }
            }

            nowUser.transform.SetParent(Trans_NodeChr);
            nowUser.transform.position = Vector3.zero;

            if ((ServerConnectMgr.Instance.isTeamA && spawnCnt % 2 == 0) || (ServerConnectMgr.Instance.isTeamA == false && spawnCnt % 2 > 0))
            {
                List_Alliance.Add(nowUser);
            }
            else
            {
                List_Enemy.Add(nowUser);

                // Only enemy characters get the reduced attack rate, and only for players below
                // the beginner level.
                if (NetDataMgr.Instance.MyUserInfo_.level_ < beUserLv)
                {
                    nowUser.SetCustomAtkRate(0.7f);
                }
            }

            if ((ServerConnectMgr.Instance.isTeamA && spawnCnt == 0) || (ServerConnectMgr.Instance.isTeamA == false && spawnCnt == 1))
            {
                // The player uses its own three stat levels, while each bot uses one level from
                // Dic_BotCheckLv, keyed by its character ID, for all three stats.
                nowUser.Init_Chr(Trans_SpawnPoint.GetChild(spawnCnt).position, playerInfo.lv_hp, playerInfo.lv_pr, playerInfo.lv_sp);
            }
            else {
                int botLevel = Dic_BotCheckLv[nowUser.ChrID];
                nowUser.Init_Chr(Trans_SpawnPoint.GetChild(spawnCnt).position, botLevel, botLevel, botLevel);
            }
        }

        yield return new WaitForSeconds(0.5f);
        // Resets the countdown to idle before the jam spawn timer starts.
        Cnt_LeftCountdown = 16;
        SpawnJamStart();

        yield return new WaitForSeconds(1.0f);
        Obj_PanLoading.SetActive(false);
        StartGame();
    }

    /// <summary>
    /// Builds characters from the server room list: each user's spawn point is its index in
    /// List_RoomUserGsn, and a user is an ally only if listed in List_AllinceUserGsn.
    /// </summary>
    protected override IEnumerator ConnectServer_Routine()
    {
        yield return new WaitForSeconds(0.1f);

        while (TableDataMgr.Instance.isLoadComplete == false) { yield return null; }

        ServerConnectMgr.RoomUserInfo playerInfo = ServerConnectMgr.Instance.Dic_RoomUserInfo[ServerConnectMgr.Instance.UserGsn];
        CheckAbleBot(playerInfo.chr, playerInfo.lv_hp, playerInfo.lv_pr, playerInfo.lv_sp);

        for (int spawnCnt = 0; spawnCnt < ServerConnectMgr.Instance.List_RoomUserGsn.Count; spawnCnt++)
        {
            string nowGsn = ServerConnectMgr.Instance.List_RoomUserGsn[spawnCnt];
            ServerConnectMgr.RoomUserInfo nowUserInfo = ServerConnectMgr.Instance.Dic_RoomUserInfo[nowGsn];

            Ctr_Chr nowChr = GetPoolChr(nowUserInfo.chr);
            // Waits one frame after each pool fetch, so characters are set up across several
            // frames.
            yield return null;

            // A null pool result skips that user entirely, leaving its spawn slot empty.
            if (nowChr != null)
            {
                nowChr.UserGsn = nowGsn;
                nowChr.transform.SetParent(Trans_NodeChr);

                if (ServerConnectMgr.Instance.List_AllinceUserGsn.Contains(nowGsn))
                {
                    if (nowGsn.Equals(ServerConnectMgr.Instance.UserGsn))
                    {
                        nowChr.isPlayer = true;
                        Chr_Player = nowChr;
                    }
                    List_Alliance.Add(nowChr);
                }
                else
                {
                    List_Enemy.Add(nowChr);
                }

                nowChr.SetNickName(nowUserInfo.nick, nowUserInfo.country);
                nowChr.Init_Chr(Trans_SpawnPoint.GetChild(spawnCnt).position, nowUserInfo.lv_hp, nowUserInfo.lv_pr, nowUserInfo.lv_sp);
            }
        }

        JSONObject sendJson = new JSONObject();
        sendJson.AddField("gsn", ServerConnectMgr.Instance.UserGsn);
        sendJson.AddField("channelno", (int)NowGameMode);
        sendJson.AddField("roomid", ServerConnectMgr.Instance.NowRoomID);
        // JOIN_ROOM is sent only after every room character is placed, and the routine then waits
        // for StartMutiGame to turn true.
        ServerConnectMgr.Instance.SIO_SendEvent("JOIN_ROOM", sendJson);

        yield return new WaitForSeconds(0.1f);

        while (StartMutiGame == false) { yield return null; }

        yield return new WaitForSeconds(0.1f);
        Cnt_LeftCountdown = 16;
        // Only the client whose gsn equals NowBotMaster runs the jam spawn timer.
        if (NowBotMaster.Equals(ServerConnectMgr.Instance.UserGsn)) { SpawnJamStart(); }

        yield return new WaitForSeconds(1.0f);
        Obj_PanLoading.SetActive(false);
        StartGame();
    }

    public override void StartGame()
    {
        FollowCam.smoothTime = 0.6f;	// 기본이 0.1인데 타임아웃 3분을 맞추기 위해서 늦춤
        // smoothTime is put back to 0.1 by CamFollowReturn_Invoke 0.8 seconds after StartGame.
        base.StartGame();

        // Team labels and gauges start at zero until the first JamCountUpdate.
        lbl_TeamHp_Blue.text = "0";
        lbl_TeamHp_Red.text = "0";
        img_TeamGuage_Red.fillAmount = img_TeamGuage_Blue.fillAmount = 0;

        Invoke("CamFollowReturn_Invoke", 0.8f);
    }

    private void CamFollowReturn_Invoke()
    {
        FollowCam.smoothTime = 0.1f;
    }

    protected override void Update()
    {
        base.Update();
        // Shows the warning once, while the countdown notice is visible and the enemy holds at
        // least ten jams; checking activeSelf avoids setting it again every frame.
        if (!Obj_ImgWarning.activeSelf && lbl_Notice.gameObject.activeSelf && Point_Enemy >= 10) {
            Obj_ImgWarning.SetActive(true);
        }
    }
    
    protected override void GameTimeOver()
    {
        base.GameTimeOver();
        // Stops the countdown and jam spawning, so no new jams appear and the countdown cannot
        // call GameTimeOver a second time.
        CancelInvoke("CountdownJamBattleEnd_Invoke");
        CancelInvoke("SpawnJam_Invoke");

        // A draw is stored as the raw value 3.
        if (Point_Alliance < Point_Enemy) { OurTeamResult = (int)GameResultType.LOSE; }
        else if (Point_Alliance > Point_Enemy) { OurTeamResult = (int)GameResultType.WIN; }
        else { OurTeamResult = 3; }
        
        // MVP search over both teams: only ALIVE characters count, and the score starts at
        // -100000, so the first one checked always becomes the candidate. Allies score kills*3 -
        // deaths*2 + jams*5; for example, 2 kills, 1 death and 3 jams gives 6 - 2 + 15 = 19.
        Ctr_Chr nowMvp = null;
        int topPoint = -100000;
        for (int Cnt = 0; Cnt < List_Alliance.Count; Cnt++)
        {
            if (List_Alliance[Cnt].NowChrType == Ctr_Chr.GAME_TYPE.ALIVE)
            {
                int getPoint = (List_Alliance[Cnt].Cnt_Total_Kill * 3) - (List_Alliance[Cnt].Cnt_Total_Death * 2) + (List_Alliance[Cnt].Cnt_HasJam * 5);
                if (getPoint > topPoint) {
                    topPoint = getPoint;
                    nowMvp = List_Alliance[Cnt];
                }
                else if (getPoint == topPoint && nowMvp != null)
                {
                    if (List_Alliance[Cnt].Cnt_Total_Kill > nowMvp.Cnt_Total_Kill
                        || (List_Alliance[Cnt].Cnt_Total_Kill == nowMvp.Cnt_Total_Kill && (List_Alliance[Cnt].Cnt_Total_Death < nowMvp.Cnt_Total_Death))
                        || (List_Alliance[Cnt].Cnt_Total_Kill == nowMvp.Cnt_Total_Kill && List_Alliance[Cnt].Cnt_Total_Death == nowMvp.Cnt_Total_Death && (List_Alliance[Cnt].Cnt_HasJam > nowMvp.Cnt_HasJam)))
                    {
                        topPoint = getPoint;
                        nowMvp = List_Alliance[Cnt];
                    }
                    else if (List_Alliance[Cnt].Cnt_Total_Kill == nowMvp.Cnt_Total_Kill
                        && List_Alliance[Cnt].Cnt_Total_Death == nowMvp.Cnt_Total_Death
                        && List_Alliance[Cnt].Cnt_HasJam == nowMvp.Cnt_HasJam
                        && UnityEngine.Random.Range(0, 100) < 50)
                    {
                        topPoint = getPoint;
                        nowMvp = List_Alliance[Cnt];
                    }
                }
            }
        }
        

        // Continues from the ally loop's top score, so the MVP can come from either team. Enemies
        // score kills*5 - deaths*2 + jams*3, so the same 2 kills, 1 death and 3 jams gives 10 - 2
        // + 9 = 17.
        for (int Cnt = 0; Cnt < List_Enemy.Count; Cnt++)
        {
            if (List_Enemy[Cnt].NowChrType == Ctr_Chr.GAME_TYPE.ALIVE)
            {
                int getPoint = (List_Enemy[Cnt].Cnt_Total_Kill * 5) - (List_Enemy[Cnt].Cnt_Total_Death * 2) + (List_Enemy[Cnt].Cnt_HasJam * 3);
                if (getPoint > topPoint) {
                    topPoint = getPoint;
                    nowMvp = List_Enemy[Cnt];
                }
                else if (getPoint == topPoint && nowMvp != null)
                {
                    if (List_Enemy[Cnt].Cnt_Total_Kill > nowMvp.Cnt_Total_Kill
                        || (List_Enemy[Cnt].Cnt_Total_Kill == nowMvp.Cnt_Total_Kill && (List_Enemy[Cnt].Cnt_Total_Death < nowMvp.Cnt_Total_Death))
                        || (List_Enemy[Cnt].Cnt_Total_Kill == nowMvp.Cnt_Total_Kill && List_Enemy[Cnt].Cnt_Total_Death == nowMvp.Cnt_Total_Death && (List_Enemy[Cnt].Cnt_HasJam > nowMvp.Cnt_HasJam)))
                    {
                        topPoint = getPoint;
                        nowMvp = List_Enemy[Cnt];
                    }
                    else if (List_Enemy[Cnt].Cnt_Total_Kill == nowMvp.Cnt_Total_Kill
                        && List_Enemy[Cnt].Cnt_Total_Death == nowMvp.Cnt_Total_Death
                        && List_Enemy[Cnt].Cnt_HasJam == nowMvp.Cnt_HasJam
                        && UnityEngine.Random.Range(0, 100) < 50)
                    {
                        topPoint = getPoint;
                        nowMvp = List_Enemy[Cnt];
                    }
                }
            }
        }

        Chr_MVP = nowMvp;
        AppUtil.AppLog("Click_BotHUD_BattleMode_Mode_GameOver", string.Empty, string.Empty);
        // The result request is sent one second after time-over.
        Invoke("GameResultAct_Invoke", 1);
    }

    private void GameResultAct_Invoke()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("pg", "game_singleresult");
        data.Add("gsn", NetDataMgr.Instance.MyUserInfo_.gsn_);
        data.Add("mode", 1);
        data.Add("map_idx", ServerConnectMgr.Instance.NowMapIdx);

        // A real room reports its user count and room ID; a solo game reports one user and a
        // freshly generated GUID as the room ID.
        if (ServerConnectMgr.Instance.List_RoomUserGsn.Count > 1)
        {
            data.Add("entry_user_cnt", ServerConnectMgr.Instance.List_RoomUserGsn.Count);
            data.Add("room_id", ServerConnectMgr.Instance.NowRoomID);
        }
        else
        {
            data.Add("entry_user_cnt", 1);
            data.Add("room_id", System.Guid.NewGuid().ToString());
        }

        data.Add("win", OurTeamResult);
        // win_side is 2 when the player is on team A, and 1 otherwise.
        data.Add("win_side", ServerConnectMgr.Instance.isTeamA ? 2 : 1);
        data.Add("win_type", (int)GameEnd_LeftTime);
        data.Add("battle_rank", 0);
        data.Add("first_kill", FirstKill_GSN);
        data.Add("boss", 0);
        data.Add("boss_play_time", 0);
        data.Add("boss_kill", "0");
        data.Add("boss_hp", 0);

        
        // A networked MVP is reported by gsn only when it has no AiMasterGSN; in solo play, where
        // UserGsn is empty, the local gsn is reported only if the player is the MVP, and "0" in
        // every other case.
        if (string.IsNullOrEmpty(Chr_MVP.UserGsn) == false) {
            if (string.IsNullOrEmpty(Chr_MVP.AiMasterGSN)) {
                data.Add("mvp", Chr_MVP.UserGsn);
            }
            else {
                data.Add("mvp", "0");
            }
        }
        else {
            if (Chr_MVP.Equals(Chr_Player)) {
                data.Add("mvp", NetDataMgr.Instance.MyUserInfo_.gsn_);
            }
            else {
                data.Add("mvp", "0");
            }
        }

		data.Add("tower_hp", "0");
		data.Add("turret_allience_hp", "0");
        data.Add("turret_enemy_hp", "0");
        data.Add("turret_kill", 0);
        data.Add("tower_damage", "0");
        // Character ID and combat counters are always the local player's, whoever the MVP is.
        data.Add("play_char_id", TableDataMgr.Instance.TD_CharacterInfo[Chr_Player.ChrID].CharacterID_);
        data.Add("total_kill", Chr_Player.Cnt_Total_Kill);
        data.Add("total_death", Chr_Player.Cnt_Total_Death);
        data.Add("get_potion", Chr_Player.Cnt_Total_GetPotion);
        data.Add("get_jam", Chr_Player.Cnt_HasJam);
        data.Add("primary_shot", Chr_Player.Cnt_Total_FireShot);
        data.Add("super_shot", Chr_Player.Cnt_Total_FireSkill);
        ServerConnectMgr.Instance.WebAPI(data, GameResultApi_Callback);
    }

    /// <summary>
    /// Cached in a static field, so the restart lambda is created only once.
    /// </summary>
    private static System.Action restartAction;
    private void GameResultApi_Callback(bool _result, JSONObject _data)
    {
        // Counts as success only when the call succeeds and data.result is the string "1"; any
        // other reply shows message 2000004 together with an action that restarts the application.
        if (_result && _data.GetField("data").GetField("result").str.Equals("1"))
        {
            GameResultJson = _data.GetField("data");

            // LastGameWin is only set here, never cleared.
            if (OurTeamResult == (int)GameResultType.WIN) {
                ServerConnectMgr.Instance.LastGameWin = true;
            }

            AppUtil.AppLog("Click_BotHUD_BattleMode_Mode_Result", string.Empty, string.Empty);
            Ani_Result.Play("ingame_result");
        }
        else
        {
            int msgCode = 2000004;
            if (restartAction == null) { restartAction = () => { AppUtil.RestartApplication(); }; }
            SystemMsg.show_msg(msgCode, restartAction);
        }
    }

    public override void DeadChr(Ctr_Chr _chr)
    {
        base.DeadChr(_chr);
        // The respawn panel opens only for the local player and not for a character run under an
        // AI master.
        if (string.IsNullOrEmpty(_chr.AiMasterGSN) && _chr.isPlayer) {
            Obj_PanRespawn.SetActive(true);
        }
    }

    public override void UpdateDropChrJam(Ctr_Chr _chr, List<Vector3> _listDrops)
    {
        base.UpdateDropChrJam(_chr, _listDrops);
        // Team totals are recounted after every drop, so the gauges and countdown follow the new
        // jam counts.
        JamCountUpdate();
    }

    /// <summary>
    /// Recounts both team totals from every character's Cnt_HasJam instead of tracking changes.
    /// Gauge fill is total/10, capped at 1; for example, 4 jams gives 0.4, and 12 jams gives 1.0.
    /// </summary>
    public void JamCountUpdate()
    {
        Point_Alliance = Point_Enemy = 0;
        for (int Cnt = 0; Cnt < List_Alliance.Count; Cnt++) { Point_Alliance += List_Alliance[Cnt].Cnt_HasJam; }
        for (int Cnt = 0; Cnt < List_Enemy.Count; Cnt++) { Point_Enemy += List_Enemy[Cnt].Cnt_HasJam; }

        lbl_TeamHp_Blue.text = Point_Alliance.ToString();
        lbl_TeamHp_Red.text = Point_Enemy.ToString();
        if (Point_Alliance > 10) {
            img_TeamGuage_Blue.fillAmount = 1.0f;
        }
        else {
            img_TeamGuage_Blue.fillAmount = Point_Alliance / 10f;
        }

        if (Point_Enemy > 10) {
            img_TeamGuage_Red.fillAmount = 1.0f;
        }
        else {
            img_TeamGuage_Red.fillAmount = Point_Enemy / 10f;
        }

        // At ten or more jams on either side, the countdown starts once, moving from the idle 16
        // to 15. If both teams fall back below ten, it is cancelled, its notice hidden, and the
        // idle value restored.
        if (Point_Alliance > 9 || Point_Enemy > 9)
        {
            if (Cnt_LeftCountdown > 15)
            {
                Cnt_LeftCountdown = 15;
                Invoke("CountdownJamBattleEnd_Invoke", 0.1f);
            }
        }
        else {
            lbl_Notice.gameObject.SetActive(false);
            Cnt_LeftCountdown = 16;
            CancelInvoke("CountdownJamBattleEnd_Invoke");
        }
    }

    public void SpawnJamStart() {
        // First spawn comes after 0.1 seconds, then one every 10 seconds until SpawnJamStop or
        // GameTimeOver cancels it.
        InvokeRepeating("SpawnJam_Invoke", 0.1f, 10.0f);
    }
    public void SpawnJamStop() {
        CancelInvoke("SpawnJam_Invoke");
    }

    private void SpawnJam_Invoke()
    {
        // Solo play, where the player has no UserGsn, spawns jams locally with index -1; in a
        // room, only the bot master numbers each jam and sends it to the server. The offset is
        // random in [-1.5, 1.5] on x and y, with z at 0.
        if (string.IsNullOrEmpty(Chr_Player.UserGsn))
        {
            UpdateSpawnJam(new Vector3(UnityEngine.Random.Range(-1.5f, 1.5f), UnityEngine.Random.Range(-1.5f, 1.5f)), -1);
        }
        else if (NowBotMaster.Equals(ServerConnectMgr.Instance.UserGsn))
        {
            Cnt_DropJam++;
            SIO_SendSpawnJam(new Vector3(UnityEngine.Random.Range(-1.5f, 1.5f), UnityEngine.Random.Range(-1.5f, 1.5f)), Cnt_DropJam);
        }
    }

    /// <summary>
    /// Takes the first pooled jam, moves it into the world at the origin, and tweens it to _destPos
    /// over 0.2 seconds; nothing happens if the pool is empty.
    /// </summary>
    public void UpdateSpawnJam(Vector3 _destPos, int _idx = -1)
    {
        if (Pool_Jam.childCount > 0) {
            Transform nowJam = Pool_Jam.GetChild(0);
            nowJam.SetParent(Trans_NodeWorld);
            nowJam.position = Vector3.zero;

            // An index of -1 leaves the chest's existing idx_Chest unchanged.
            if (_idx > -1) { nowJam.GetComponent<Ctr_Chest>().idx_Chest = _idx; }
            nowJam.GetComponent<Ctr_Chest>().InitChest();
            nowJam.DOMove(_destPos, 0.2f);
        }
    }

    /// <summary>
    /// Ticks once per second, showing 15 down to 0 (16 ticks), and calls GameTimeOver on the next
    /// tick, when the value is -1, about 16.1 seconds after a team reaches ten jams.
    /// </summary>
    private void CountdownJamBattleEnd_Invoke()
    {
        if (Cnt_LeftCountdown >= 0)
        {
            AudioMgr.Instance.PlaySFX(snd_ticktok);

            // If both teams hold ten or more jams, the alliance-colored text is shown.
            if (Point_Alliance >= 10)
            {
                lbl_Notice.text = "<color=#7AF6FFFF>" + JsonTableMgr.inst_.get_localize_str(18030004, SystemLanguage.Unknown) + " :</color>\n<size=80>" + Cnt_LeftCountdown + "</size>";
            }
            else
            {
                lbl_Notice.text = "<color=#FF797FFF>" + JsonTableMgr.inst_.get_localize_str(18030005, SystemLanguage.Unknown) + " :</color>\n<size=80>" + Cnt_LeftCountdown + "</size>";
            }
            lbl_Notice.gameObject.SetActive(true);

            Cnt_LeftCountdown--;
            Invoke("CountdownJamBattleEnd_Invoke", 1.0f);
        }
        else {
            lbl_Notice.gameObject.SetActive(false);
            GameTimeOver();
        }
    }
}

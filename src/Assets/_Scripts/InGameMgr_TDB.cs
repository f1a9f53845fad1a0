/*
 * Runs the two-team tower battle mode: it sets up the match, then tracks tower damage, picks an
 * MVP and reports the result. A match is set up by one of two coroutines. SigleGameLoad_Routine
 * builds a local match with one player and five bots. ConnectServer_Routine builds the match from
 * the room roster and waits until the multiplayer start flag is set. Both place turrets and towers
 * for the current map, set tower HP, flip sides through SetTeamB_Game when the local user is not
 * on team A, spawn characters, and then call StartGame. DamageTower and DeadTower refresh the HP
 * UI. DeadTower ends with a slow-motion camera sequence and then GameTimeOver, which picks the MVP
 * and posts the result to the web API.
 */
using DG.Tweening;
using Doozy.Engine.UI;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InGameMgr_TDB : InGameMgr
{
    #region Variables
    /// <summary>
    /// Assigned in Awake, so it points at the most recently awakened instance and is null before
    /// any Awake has run.
    /// </summary>
    public static InGameMgr_TDB Instance_;

    /// <summary>
    /// These two references are swapped by SetTeamB_Game, so after setup TowerAlliance is always
    /// the local user's side, whichever scene object that is.
    /// </summary>
    public Ctr_Chest TowerAlliance, TowerEnemy;
    [SerializeField]
    private Text lbl_TeamHp_Blue, lbl_TeamHp_Red;
    [SerializeField]
    private Image img_TeamGuage_Blue, img_TeamGuage_Red;
    [SerializeField]
    private GameObject Pan_AlertAtk;

    /// <summary>
    /// Turret and tower transforms are matched by index to the children of the spawn-point parent
    /// chosen by map index, so each list entry i needs a child i under every spawn-point parent.
    /// </summary>
    [SerializeField]
    private List<Transform> List_TurretTrans = new List<Transform>();
    [SerializeField]
    private List<Transform> List_TurretSpawnPoint = new List<Transform>();
    [SerializeField]
    private List<Transform> List_TowerTrans = new List<Transform>();
    [SerializeField]
    private List<Transform> List_TowerSpawnPoint = new List<Transform>();
    #endregion

    #region Init
    protected override void Awake ()
    {
        base.Awake ();

        Instance_ = this;
    }
    /// <summary>
    /// Moves each turret and tower to the matching child of the spawn-point parent for
    /// ServerConnectMgr.Instance.NowMapIdx; the map index must be a valid index into both
    /// spawn-point lists.
    /// </summary>
    private void TurretPositionSet ()
    {
        for (int i = 0; i < List_TurretTrans.Count; i++)
        {
            List_TurretTrans[i].position = List_TurretSpawnPoint[ServerConnectMgr.Instance.NowMapIdx].GetChild (i).position;
        }
        for (int i = 0; i < List_TowerTrans.Count; i++)
        {
            List_TowerTrans[i].position = List_TowerSpawnPoint[ServerConnectMgr.Instance.NowMapIdx].GetChild (i).position;
        }
    }
    /// <summary>
    /// Builds an offline match after the table data has loaded; every character other than the
    /// player is a bot, and each character's UserGsn ends up empty, which GameResultAct_Invoke
    /// relies on when it reports the MVP.
    /// </summary>
    protected override IEnumerator SigleGameLoad_Routine ()
    {
        // Owner TurretInfo Positioning
        TurretPositionSet ();

        // Table Data 읽기가 끝날때 까진 대기
        while (!TableDataMgr.Instance.isLoadComplete)
        {
            yield return null;
        }

        // Player 정보 초기화, 봇 Total레벨 체크
        ServerConnectMgr.RoomUserInfo _playerInfo = null;
        // When no "Player" entry exists yet, one is created with a random open character;
        // Random.Range with integer bounds excludes the upper bound, so every index of OpenChrIDs
        // can be picked.
        if (!ServerConnectMgr.Instance.Dic_RoomUserInfo.ContainsKey ("Player"))
        {
            _playerInfo = new ServerConnectMgr.RoomUserInfo ();
            _playerInfo.nick = "Player";
            _playerInfo.chr = OpenChrIDs[UnityEngine.Random.Range (0, OpenChrIDs.Length)];
            ServerConnectMgr.Instance.Dic_RoomUserInfo.Add ("Player", _playerInfo);
        }
        else
        {
            _playerInfo = ServerConnectMgr.Instance.Dic_RoomUserInfo["Player"];
        }
        CheckAbleBot (_playerInfo.chr, _playerInfo.lv_hp, _playerInfo.lv_pr, _playerInfo.lv_sp);

        yield return null;

        // Player정보를 추가한 Member 정보 - 솔플
        int beUserLv = JsonTableMgr.inst_.common_.GetBeginner_Level (0);
        for (int i = 0; i < List_Alliance.Count; i++)
        {
            List_Alliance[i].UserGsn = string.Empty;

            // Below the beginner level, units already in both lists get 70% HP, 50% attack and a
            // 1.3 shot speed rate, on both sides alike.
            if (NetDataMgr.Instance.MyUserInfo_.level_ < beUserLv)
            {
                List_Alliance[i].SetCustomHp (0.7f, true);
                List_Alliance[i].SetCustomAtkRate (0.5f);
                List_Alliance[i].SetCustomShotSpeedRate (1.3f);
            }
        }
        for (int i = 0; i < List_Enemy.Count; i++)
        {
            List_Enemy[i].UserGsn = string.Empty;

            if (NetDataMgr.Instance.MyUserInfo_.level_ < beUserLv)
            {
                List_Enemy[i].SetCustomHp (0.7f, true);
                List_Enemy[i].SetCustomAtkRate (0.5f);
                List_Enemy[i].SetCustomShotSpeedRate (1.3f);
            }
        }

        // 진영 초소 셋팅 및 HP 지정
        if (NetDataMgr.Instance.MyUserInfo_.level_ < beUserLv)
        {
            TowerAlliance.CustomHpSet (3000f);
            TowerEnemy.CustomHpSet (3000f);
        }
        else if (JsonTableMgr.inst_.config_.version_.Equals ("1.0.4"))
        {
            TowerAlliance.CustomHpSet (5000f);
            TowerEnemy.CustomHpSet (5000f);
        }
        else if (TableDataMgr.Instance.TD_CharacterInfo.ContainsKey ("T_002"))
        {
            TowerAlliance.CustomHpSet (TableDataMgr.Instance.TD_CharacterInfo["T_002"].Hp_);
            TowerEnemy.CustomHpSet (TableDataMgr.Instance.TD_CharacterInfo["T_002"].Hp_);
        }
        else
        {
            TowerAlliance.CustomHpSet (5000f);
            TowerEnemy.CustomHpSet (5000f);
        }

        // 진영 설정
        if (NetDataMgr.Instance.MyUserInfo_.level_ < beUserLv)
        {
            ServerConnectMgr.Instance.isTeamA = true;
        }
        else
        {
            ServerConnectMgr.Instance.isTeamA = UnityEngine.Random.Range (0, 1000) < 700;
        }

        // 팀B로 세팅
        if (!ServerConnectMgr.Instance.isTeamA)
        {
            SetTeamB_Game ();
        }

        // Member 생성
        yield return new WaitForSeconds (0.1f);
        string botId = "C_001";
        List<string> list_AddEnemy = new List<string> ();
        // Spawns six slots. On team A the player takes slot 0, allies take the even slots (0, 2,
        // 4) and enemies the odd slots. On team B the player takes slot 1, allies take the odd
        // slots and enemies the even slots. The slot number also picks the spawn-point child.
        for (int i = 0; i < 6; i++)
        {
            // 플레이어 생성
            Ctr_Chr nowChr = null;
            if ((ServerConnectMgr.Instance.isTeamA && i == 0) || (!ServerConnectMgr.Instance.isTeamA && i == 1))
            {
                nowChr = GetPoolChr (_playerInfo.chr);
                Chr_Player = nowChr;
                Chr_Player.isPlayer = true;
                Chr_Player.AutoTargeting = false;
                Chr_Player.SetNickName (_playerInfo.nick, _playerInfo.country);
            }
            else
            {
                botId = GetAbleBotChrId (_playerInfo.chr);
                // This condition matches the enemy slots exactly, so only enemy bots are rerolled.
                // A reroll happens until the character is not already an enemy and, for beginners,
                // is not "C_006"; allied bots may repeat characters.
                if ((ServerConnectMgr.Instance.isTeamA && i % 2 > 0) || (!ServerConnectMgr.Instance.isTeamA && i % 2 == 0))
                {
                    while ((NetDataMgr.Instance.MyUserInfo_.level_ < beUserLv && botId.Equals ("C_006")) || list_AddEnemy.Contains (botId))
                    {
                        botId = GetAbleBotChrId (_playerInfo.chr);
                    }
                    list_AddEnemy.Add (botId);
                }

                // 봇 생성
                nowChr = GetPoolChr (botId);
                nowChr.AutoTargeting = true;
                // The name and country are taken at the same random index and removed from both
                // lists together, so the two lists have to stay the same length and no name is
                // used twice. Once the names run out, a name such as "G_" plus a number from
                // 100000 to 999999 is made up.
                if (List_BotNickname.Count > 0)
                {
                    int rand = UnityEngine.Random.Range (0, List_BotNickname.Count);
                    nowChr.SetNickName (List_BotNickname[rand], List_BotCountry[rand]);
                    List_BotNickname.RemoveAt (rand);
                    List_BotCountry.RemoveAt (rand);
                }
                else
                {
                    nowChr.SetNickName (string.Format ("G_{0}", UnityEngine.Random.Range (100000, 1000000)), "g9");
                }
            }
            nowChr.transform.SetParent (Trans_NodeChr);
            nowChr.transform.position = Vector3.zero;

            // 팀A, 팀B설정
            if ((ServerConnectMgr.Instance.isTeamA && i % 2 == 0) || (!ServerConnectMgr.Instance.isTeamA && i % 2 > 0))
            {
                List_Alliance.Add (nowChr);
            }
            else
            {
                List_Enemy.Add (nowChr);

                // Enemy bots spawned for a beginner get their attack rate set to 0.7 on top of the
                // earlier adjustments.
                if (NetDataMgr.Instance.MyUserInfo_.level_ < beUserLv)
                {
                    nowChr.SetCustomAtkRate (0.7f);
                }
            }

            // 위치세팅
            if ((ServerConnectMgr.Instance.isTeamA && i == 0) || (!ServerConnectMgr.Instance.isTeamA && i == 1))
            {
                nowChr.Init_Chr (Trans_SpawnPoint.GetChild (i).position, _playerInfo.lv_hp, _playerInfo.lv_pr, _playerInfo.lv_sp);
            }
            else
            {
                // Bots use the one level that Dic_BotCheckLv holds for their character for HP,
                // power and speed alike; CheckAbleBot has to have filled that entry for every
                // character GetAbleBotChrId can return.
                int totalLv = Dic_BotCheckLv[nowChr.ChrID];
                nowChr.Init_Chr (Trans_SpawnPoint.GetChild (i).position, totalLv, totalLv, totalLv);
            }
        }

        // A fixed two-second wait comes before the loading panel is hidden and the game starts.
        yield return new WaitForSeconds (2f);
        Obj_PanLoading.SetActive (false);
        StartGame ();
    }

    /// <summary>
    /// Flips the board for a team-B user. The towers swap references and are re-initialized with
    /// their new chest types. Owner-less turrets trade lists: they are collected from alliance,
    /// enemy turrets are moved into alliance, and the collected ones are appended to enemy. Each
    /// owner-less turret then gets SetTeam true on the alliance side and false on the enemy side.
    /// Last, the camera moves to 4 units below the new enemy tower.
    /// </summary>
    private void SetTeamB_Game ()
    {
        // 진영 타워 관계 변경
        Ctr_Chest ourTeamChest = TowerAlliance;
        TowerAlliance = TowerEnemy;
        TowerEnemy = ourTeamChest;
        TowerAlliance.NowChestType = Ctr_Chest.ChestType.alliance;
        TowerAlliance.InitChest ();
        TowerEnemy.NowChestType = Ctr_Chest.ChestType.enemy;
        TowerEnemy.InitChest ();

        // 터렛 정보 변경
        List<Ctr_Chr> list_OwnerTurret = new List<Ctr_Chr> ();
        // The loops run backwards so that RemoveAt does not shift entries that have not been
        // checked yet.
        for (int i = List_Alliance.Count - 1; i >= 0; i--)
        {
            if (List_Alliance[i].NowChrType == Ctr_Chr.ChrType.Turret && List_Alliance[i].OwnerChr == null)
            {
                list_OwnerTurret.Add (List_Alliance[i]);
                List_Alliance.RemoveAt (i);
            }
        }
        for (int i = List_Enemy.Count - 1; i >= 0; i--)
        {
            if (List_Enemy[i].NowChrType == Ctr_Chr.ChrType.Turret && List_Enemy[i].OwnerChr == null)
            {
                List_Alliance.Add (List_Enemy[i]);
                List_Enemy.RemoveAt (i);
            }
        }
        for (int i = 0; i < list_OwnerTurret.Count; i++)
        {
            List_Enemy.Add (list_OwnerTurret[i]);
        }
        for (int i = List_Alliance.Count - 1; i >= 0; i--)
        {
            if (List_Alliance[i].NowChrType == Ctr_Chr.ChrType.Turret && List_Alliance[i].OwnerChr == null)
            {
                List_Alliance[i].SetTeam (true);
            }
        }
        for (int i = List_Enemy.Count - 1; i >= 0; i--)
        {
            if (List_Enemy[i].NowChrType == Ctr_Chr.ChrType.Turret && List_Enemy[i].OwnerChr == null)
            {
                List_Enemy[i].SetTeam (false);
            }
        }

        FollowCam.transform.position = new Vector3 (TowerEnemy.transform.position.x, TowerEnemy.transform.position.y - 4f, FollowCam.transform.position.z);
    }

    /// <summary>
    /// Builds a networked match from the room data, using the local user's entry as the reference
    /// for bot level checks; the user's own GSN has to be a key in Dic_RoomUserInfo.
    /// </summary>
    protected override IEnumerator ConnectServer_Routine ()
    {
        yield return null;

        // Owner TurretInfo Positioning
        TurretPositionSet ();

        // Table Data 읽기가 끝날때 까진 대기
        while (!TableDataMgr.Instance.isLoadComplete)
        {
            yield return null;
        }

        // 소켓에서 받은 Member 정보 생성
        ServerConnectMgr.RoomUserInfo _playerInfo = ServerConnectMgr.Instance.Dic_RoomUserInfo[ServerConnectMgr.Instance.UserGsn];
        CheckAbleBot (_playerInfo.chr, _playerInfo.lv_hp, _playerInfo.lv_pr, _playerInfo.lv_sp);

        // 진영 타워 초기 HP 지정
        if(JsonTableMgr.inst_.config_.version_.Equals("1.0.4"))
        {
            TowerAlliance.CustomHpSet(6000f);
            TowerEnemy.CustomHpSet(6000f);
        }
        else if (TableDataMgr.Instance.TD_CharacterInfo.ContainsKey("T_002"))
        {
            TowerAlliance.CustomHpSet(TableDataMgr.Instance.TD_CharacterInfo["T_002"].Hp_);
            TowerEnemy.CustomHpSet(TableDataMgr.Instance.TD_CharacterInfo["T_002"].Hp_);
        }
        else
        {
            TowerAlliance.CustomHpSet(5000f);
            TowerEnemy.CustomHpSet(5000f);
        }

        // 팀B로 세팅
        if (!ServerConnectMgr.Instance.isTeamA)
        {
            SetTeamB_Game();
        }

        // Member 생성
        yield return new WaitForSeconds (0.1f);
        // Room order decides the spawn point, so every client that shares the same roster order
        // places each user in the same slot. A null pool result skips that user but still uses up
        // its index.
        for (int i = 0; i < ServerConnectMgr.Instance.List_RoomUserGsn.Count; i++)
        {
            string nowGsn = ServerConnectMgr.Instance.List_RoomUserGsn[i];
            ServerConnectMgr.RoomUserInfo nowUserInfo = ServerConnectMgr.Instance.Dic_RoomUserInfo[nowGsn];
            Ctr_Chr nowChr = GetPoolChr (nowUserInfo.chr);
            yield return null;
            if (nowChr != null)
            {
                nowChr.UserGsn = nowGsn;
                nowChr.transform.SetParent (Trans_NodeChr);
                // 팀A, 팀B 구분
                if (ServerConnectMgr.Instance.List_AllinceUserGsn.Contains (nowGsn))
                {
                    if (nowGsn.Equals (ServerConnectMgr.Instance.UserGsn))
                    {
                        nowChr.isPlayer = true;
                        Chr_Player = nowChr;
                    }
                    List_Alliance.Add (nowChr);
                }
                else
                {
                    List_Enemy.Add (nowChr);
                }
                // 초기 설정
                nowChr.SetNickName (nowUserInfo.nick, nowUserInfo.country);
                nowChr.Init_Chr (Trans_SpawnPoint.GetChild (i).position, nowUserInfo.lv_hp, nowUserInfo.lv_pr, nowUserInfo.lv_sp);
            }
        }

        // 초기 설정 완료 통신 보내기
        JSONObject sendJson = new JSONObject ();
        sendJson.AddField ("gsn", ServerConnectMgr.Instance.UserGsn);
        sendJson.AddField ("channelno", (int) NowGameMode);
        sendJson.AddField ("roomid", ServerConnectMgr.Instance.NowRoomID);
        ServerConnectMgr.Instance.SIO_SendEvent ("JOIN_ROOM", sendJson);

        // 방장 자신의 BOT 마스터 GSN 값을 AI의 경우 마스터 GSN으로 지정해준다.
        yield return new WaitForSeconds (0.1f);
        // Waits with no time limit until StartMutiGame is set.
        while (!StartMutiGame)
        {
            yield return null;
        }
        // Every turret on both sides is tagged with the bot master's GSN. If this client is the
        // master, it controls the turrets as players and records them in List_MyBot; otherwise
        // their auto-targeting is turned off on this client.
        for (int i = 0; i < List_Alliance.Count; i++)
        {
            if (List_Alliance[i].NowChrType == Ctr_Chr.ChrType.Turret)
            {
                List_Alliance[i].AiMasterGSN = NowBotMaster;
                if (NowBotMaster.Equals (ServerConnectMgr.Instance.UserGsn))
                {
                    List_Alliance[i].isPlayer = true;
                    List_MyBot.Add (List_Alliance[i]);
                    List_MyBotGSN.Add (List_Alliance[i].UserGsn);
                }
                else
                {
                    List_Alliance[i].AutoTargeting = false;
                }
            }
        }
        for (int i = 0; i < List_Enemy.Count; i++)
        {
            if (List_Enemy[i].NowChrType == Ctr_Chr.ChrType.Turret)
            {
                List_Enemy[i].AiMasterGSN = NowBotMaster;
                if (NowBotMaster.Equals (ServerConnectMgr.Instance.UserGsn))
                {
                    List_Enemy[i].isPlayer = true;
                    List_MyBot.Add (List_Enemy[i]);
                    List_MyBotGSN.Add (List_Enemy[i].UserGsn);
                }
                else
                {
                    List_Enemy[i].AutoTargeting = false;
                }
            }

        }

        yield return new WaitForSeconds (1.5f);

        Obj_PanLoading.SetActive (false);
        StartGame();
    }

    /// <summary>
    /// Uses a slow camera follow (0.6) while the base start runs, then sets the tower HP labels to
    /// the towers' whole HP and both gauges to full. After 0.8 seconds the follow speed goes back
    /// to 0.1.
    /// </summary>
    public override void StartGame ()
    {
        // 진영타워 hP 숫자 초기 셋팅, 카메라, 진영타워 연출
        FollowCam.smoothTime = 0.6f;

        base.StartGame ();

        lbl_TeamHp_Blue.text = string.Format ("{0:F0}", TowerAlliance.leftHp);
        lbl_TeamHp_Red.text = string.Format ("{0:F0}", TowerEnemy.leftHp);
        img_TeamGuage_Red.fillAmount = img_TeamGuage_Blue.fillAmount = 1f;
        // Invoke looks the method up by name, so renaming CamFollowReturn_Invoke would quietly
        // stop the camera from speeding back up.
        Invoke ("CamFollowReturn_Invoke", 0.8f);
    }
    private void CamFollowReturn_Invoke ()
    {
        FollowCam.smoothTime = 0.1f;
    }

    // TowerAttack System
    protected override void Update ()
    {
        base.Update ();

        // 아군 타워 어택
        if (!Obj_ImgWarning.activeSelf && Pan_AlertAtk.activeSelf)
        {
            Obj_ImgWarning.SetActive (true);
        }
    }

    /// <summary>
    /// Decides the result from the remaining tower HP. Lower HP for the local side is a loss,
    /// higher is a win, and equal HP stores 3. An MVP is then chosen from the human characters on
    /// both sides.
    /// </summary>
    protected override void GameTimeOver ()
    {
        base.GameTimeOver ();

        // 승패 카운트
        if (TowerAlliance.leftHp < TowerEnemy.leftHp)
            OurTeamResult = (int)GameResultType.LOSE;
        else if (TowerAlliance.leftHp > TowerEnemy.leftHp)
            OurTeamResult = (int)GameResultType.WIN;
        else
            OurTeamResult = 3;

        // MVP 선정
        Ctr_Chr MVP = null;
        // The very low starting scores mean the first human checked always becomes the first MVP
        // candidate.
        int mvpScore = -100000;
        int mvpTowerDmg = -100000;
        for (int i = 0; i < List_Alliance.Count; i++)
        {
            if (List_Alliance[i].NowChrType != Ctr_Chr.ChrType.Human)
                continue;
            // Ally score is kills×3 − deaths×2 plus a tower bonus. The bonus is the share of the
            // enemy tower's set HP dealt as damage, counted in whole tenths, times 5. Example: 4
            // kills, 1 death and 1500 damage on a 5000-HP tower give 12 − 2 + 3×5 = 25.
            int score = List_Alliance[i].Cnt_Total_Kill * 3 - List_Alliance[i].Cnt_Total_Death * 2;
            int scoreTowerDmg = 0;
            if (List_Alliance[i].Dmg_Total_Tower > 0f)
            {
                scoreTowerDmg = (int) (List_Alliance[i].Dmg_Total_Tower / TowerEnemy.SetHp * 10f) * 5;
                score += scoreTowerDmg;
            }

            if (score > mvpScore)
            {
                mvpScore = score;
                MVP = List_Alliance[i];
                mvpTowerDmg = scoreTowerDmg;
            }
            else if (score == mvpScore && MVP != null)
            {
                if (List_Alliance[i].Cnt_Total_Kill > MVP.Cnt_Total_Kill ||
                    (List_Alliance[i].Cnt_Total_Kill == MVP.Cnt_Total_Kill && List_Alliance[i].Cnt_Total_Death < MVP.Cnt_Total_Death) ||
                    (List_Alliance[i].Cnt_Total_Kill == MVP.Cnt_Total_Kill && List_Alliance[i].Cnt_Total_Death == MVP.Cnt_Total_Death && scoreTowerDmg > mvpTowerDmg))
                {
                    mvpScore = score;
                    MVP = List_Alliance[i];
                    mvpTowerDmg = scoreTowerDmg;
                }
                else if (List_Alliance[i].Cnt_Total_Kill == MVP.Cnt_Total_Kill && List_Alliance[i].Cnt_Total_Death == MVP.Cnt_Total_Death && scoreTowerDmg == mvpTowerDmg && UnityEngine.Random.Range (0, 100) < 50)
                {
                    mvpScore = score;
                    MVP = List_Alliance[i];
                    mvpTowerDmg = scoreTowerDmg;
                }
            }
        }
        for (int i = 0; i < List_Enemy.Count; i++)
        {
            if (List_Enemy[i].NowChrType != Ctr_Chr.ChrType.Human)
                continue;
            // Enemies are weighted differently: kills×5 − deaths×2, with the tower bonus in tenths
            // times 3. The same 4 kills, 1 death and 1500 of 5000 damage give 20 − 2 + 9 = 27.
            int score = List_Enemy[i].Cnt_Total_Kill * 5 - List_Enemy[i].Cnt_Total_Death * 2;
            int scoreTowerDmg = 0;
            if (List_Enemy[i].Dmg_Total_Tower > 0f)
            {
                scoreTowerDmg = (int) (List_Enemy[i].Dmg_Total_Tower / TowerAlliance.SetHp * 10f) * 3;
                score += scoreTowerDmg;
            }

            if (score > mvpScore)
            {
                mvpScore = score;
                MVP = List_Enemy[i];
                mvpTowerDmg = scoreTowerDmg;
            }
            else if (score == mvpScore && MVP != null)
            {
                if (List_Enemy[i].Cnt_Total_Kill > MVP.Cnt_Total_Kill ||
                    (List_Enemy[i].Cnt_Total_Kill == MVP.Cnt_Total_Kill && List_Enemy[i].Cnt_Total_Death < MVP.Cnt_Total_Death) ||
                    (List_Enemy[i].Cnt_Total_Kill == MVP.Cnt_Total_Kill && List_Enemy[i].Cnt_Total_Death == MVP.Cnt_Total_Death && scoreTowerDmg > mvpTowerDmg))
                {
                    mvpScore = score;
                    MVP = List_Enemy[i];
                    mvpTowerDmg = scoreTowerDmg;
                }
                else if (List_Enemy[i].Cnt_Total_Kill == MVP.Cnt_Total_Kill && List_Enemy[i].Cnt_Total_Death == MVP.Cnt_Total_Death && scoreTowerDmg == mvpTowerDmg && UnityEngine.Random.Range (0, 100) < 50)
                {
                    mvpScore = score;
                    MVP = List_Enemy[i];
                    mvpTowerDmg = scoreTowerDmg;
                }
            }
        }
        Chr_MVP = MVP;

        // 멀티 GameResult 통신
        AppUtil.AppLog ("Click_BotHUD_BattleMode_Mode_GameOver", string.Empty, string.Empty);
        // Sends the result one second later, by method name, so the name string has to match
        // GameResultAct_Invoke.
        Invoke ("GameResultAct_Invoke", 1f);
    }
    /// <summary>
    /// Builds the result request. The boss fields are all zero, and the personal stats come from
    /// Chr_Player, so Chr_Player and Chr_MVP have to be set before this runs.
    /// </summary>
    private void GameResultAct_Invoke ()
    {
        // 서버에 데이터 전송
        Dictionary<string, object> dicParam = new Dictionary<string, object> ();
        dicParam.Add ("pg", "game_singleresult");
        dicParam.Add ("gsn", NetDataMgr.Instance.MyUserInfo_.gsn_);
        dicParam.Add ("mode", 2);
        dicParam.Add ("map_idx", ServerConnectMgr.Instance.NowMapIdx);

        // A room with more than one user reports its real room ID and user count. Otherwise a
        // count of 1 and a fresh GUID are sent, so every solo result has its own ID.
        if (ServerConnectMgr.Instance.List_RoomUserGsn.Count > 1)
        {
            dicParam.Add ("entry_user_cnt", ServerConnectMgr.Instance.List_RoomUserGsn.Count);
            dicParam.Add ("room_id", ServerConnectMgr.Instance.NowRoomID);
        }
        else
        {
            dicParam.Add ("entry_user_cnt", 1);
            dicParam.Add ("room_id", System.Guid.NewGuid ().ToString ());
        }
        dicParam.Add ("win", OurTeamResult);
        dicParam.Add ("win_side", ServerConnectMgr.Instance.isTeamA ? 2 : 1);
        dicParam.Add ("win_type", (int) GameEnd_LeftTime);
        dicParam.Add ("battle_rank", 0);
        dicParam.Add ("first_kill", FirstKill_GSN);
        dicParam.Add ("boss", 0);
        dicParam.Add ("boss_play_time", 0);
        dicParam.Add ("boss_kill", "0");
        dicParam.Add ("boss_hp", 0);
        // A networked human MVP reports its own GSN, and an AI-controlled one reports "0". An MVP
        // with an empty UserGsn (every offline character) reports the local GSN only if it is the
        // player, and "0" otherwise.
        if (!string.IsNullOrEmpty (Chr_MVP.UserGsn))
        {
            if (string.IsNullOrEmpty (Chr_MVP.AiMasterGSN))
            {
                dicParam.Add ("mvp", Chr_MVP.UserGsn);
            }
            else
            {
                dicParam.Add ("mvp", "0");
            }
        }
        else if (Chr_MVP.Equals (Chr_Player))
        {
            dicParam.Add ("mvp", NetDataMgr.Instance.MyUserInfo_.gsn_);
        }
        else
        {
            dicParam.Add ("mvp", "0");
        }
        JSONObject jsonTowerHP = new JSONObject ();
        // Because SetTeamB_Game swapped the references, key "1" always holds the HP of the tower
        // on the side that is not team A, and key "2" holds team A's tower.
        if (ServerConnectMgr.Instance.isTeamA)
        {
            jsonTowerHP.AddField ("1", TowerEnemy.leftHp);
            jsonTowerHP.AddField ("2", TowerAlliance.leftHp);
        }
        else
        {
            jsonTowerHP.AddField ("1", TowerAlliance.leftHp);
            jsonTowerHP.AddField ("2", TowerEnemy.leftHp);
        }
        dicParam.Add ("tower_hp", jsonTowerHP.ToString ());
        JSONObject jsonTurretAliHP = new JSONObject ();
        // Only board turrets with an owner and a non-negative index are reported, keyed by that
        // index and with HP truncated to an int.
        for (int i = 0; i < List_Alliance.Count; i++)
        {
            if (List_Alliance[i].NowChrType == Ctr_Chr.ChrType.Turret && List_Alliance[i].OwnerChr == null && List_Alliance[i].Idx_Turret > -1)
            {
                jsonTurretAliHP.AddField (List_Alliance[i].Idx_Turret.ToString (), (int) List_Alliance[i].leftHp);
            }
        }
        dicParam.Add ("turret_allience_hp", jsonTurretAliHP.ToString ());
        JSONObject jsonTurretEneHP = new JSONObject ();
        for (int i = 0; i < List_Enemy.Count; i++)
        {
            if (List_Enemy[i].NowChrType == Ctr_Chr.ChrType.Turret && List_Enemy[i].OwnerChr == null && List_Enemy[i].Idx_Turret > -1)
            {
                jsonTurretEneHP.AddField (List_Enemy[i].Idx_Turret.ToString (), (int) List_Enemy[i].leftHp);
            }
        }
        dicParam.Add ("turret_enemy_hp", jsonTurretEneHP);
        dicParam.Add ("turret_kill", Chr_Player.Cnt_Total_KillTurret);
        dicParam.Add ("tower_damage", Chr_Player.Dmg_Total_Tower);
        dicParam.Add ("play_char_id", TableDataMgr.Instance.TD_CharacterInfo[Chr_Player.ChrID].CharacterID_);
        dicParam.Add ("total_kill", Chr_Player.Cnt_Total_Kill);
        dicParam.Add ("total_death", Chr_Player.Cnt_Total_Death);
        dicParam.Add ("get_potion", Chr_Player.Cnt_Total_GetPotion);
        dicParam.Add ("get_jam", 0);
        dicParam.Add ("primary_shot", Chr_Player.Cnt_Total_FireShot);
        dicParam.Add ("super_shot", Chr_Player.Cnt_Total_FireSkill);

        ServerConnectMgr.Instance.WebAPI (dicParam, GameResultApi_Callback);
    }
    /// <summary>
    /// The call counts as successful only if it returned true and the nested "data.result" string
    /// equals "1". Any other outcome shows a system message whose callback restarts the app.
    /// </summary>
    private void GameResultApi_Callback (bool _result, JSONObject _data)
    {
        if (!_result || !_data.GetField ("data").GetField ("result").str.Equals ("1"))
        {
            int messageKey = 0;
            messageKey = 2000004;
            SystemMsg.show_msg (messageKey, () => AppUtil.RestartApplication ());
            return;
        }

        // The payload is stored before the result animation plays, so the result screen can read
        // GameResultJson.
        GameResultJson = _data.GetField ("data");
        if (OurTeamResult == (int)GameResultType.WIN)
        {
            ServerConnectMgr.Instance.LastGameWin = true;
        }

        AppUtil.AppLog ("Click_BotHUD_BattleMode_Mode_Result", string.Empty, string.Empty);

        // 승패화면 연출
        Ani_Result.Play ("ingame_result");
    }

    /// <summary>
    /// The respawn panel appears only for a local, non-AI player; AI turrets marked isPlayer have a
    /// master GSN and are excluded.
    /// </summary>
    public override void DeadChr (Ctr_Chr _chr)
    {
        base.DeadChr (_chr);

        // 죽음 팝업, AI가 아니라면
        if (string.IsNullOrEmpty (_chr.AiMasterGSN) && _chr.isPlayer)
        {
            Obj_PanRespawn.SetActive (true);
        }
    }

    /// <summary>
    /// Sets the gauges to remaining HP divided by set HP; for example, 2400 of 6000 fills 0.4.
    /// </summary>
    public void DamageTower (bool _isAllience)
    {
        // 진영타워 hp 숫자 및 연출
        lbl_TeamHp_Blue.text = string.Format ("{0:F0}", TowerAlliance.leftHp);
        lbl_TeamHp_Red.text = string.Format ("{0:F0}", TowerEnemy.leftHp);
        img_TeamGuage_Blue.fillAmount = TowerAlliance.leftHp / TowerAlliance.SetHp;
        img_TeamGuage_Red.fillAmount = TowerEnemy.leftHp / TowerEnemy.SetHp;

        // 아군 진영에 데미지가 입혀졌을 경우지만 연출이 끝난 경우
        if (_isAllience && !Pan_AlertAtk.activeSelf)
        {
            Pan_AlertAtk.SetActive (true);
            Invoke ("DamageTowerNotice_DisableInvoke", 3f);
        }
    }
    private void DamageTowerNotice_DisableInvoke ()
    {
        Pan_AlertAtk.SetActive (false);
    }

    /// <summary>
    /// Makes the same UI refresh as DamageTower, sets EndGame, and runs the destruction sequence
    /// that ends in GameTimeOver.
    /// </summary>
    public void DeadTower ()
    {
        // 진영타워 hp 숫자 및 연출
        lbl_TeamHp_Blue.text = string.Format ("{0:F0}", TowerAlliance.leftHp);
        lbl_TeamHp_Red.text = string.Format ("{0:F0}", TowerEnemy.leftHp);
        img_TeamGuage_Blue.fillAmount = TowerAlliance.leftHp / TowerAlliance.SetHp;
        img_TeamGuage_Red.fillAmount = TowerEnemy.leftHp / TowerEnemy.SetHp;

        // 시간조절
        EndGame = true;

        StartCoroutine (TowerBoomAct ());
    }

    private IEnumerator TowerBoomAct ()
    {
        // 카메라 타겟을 파괴된 진영으로 맞춰주기
        if (TowerAlliance.leftHp <= 0f)
        {
            FollowCam.target = TowerAlliance.transform;
        }
        else
        {
            FollowCam.target = TowerEnemy.transform;
        }
        // The vertical offset is nudged in opposite directions for the two teams.
        if (ServerConnectMgr.Instance.isTeamA)
        {
            FollowCam.Offset.y -= 1f;
        }
        else
        {
            FollowCam.Offset.y += 1f;
        }

        // 지연
        yield return new WaitForSeconds (0.1f);

        // 타임따위 Slow
        Time.timeScale = 0.2f;
        // Time starts at 0.2 speed and goes up by 0.1 after each wait. WaitForSeconds counts
        // scaled time, so the early steps take longer in real time. The loop ends once the scale
        // reaches or passes 1, and the line after it sets exactly 1.
        while (Time.timeScale < 1f)
        {
            yield return new WaitForSeconds (0.1f);
            Time.timeScale += 0.1f;
        }
        Time.timeScale = 1f;

        // 게임 종료
        GameTimeOver ();
    }
    #endregion
}

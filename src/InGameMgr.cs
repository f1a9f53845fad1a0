/*
 * Runs one match scene as an abstract MonoBehaviour base that subclasses extend through its
 * virtual coroutines and handlers. Start fits the camera and UI, then either starts a single game
 * or registers socket listeners and starts the server-connect coroutine. In multiplayer, the first
 * GSN in the START user list becomes NowBotMaster, which creates bots, sends heartbeats and
 * streams the movement of every bot it drives. HIPASS messages carry movement, fire and emoticons;
 * HISYNC messages carry life, object, pickup, death, respawn, bot-add and master-change events,
 * and characters are found by GSN in List_Enemy and List_Alliance. Update runs the countdown, the
 * skill gauge and keyboard, mouse or touch input until GameTimeOver sets EndGame.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using DG.Tweening;

/// <summary>
/// Subclasses supply the real load and connect coroutines (SigleGameLoad_Routine,
/// ConnectServer_Routine), which are empty here; the shared state below is public so characters and
/// chests can reach it through Instance.
/// </summary>
public abstract class InGameMgr : MonoBehaviour
{
	/// <summary>
	/// Values start at 1, so the battle-mode table is read with (int)NowGameMode - 1 as a
	/// zero-based row, e.g. BR = 3 reads row 2.
	/// </summary>
	public enum GameMode { TJB = 1, TDB, BR, BOSS }

	[SerializeField] protected RectTransform RectTrans_PanJoystick, RectTrans_Joystick, RectTrans_MoveTouchArea, RectTrans_TopUi;
	[SerializeField] protected Text lbl_leftTime, lbl_Score, lbl_Notice, lbl_remainAlive, lbl_comboKill;
	[SerializeField] protected GameObject Obj_PanLoading, Obj_PanRespawn, Obj_ImgDamage, Obj_ImgWarning, Obj_PanDisconnected, Pan_Reload, Pan_ComboNoti;
	[SerializeField] protected Animator Ani_Result;
	/// <summary>
	/// Assigned in Awake, so the most recently awakened manager wins if two exist.
	/// </summary>
	public static InGameMgr Instance;
	public Ctr_Chr Chr_Player;
	public Transform Pool_PosionChest, Pool_Jam;
	public Transform Trans_ArrowPlayer;
	public GameMode NowGameMode = GameMode.BR;
	/// <summary>
	/// Running counters used to build ids for dropped potions and jams; Start seeds Cnt_DropJam
	/// from the room index so each client numbers its jams in its own block of 1000.
	/// </summary>
	public int Cnt_DropPosion, Cnt_DropJam;
	[SerializeField] protected GameObject prf_dropPosion;
	[SerializeField] protected Transform Pool_Chr;
	public Transform Trans_NodeWorld, Trans_NodeBullet, Trans_MovePoint, Trans_NodeChr;
	[SerializeField] protected Image img_SkillTimeGauge;
	[SerializeField] protected GameObject Obj_SkillDisAble, Obj_SkillEnable, Obj_SkillBtn, Obj_SkillGaugePan;
	/// <summary>
	/// Largest distance, in screen pixels, that the joystick knob may move from where the move
	/// finger touched down; Start sets it to 70.
	/// </summary>
	protected float Radius_Joystick;
	/// <summary>
	/// Seconds shown on the respawn panel; DeadChr resets it to 5 and CountdownAlive_Invoke counts
	/// it down.
	/// </summary>
	protected int Sec_RemainAlive = 5;
	/// <summary>
	/// isTouch means a move input is active; isOneTouchShot means a move-area touch is still inside
	/// its 0.2 s tap window and would fire if released.
	/// </summary>
	protected bool isTouch, isOneTouchShot;
	public FollowCamera FollowCam;
	public float LeftgameTime;
	public bool EndGame;
	/// <summary>
	/// List_MyBot holds the non-human characters this client drives and whose movement it
	/// broadcasts, along with List_Alliance and List_Enemy, which every lookup by GSN searches.
	/// </summary>
	public List<Ctr_Chr> List_Alliance = new List<Ctr_Chr>(), List_Enemy = new List<Ctr_Chr>(), List_MyBot = new List<Ctr_Chr>();
	/// <summary>
	/// Kept in step with List_MyBot so incoming MOVE and FIRE_END messages for characters this
	/// client already drives can be ignored by GSN.
	/// </summary>
	protected List<string> List_MyBotGSN = new List<string>();
	public int Point_Alliance, Point_Enemy;
	/// <summary>
	/// Empty until START arrives; after that every message about a bot-controlled character is
	/// accepted only when its sender equals this value.
	/// </summary>
	public string NowBotMaster = string.Empty;
	/// <summary>
	/// List_Chest holds every chest the HISYNC handlers can find by idx_Chest, including dropped
	/// potion chests; List_HitAbleChest holds only the normal, alliance and enemy chests.
	/// </summary>
	public List<Ctr_Chest> List_Chest = new List<Ctr_Chest>(), List_HitAbleChest = new List<Ctr_Chest>();
	[SerializeField] protected List<GameObject> List_MapRootObj = new List<GameObject>();
	[SerializeField] protected List<Transform> List_SpawnPoint = new List<Transform>();
	/// <summary>
	/// Indexes List_SpawnPoint by the server's map index; Start forces that index to 0 when there
	/// is only one map root, so a single-entry list still resolves.
	/// </summary>
	protected Transform Trans_SpawnPoint
	{
		get
		{
			return List_SpawnPoint[ServerConnectMgr.Instance.NowMapIdx];
		}
	}
	public List<BoxCollider2D> List_WallCollider2D = new List<BoxCollider2D>();
	public List<Ctr_Grass> List_CtrGrass = new List<Ctr_Grass>();
	protected bool isButtonClicked, isSkillClicked;
	[SerializeField] protected InGamePan_KillNoti PanKillNoti;
	[SerializeField] protected Ctr_Reward CtrReward;

	/// <summary>
	/// Screen position where the current move finger touched down; the joystick pad is placed here
	/// and knob offsets are measured from it.
	/// </summary>
	protected Vector3 PosTouchOn = Vector3.zero;
	/// <summary>
	/// Where the joystick pad sits when idle; captured in Start and restored whenever a move touch
	/// ends or the player dies.
	/// </summary>
	protected Vector2 VecJoystickDefault = Vector3.zero;
	/// <summary>
	/// Base orthographic size after Start's aspect correction; HitDamagePlayer zooms relative to it
	/// and always tweens back to it.
	/// </summary>
	protected float SetOrthSize = 6.4f;

	// move world
	public Vector2 worldLeftBottom = new Vector2(-10, -10);
	/// <summary>
	/// Playfield rectangle used for camera limits, random bot spawns when a spawn index is out of
	/// range, and the box that dropped jams are scattered in.
	/// </summary>
	public Vector2 worldRightTop = new Vector2(10, 10);

	// 게임 끝
	public int OurTeamResult;
	/// <summary>
	/// If 0 or less, StartGame replaces it with the play time from the battle-mode table for the
	/// current mode.
	/// </summary>
	[SerializeField] protected float SetGameTime = 120f;
	/// <summary>
	/// Empty until the first character kill is attributed; "0" records a kill by a bot or by a
	/// character without a GSN.
	/// </summary>
	public string FirstKill_GSN = string.Empty;
	[SerializeField] private AudioClip Snd_BGM;
	public AudioClip Snd_hit, Snd_KillSuccess, snd_dead, Snd_Recovery, Snd_GetItem, snd_Reload, snd_EnableSkill, snd_Ready, snd_GameStart, snd_GameOver, snd_comboKill, snd_comboBigKill;
	[SerializeField] protected Ctr_Emoticon CtrEmo;
	public Ctr_Chr Chr_MVP;
	/// <summary>
	/// Only set when GameTimeOver runs while time still remains, so it holds the time left at an
	/// early finish.
	/// </summary>
	protected float GameEnd_LeftTime;
	public JSONObject GameResultJson;
	public bool MuteSFX;

	// Bot
	protected string[] OpenChrIDs = new string[] { "C_001", "C_002", "C_003", "C_004", "C_006", "C_007", "C_008", "C_012", "C_013", "C_014", "C_015", "C_017", "C_018", "C_021" };
	/// <summary>
	/// Character ids bots may use, rebuilt by CheckAbleBot from OpenChrIDs; AddBot and
	/// GetAbleBotChrId pick from it at random.
	/// </summary>
	protected List<string> List_BotAbleChrId = new List<string>();
	/// <summary>
	/// Bot level per allowed character id, clamped to 0..7; AddBot reads it for every bot, so
	/// CheckAbleBot must run first or the lookup throws.
	/// </summary>
	protected Dictionary<string, int> Dic_BotCheckLv = new Dictionary<string, int>();
	protected List<string> List_BotNickname = new List<string>();
	protected List<string> List_BotCountry = new List<string>();

	// Multi
	public InGameMOVE chrMoveServer, moveInstance = new InGameMOVE();
	public InGameFIRE chrFireServer, fireInstance = new InGameFIRE();
	/// <summary>
	/// Finger ids of the active move and shot touches; -1 means no finger owns that role.
	/// </summary>
	protected int idx_TouchMove = -1, idx_TouchShot = -1;
	/// <summary>
	/// Per-second and peak counts of MOVE sends for the player and for bots, shown on lbl_debug by
	/// SendMovePosToServer.
	/// </summary>
	private int DebugCountMoveSend_OneSec, DebugCountMoveSend_Max, DebugCountBotMoveSend_OneSec, DebugCountBotMoveSend_Max;
	[SerializeField] private Text lbl_debug;

	protected bool StartMutiGame;

	#region Unity_Function

	/// <summary>
	/// Setting Instance here, before any Start runs, lets other components' Start methods use
	/// InGameMgr.Instance.
	/// </summary>
	protected virtual void Awake()
	{
		Instance = this;
		// json DB load check
		if (TableDataMgr.Instance.isLoadComplete == false)
		{
		}
	}

	protected virtual void OnDestroy()
	{
		// Listeners are removed on destroy so the socket does not keep calling into a destroyed
		// scene manager.
		RemoveSIO_Listener();
	}

	protected virtual void RemoveSIO_Listener()
	{
		// Mirrors Start, which only registers these listeners when a UserGsn exists.
		if (string.IsNullOrEmpty(ServerConnectMgr.Instance.UserGsn) == false)
		{
			ServerConnectMgr.Instance.SIO_RemoveListener("JOIN_ROOM", SIO_JoinRoomCallback);
			ServerConnectMgr.Instance.SIO_RemoveListener("LEAVE_ROOM", SIO_LeaveRoomCallback);
			ServerConnectMgr.Instance.SIO_RemoveListener("START", SIO_StartGameCallback);
			ServerConnectMgr.Instance.SIO_RemoveListener("disconnect", SIO_DisConnectCallback);
			ServerConnectMgr.Instance.SIO_RemoveListener("HIPASS", SIO_HiPassCallback);
			ServerConnectMgr.Instance.SIO_RemoveListener("HISYNC", SIO_HiSyncCallback);
		}
	}

	protected virtual void Start()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		// Caps rendering at 60 frames per second and, just above, stops the screen dimming during
		// play.
		Application.targetFrameRate = 60;
		SetOrthSize = Camera.main.orthographicSize;
		Vector2 vecScreenRatio = new Vector2(Screen.width, Screen.height);
		float screenRatio = vecScreenRatio.x / vecScreenRatio.y;
		// 0.5625 is a 9:16 portrait ratio; on narrower screens the orthographic size grows so the
		// visible width stays at what 9:16 would show, e.g. 1080x2340 gives ratio 0.4615, factor
		// about 1.219, and 6.4 becomes about 7.8.
		float widenSizeRatio = 0.5625f;

		if (screenRatio < widenSizeRatio)
		{
			float Ratio = widenSizeRatio / screenRatio;
			SetOrthSize = SetOrthSize * Ratio;
			Camera.main.orthographicSize = SetOrthSize;
		}
		else
		{
			Camera.main.orthographicSize = SetOrthSize;
		}

		// The offset is scaled to a 1280-unit reference height; e.g. safeArea.y of 100 on a
		// 2340-pixel-high screen gives an anchored y of about -54.7.
		if (Screen.safeArea.y > 0)
		{
			// 전체화면에 그림을 깔고 Top UI를 SafeArea만큼 내려준다.
			RectTrans_TopUi.anchoredPosition = new Vector2(RectTrans_TopUi.anchoredPosition.x, -((Screen.safeArea.y / Screen.height) * 1280f));
		}
		Radius_Joystick = 70f;
		// The pad's starting position is remembered so it can be put back after each touch.
		VecJoystickDefault = RectTrans_PanJoystick.position;
		FollowCam = FindObjectOfType(typeof(FollowCamera)) as FollowCamera;

		// 스킬 게이지 초기화
		img_SkillTimeGauge.fillAmount = 0f;
		// Clears the skill arming and UI-click flags and shows the disabled skill art until the
		// gauge fills in Update.
		isButtonClicked = isSkillClicked = false;
		Obj_SkillDisAble.SetActive(true);
		Obj_SkillEnable.SetActive(false);
		// Both lists are refilled by StartGame from the instantiated map, so clearing here stops
		// stale entries from a previous scene.
		List_CtrGrass.Clear();
		List_WallCollider2D.Clear();
		EndGame = false;
		// Reset so a previous match's result does not carry over.
		ServerConnectMgr.Instance.LastGameWin = false;

		// With more than one map root the prefab at the server's map index is instantiated under
		// Trans_NodeWorld; otherwise no map is instantiated and the index is pinned to 0.
		if (List_MapRootObj.Count > 1)
		{
			var map = GameObject.Instantiate(List_MapRootObj[ServerConnectMgr.Instance.NowMapIdx]);
			map.transform.SetParent(Trans_NodeWorld, false);
		}
		else
		{
			ServerConnectMgr.Instance.NowMapIdx = 0;
		}

		FirstKill_GSN = string.Empty;

		//효과음 셋팅
		MuteSFX = (PlayerPrefs.GetInt("Sound", 1) == 1) ? false : true;

		//배경음 셋팅
		if (PlayerPrefs.GetInt("BGM", 1) != 1)
		{
			AudioMgr.Instance.SetBgmVolume(0f);
		}
		else
		{
			if (NowGameMode != GameMode.BR)
			{
				AudioMgr.Instance.SetBgmVolume(0.5f);
			}
		}

		if (MuteSFX == true)
		{
			AudioMgr.Instance.MuteSFX = true;
		}

		if (snd_Ready != null)
			AudioMgr.Instance.PlaySFX(snd_Ready);

		// The loading panel stays up until a subclass's load or connect routine hides it.
		Obj_PanLoading.SetActive(true);
		// An empty UserGsn means there is no server session, so the game runs locally without any
		// socket traffic.
		if (string.IsNullOrEmpty(ServerConnectMgr.Instance.UserGsn) == true)
		{
			StartSingleGame();
		}
		else
		{
			StartMutiGame = false;

			// Room position picks this client's jam id block, e.g. index 2 gives 3000 and ids
			// 3001, 3002...; a GSN not in the list gives -1 and a seed of 0.
			int idx_Room = ServerConnectMgr.Instance.List_RoomUserGsn.FindIndex(x => x.Equals(ServerConnectMgr.Instance.UserGsn));
			Cnt_DropJam = (idx_Room * 1000) + 1000;

			// These six registrations must match RemoveSIO_Listener exactly, or a handler would
			// outlive the scene.
			ServerConnectMgr.Instance.SIO_AddListener("JOIN_ROOM", SIO_JoinRoomCallback);
			ServerConnectMgr.Instance.SIO_AddListener("LEAVE_ROOM", SIO_LeaveRoomCallback);
			ServerConnectMgr.Instance.SIO_AddListener("START", SIO_StartGameCallback);
			ServerConnectMgr.Instance.SIO_AddListener("disconnect", SIO_DisConnectCallback);
			ServerConnectMgr.Instance.SIO_AddListener("HIPASS", SIO_HiPassCallback);
			ServerConnectMgr.Instance.SIO_AddListener("HISYNC", SIO_HiSyncCallback);
			StartCoroutine(ConnectServer_Routine());
		}
	}

	/// <summary>
	/// Copies every row of the random-nickname table into two parallel lists; they are not cleared
	/// here, so each call appends the whole table again.
	/// </summary>
	protected virtual void CheckBotNameRandomList()
	{
		for (int i = 0; i < JsonTableMgr.inst_.random_nick_.tables_.Count; i++)
		{
			List_BotNickname.Add(JsonTableMgr.inst_.random_nick_.GetNickName(i));
			List_BotCountry.Add(JsonTableMgr.inst_.random_nick_.GetCountryCode(i));
		}
	}

	/// <summary>
	/// Works out which characters bots may use and at what level, from the player's character, its
	/// three upgrade levels, the account level and the character's trophies.
	/// </summary>
	protected virtual void CheckAbleBot(string _chrID, int _hpLV, int _prLV, int _spLv)
	{
		CheckBotNameRandomList();
		CharacterTableData chrInfo = TableDataMgr.Instance.TD_CharacterInfo[_chrID];
		int getLv = _hpLV + _prLV + _spLv;

		int myChrTier = chrInfo.Tier_;

		// Below the beginner level the cap drops to tier 1; above the upper trophy bound it rises
		// by one, up to 4; below the lower bound tier 4 drops to 2 and tiers 2-3 drop by one;
		// otherwise tier 4 is capped at 3.
		if (NetDataMgr.Instance.MyUserInfo_.level_ < JsonTableMgr.inst_.common_.GetBeginner_Level(0))
		{
			myChrTier = 1;
		}
		else if (NetDataMgr.Instance.Dic_HeroInfo_[chrInfo.CharacterID_].trophy_ > JsonTableMgr.inst_.common_.GetBot_UpperTier_Trophy(0))
		{
			if (myChrTier < 4) myChrTier++;
		}
		else if (myChrTier > 1 && NetDataMgr.Instance.Dic_HeroInfo_[chrInfo.CharacterID_].trophy_ < JsonTableMgr.inst_.common_.GetBot_LowerTier_Trophy(0))
		{
			if (myChrTier == 4) myChrTier = 2;
			else myChrTier--;
		}
		else if (myChrTier == 4)
		{
			myChrTier = 3;
		}

		int halfLv = 0;
		// Nine upgrade levels make one bot level step, truncated: levels 5+4+3 = 12 give 1, and 20
		// give 2; a total of 3 or less gives 0.
		if (getLv > 3)
		{
			halfLv = (int)((getLv / 3f) / 3f);
		}

		Dic_BotCheckLv.Clear();
		List_BotAbleChrId.Clear();
		int gethalfLv = 0;
		int otherTier = 1;
		// Every open character at or below the adjusted tier is allowed, and its level is the step
		// count plus how far its tier sits below the player's unadjusted tier.
		for (int i = 0; i < OpenChrIDs.Length; i++)
		{
			otherTier = TableDataMgr.Instance.TD_CharacterInfo[OpenChrIDs[i]].Tier_;

			if (otherTier <= myChrTier)
			{
				List_BotAbleChrId.Add(OpenChrIDs[i]);
				if (NetDataMgr.Instance.MyUserInfo_.level_ < JsonTableMgr.inst_.common_.GetBeginner_Level(0))
				{
					gethalfLv = 0;
				}
				else
				{
					// E.g. own tier 3, step count 2, other tier 1 gives 2 + 2 = 4; clamped to 0..7
					// just below.
					gethalfLv = halfLv + (chrInfo.Tier_ - otherTier);
				}

				if (gethalfLv < 0)
				{
					gethalfLv = 0;
				}
				else if (gethalfLv > 7)
				{
					gethalfLv = 7;
				}
				Dic_BotCheckLv.Add(OpenChrIDs[i], gethalfLv);
			}
		}
	}

	/// <summary>
	/// Picks a bot character for _chrID; beginners get a uniform pick from List_BotAbleChrId, and
	/// an empty list makes the index throw.
	/// </summary>
	protected virtual string GetAbleBotChrId(string _chrID)
	{
		if (NetDataMgr.Instance.MyUserInfo_.level_ < JsonTableMgr.inst_.common_.GetBeginner_Level(0))
		{
			return List_BotAbleChrId[Random.Range(0, List_BotAbleChrId.Count)];
		}

		int myChrTier = TableDataMgr.Instance.TD_CharacterInfo[_chrID].Tier_;

		// The chance of keeping a pick from a higher tier than the player's: 500 for tier 1 and
		// for any tier other than 2 or 3, 200 for tier 2, 50 for tier 3.
		int decide = 500;
		if (myChrTier == 2)
		{
			decide = 200;
		}
		else if (myChrTier == 3)
		{
			decide = 50;
		}

		string chrID = List_BotAbleChrId[Random.Range(0, List_BotAbleChrId.Count)];
		int otherTier = TableDataMgr.Instance.TD_CharacterInfo[chrID].Tier_;

		// Redraws while the pick outranks the player and a 0..999 roll beats the threshold, so
		// with 200 a higher-tier pick survives each roll about 201 times in 1000.
		while (otherTier > myChrTier && Random.Range(0, 1000) > decide)
		{
			chrID = List_BotAbleChrId[Random.Range(0, List_BotAbleChrId.Count)];
			otherTier = TableDataMgr.Instance.TD_CharacterInfo[chrID].Tier_;
		}

		return chrID;
	}

	/// <summary>
	/// Returns a child of Pool_Chr whose name equals _chrID, searching from the last child, or
	/// instantiates the prefab from Resources and parents it under the pool.
	/// </summary>
	protected virtual Ctr_Chr GetPoolChr(string _chrID)
	{
		Ctr_Chr returnChr = null;
		if (Pool_Chr.childCount > 0)
		{
			for (int i = Pool_Chr.childCount - 1; i >= 0; i--)
			{
				if (Pool_Chr.GetChild(i).name.Equals(_chrID))
				{
					returnChr = Pool_Chr.GetChild(i).GetComponent<Ctr_Chr>();
					// 사실상 Pool에서 꺼내는게 아니라 Null이 아니면 다음 처리를 하기 때문에 나가줘야 한다.
					break;
				}
			} // end for
		} // end if

		if (returnChr == null)
		{
			// The prefab path is "prefab/chr/" plus the id; a missing resource leaves Instantiate
			// with nothing to clone.
			var tmpChr = Instantiate(Resources.Load(string.Format("prefab/chr/{0}", _chrID))) as GameObject;
			tmpChr.transform.SetParent(Pool_Chr);
			returnChr = tmpChr.GetComponent<Ctr_Chr>();
		}
		return returnChr;
	}

	/// <summary>
	/// Empty here; subclasses override it to connect and join the room.
	/// </summary>
	protected virtual IEnumerator ConnectServer_Routine()
	{
		yield break;
	}

	#region ServerConnected_Callback

	protected void SIO_DisConnectCallback(SocketIO.SocketIOEvent _ev)
	{
		Debug.Log(string.Format("SIO DisConnected!! {0}", _ev.ToString()));
		// Shows the disconnect panel; nothing here reconnects or stops the match.
		Obj_PanDisconnected.SetActive(true);
	}

	// 게임 시작 전 방 입장
	protected void SIO_JoinRoomCallback(SocketIO.SocketIOEvent _ev)
	{
		Debug.Log(string.Format("SIO JOIN_ROOM!! {0}", _ev.ToString()));
	}

	private void SIO_LeaveRoomCallback(SocketIO.SocketIOEvent _ev)
	{
		Debug.Log(string.Format("SIO LEAVE_ROOM!! {0}", _ev.ToString()));
	}

	// 게임 시작
	private void SIO_StartGameCallback(SocketIO.SocketIOEvent _ev)
	{
		Debug.Log(string.Format("SIO START!! {0}", _ev.ToString()));

		List<JSONObject> list = _ev.data.GetField("userlist").list;
		if (list.Count > 0)
		{
			NowBotMaster = list[0].str;
		}
		StartMutiGame = true;

		// 봇 생성
		if (NowBotMaster.Equals(ServerConnectMgr.Instance.UserGsn) == true)
		{
			// The master sends one heartbeat at once and then one every second until BOT_MATER
			// moves the role elsewhere.
			SendHeatBeatToServer_Invoke();
			InvokeRepeating("SendHeatBeatToServer_Invoke", 1f, 1f);

			int MaxChrCnt = JsonTableMgr.inst_.battle_mode_.GetEntryMemberCount((int)NowGameMode - 1);
			// Bots are only requested when the room has fewer users than the mode's entry count.
			if (ServerConnectMgr.Instance.List_RoomUserGsn.Count < MaxChrCnt)
			{
				AddBot();
			}
		}
	}

	/// <summary>
	/// Builds one BOTADD payload describing every missing seat and sends it as HISYNC; the bots
	/// themselves are created in SIO_HiSyncCallback's BOTADD branch.
	/// </summary>
	protected void AddBot()
	{
		int MaxChrCnt = JsonTableMgr.inst_.battle_mode_.GetEntryMemberCount((int)NowGameMode - 1);
		JSONObject jsonBots = new JSONObject();
		if (NowGameMode == GameMode.BR)
		{
			// BR fills the gap with free-for-all bots, e.g. entry count 10 and 3 users gives 7
			// bots, MultiBot_0..MultiBot_6, at spawn indexes 4..10.
			for (int i = MaxChrCnt - ServerConnectMgr.Instance.List_RoomUserGsn.Count, idx = 0; idx < i; idx++)
			{
				string randomChrId = List_BotAbleChrId[Random.Range(0, List_BotAbleChrId.Count)];
				JSONObject jsonBot = new JSONObject();
				jsonBot.AddField("gsn", string.Format("MultiBot_{0}", idx));
				if (List_BotNickname.Count > 0)
				{
					// The same index is removed from both name lists so nickname and country stay
					// paired and no name is used twice.
					int getBotNickNameIdx = Random.Range(0, List_BotNickname.Count);
					jsonBot.AddField("nick", List_BotNickname[getBotNickNameIdx]);
					List_BotNickname.RemoveAt(getBotNickNameIdx);
					jsonBot.AddField("country", List_BotCountry[getBotNickNameIdx]);
					List_BotCountry.RemoveAt(getBotNickNameIdx);
				}
				else
				{

					// Once the name table runs out, bots get "G_" plus a random six-digit number.
					jsonBot.AddField("nick", string.Format("G_{0}", Random.Range(100000, 1000000)));
					jsonBot.AddField("country", "g9");
				}
				jsonBot.AddField("chr", randomChrId);
				jsonBot.AddField("lv", Dic_BotCheckLv[randomChrId]);
				jsonBot.AddField("spwan_idx", ServerConnectMgr.Instance.List_RoomUserGsn.Count + 1 + idx);
				jsonBots.Add(jsonBot);
			}
		}
		else
		{
			// Team modes alternate seats by index, e.g. entry count 6 and 2 users gives
			// MultiBot_A2, MultiBot_B3, MultiBot_A4, MultiBot_B5, each spawning at its own index.
			for (int i = ServerConnectMgr.Instance.List_RoomUserGsn.Count; i < MaxChrCnt; i++)
			{
				string randomChrId = List_BotAbleChrId[Random.Range(0, List_BotAbleChrId.Count)];
				JSONObject jsonBot = new JSONObject();
				if (i % 2 == 0)
				{
					jsonBot.AddField("gsn", string.Format("MultiBot_A{0}", i));
					jsonBot.AddField("team", "A");
				}
				else
				{
					jsonBot.AddField("gsn", string.Format("MultiBot_B{0}", i));
					jsonBot.AddField("team", "B");
				}
				if (List_BotNickname.Count > 0)
				{
					int getBotNickNameIdx = Random.Range(0, List_BotNickname.Count);
					jsonBot.AddField("nick", List_BotNickname[getBotNickNameIdx]);
					List_BotNickname.RemoveAt(getBotNickNameIdx);
					jsonBot.AddField("country", List_BotCountry[getBotNickNameIdx]);
					List_BotCountry.RemoveAt(getBotNickNameIdx);
				}
				else
				{

					jsonBot.AddField("nick", string.Format("G_{0}", Random.Range(100000, 1000000)));
					jsonBot.AddField("country", "g9");
				}
				jsonBot.AddField("chr", randomChrId);
				jsonBot.AddField("lv", Dic_BotCheckLv[randomChrId]);
				jsonBot.AddField("spwan_idx", i);
				jsonBots.Add(jsonBot);
			}
		}
		JSONObject jsonData = new JSONObject();
		jsonData.AddField("tag", "BOTADD");
		jsonData.AddField("master_gsn", ServerConnectMgr.Instance.UserGsn);
		jsonData.AddField("bots", jsonBots);
		// Sent with SIO_SendEvent, unlike the in-game events, which use SIO_SendInGameEvent.
		ServerConnectMgr.Instance.SIO_SendEvent("HISYNC", jsonData);
	}

	protected void SendHeatBeatToServer_Invoke()
	{
		ServerConnectMgr.Instance.SIO_SendEvent("HEARTBEAT", null);
	}

	/// <summary>
	/// Sends MOVE only when a driven character's direction changes, not every frame, for the player
	/// and for every bot in List_MyBot, and keeps running while time remains or this client still
	/// drives bots.
	/// </summary>
	protected virtual IEnumerator SendMovePosToServer()
	{
		float leftDebugTime = 1f;
		while (LeftgameTime > 0f || List_MyBot.Count > 0)
		{
			yield return null;
			leftDebugTime -= Time.deltaTime;

			// 디버그 테이블
			if (leftDebugTime <= 0f)
			{
				if (DebugCountBotMoveSend_Max > 0)
				{
					lbl_debug.text = string.Format("MSC : {0}\nMax : {1}\nMSC_Bot : {2}\nMax_Bot : {3}", DebugCountMoveSend_OneSec, DebugCountMoveSend_Max, DebugCountBotMoveSend_OneSec, DebugCountBotMoveSend_Max);
				}
				else
				{
					lbl_debug.text = string.Format("MSC : {0}\nMax : {1}", DebugCountMoveSend_OneSec, DebugCountMoveSend_Max);
				}
				leftDebugTime = 1f;
				DebugCountMoveSend_OneSec = 0;
				DebugCountBotMoveSend_OneSec = 0;
			}

			// Comparing with the last sent direction is what limits traffic; the direction is
			// stored before sending so the next frame only sends on a further change.
			if (Chr_Player.lastSendMoveDirection_Rotate != Chr_Player.MoveDirection_Rotate)
			{
				DebugCountMoveSend_OneSec++;
				if (DebugCountMoveSend_OneSec > DebugCountMoveSend_Max)
				{
					DebugCountMoveSend_Max = DebugCountMoveSend_OneSec;
				}

				Chr_Player.lastSendMoveDirection_Rotate = Chr_Player.MoveDirection_Rotate;

				moveInstance.tag = "MOVE";
				moveInstance.gsn = ServerConnectMgr.Instance.UserGsn;
				// The position goes in cPos.x and cPos.y, and the facing rotation rides in cPos.z.
				moveInstance.set_cPos(Chr_Player.transform.position.x, Chr_Player.transform.position.y, Chr_Player.MoveDirection_Rotate);

				ServerConnectMgr.Instance.SIO_SendInGameEvent("HIPASS", JSONObject.Create(JsonUtility.ToJson(moveInstance)));
			}

			for (int i = 0; i < List_MyBot.Count; i++)
			{
				if (List_MyBot[i].lastSendMoveDirection_Rotate != List_MyBot[i].MoveDirection_Rotate)
				{
					DebugCountBotMoveSend_OneSec++;
					if (DebugCountBotMoveSend_OneSec > DebugCountBotMoveSend_Max)
					{
						DebugCountBotMoveSend_Max = DebugCountBotMoveSend_OneSec;
					}

					List_MyBot[i].lastSendMoveDirection_Rotate = List_MyBot[i].MoveDirection_Rotate;

					moveInstance.tag = "MOVE";
					// The same reused moveInstance is refilled for each bot with that bot's GSN
					// before serializing.
					moveInstance.gsn = List_MyBot[i].UserGsn;
					moveInstance.set_cPos(List_MyBot[i].transform.position.x, List_MyBot[i].transform.position.y, List_MyBot[i].MoveDirection_Rotate);

					ServerConnectMgr.Instance.SIO_SendInGameEvent("HIPASS", JSONObject.Create(JsonUtility.ToJson(moveInstance)));
				}
			}
		}
	}

	/// <summary>
	/// wID is 0 for a normal shot and 1 for a skill; the shot index is sent one higher than given,
	/// while SIO_SendFireDestroy sends it unchanged.
	/// </summary>
	public virtual void SIO_SendFire(string _gsn, Vector3 _curPos, Vector3 _destPos, int _shotIdx, bool _isSkill = false)
	{
		fireInstance.tag = "FIRE";
		fireInstance.gsn = _gsn;
		fireInstance.wID = (_isSkill == false) ? 0 : 1;
		fireInstance.idx = _shotIdx + 1;
		fireInstance.cPos = _curPos;
		fireInstance.dPos = _destPos;

		ServerConnectMgr.Instance.SIO_SendInGameEvent("HIPASS", JSONObject.Create(JsonUtility.ToJson(fireInstance)));
	}

	public virtual void SIO_SendFireDestroy(string _gsn, int _shotIdx, bool _isSkill = false)
	{
		JSONObject jsonData = new JSONObject();
		jsonData.AddField("tag", "FIRE_END");
		jsonData.AddField("gsn", _gsn);
		jsonData.AddField("wID", (_isSkill == false) ? 0 : 1);
		jsonData.AddField("idx", _shotIdx);

		ServerConnectMgr.Instance.SIO_SendInGameEvent("HIPASS", jsonData);
	}

	// 싱글게임 끝 상대편/ 멀티게임 상대 유저들
	public virtual void SIO_HiPassCallback(SocketIO.SocketIOEvent _ev)
	{
		string tmpTag = _ev.data.GetField("tag").str;
		if (tmpTag.Equals("FIRE"))
		{
			string getGsn = _ev.data.GetField("gsn").str;
			Ctr_Chr chr = GetCtrChr(getGsn);
			if (chr != null && chr.NowState != Ctr_Chr.ChrState.dead)
			{
				if (string.IsNullOrEmpty(chr.AiMasterGSN) == false
					&& NowBotMaster.Equals(_ev.data.GetField("sender").str) == false)
				{
					return;
				}
				chrFireServer = JsonUtility.FromJson<InGameFIRE>(_ev.data.ToString());

				// 컨트롤 Player에서 걸러짐
				chr.ShootBulletFromServer(chrFireServer.cPos, chrFireServer.dPos, chrFireServer.idx, (chrFireServer.wID == 1));
			}
		}
		else if (tmpTag.Equals("FIRE_END"))
		{
			string getGsn = _ev.data.GetField("gsn").str;
			// Matching by prefix skips the local player's own shots and any shot owned by a bot
			// this client drives.
			if (getGsn.StartsWith(Chr_Player.UserGsn) || List_MyBotGSN.Contains(getGsn))
			{
				return;
			}

			Ctr_Chr chr = GetCtrChr(getGsn);
			if (chr != null && chr.NowState != Ctr_Chr.ChrState.dead)
			{
				if (string.IsNullOrEmpty(chr.AiMasterGSN) == false
					&& NowBotMaster.Equals(_ev.data.GetField("sender").str) == false)
				{
					return;
				}
				chr.ShootBulletDestroyFromServer((int)_ev.data.GetField("idx").f, ((int)_ev.data.GetField("wID").f == 1));
			}
		}
		else if (tmpTag.Equals("EMO"))
		{
			string getGsn = _ev.data.GetField("gsn").str;
			// The local player's own emoticon is not shown a second time.
			if (getGsn.StartsWith(Chr_Player.UserGsn))
			{
				return;
			}
			CtrEmo.ShowEmoticon((int)_ev.data.GetField("idx").f, _ev.data.GetField("nick").str);
		}
		else if (tmpTag.Equals("MOVE"))
		{
			// 내가 가진 캐릭터는 클라이언트에서 조절한다.
			string getGsn = _ev.data.GetField("gsn").str;
			// Bots this client drives are positioned locally, so echoes of their moves are
			// ignored.
			if (List_MyBotGSN.Contains(getGsn)) return;

			Ctr_Chr chr = GetCtrChr(getGsn);
			if (chr != null && chr.NowState != Ctr_Chr.ChrState.dead)
			{
				if (string.IsNullOrEmpty(chr.AiMasterGSN) == false
					&& NowBotMaster.Equals(_ev.data.GetField("sender").str) == false)
				{
					return;
				}

				chrMoveServer = JsonUtility.FromJson<InGameMOVE>(_ev.data.ToString());
				// cPos carries x, y and the facing rotation packed by SendMovePosToServer.
				chr.SetPositionFromServer(chrMoveServer.cPos);
			}
		}
	}

	/// <summary>
	/// Applies shared state changes by tag; each branch looks up its target by GSN or object id and
	/// does nothing when it is not found.
	/// </summary>
	public virtual void SIO_HiSyncCallback(SocketIO.SocketIOEvent _ev)
	{
		string tmpTag = _ev.data.GetField("tag").str;

		if (tmpTag.Equals("LIFE"))
		{
			string getGsn = _ev.data.GetField("gsn").str;
			float getCLife = _ev.data.GetField("cLife").f;
			Ctr_Chr chr = GetCtrChr(getGsn);
			if (chr != null && chr.NowState != Ctr_Chr.ChrState.dead)
			{
				// 자폭처리 케이스 추가
				chr.UpdateChangeHp_FromServer(getCLife);
				// A kill is only processed when the hit leaves the character at 0 or less and the
				// change was damage, so heals never count as kills.
				if (chr.leftHp <= 0 && getCLife < 0)
				{
					string killerNick = ".";
					if (_ev.data.HasField("sGsn"))
					{
						// Kill credit needs the shooter's GSN; without sGsn the death is reported
						// with killer name ".".
						Ctr_Chr shotBy = GetCtrChr(_ev.data.GetField("sGsn").str);
						killerNick = shotBy.nickName;

						// 죽은 대상이 캐릭터일때만 (포탑 처치 제외)
						if (chr.NowChrType == Ctr_Chr.ChrType.Character)
						{
							shotBy.Cnt_Total_Kill++;
							shotBy.Cnt_ComboKill++;
							if (shotBy.Equals(Chr_Player) && shotBy.Cnt_ComboKill > 1) { ComboKillNoti(shotBy.Cnt_ComboKill); }
							if (shotBy.OwnerChr != null)
							{
								shotBy.OwnerChr.Cnt_Total_Kill++;
								shotBy.OwnerChr.Cnt_ComboKill++;
								if (shotBy.OwnerChr.Equals(Chr_Player) && shotBy.OwnerChr.Cnt_ComboKill > 1) { ComboKillNoti(shotBy.OwnerChr.Cnt_ComboKill); }
							}
						}
						// 아군 포탑이 하나도 없는 상태 (적 캐릭)
						else if (chr.NowChrType == Ctr_Chr.ChrType.Turret && chr.OwnerChr == null)
						{
							if (shotBy.NowChrType == Ctr_Chr.ChrType.Turret)
							{
								if (shotBy.OwnerChr != null)
								{
									shotBy.OwnerChr.Cnt_Total_KillTurret++;
								}
								shotBy.Cnt_Total_KillTurret++;
							}
							else
							{
								shotBy.Cnt_Total_KillTurret++;
							}
						}
					}
					DeadNoti(chr, killerNick);
				}
			}
		}
		else if (tmpTag.Equals("OBJ_LIFE"))
		{
			int getObjID = (int)_ev.data.GetField("objID").f;
			float getCLife = _ev.data.GetField("cLife").f;
			for (int i = 0; i < List_Chest.Count; i++)
			{
				// The first chest with the matching id takes the change, then the loop stops.
				if (List_Chest[i].idx_Chest == getObjID)
				{
					if (getCLife < 0)
					{
						if (List_Chest[i].NowChestType == Ctr_Chest.ChestType.alliance
							|| List_Chest[i].NowChestType == Ctr_Chest.ChestType.enemy)
						{
							if (_ev.data.HasField("sGsn"))
							{
								Ctr_Chr shotBy = GetCtrChr(_ev.data.GetField("sGsn").str);
								// Tower damage is capped at the chest's remaining life, e.g.
								// leftHp 150 and change -200 credit 150, while change -50 credits
								// 50.
								if (List_Chest[i].leftHp + getCLife <= 0)
								{
									shotBy.Dmg_Total_Tower += List_Chest[i].leftHp;
									if (shotBy.OwnerChr != null)
									{
										shotBy.OwnerChr.Dmg_Total_Tower += List_Chest[i].leftHp;
									}
								}
								else
								{
									shotBy.Dmg_Total_Tower += -getCLife;
									if (shotBy.OwnerChr != null)
									{
										shotBy.OwnerChr.Dmg_Total_Tower += -getCLife;
									}
								}
							}
						}
					}

					List_Chest[i].UpdateChangeHp_FromServer(getCLife);
					break;
				}
			}
		}
		else if (tmpTag.Equals("POTION"))
		{
			string getGsn = _ev.data.GetField("gsn").str;
			int getCCnt = (int)_ev.data.GetField("cCnt").f;
			Ctr_Chr chr = GetCtrChr(getGsn);
			if (chr != null && chr.NowState != Ctr_Chr.ChrState.dead)
			{
				if (string.IsNullOrEmpty(chr.AiMasterGSN) == false
					&& NowBotMaster.Equals(_ev.data.GetField("sender").str) == false)
				{
					return;
				}

				chr.UpdateHasPotion(getCCnt);
				chr.UpdateCureHp(200f);
			}

			int getObjID = (int)_ev.data.GetField("objID").f;
			for (int i = 0; i < List_Chest.Count; i++)
			{
				if (List_Chest[i].idx_Chest == getObjID)
				{
					List_Chest[i].UpdateChangeHide();
					break;
				}
			}
		}
		else if (tmpTag.Equals("SPAWNJAM"))
		{
			if (NowBotMaster.Equals(_ev.data.GetField("sender").str) == false)
			{
				return;
			}

			int getObjID = (int)_ev.data.GetField("objID").f;
			string[] tmpPos = _ev.data.GetField("pos").str.Split(new string[] { "," }, System.StringSplitOptions.None);
			// Only the bot master's jam spawns count; z is set to y * 0.01, the same depth rule
			// the DEAD branch uses for dropped potions.
			InGameMgr_TJB.Instance_.UpdateSpawnJam(new Vector3(float.Parse(tmpPos[0], CultureInfo.InvariantCulture), float.Parse(tmpPos[1], CultureInfo.InvariantCulture), float.Parse(tmpPos[1], CultureInfo.InvariantCulture) * 0.01f), getObjID);
		}
		else if (tmpTag.Equals("GETJAM"))
		{
			string getGsn = _ev.data.GetField("gsn").str;
			int getCCnt = (int)_ev.data.GetField("cCnt").f;
			Ctr_Chr chr = GetCtrChr(getGsn);
			if (chr != null && chr.NowState != Ctr_Chr.ChrState.dead)
			{
				if (string.IsNullOrEmpty(chr.AiMasterGSN) == false
					&& NowBotMaster.Equals(_ev.data.GetField("sender").str) == false)
				{
					return;
				}

				chr.UpdateHasJam(getCCnt);
			}

			int getObjID = (int)_ev.data.GetField("objID").f;
			for (int i = 0; i < List_Chest.Count; i++)
			{
				if (List_Chest[i].idx_Chest == getObjID)
				{
					List_Chest[i].UpdateChangeHide();
					break;
				}
			}
		}
		else if (tmpTag.Equals("SPEED"))
		{
			string getGsn = _ev.data.GetField("gsn").str;
			Ctr_Chr chr = GetCtrChr(getGsn);
			if (chr != null && chr.NowState != Ctr_Chr.ChrState.dead)
			{
				// Unlike most branches, speed changes are accepted from any sender.
				chr.Update_ChangeMoveSpeed(_ev.data.GetField("rate").f, _ev.data.GetField("time").f);
			}
		}
		else if (tmpTag.Equals("DEAD"))
		{
			string getGsn = _ev.data.GetField("gsn").str;
			Ctr_Chr chr = GetCtrChr(getGsn);
			if (chr != null)
			{
				if (string.IsNullOrEmpty(chr.AiMasterGSN) == false && NowBotMaster.Equals(_ev.data.GetField("sender").str) == false)
				{
					return;
				}

				// A character already dead is not killed again, but its drop can still be
				// processed below.
				if (chr.NowState != Ctr_Chr.ChrState.dead)
				{
					chr.leftHp = 0f;
					chr.transform.DOKill();
					chr.SetChrState(Ctr_Chr.ChrState.dead);
				}

				// completeDeadDrop makes the drop happen once per death even if DEAD arrives more
				// than once.
				if (chr.completeDeadDrop == false
					&& _ev.data.GetField("drop").IsArray)
				{
					List<JSONObject> tmpJsonList = _ev.data.GetField("drop").list;
					if (tmpJsonList.Count > 0)
					{
						if (NowGameMode == GameMode.BR || NowGameMode == GameMode.TDB)
						{
							// BR and TDB send a single "x,y,count" entry; the count becomes
							// Cnt_DropPosion, which sets the potion chest's id, and the character
							// is moved to the drop point first.
							string[] tmpPos = tmpJsonList[0].str.Split(new string[] { "," }, System.StringSplitOptions.None);
							Cnt_DropPosion = int.Parse(tmpPos[2]);
							chr.transform.position = new Vector3(float.Parse(tmpPos[0], CultureInfo.InvariantCulture), float.Parse(tmpPos[1], CultureInfo.InvariantCulture), float.Parse(tmpPos[1], CultureInfo.InvariantCulture) * 0.01f);
							UpdateDropChrPosion(chr);
						}
						else if (NowGameMode == GameMode.TJB)
						{
							List<Vector3> List_DropJamPos = new List<Vector3>();
							for (int i = 0; i < tmpJsonList.Count; i++)
							{
								// TJB sends one "x,y,id" entry per jam; the id travels in z and
								// UpdateDropChrJam writes it into idx_Chest.
								string[] tmpPos = tmpJsonList[i].str.Split(new string[] { "," }, System.StringSplitOptions.None);
								List_DropJamPos.Add(new Vector3(float.Parse(tmpPos[0], CultureInfo.InvariantCulture), float.Parse(tmpPos[1], CultureInfo.InvariantCulture), float.Parse(tmpPos[2], CultureInfo.InvariantCulture)));
							}
							UpdateDropChrJam(chr, List_DropJamPos);
						}
					}
				}
			}
		}
		else if (tmpTag.Equals("USER_OUT"))
		{
			string getGsn = _ev.data.GetField("gsn").str;
			Ctr_Chr chr = GetCtrChr(getGsn);
			if (chr != null)
			{
				// 방장 고치기
				chr.AiMasterGSN = NowBotMaster;

				// 방장의 경우 몬스터 보유
				if (NowBotMaster.Equals(ServerConnectMgr.Instance.UserGsn))
				{
					List_MyBot.Add(chr);
					List_MyBotGSN.Add(getGsn);
					chr.isPlayer = true;
					chr.AutoTargeting = true;
				}

				// 돼졌을땐 ANI 패스
				if (chr.NowState != Ctr_Chr.ChrState.dead)
				{
					chr.SetChrState(Ctr_Chr.ChrState.idle);
				}
			}
		}
		else if (tmpTag.Equals("RESPAWN"))
		{
			string getGsn = _ev.data.GetField("gsn").str;
			Ctr_Chr chr = GetCtrChr(getGsn);
			// Only remote characters that are currently dead are re-initialized, using their
			// stored upgrade levels.
			if (chr != null && chr.isPlayer == false && chr.NowState == Ctr_Chr.ChrState.dead)
			{
				if (string.IsNullOrEmpty(chr.AiMasterGSN) == false && NowBotMaster.Equals(_ev.data.GetField("sender").str) == false)
				{
					return;
				}
				string[] cPos = _ev.data.GetField("cPos").str.Split(new string[] { "," }, System.StringSplitOptions.None);
				chr.Init_Chr(new Vector2(float.Parse(cPos[0], CultureInfo.InvariantCulture), float.Parse(cPos[1], CultureInfo.InvariantCulture)), chr.DataChrInfo.lv_hp, chr.DataChrInfo.lv_shot, chr.DataChrInfo.lv_skill);
			}
		}
		else if (tmpTag.Equals("BOTADD"))
		{
			string id = _ev.data.GetField("master_gsn").str;
			// Bot lists from anyone but the current master are ignored, so only one set of bots is
			// created.
			if (NowBotMaster.Equals(id) == false)
			{
				return;
			}

			List<JSONObject> bots = _ev.data.GetField("bots").list;
			for (int i = 0; i < bots.Count; i++)
			{
				JSONObject subJsonBot = bots[i];
				string tmpBotGsn = subJsonBot.GetField("gsn").str;
				Ctr_Chr chr = GetPoolChr(subJsonBot.GetField("chr").str);
				if (chr != null)
				{
					chr.UserGsn = tmpBotGsn;
					chr.AiMasterGSN = id;
					chr.transform.SetParent(Trans_NodeChr);

					// In BR every bot is an enemy; in team modes team "A" bots are allies only
					// when this client is on team A.
					if (NowGameMode == GameMode.BR)
					{
						List_Enemy.Add(chr);
					}
					else
					{
						if (ServerConnectMgr.Instance.isTeamA)
						{
							if (subJsonBot.GetField("team").str.Equals("A"))
							{
								List_Alliance.Add(chr);
							}
							else
							{
								List_Enemy.Add(chr);
							}
						}
						else
						{
							if (subJsonBot.GetField("team").str.Equals("A"))
							{
								List_Enemy.Add(chr);
							}
							else
							{
								List_Alliance.Add(chr);
							}
						}
					}

					chr.SetNickName(subJsonBot.GetField("nick").str, subJsonBot.GetField("country").str);
					int idx = (int)subJsonBot.GetField("spwan_idx").f;
					// Spawn index 5 uses child 5 if the spawn root has more than five children;
					// otherwise the bot starts at a random point inside the world rectangle.
					if (idx < Trans_SpawnPoint.childCount)
					{
						chr.Init_Chr(Trans_SpawnPoint.GetChild(idx).position, 0, 0, 0);
					}
					else
					{
						chr.Init_Chr(new Vector2(Random.Range(worldLeftBottom.x, worldRightTop.x), Random.Range(worldLeftBottom.y, worldRightTop.y)), 0, 0, 0);
					}

					// Only the master's client drives the new bots and records their GSNs.
					if (id.Equals(ServerConnectMgr.Instance.UserGsn))
					{
						List_MyBot.Add(chr);
						List_MyBotGSN.Add(tmpBotGsn);
						chr.isPlayer = true;
						chr.AutoTargeting = true;
					}
				} // end if tmpBot
			} // end for

		}
		else if (tmpTag.Equals("BOT_MATER"))
		{
			// 강종 시 Mater는 바뀐다.
			string tmpMater = _ev.data.GetField("gsn").str;
			// A repeat of the current master is ignored.
			if (NowBotMaster.Equals(tmpMater))
			{
				// 중복체크
				return;
			}
			Debug.Log("SIO HISYNC!! BOT_MATER : " + NowBotMaster + " => " + tmpMater);
			bool isOldMaster = NowBotMaster.Equals(ServerConnectMgr.Instance.UserGsn);
			NowBotMaster = tmpMater;
			// Every bot-controlled character on both sides is handed to the new master; the new
			// master's client drives them and every other client stops.
			for (int i = 0; i < List_Alliance.Count; i++)
			{
				if (string.IsNullOrEmpty(List_Alliance[i].AiMasterGSN) == false)
				{
					List_Alliance[i].AiMasterGSN = tmpMater;

					if (tmpMater.Equals(ServerConnectMgr.Instance.UserGsn))
					{
						List_MyBot.Add(List_Alliance[i]);
						List_MyBotGSN.Add(List_Alliance[i].UserGsn);
						List_Alliance[i].isPlayer = true;
						List_Alliance[i].AutoTargeting = true;
					}
					else
					{
						List_Alliance[i].isPlayer = false;
						List_Alliance[i].AutoTargeting = false;
					}

					if (List_Alliance[i].NowState != Ctr_Chr.ChrState.dead)
					{
						List_Alliance[i].SetChrState(Ctr_Chr.ChrState.idle);
					}
				}
			}
			for (int i = 0; i < List_Enemy.Count; i++)
			{
				if (string.IsNullOrEmpty(List_Enemy[i].AiMasterGSN) == false)
				{
					List_Enemy[i].AiMasterGSN = tmpMater;

					if (tmpMater.Equals(ServerConnectMgr.Instance.UserGsn))
					{
						List_MyBot.Add(List_Enemy[i]);
						List_MyBotGSN.Add(List_Enemy[i].UserGsn);
						List_Enemy[i].isPlayer = true;
						List_Enemy[i].AutoTargeting = true;
					}
					else
					{
						List_Enemy[i].isPlayer = false;
						List_Enemy[i].AutoTargeting = false;
					}

					if (List_Enemy[i].NowState != Ctr_Chr.ChrState.dead)
					{
						List_Enemy[i].SetChrState(Ctr_Chr.ChrState.idle);
					}
				}
			}

			// The old master drops its bot lists and heartbeat, and in TJB stops spawning jams;
			// the new master starts both.
			if (isOldMaster == true)
			{
				List_MyBot.Clear();
				List_MyBotGSN.Clear();
				CancelInvoke("SendHeatBeatToServer_Invoke");

				if (NowGameMode == GameMode.TJB)
				{
					InGameMgr_TJB.Instance_.SpawnJamStop();
				}
			}
			else if (tmpMater.Equals(ServerConnectMgr.Instance.UserGsn))
			{
				SendHeatBeatToServer_Invoke();
				InvokeRepeating("SendHeatBeatToServer_Invoke", 1f, 1f);

				if (NowGameMode == GameMode.TJB)
				{
					InGameMgr_TJB.Instance_.SpawnJamStart();
				}
			}
		}
	}

	/// <summary>
	/// Linear search by exact GSN, enemies first, then allies; returns null when nobody matches.
	/// </summary>
	public virtual Ctr_Chr GetCtrChr(string _gsn)
	{
		for (int i = 0; i < List_Enemy.Count; i++)
		{
			if (_gsn.Equals(List_Enemy[i].UserGsn))
			{
				return List_Enemy[i];
			}
		}

		for (int i = 0; i < List_Alliance.Count; i++)
		{
			if (_gsn.Equals(List_Alliance[i].UserGsn))
			{
				return List_Alliance[i];
			}
		}

		return null;
	}

	// 캐릭터간 혹은 힐
	public virtual void SIO_SendLife(float _changeHp, string _hitGsn, string _shotGsn = "")
	{
		JSONObject jsonData = new JSONObject();
		jsonData.AddField("tag", "LIFE");
		jsonData.AddField("gsn", _hitGsn);
		if (string.IsNullOrEmpty(_shotGsn) == false)
		{
			jsonData.AddField("sGsn", _shotGsn);
		}
		jsonData.AddField("cLife", _changeHp);

		ServerConnectMgr.Instance.SIO_SendInGameEvent("HISYNC", jsonData);
	}

	/// <summary>
	/// Same as SIO_SendLife but targets a chest by its idx_Chest.
	/// </summary>
	public virtual void SIO_SendObjLife(float _changeHp, int _hitIdx, string _shotGsn = "")
	{
		JSONObject jsonData = new JSONObject();
		jsonData.AddField("tag", "OBJ_LIFE");
		jsonData.AddField("objID", _hitIdx);
		if (string.IsNullOrEmpty(_shotGsn) == false)
		{
			jsonData.AddField("sGsn", _shotGsn);
		}
		jsonData.AddField("cLife", _changeHp);

		ServerConnectMgr.Instance.SIO_SendInGameEvent("HISYNC", jsonData);
	}

	/// <summary>
	/// Sends the new potion count for _gsn and the id of the chest to hide; every receiver also
	/// heals that character by 200.
	/// </summary>
	public virtual void SIO_SendHasPotion(int _cntPotion, string _gsn, int _objIdx)
	{
		JSONObject jsonData = new JSONObject();

		jsonData.AddField("tag", "POTION");
		jsonData.AddField("gsn", _gsn);
		jsonData.AddField("cCnt", _cntPotion);
		jsonData.AddField("objID", _objIdx);

		ServerConnectMgr.Instance.SIO_SendInGameEvent("HISYNC", jsonData);
	}

	/// <summary>
	/// Sends the new jam count for _gsn and the id of the jam chest to hide.
	/// </summary>
	public virtual void SIO_SendGetJam(int _cntJam, string _gsn, int _objIdx)
	{
		JSONObject jsonData = new JSONObject();

		jsonData.AddField("tag", "GETJAM");
		jsonData.AddField("gsn", _gsn);
		jsonData.AddField("cCnt", _cntJam);
		jsonData.AddField("objID", _objIdx);

		ServerConnectMgr.Instance.SIO_SendInGameEvent("HISYNC", jsonData);
	}

	/// <summary>
	/// Only x and y are sent, with invariant culture so the receiver's invariant parse reads "." as
	/// the decimal point.
	/// </summary>
	public virtual void SIO_SendSpawnJam(Vector3 _pos, int _objIdx)
	{
		JSONObject jsonData = new JSONObject();

		jsonData.AddField("tag", "SPAWNJAM");
		jsonData.AddField("pos", string.Format(CultureInfo.InvariantCulture, "{0},{1}", _pos.x, _pos.y));
		jsonData.AddField("objID", _objIdx);

		ServerConnectMgr.Instance.SIO_SendInGameEvent("HISYNC", jsonData);
	}

	/// <summary>
	/// Sends a speed change for _gsn; receivers apply the rate for the given time.
	/// </summary>
	public virtual void SIO_SendChangeSpeed(float _rate, float _time, string _gsn)
	{
		JSONObject jsonData = new JSONObject();

		jsonData.AddField("tag", "SPEED");
		jsonData.AddField("gsn", _gsn);
		jsonData.AddField("rate", _rate);
		jsonData.AddField("time", _time);

		ServerConnectMgr.Instance.SIO_SendInGameEvent("HISYNC", jsonData);
	}

	/// <summary>
	/// Builds the drop list that every receiver, in the DEAD branch, turns into a potion chest or
	/// scattered jams.
	/// </summary>
	public virtual void SIO_SendDead(Ctr_Chr _chr)
	{
		JSONObject jsonData = new JSONObject();

		jsonData.AddField("tag", "DEAD");
		jsonData.AddField("gsn", _chr.UserGsn);
		JSONObject jsonList = new JSONObject();

		// 싱글일 때는 이 코드까지 들어올 수 없다.
		if (NowGameMode == GameMode.BR || NowGameMode == GameMode.TDB)
		{
			// BR and TDB send one "x,y,count" entry; DropChrDead increments Cnt_DropPosion just
			// before calling, so each death gets a new count.
			jsonList.Add(string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", _chr.transform.position.x, _chr.transform.position.y, Cnt_DropPosion));
		}
		else if (NowGameMode == GameMode.TJB)
		{
			// 잼,
			for (int i = 0; i < _chr.Cnt_HasJam; i++)
			{
				Vector2 checkLeftBottom = new Vector2(worldLeftBottom.x, worldLeftBottom.y);
				Vector2 checkRightTop = new Vector2(worldRightTop.x, worldRightTop.y);
				// Each jam lands in an 8-unit box around the body, or a 10-unit box clipped at the
				// world edge; with world -10..10, x = 0 gives -4..4, x = -8 gives -10..-2 and x =
				// 8 gives 2..10.
				if (_chr.transform.position.x < worldLeftBottom.x + 4)
				{
					checkRightTop.x = _chr.transform.position.x + 6;
				}
				else if (_chr.transform.position.x > worldRightTop.x - 4)
				{
					checkLeftBottom.x = _chr.transform.position.x - 6;
				}
				else
				{
					checkLeftBottom.x = _chr.transform.position.x - 4;
					checkRightTop.x = _chr.transform.position.x + 4;
				}
				if (_chr.transform.position.y < worldLeftBottom.y + 4)
				{
					checkRightTop.y = _chr.transform.position.y + 6;
				}
				else if (_chr.transform.position.y > worldRightTop.y - 4)
				{
					checkLeftBottom.y = _chr.transform.position.y - 6;
				}
				else
				{
					checkLeftBottom.y = _chr.transform.position.y - 4;
					checkRightTop.y = _chr.transform.position.y + 4;
				}

				Bounds tmpBounds = new Bounds(new Vector3(Random.Range(checkLeftBottom.x, checkRightTop.x), Random.Range(checkLeftBottom.y, checkRightTop.y)), Vector3.one);
				// Picks points again until a 1x1 box around the point touches no wall collider.
				while (OverlapBoundsInWall(tmpBounds) == true)
				{
					tmpBounds = new Bounds(new Vector3(Random.Range(checkLeftBottom.x, checkRightTop.x), Random.Range(checkLeftBottom.y, checkRightTop.y)), Vector3.one);
				}

				// Jam ids continue from this client's block, e.g. a seed of 2000 gives 2001, 2002
				// and so on.
				Cnt_DropJam += 1;
				jsonList.Add(string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", tmpBounds.center.x, tmpBounds.center.y, Cnt_DropJam));
			}
		}

		jsonData.AddField("drop", jsonList);

		ServerConnectMgr.Instance.SIO_SendInGameEvent("HISYNC", jsonData);
	}

	public virtual void SIO_SendRespawn(string _gsn, Vector3 _curPos)
	{
		JSONObject jsonData = new JSONObject();

		jsonData.AddField("tag", "RESPAWN");
		jsonData.AddField("gsn", _gsn);
		jsonData.AddField("cPos", string.Format(CultureInfo.InvariantCulture, "{0},{1}", _curPos.x, _curPos.y));

		ServerConnectMgr.Instance.SIO_SendInGameEvent("HISYNC", jsonData);
	}

	/// <summary>
	/// Hands the bot master role to the non-bot character, other than the local player, with the
	/// most life; bots this client drove are released only if a successor is found.
	/// </summary>
	public virtual void SIO_SendChangeBotMaster()
	{
		string newBotMaster = string.Empty;
		float lastLeftHP = 0;

		for (int i = 0; i < List_Alliance.Count; i++)
		{
			if (List_Alliance[i].UserGsn.Equals(Chr_Player.UserGsn))
			{
				continue;
			}

			// Only characters without AiMasterGSN and with life above the best so far qualify, so
			// ties keep the earlier one and characters at 0 life never qualify.
			if (string.IsNullOrEmpty(List_Alliance[i].AiMasterGSN) && List_Alliance[i].leftHp > lastLeftHP)
			{
				// 갈아 끼워야한다. gsn 교체
				newBotMaster = List_Alliance[i].UserGsn;
				lastLeftHP = List_Alliance[i].leftHp;
			}
		}

		// Enemies are compared against the same running best, e.g. an ally at 300 loses to an
		// enemy at 450.
		for (int i = 0; i < List_Enemy.Count; i++)
		{
			if (string.IsNullOrEmpty(List_Enemy[i].AiMasterGSN) && List_Enemy[i].leftHp > lastLeftHP)
			{
				// 갈아 끼워야한다. gsn 교체
				newBotMaster = List_Enemy[i].UserGsn;
				lastLeftHP = List_Enemy[i].leftHp;
			}
		}

		if (string.IsNullOrEmpty(newBotMaster) == false)
		{
			JSONObject jsonData = new JSONObject();

			jsonData.AddField("tag", "BOT_MATER");
			jsonData.AddField("gsn", newBotMaster);

			ServerConnectMgr.Instance.SIO_SendInGameEvent("HISYNC", jsonData);

			for (int i = 0; i < List_MyBot.Count; i++)
			{
				List_MyBot[i].isPlayer = false;
				List_MyBot[i].AutoTargeting = false;
			}
			List_MyBot.Clear();
			List_MyBotGSN.Clear();
		}
	}

	#endregion ServerConnected_Callback

	#endregion Unity_Function

	#region Use_Preset_Value

	// 사용할 방식에 따른 미리 세팅된 값
	protected virtual void StartSingleGame()
	{
		StartCoroutine(CheckFPS());
		StartCoroutine(SigleGameLoad_Routine());
	}

	protected virtual IEnumerator SigleGameLoad_Routine()
	{
		yield break;
	}

	/// <summary>
	/// Once a second, times one frame and shows its rate, e.g. a 0.02 s frame reads as "FPS 50";
	/// isCheckFps is never cleared, so it runs until the coroutine stops with the object.
	/// </summary>
	protected virtual IEnumerator CheckFPS()
	{
		bool isCheckFps = true;
		WaitForSeconds waitOneSec = new WaitForSeconds(1f);
		float dt = 0;
		float fps = 0;
		while (isCheckFps)
		{
			yield return waitOneSec;
			dt = Time.realtimeSinceStartup;
			yield return null;
			dt = Time.realtimeSinceStartup - dt;
			fps = 1f / dt;
			lbl_debug.text = string.Format("FPS {0:F0}", fps);
		}
	}

	/// <summary>
	/// Prepares the loaded map for play; it must run after the map and Chr_Player exist, since it
	/// reads both.
	/// </summary>
	public virtual void StartGame()
	{
		// The camera may pan over 85% of the world's width, e.g. -10..10 becomes -8.5..8.5, and
		// over its full height.
		FollowCam.minMoveX = worldLeftBottom.x * 0.85f;
		FollowCam.maxMoveX = worldRightTop.x * 0.85f;
		FollowCam.lowMoveY = worldLeftBottom.y;
		FollowCam.highMoveY = worldRightTop.y;
		FollowCam.target = Chr_Player.transform;

		// Team modes shift the camera offset one unit up for team A and one down for team B.
		if (NowGameMode == GameMode.TDB || NowGameMode == GameMode.TJB)
		{
			if (ServerConnectMgr.Instance.isTeamA == true)
			{
				FollowCam.Offset.y += 1f;
			}
			else
			{
				FollowCam.Offset.y -= 1f;
			}
		}

		Point_Alliance = Point_Enemy = 0;
		if (SetGameTime <= 0)
		{
			SetGameTime = JsonTableMgr.inst_.battle_mode_.GetPlayTime((int)NowGameMode - 1);
		}
		
		LeftgameTime = SetGameTime;

		// BR 모드 체스트 저장
		List_Chest.Clear();
		// Without a GSN every chest id is set to -1, which no server message will match.
		bool emptyID = string.IsNullOrEmpty(Chr_Player.UserGsn);
		Ctr_Chest[] arrChest = Trans_NodeWorld.GetComponentsInChildren<Ctr_Chest>(true);
		for (int i = 0; i < arrChest.Length; i++)
		{
			if (emptyID == true)
			{
				arrChest[i].idx_Chest = -1;
			}
			List_Chest.Add(arrChest[i]);
			if (arrChest[i].NowChestType == Ctr_Chest.ChestType.normal
				|| arrChest[i].NowChestType == Ctr_Chest.ChestType.alliance
				|| arrChest[i].NowChestType == Ctr_Chest.ChestType.enemy)
			{
				List_HitAbleChest.Add(arrChest[i]);
			}
		}

		Collider2D[] arrColls = Trans_NodeWorld.GetComponentsInChildren<Collider2D>();
		for (int i = 0; i < arrColls.Length; i++)
		{
			// Walls are found by name prefix "Wall" and cast to BoxCollider2D, so a collider of
			// another type with that name would throw.
			if (arrColls[i].name.StartsWith("Wall"))
			{
				List_WallCollider2D.Add((BoxCollider2D)arrColls[i]);
			}
		}

		Ctr_Grass[] arrGrass = Trans_NodeWorld.GetComponentsInChildren<Ctr_Grass>();
		for (int i = 0; i < arrGrass.Length; i++)
		{
			List_CtrGrass.Add(arrGrass[i]);
		}

		// Movement is only streamed when the player has a GSN, that is, in multiplayer.
		if (string.IsNullOrEmpty(Chr_Player.UserGsn) == false)
		{
			StartCoroutine(SendMovePosToServer());
		}

		if (Trans_ArrowPlayer != null)
		{
			Trans_ArrowPlayer.gameObject.SetActive(true);
			// The arrow over the player shows for 3.3 s after start.
			Invoke("ArrowPlayerDiable_Invoke", 3.3f);
		}

		if (Snd_BGM != null && PlayerPrefs.GetInt("BGM", 1) == 1)
		{
			AudioMgr.Instance.PlayBGM(Snd_BGM);
		}

		if (snd_GameStart != null)
			AudioMgr.Instance.PlaySFX(snd_GameStart);

		// With SuperDev the player aims automatically and acts as a smart bot.
		if (ServerConnectMgr.Instance.SuperDev)
		{
			Chr_Player.AutoTargeting = true;
			Chr_Player.smartBot = true;
		}

		// Drops assets and garbage left from loading before play begins.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	private void ArrowPlayerDiable_Invoke()
	{
		Trans_ArrowPlayer.gameObject.SetActive(false);
	}

	#endregion Use_Preset_Value

	#region Gameplay

	/// <summary>
	/// Per-frame driver for the clock, warnings, skill gauge and input; it does nothing while the
	/// game is over or EndGame is set.
	/// </summary>
	protected virtual void Update()
	{
		// 게임 종료 시
		if (LeftgameTime <= 0f || EndGame == true)
		{
			isTouch = false;
			Obj_ImgDamage.SetActive(false);
			Obj_ImgWarning.SetActive(false);
			return;
		}
		else
		{
			// The low-life warning turns on below 30% of max life, e.g. under 300 of 1000, while
			// alive.
			if (Obj_ImgWarning.activeSelf == false
				&& Chr_Player.leftHp < Chr_Player.MaxHp * 0.3f
				&& Chr_Player.NowState != Ctr_Chr.ChrState.dead)
			{
				Obj_ImgWarning.SetActive(true);
			}
		}

		if (Trans_ArrowPlayer != null && Trans_ArrowPlayer.gameObject.activeSelf)
		{
			// The arrow follows the player, 2.5 units above it.
			Trans_ArrowPlayer.position = new Vector3(Chr_Player.transform.position.x, Chr_Player.transform.position.y + 2.5f);
		}

		float now_dt = Time.deltaTime;
		LeftgameTime -= now_dt;
		// Shows one decimal with a smaller "s", e.g. 12.345 shows "12.3".
		lbl_leftTime.text = string.Format("{0:F1}<size=30>s</size>", LeftgameTime);

		// 시간 끝났을 때
		if (LeftgameTime <= 0f)
		{
			lbl_leftTime.text = "0.0<size=30>s</size>";

			// 게임 종료
			GameTimeOver();
			return;
		}

		// 죽으면 입력 블락
		if (Chr_Player.NowState == Ctr_Chr.ChrState.dead)
		{
			// 터치 중에 리스폰
			isTouch = false;
			RectTrans_PanJoystick.position = VecJoystickDefault;
			RectTrans_Joystick.anchoredPosition = Vector2.zero;
			return;
		}

		// The gauge is skill charge over reload time, e.g. 3 of 6 s gives 0.5; at 1 the button
		// replaces the gauge.
		img_SkillTimeGauge.fillAmount = Chr_Player.NowTime_FullSkillBullet / Chr_Player.DataChrInfo.chrInfo.Super_ReloadTime_;
		if (img_SkillTimeGauge.fillAmount >= 1f)
		{
			Obj_SkillBtn.SetActive(true);
			Obj_SkillGaugePan.SetActive(false);
			// The ready sound plays once when the skill first becomes ready and is not already
			// armed.
			if (Obj_SkillEnable.activeSelf == false && isSkillClicked == false)
			{
				AudioMgr.Instance.PlaySFX(snd_EnableSkill);
				Obj_SkillEnable.SetActive(true);
			}
		}
		else
		{
			Obj_SkillBtn.SetActive(false);
			Obj_SkillGaugePan.SetActive(true);
		}

		if (Application.isMobilePlatform == true)
		{
			CheckOnTouchMobile(now_dt);
		}
		else
		{
			// 입력 체크
			if (Input.GetAxis("Horizontal") != 0f || Input.GetAxis("Vertical") != 0f)
			{
				// The first frame of axis input only marks the move as started; movement begins
				// the next frame.
				if (isTouch == false)
				{
					isTouch = true;
				}
				else
				{
					// Angle 0 points right while rotation 0 faces up, hence the -90, e.g. pure
					// right input gives a z rotation of -90.
					float angle = Mathf.Atan2(Input.GetAxis("Vertical"), Input.GetAxis("Horizontal")) * Mathf.Rad2Deg;
					Chr_Player.MoveChr_Joystick(Quaternion.Euler(0f, 0f, angle - 90), now_dt);
				}
			}
			else
			{
				if (isTouch == true)
				{
					isTouch = false;
					Chr_Player.MoveEndChr_Joystick();
				}
			}

			// 클릭 체크
			if (Input.GetMouseButtonDown(0))// 손가락을 눌렀을때
			{
				// 이벤트 시스템이 선택한 게임 오브젝트가 널이 아니라면
				if (EventSystem.current.currentSelectedGameObject != null)
				{
					isButtonClicked = true;
					return;
				}
			}
			else if (Input.GetMouseButtonUp(0))// 손가락을 땠을때
			{
				if (isButtonClicked)
				{
					isButtonClicked = false;
					return;
				}

				// A release elsewhere aims at the cursor's world point, then fires the armed skill
				// or starts a normal attack.
				Vector3 vecShotDestination = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				Chr_Player.SetLookAtFromVector(vecShotDestination);

				Chr_Player.Vec_NowShotDestination = vecShotDestination;

				if (isSkillClicked)
				{
					Chr_Player.SkillShot();
					isSkillClicked = false;
					Obj_SkillDisAble.SetActive(true);
					Obj_SkillEnable.SetActive(false);
				}
				else
				{
					Chr_Player.SetBattleState(Ctr_Chr.BattleState.atk);
				}
				return;
			}
		}
	}

	/// <summary>
	/// Gives each finger a role: the first touch inside the move area becomes the move finger, and
	/// another new touch becomes the shot finger.
	/// </summary>
	protected virtual void CheckOnTouchMobile(float _dt)
	{
		if (Input.touchCount > 0) // 터치 갯수
		{
			for (int i = 0; i < Input.touchCount; ++i)
			{
				var _touch = Input.GetTouch(i);

				// 만약 손가락을 눌렀을때
				if (_touch.phase == TouchPhase.Began)
				{
					// Touches that start on a selected UI element are ignored entirely.
					if (EventSystem.current.currentSelectedGameObject == null)
					{
						// 해당 터치의 포인트가 RECT 안에 있다면
						if (idx_TouchMove == -1
							&& RectTransformUtility.RectangleContainsScreenPoint(RectTrans_MoveTouchArea, Input.GetTouch(i).position))
						{
							idx_TouchMove = Input.GetTouch(i).fingerId;
							isTouch = true;
							PosTouchOn = RectTransformUtility.WorldToScreenPoint(Camera.main, Camera.main.ScreenToWorldPoint(Input.GetTouch(i).position));
							// With no shot finger down, a move-area touch first gets a 0.2 s tap
							// window; if released within it the touch fires, otherwise
							// OneTouchShot_Invoke turns it into a joystick.
							if (idx_TouchShot == -1)
							{
								isOneTouchShot = true;
								Invoke("OneTouchShot_Invoke", 0.2f);
							}
							else
							{
								isOneTouchShot = false;
								RectTrans_PanJoystick.position = PosTouchOn;
								RectTrans_Joystick.anchoredPosition = Vector2.zero;
							}
						}
						else if (idx_TouchShot == -1)
						{
							// A second finger during the tap window ends the window, so the first
							// finger becomes a joystick at once and the second becomes the shot
							// finger.
							if (isOneTouchShot)
							{
								CancelInvoke("OneTouchShot_Invoke");
								isOneTouchShot = false;
								RectTrans_PanJoystick.position = PosTouchOn;
								RectTrans_Joystick.anchoredPosition = Vector2.zero;
							}
							idx_TouchShot = Input.GetTouch(i).fingerId;
						}
					}
				}
				else
				{
					// 왼쪽 이동 터치
					if (idx_TouchMove != -1 && Input.GetTouch(i).fingerId == idx_TouchMove)
					{
						// 터치가 끝난 경우
						if (Input.GetTouch(i).phase == TouchPhase.Ended || Input.GetTouch(i).phase == TouchPhase.Canceled)
						{
							if (isTouch)
							{
								// A release within the tap window shoots at the touch point
								// instead of stopping movement.
								if (isOneTouchShot)
								{
									CancelInvoke("OneTouchShot_Invoke");
									// 캐릭터 방향 조절
									Vector3 vecShotDestination = Camera.main.ScreenToWorldPoint(Input.GetTouch(i).position);
									Chr_Player.SetLookAtFromVector(vecShotDestination);
									Chr_Player.Vec_NowShotDestination = vecShotDestination;

									if (isSkillClicked)
									{
										Chr_Player.SkillShot();
										isSkillClicked = false;
										Obj_SkillDisAble.SetActive(true);
										Obj_SkillEnable.SetActive(false);
									}
									else
									{
										Chr_Player.SetBattleState(Ctr_Chr.BattleState.atk);
									}
									isOneTouchShot = false;
								}
								else
								{
									Chr_Player.MoveEndChr_Joystick();
								}
							}
							// 왼쪽 처리 상태 reset
							idx_TouchMove = -1;
							isTouch = false;
							RectTrans_PanJoystick.position = VecJoystickDefault;
							RectTrans_Joystick.anchoredPosition = Vector2.zero;
						}
						else
						{
							if (isTouch && !isOneTouchShot)
							{
								Vector2 vec_tmp = RectTransformUtility.WorldToScreenPoint(Camera.main, Camera.main.ScreenToWorldPoint(Input.GetTouch(i).position));
								Vector3 vec_dir = new Vector3(vec_tmp.x, vec_tmp.y, 0) - PosTouchOn;
								Vector3 vec_dirr = vec_dir.normalized;
								float size = Vector3.Distance(vec_tmp, PosTouchOn);
								// The knob follows the finger up to the 70-pixel radius, e.g. a
								// 30-pixel drag puts it 30 pixels out and a 100-pixel drag stops
								// at 70; only the direction reaches the character.
								if (size < Radius_Joystick)
								{
									RectTrans_Joystick.position = PosTouchOn + (vec_dirr * size);
								}
								else
								{
									RectTrans_Joystick.position = PosTouchOn + (vec_dirr * Radius_Joystick);
								}
								Vector3 vec_root = RectTrans_Joystick.position - PosTouchOn;
								vec_root.Normalize();
								float angle = Mathf.Atan2(vec_root.y, vec_root.x) * Mathf.Rad2Deg;
								Chr_Player.MoveChr_Joystick(Quaternion.Euler(0f, 0f, angle - 90), _dt);
							}
						}
					}
					// 오른쪽 공격 터치
					else if (idx_TouchShot != -1 && Input.GetTouch(i).fingerId == idx_TouchShot)
					{
						// Releasing the shot finger aims at its point and fires the armed skill or
						// a normal attack.
						if (Input.GetTouch(i).phase == TouchPhase.Ended || Input.GetTouch(i).phase == TouchPhase.Canceled)
						{
							// 캐릭터 방향 조절

							Vector3 vecShotDestination = Camera.main.ScreenToWorldPoint(Input.GetTouch(i).position);
							Chr_Player.SetLookAtFromVector(vecShotDestination);
							Chr_Player.Vec_NowShotDestination = vecShotDestination;

							if (isSkillClicked)
							{
								Chr_Player.SkillShot();
								isSkillClicked = false;
								Obj_SkillDisAble.SetActive(true);
								Obj_SkillEnable.SetActive(false);
							}
							else
							{
								Chr_Player.SetBattleState(Ctr_Chr.BattleState.atk);
							}

							idx_TouchShot = -1;
						}
					}
				}
			}
		}
		else
		{
			// With no touches at all both roles are cleared, which recovers from a finger lost
			// without an Ended phase.
			idx_TouchMove = idx_TouchShot = -1;
		}
	}


	/// <summary>
	/// Ends the tap window and shows the joystick at the move finger's touch-down point.
	/// </summary>
	protected virtual void OneTouchShot_Invoke()
	{
		isOneTouchShot = false;
		RectTrans_PanJoystick.position = PosTouchOn;
		RectTrans_Joystick.anchoredPosition = Vector2.zero;
	}

	/// <summary>
	/// Aims the player at the pointer and shows its targeting; on mobile it reads the second active
	/// touch, so at least two touches must be down.
	/// </summary>
	protected virtual void PlayerTargetingEnable_Invoke()
	{
		Vector3 vec = Vector3.zero;// mousePosition
		if (Application.isMobilePlatform)
		{
			vec = Camera.main.ScreenToWorldPoint(Input.GetTouch(1).position);
		}
		else
		{
			vec = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		}

		Chr_Player.SetLookAtFromVector(vec);
		Chr_Player.SetPlayerTargetingVisible(true);
	}

	protected virtual void PlayerTargetingDisable_Invoke()
	{
		Chr_Player.SetPlayerTargetingVisible(false);
	}

	/// <summary>
	/// Plays the reload sound on every call but shows the panel for 1 s only when it is hidden, so
	/// repeat calls do not extend it.
	/// </summary>
	public virtual void ShowNoti_Reload()
	{
		AudioMgr.Instance.PlaySFX(snd_Reload);
		if (Pan_Reload.activeSelf == false)
		{
			Pan_Reload.SetActive(true);
			Invoke("ReloadNoti_DisableInvoke", 1f);
		}
	}

	protected virtual void ReloadNoti_DisableInvoke()
	{
		Pan_Reload.SetActive(false);
	}

	/// <summary>
	/// Stops play; zeroing LeftgameTime makes Update take its early branch from then on.
	/// </summary>
	protected virtual void GameTimeOver()
	{
		EndGame = true;
		AudioMgr.Instance.StopBGM();
		if (snd_GameOver != null)
			AudioMgr.Instance.PlaySFX(snd_GameOver);

		// Time left is recorded only when the game ends before the clock runs out.
		if (LeftgameTime > 0f)
		{
			GameEnd_LeftTime = LeftgameTime;
		}
		LeftgameTime = 0f;

		isTouch = false;
		RectTrans_PanJoystick.position = VecJoystickDefault;
		RectTrans_Joystick.anchoredPosition = Vector2.zero;
		Obj_PanRespawn.SetActive(false);

		// 결과 보여주기
		Ani_Result.gameObject.SetActive(true);
	}

	/// <summary>
	/// Gives a zoom punch on hits: alive, the size starts at 85% and returns over 0.2 s, e.g. 6.4
	/// goes to 5.44 and back; at 0 life it starts at 70% over 0.4 s.
	/// </summary>
	public virtual void HitDamagePlayer()
	{
		Obj_ImgDamage.SetActive(true);
		// Killing camera tweens first stops overlapping hits from stacking zooms.
		DOTween.Kill(Camera.main);
		Camera.main.orthographicSize = SetOrthSize;
		if (Chr_Player.leftHp > 0f)
		{
			Camera.main.orthographicSize = SetOrthSize * 0.85f;
			Camera.main.DOOrthoSize(SetOrthSize, 0.2f).OnComplete(() => { Camera.main.orthographicSize = SetOrthSize; });
		}
		else
		{
			Camera.main.orthographicSize = SetOrthSize * 0.7f;
			Camera.main.DOOrthoSize(SetOrthSize, 0.4f).OnComplete(() => { Camera.main.orthographicSize = SetOrthSize; });
		}
	}

	/// <summary>
	/// Respawns only in non-BR modes and only characters this client controls, either local-only
	/// ones with no GSN or ones marked isPlayer.
	/// </summary>
	public virtual void RespwanChr(Ctr_Chr _chr)
	{
		// 게임 끝나면 리스폰 하지 않아.
		if (LeftgameTime <= 0f)
		{
			return;
		}

		if (NowGameMode != GameMode.BR)
		{
			if (string.IsNullOrEmpty(_chr.UserGsn) == true || _chr.isPlayer == true)
			{
				Vector3 spawnPos = Vector3.zero;
				// Team A's side uses even spawn children 0, 2, 4 and the other side odd 1, 3, 5,
				// swapped for team B, so the spawn root needs at least six children.
				if (ServerConnectMgr.Instance.isTeamA)
				{
					// 리스폰 갈데가 다름
					if (List_Alliance.Contains(_chr))
					{
						// 짝수
						spawnPos = Trans_SpawnPoint.GetChild(Random.Range(0, 3) * 2).position;
					}
					else
					{
						// 홀수
						spawnPos = Trans_SpawnPoint.GetChild(Random.Range(0, 3) * 2 + 1).position;
					}

				}
				else
				{
					if (List_Alliance.Contains(_chr))
					{
						spawnPos = Trans_SpawnPoint.GetChild(Random.Range(0, 3) * 2 + 1).position;
					}
					else
					{
						spawnPos = Trans_SpawnPoint.GetChild(Random.Range(0, 3) * 2).position;
					}
				}

				_chr.Init_Chr(spawnPos, _chr.DataChrInfo.lv_hp, _chr.DataChrInfo.lv_shot, _chr.DataChrInfo.lv_skill);

				// Networked characters announce the new position so the other clients can
				// re-initialize them.
				if (string.IsNullOrEmpty(_chr.UserGsn) == false)
				{
					SIO_SendRespawn(_chr.UserGsn, spawnPos);
				}

				if (string.IsNullOrEmpty(_chr.AiMasterGSN) && _chr.isPlayer)
				{
					Obj_PanRespawn.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Counts a death; for the local human player it also starts the respawn countdown from 5.
	/// </summary>
	public virtual void DeadChr(Ctr_Chr _chr)
	{
		// 게임 끝나면 리스폰 하지 않아.
		if (LeftgameTime <= 0f)
		{
			return;
		}

		_chr.Cnt_Total_Death++;

		if (string.IsNullOrEmpty(_chr.AiMasterGSN) && _chr.isPlayer)
		{
			Sec_RemainAlive = 5;
			lbl_remainAlive.text = "5";
			// The first tick comes after 0.5 s, then one every second.
			InvokeRepeating("CountdownAlive_Invoke", 0.5f, 1f);
		}
	}

	/// <summary>
	/// Counts down while the respawn panel is visible, e.g. 5, 4 ... 0, and cancels itself once the
	/// panel hides or the count reaches 0.
	/// </summary>
	protected virtual void CountdownAlive_Invoke()
	{
		if (Obj_PanRespawn != null
			&& Obj_PanRespawn.activeSelf == true
			&& Sec_RemainAlive > 0)
		{
			Sec_RemainAlive -= 1;
			lbl_remainAlive.text = string.Format("{0}", Sec_RemainAlive);
		}
		else
		{
			CancelInvoke("CountdownAlive_Invoke");
		}
	}

	/// <summary>
	/// Shows a banner for kill streaks from 2 up; each new streak cancels the pending timers so the
	/// banner stays 3 s from the latest kill.
	/// </summary>
	public virtual void ComboKillNoti(int _cnt)
	{
		if (_cnt > 1)
		{
			CancelInvoke("ReActComboKillNoti_Invoke");
			CancelInvoke("DisableComboKillNoti_Invoke");

			AudioMgr.Instance.PlaySFX(snd_comboKill);

			if (_cnt == 2)
			{
				lbl_comboKill.text = "DOUBLE KILL !";
			}
			else if (_cnt == 3)
			{
				lbl_comboKill.text = "TRIPLE KILL !";
			}
			else if (_cnt == 4)
			{
				lbl_comboKill.text = "QUADRA KILL !";
			}
			else if (_cnt == 5)
			{
				// From 5 kills on the big-kill sound plays as well as the normal combo sound.
				lbl_comboKill.text = "PENTA KILL !";
				AudioMgr.Instance.PlaySFX(snd_comboBigKill);
			}
			else if (_cnt > 5)
			{
				lbl_comboKill.text = "LEGENDARY KILL !";
				AudioMgr.Instance.PlaySFX(snd_comboBigKill);
			}

			// An already visible banner is hidden and shown again 0.1 s later so it visibly
			// restarts.
			if (Pan_ComboNoti.activeSelf)
			{
				Pan_ComboNoti.SetActive(false);
				Invoke("ReActComboKillNoti_Invoke", 0.1f);
				Invoke("DisableComboKillNoti_Invoke", 3f);
			}
			else
			{
				Pan_ComboNoti.SetActive(true);
				Invoke("DisableComboKillNoti_Invoke", 3f);
			}
		}
	}

	protected void ReActComboKillNoti_Invoke()
	{
		Pan_ComboNoti.SetActive(true);
	}

	protected void DisableComboKillNoti_Invoke()
	{
		Pan_ComboNoti.SetActive(false);
	}

	/// <summary>
	/// For character deaths only, records who made the first kill and shows the kill feed entry.
	/// </summary>
	public virtual void DeadNoti(Ctr_Chr _chr, string _killerNick = ".")
	{
		if (_chr.NowChrType == Ctr_Chr.ChrType.Character)
		{
			// An empty killer name becomes "." and skips first-kill tracking; "." itself is not
			// empty, so it still goes through the search below.
			if (string.IsNullOrEmpty(_killerNick))
			{
				_killerNick = ".";
			}
			else if (string.IsNullOrEmpty(FirstKill_GSN))
			{
				// 죽인 사람이 나라면?
				if (_killerNick.Equals(Chr_Player.nickName))
				{
					FirstKill_GSN = NetDataMgr.Instance.MyUserInfo_.gsn_;
				}
				else
				{
					// Otherwise the first character with that nickname, allies first, gives its
					// GSN if it is a human with one, or "0"; if none matches, the next death tries
					// again.
					for (int i = 0; i < List_Alliance.Count; i++)
					{
						if (List_Alliance[i].nickName.Equals(_killerNick))
						{
							if (string.IsNullOrEmpty(List_Alliance[i].UserGsn) == false)
							{
								if (string.IsNullOrEmpty(List_Alliance[i].AiMasterGSN))
								{
									FirstKill_GSN = List_Alliance[i].UserGsn;
								}
								else
								{
									FirstKill_GSN = "0";
								}
							}
							else
							{
								FirstKill_GSN = "0";
							}
							break;
						}
					}

					if (string.IsNullOrEmpty(FirstKill_GSN))
					{
						for (int i = 0; i < List_Enemy.Count; i++)
						{
							if (List_Enemy[i].nickName.Equals(_killerNick))
							{

								if (string.IsNullOrEmpty(List_Enemy[i].UserGsn) == false)
								{
									if (string.IsNullOrEmpty(List_Enemy[i].AiMasterGSN))
									{
										FirstKill_GSN = List_Enemy[i].UserGsn;
									}
									else
									{
										FirstKill_GSN = "0";
									}
								}
								else
								{
									FirstKill_GSN = "0";
								}
								break;
							}
						}
					}
				} // end else
			}

			// A dead ally is reported with the enemy kill notice, and any other death with the
			// ally notice.
			if (List_Alliance.Contains(_chr))
			{
				PanKillNoti.ShowKillNoti_Enemy(_killerNick, _chr.nickName);
			}
			else
			{
				PanKillNoti.ShowKillNoti_Allience(_killerNick, _chr.nickName);
			}
		}
	}

	/// <summary>
	/// With _sendSv the death is only sent to the others with its drop list; without it the drop is
	/// spawned locally right away.
	/// </summary>
	public virtual void DropChrDead(Ctr_Chr _chr, bool _sendSv = false)
	{
		if (NowGameMode == GameMode.BR || NowGameMode == GameMode.TDB)
		{
			if (_sendSv)
			{
				Cnt_DropPosion++;
				SIO_SendDead(_chr);
			}
			else
			{
				UpdateDropChrPosion(_chr);
			}
		}
		else if(NowGameMode == GameMode.TJB)
		{
			if (_sendSv)
			{
				SIO_SendDead(_chr);
			}
			else if (_chr.Cnt_HasJam > 0)
			{
				// TJB scatters one jam per jam held, using the same box and wall rule as
				// SIO_SendDead but without ids.
				List<Vector3> List_State = new List<Vector3>();
				// 잼,
				for (int i = 0; i < _chr.Cnt_HasJam; i++)
				{
					Vector2 checkLeftBottom = new Vector2(worldLeftBottom.x, worldLeftBottom.y);
					Vector2 checkRightTop = new Vector2(worldRightTop.x, worldRightTop.y);
					if (_chr.transform.position.x < worldLeftBottom.x + 4)
					{
						checkRightTop.x = _chr.transform.position.x + 6;
					}
					else if (_chr.transform.position.x > worldRightTop.x - 4)
					{
						checkLeftBottom.x = _chr.transform.position.x - 6;
					}
					else
					{
						checkLeftBottom.x = _chr.transform.position.x - 4;
						checkRightTop.x = _chr.transform.position.x + 4;
					}
					if (_chr.transform.position.y < worldLeftBottom.y + 4)
					{
						checkRightTop.y = _chr.transform.position.y + 6;
					}
					else if (_chr.transform.position.y > worldRightTop.y - 4)
					{
						checkLeftBottom.y = _chr.transform.position.y - 6;
					}
					else
					{
						checkLeftBottom.y = _chr.transform.position.y - 4;
						checkRightTop.y = _chr.transform.position.y + 4;
					}

					Bounds tmpBounds = new Bounds(new Vector3(Random.Range(checkLeftBottom.x, checkRightTop.x), Random.Range(checkLeftBottom.y, checkRightTop.y)), Vector3.one);
					while (OverlapBoundsInWall(tmpBounds) == true)
					{
						tmpBounds = new Bounds(new Vector3(Random.Range(checkLeftBottom.x, checkRightTop.x), Random.Range(checkLeftBottom.y, checkRightTop.y)), Vector3.one);
					}
					List_State.Add(tmpBounds.center);
				}
				UpdateDropChrJam(_chr, List_State);
			}
		}
	}

	/// <summary>
	/// Spawns a potion chest where the character died; characters that are not plain characters and
	/// have an owner drop nothing.
	/// </summary>
	public virtual void UpdateDropChrPosion(Ctr_Chr _chr)
	{
		if (_chr.NowChrType != Ctr_Chr.ChrType.Character && (_chr.OwnerChr != null))
		{
			return;
		}

		// The drop is marked done even when there is no pool to take a chest from.
		_chr.completeDeadDrop = true;
		if (Pool_PosionChest != null)
		{
			Ctr_Chest tmpChest;

			if (Pool_PosionChest.childCount > 0)
			{
				// Reuses the pool's first child when there is one; a fresh instance is added to
				// List_Chest so the HISYNC handlers can find it by id.
				tmpChest = Pool_PosionChest.GetChild(0).GetComponent<Ctr_Chest>();
			}
			else
			{
				tmpChest = Instantiate(prf_dropPosion).GetComponent<Ctr_Chest>();
				List_Chest.Add(tmpChest);
				System.GC.Collect();
			}
			tmpChest.NowChestType = Ctr_Chest.ChestType.posion_only;
			// E.g. Cnt_DropPosion 3 gives chest id 103.
			tmpChest.idx_Chest = Cnt_DropPosion + 100;// 100번 이후로 잡힌다.
			tmpChest.transform.SetParent(Trans_NodeWorld);
			tmpChest.InitChest(_chr.transform.position);
		}
	}

	/// <summary>
	/// Clears the character's jams and moves pooled jam objects out from the body to each drop
	/// point over 0.1 s.
	/// </summary>
	public virtual void UpdateDropChrJam(Ctr_Chr _chr, List<Vector3> _listDrops)
	{
		_chr.UpdateHasJam(0);

		_chr.completeDeadDrop = true;
		if (_listDrops.Count == 0)
		{
			return;
		}

		for (int i = 0; i < _listDrops.Count; i++)
		{
			// When the jam pool runs out, the remaining drops are skipped.
			if (Pool_Jam.childCount == 0)
			{
				break;
			}
			Transform tmpJam = Pool_Jam.GetChild(0);
			tmpJam.SetParent(Trans_NodeWorld);
			tmpJam.position = _chr.transform.position;
			// Ids from the drop's z are only applied online, where they match the ids sent in
			// DEAD.
			if (string.IsNullOrEmpty(Chr_Player.UserGsn) == false)
			{
				tmpJam.GetComponent<Ctr_Chest>().idx_Chest = (int)_listDrops[i].z;
			}
			tmpJam.GetComponent<Ctr_Chest>().InitChest();
			tmpJam.DOMove(new Vector3(_listDrops[i].x, _listDrops[i].y), 0.1f);
		}
	}

	/// <summary>
	/// Does nothing here; subclasses override it to react when a character enters the poison area.
	/// </summary>
	public virtual void PoisonAddChr(Ctr_Chr _chr, Ctr_WaveBR _enterPoison)
	{
	}

	public virtual void PoisonRemoveChr(Ctr_Chr _chr, Ctr_WaveBR _enterPoison)
	{
	}

	/// <summary>
	/// True when any wall collider contains the point; false with no walls.
	/// </summary>
	public virtual bool OverlapPointInWall(Vector3 _destPos)
	{
		if (List_WallCollider2D.Count > 0)
		{
			for (int i = 0; i < List_WallCollider2D.Count; i++)
			{
				if (List_WallCollider2D[i].OverlapPoint(_destPos))
				{
					return true;
				}
			}
			return false;
		}
		return false;
	}
	/// <summary>
	/// Reused across calls so overlap checks allocate nothing.
	/// </summary>
	private Bounds check_2dBounds;
	private Vector3 check_BoundSize = Vector3.zero;
	/// <summary>
	/// Tests a box against every wall's bounds; _exceptHole skips walls whose name contains "Hole".
	/// </summary>
	public virtual bool OverlapBoundsInWall(Bounds _destBounds, bool _exceptHole = false)
	{
		if (List_WallCollider2D.Count > 0)
		{
			for (int i = List_WallCollider2D.Count - 1; i >= 0; i--)
			{
				if (_exceptHole && List_WallCollider2D[i].transform.name.Contains("Hole")) continue;

				check_BoundSize = _destBounds.size;
				// Depth is set to 10 so the 3D bounds test ignores z differences, such as the y *
				// 0.01 depth offsets, and compares only x and y.
				check_BoundSize.z = 10f;
				check_2dBounds.center = _destBounds.center;
				check_2dBounds.size = check_BoundSize;

				if (check_2dBounds.Intersects(List_WallCollider2D[i].bounds))
				{
					return true;
				}
			}
			return false;
		}
		return false;
	}

	/// <summary>
	/// With the skill ready, shots with speed 0 or shape 3 fire at once at the player's position;
	/// any other skill toggles an armed state that the next aim-and-release uses.
	/// </summary>
	public virtual void BtnClickSkill()
	{
		if (Chr_Player.NowState != Ctr_Chr.ChrState.dead && Chr_Player.NowTime_FullSkillBullet >= Chr_Player.DataChrInfo.chrInfo.Super_ReloadTime_)
		{
			// 신디사이저 타입 이거나 즉발 타입일 경우 바로 발사 시킨다.
			if (Chr_Player.DataChrInfo.skill_shotInfo.ShotSpeed_ == 0f || Chr_Player.DataChrInfo.skill_shotInfo.ShotShape_ == 3)
			{
				Chr_Player.Vec_NowShotDestination = Chr_Player.transform.position;
				Chr_Player.SkillShot();
				isSkillClicked = false;
				Obj_SkillDisAble.SetActive(true);
				Obj_SkillEnable.SetActive(false);
			}
			else
			{
				// 준비상태
				if (isSkillClicked)
				{
					isSkillClicked = false;
					Obj_SkillDisAble.SetActive(false);
					Obj_SkillEnable.SetActive(true);
				}
				else
				{
					// While armed the enable highlight is hidden, and Update will not show it
					// again until arming is cleared.
					isSkillClicked = true;
					Obj_SkillDisAble.SetActive(true);
					Obj_SkillEnable.SetActive(false);
				}
			}
		}
		else
		{
			// Pressing while dead or before the gauge is full always disarms.
			isSkillClicked = false;
			Obj_SkillDisAble.SetActive(true);
			Obj_SkillEnable.SetActive(false);
		}
	}

	public virtual void BtnClickReward()
	{
		CtrReward.ShowGameResult();
	}

	public virtual void BtnClickHome()
	{
		// Leaves the match by loading the "OutGameTemp" scene.
		SceneManager.LoadScene("OutGameTemp");
	}

	/// <summary>
	/// Plays on the character's own audio source, so the sound comes from where it happened; muted
	/// effects and a missing source skip it.
	/// </summary>
	public virtual void PlaySFX_Hit(Ctr_Chr _chr)
	{
		if (Snd_hit != null && _chr.AudioPlayer != null && MuteSFX == false)
		{
			_chr.AudioPlayer.PlayOneShot(Snd_hit);
		}
	}

	public virtual void PlaySFX_KillSuccess(Ctr_Chr _chr)
	{
		if (_chr.AudioPlayer == null)
		{
			return;
		}

		// The local human player's own death goes through AudioMgr, whose mute flag Start sets,
		// instead of the character's source.
		if (_chr.isPlayer
			&& string.IsNullOrEmpty(_chr.AiMasterGSN)
			&& snd_dead != null)
		{
			AudioMgr.Instance.PlaySFX(snd_dead);
			System.GC.Collect();
		}
		else if (Snd_KillSuccess != null && MuteSFX == false)
		{
			_chr.AudioPlayer.PlayOneShot(Snd_KillSuccess);
		}
	}

	public virtual void PlaySFX_Recovery(Ctr_Chr _chr)
	{
		if (Snd_Recovery != null && _chr.AudioPlayer != null && MuteSFX == false)
		{
			_chr.AudioPlayer.PlayOneShot(Snd_Recovery);
		}
	}

	public virtual void PlaySFX_GetItem(Ctr_Chr _chr)
	{
		if (Snd_GetItem != null && _chr.AudioPlayer != null && MuteSFX == false)
		{
			_chr.AudioPlayer.PlayOneShot(Snd_GetItem);
		}
	}

	#endregion Gameplay

	#region Multi_Class
	/// <summary>
	/// Serialized with JsonUtility, so the keys are the field names tag, gsn and cPos; cPos.z
	/// carries the facing rotation, not depth.
	/// </summary>
	[System.Serializable]
	public class InGameMOVE
	{
		public string tag, gsn;
		public Vector3 cPos = Vector3.zero;

		public void set_cPos(float _x, float _y, float _z)
		{
			cPos.x = _x;
			cPos.y = _y;
			cPos.z = _z;
		}
	}

	/// <summary>
	/// Fire message: cPos is the start point, dPos the target, wID 0 or 1 for normal or skill, idx
	/// the shot number; SIO_SendFire sets the fields directly rather than through these helpers.
	/// </summary>
	[System.Serializable]
	public class InGameFIRE
	{
		public string tag, gsn;
		public Vector3 cPos = Vector3.zero, dPos = Vector3.zero;
		public int wID, idx;

		public void set_cPos(float _x, float _y, float _z)
		{
			cPos.x = _x;
			cPos.y = _y;
			cPos.z = _z;
		}

		public void set_dPos(float _x, float _y, float _z = 0f)
		{
			dPos.x = _x;
			dPos.y = _y;
			dPos.z = _z;
		}
	}
	#endregion Multi_Class
}

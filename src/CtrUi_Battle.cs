/*
 * Runs the matchmaking screen shown before a battle. StartMatch stores the hero and mode, fills
 * the labels and sprites, and activates the panel, so Start or OnEnable calls InitView. InitView
 * clears the room data kept in ServerConnectMgr and starts a one-second wait counter. It then
 * either schedules StartSingleGame or registers socket listeners and runs ConnectServerBattle to
 * send MATCH_REQUEST. A server reply leads to SIO_MatchInfoCallback, which fills room users and
 * allies, to StartSingleGame on timeout, or to SIO_MatchCancelCallback, which resets and hides the
 * panel; StartInGame then loads the scene for the mode.
 */
using DG.Tweening;
using Kingdom.Util;
using SocketIO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

//전투하러가기 시 뜨는 UI
public class CtrUi_Battle : CtrUiPan
{
	//매치기다리는 UI
	[SerializeField]
	GameObject Pan_LoadGame;
	[SerializeField]
	GameObject Pan_WaitUser; //매치 기다리는 창
	[SerializeField]
	Text lbl_waitUser;
	[SerializeField]
	Text lbl_modeName;
	[SerializeField]
	Text lbl_gameTip;
	[SerializeField]
	Text lbl_maxWaitTime;
	[SerializeField]
	Text lbl_subject;
	[SerializeField]
	Text lbl_battleType;
	[SerializeField]
	Button btn_MatchCancel;
	[SerializeField]
	Image img_modeBg;
	[SerializeField]
	Image img_modeFlag;
	[SerializeField]
	Image img_modeIcon;
	[SerializeField]
	List<Sprite> List_modeSprite = new List<Sprite>();
	[SerializeField]
	List<Sprite> List_flagSprite = new List<Sprite>();
	[SerializeField]
	List<Sprite> List_iconSprite = new List<Sprite>();

	/// <summary>
	/// Hero ID sent as char_selection in MATCH_REQUEST and used as the key into
	/// TD_CharacterInfoSvID and Dic_HeroInfo_ for single play; both cancel paths reset it to 0.
	/// </summary>
	int SelectHeroID;
	/// <summary>
	/// Seconds shown in lbl_waitUser; InitView resets it and RefreshWaitTime_Invoke adds one each
	/// second.
	/// </summary>
	int waitTime = 0;

	/// <summary>
	/// Its numeric value is sent as channelno and as the entry-fee "mode", and it picks the scene
	/// in StartInGame.
	/// </summary>
	public GameMode NowGameMode = GameMode.BattleRoyale;

	/// <summary>
	/// Indexed by mode value minus one, so TeamJamBattle (1) reads element 0.
	/// </summary>
	readonly int[] ModeNameID = new int[3] { 18000001, 18000002, 18000003 };

	//게임 모드
	public enum GameMode
	{
		/// <summary>
		/// Numbering starts at 1, so a member's value minus one indexes ModeNameID and the three
		/// sprite lists.
		/// </summary>
		TeamJamBattle = 1, //팀잼 모드
		TeamDefense, //팀 수호 모드
		BattleRoyale, //배틀로얄 모드
		Boss
	}



	//전투하러가기 버튼 클릭시
	public void StartMatch(int _selChr, GameMode _mode, bool _isTuto = false)
	{
		// Activating the panel at the end is what lets Start or OnEnable run InitView and begin
		// matching.
		SelectHeroID = _selChr;
		NowGameMode = _mode;

		// For example BattleRoyale (3) gives idx 2, the third entry of each list.
		int idx = (int)_mode - 1;
		lbl_modeName.text = JsonTableMgr.inst_.get_localize_str(ModeNameID[idx], SystemLanguage.Unknown);
		img_modeBg.sprite = List_modeSprite[idx];
		img_modeFlag.sprite = List_flagSprite[idx];
		img_modeIcon.sprite = List_iconSprite[idx];

		//전투별 UI 세팅
		if (_mode == GameMode.TeamJamBattle)
		{
			lbl_subject.text = JsonTableMgr.inst_.get_localize_str(18010001, SystemLanguage.Unknown);
			lbl_battleType.text = "TEAM BATTLE";
		}
		else if (_mode == GameMode.TeamDefense)
		{
			lbl_subject.text = JsonTableMgr.inst_.get_localize_str(18010002, SystemLanguage.Unknown);
			lbl_battleType.text = "TEAM BATTLE";
		}
		else if (_mode == GameMode.BattleRoyale)
		{
			lbl_subject.text = JsonTableMgr.inst_.get_localize_str(18010003, SystemLanguage.Unknown);
			lbl_battleType.text = string.Empty;
		}

		// The int overload of Random.Range excludes the upper bound, so tip IDs run from 4010001
		// to 4010010.
		int tipidx = Random.Range(4010001, 4010011);
		lbl_gameTip.text = JsonTableMgr.inst_.get_localize_str(tipidx, SystemLanguage.Unknown);
		AppUtil.AppLog("Click_BotHUD_BattleMode_Mode_Matching", "Mode", NowGameMode.ToString());

		// InitView reads this button's active state: a hidden button starts single play after a
		// fixed 3 seconds.
		btn_MatchCancel.gameObject.SetActive(!_isTuto);
		this.gameObject.SetActive(true);
	}

	/// <summary>
	/// Resolves the hero ID from a character key and activates the panel without touching the mode
	/// labels or sprites.
	/// </summary>
	public void StartMatch(string _selChr, GameMode _mode)
	{
		SelectHeroID = TableDataMgr.Instance.TD_CharacterInfo[_selChr].CharacterID_;
		NowGameMode = _mode;
		AppUtil.AppLog("Click_BotHUD_BattleMode_Mode_Matching", "Mode", NowGameMode.ToString());
		this.gameObject.SetActive(true);
		return;
	}
	//배틀모드 전투시작UI 보여줄때
	public override void InitView()
	{
		base.InitView();

		// Clears room data left from an earlier match, so a new match or single game starts from
		// empty lists.
		ServerConnectMgr.Instance.List_RoomUserGsn.Clear();
		ServerConnectMgr.Instance.List_AllinceUserGsn.Clear();
		ServerConnectMgr.Instance.Dic_RoomUserInfo.Clear();
		ServerConnectMgr.Instance.UserGsn = string.Empty;

		// Gives 4, 5 or 6 seconds, shown as the expected wait and used for the single-play delay.
		int maxWaitTime = Random.Range(4, 7);
		lbl_maxWaitTime.text = string.Format(JsonTableMgr.inst_.get_localize_str(18020018, SystemLanguage.Unknown), maxWaitTime);
		Pan_WaitUser.SetActive(true);
		waitTime = 0;
		lbl_waitUser.text = string.Format("{0:00}", waitTime);
		// First tick after one second, then every second until CancelInvoke in cancel or game
		// start.
		InvokeRepeating("RefreshWaitTime_Invoke", 1, 1);

		int matchUse = JsonTableMgr.inst_.common_.GetMultiMatch_Level(0);

		// Matching is off when the configured level is 0 or the player's level is below it; a
		// single game is then scheduled instead of contacting the match server.
		if ((matchUse == 0) || (NetDataMgr.Instance.MyUserInfo_.level_ < matchUse))
		{
			if (btn_MatchCancel.gameObject.activeSelf == false)
				Invoke("StartSingleGame", 3);
			else
				Invoke("StartSingleGame", maxWaitTime - Random.Range(0, 3));
		}
		else
		{
			//에스토니아 시간대일 경우 싱글 추가 20210204
			bool isArea = JsonTableMgr.inst_.common_.GetisTimeZoneUse(0);
			if(isArea == true)
			{
				System.DateTimeOffset offNow = System.DateTimeOffset.Now;
				System.TimeSpan offTime = offNow.Offset;

				// With the time-zone option on, a local UTC offset under 6 hours or over 11 hours
				// skips matching and schedules single play the same way.
				if(offTime.TotalHours < 6.0 || System.DateTimeOffset.Now.Offset.TotalHours > 11.0)
				{
					Invoke("StartSingleGame", maxWaitTime - Random.Range(0, 3));
					return;
				}
			}

			// Registered before ConnectServerBattle sends the request; RemoveSIO_Listener takes
			// the same three handlers off again.
			ServerConnectMgr.Instance.SIO_AddListener("MATCH_INFO", SIO_MatchInfoCallback);
			ServerConnectMgr.Instance.SIO_AddListener("MATCH_TIMEOUT", SIO_MatchTimeoutCallback);
			ServerConnectMgr.Instance.SIO_AddListener("MATCH_CANCEL", SIO_MatchCancelCallback);

			// Started by name because StopCoroutine with a string, as used by BtnClickMatchCancel,
			// only stops coroutines started that way.
			StartCoroutine("ConnectServerBattle");
		}
	}

	void OnDisable()
	{
		// Hiding the panel unhooks the socket handlers, so match events stop reaching it.
		RemoveSIO_Listener();
	}

	public void ClickChangeTip()
	{
		int tipidx = Random.Range(4010001, 4010011);
		lbl_gameTip.text = JsonTableMgr.inst_.get_localize_str(tipidx, SystemLanguage.Unknown);
	}

	void RemoveSIO_Listener()
	{
		ServerConnectMgr.Instance.SIO_RemoveListener("MATCH_INFO", SIO_MatchInfoCallback);
		ServerConnectMgr.Instance.SIO_RemoveListener("MATCH_TIMEOUT", SIO_MatchTimeoutCallback);
		ServerConnectMgr.Instance.SIO_RemoveListener("MATCH_CANCEL", SIO_MatchCancelCallback);
	}

	//싱글플레이 시간 초
	void RefreshWaitTime_Invoke()
	{
		waitTime += 1;
		// Two-digit padding, e.g. 7 shows as 07.
		lbl_waitUser.text = string.Format("{0:00}", waitTime);
	}

	//매치 취소버튼 클릭시
	public void BtnClickMatchCancel()
	{
		AppUtil.AppLog("Click_BotHUD_BattleMode_Mode_Match_X", "Mode", NowGameMode.ToString());
		AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
		// Disabled to block repeated cancels while one is handled; both cancel paths set it back
		// to interactable.
		btn_MatchCancel.interactable = false;

		int matchUse = JsonTableMgr.inst_.common_.GetMultiMatch_Level(0);

		// Same level test as InitView: here only a scheduled single start exists, so it is
		// cancelled locally without the server.
		if ((matchUse == 0) || (NetDataMgr.Instance.MyUserInfo_.level_ < matchUse))
		{
			CancelInvoke("StartSingleGame");

			// 매치 종료시 데이터 초기화
			// 다시 게임방 들어왔을 때 1vs1 게임으로 들어가져서 코드 추가
			ServerConnectMgr.Instance.List_RoomUserGsn.Clear();
			ServerConnectMgr.Instance.List_AllinceUserGsn.Clear();
			ServerConnectMgr.Instance.Dic_RoomUserInfo.Clear();
			ServerConnectMgr.Instance.UserGsn = string.Empty;
			ServerConnectMgr.Instance.SIO_Close();

			SelectHeroID = 0;
			Pan_WaitUser.SetActive(false);

			this.btn_MatchCancel.interactable = true;

			CancelInvoke("RefreshWaitTime_Invoke");
			this.gameObject.SetActive(false);
		}
		else
		{
			// Stops a request still waiting to be sent; without a socket login the reply handler
			// runs locally with a null event, which it never reads.
			StopCoroutine("ConnectServerBattle");
			CancelInvoke("RefreshWaitTime_Invoke");

			// 네트워크 연결 상태 확인
			if (ServerConnectMgr.Instance.isLoginSIO == false)
			{
				SIO_MatchCancelCallback(null);
			}
			else
			{
				JSONObject js = new JSONObject();
				js.AddField("gsn", NetDataMgr.Instance.MyGsn_);
				ServerConnectMgr.Instance.SIO_SendEvent("MATCH_CANCEL", js);
			}
		}
	}

	//서버 연결 후 매치 요청
	IEnumerator ConnectServerBattle()
	{
		#region 튜토리얼 방지. data check 중 upload로 data updtae가 오면 문제가 될수 있음
		while (!TableDataMgr.Instance.isLoadComplete)
		{
			Debug.Log("TableDataMgr Data Load Check Start!");
			yield return null;
		}
		#endregion

		if (ServerConnectMgr.Instance.isConnectSIO == false)
		{
			ServerConnectMgr.Instance.SIO_Connect();
		}

		// Connects only when not yet connected, polls each frame until login, then waits one more
		// second before sending gsn, mode number and hero ID.
		while (ServerConnectMgr.Instance.isLoginSIO == false)
		{
			yield return null;
		}

		yield return new WaitForSeconds(1f);

		JSONObject sendJson = new JSONObject();
		sendJson.AddField("gsn", NetDataMgr.Instance.MyGsn_);
		sendJson.AddField("channelno", (int)NowGameMode);
		sendJson.AddField("char_selection", SelectHeroID);
		ServerConnectMgr.Instance.SIO_SendEvent("MATCH_REQUEST", sendJson);
	}
	//상대대전유저찾음
	void SIO_MatchInfoCallback(SocketIOEvent _ev)
	{
		// Handles a found match: swaps to the loading panel, records room ID and map index, and
		// rebuilds the room user list and Dic_RoomUserInfo from userlist.
		Pan_WaitUser.SetActive(false);
		Pan_LoadGame.SetActive(true);

		ServerConnectMgr.Instance.List_RoomUserGsn.Clear();
		ServerConnectMgr.Instance.UserGsn = NetDataMgr.Instance.MyGsn_;
		ServerConnectMgr.Instance.NowRoomID = _ev.data.GetField("roomid").str;
		ServerConnectMgr.Instance.NowMapIdx = (int)_ev.data.GetField("map_idx").f;
		List<JSONObject> list = _ev.data.GetField("userlist").list;
		// Stays -1 if the player's gsn is not in userlist; since -1 % 2 is -1 in C#, that case
		// lands in team B below.
		int myIdx = -1;
		for (int i = 0; i < list.Count; ++i)
		{
			string gsn = list[i].GetField("gsn").str;
			if (gsn.Equals(ServerConnectMgr.Instance.UserGsn) == true)
				myIdx = i;

			ServerConnectMgr.Instance.List_RoomUserGsn.Add(gsn);
			var setUserInfo = new ServerConnectMgr.RoomUserInfo();
			setUserInfo.gsn = gsn;
			setUserInfo.nick = list[i].GetField("nickname").str;
			setUserInfo.country = list[i].GetField("country").str;
			int svID = (int)list[i].GetField("char_id").f;
			// char_id is a server ID, mapped to a prefab ID through TD_CharacterInfoSvID.
			setUserInfo.chr = TableDataMgr.Instance.TD_CharacterInfoSvID[svID].PrefabID_;

			//업글값추가 20200623
			setUserInfo.lv_hp = (int)list[i].GetField("health_lv").f;
			setUserInfo.lv_pr = (int)list[i].GetField("primary_lv").f;
			setUserInfo.lv_sp = (int)list[i].GetField("super_lv").f;

			// Dictionary.Add throws if userlist repeats a gsn.
			ServerConnectMgr.Instance.Dic_RoomUserInfo.Add(gsn, setUserInfo);
		}
		// Battle royale has no teams, so the player is the only ally.
		if (NowGameMode == GameMode.BattleRoyale)
		{
			ServerConnectMgr.Instance.List_AllinceUserGsn.Add(ServerConnectMgr.Instance.UserGsn);
		}
		else
		{
			// Teams alternate by list position: even indexes form team A, odd ones team B; e.g.
			// four users with the player at index 1 gives allies at indexes 1 and 3.
			if (myIdx % 2 == 0)
				ServerConnectMgr.Instance.isTeamA = true;
			else
				ServerConnectMgr.Instance.isTeamA = false;

			for (int j = 0; j < ServerConnectMgr.Instance.List_RoomUserGsn.Count; ++j)
			{
				if (j % 2 == 0 && ServerConnectMgr.Instance.isTeamA == true)
					ServerConnectMgr.Instance.List_AllinceUserGsn.Add(ServerConnectMgr.Instance.List_RoomUserGsn[j]);
				else if (j % 2 == 1 && ServerConnectMgr.Instance.isTeamA == false)
					ServerConnectMgr.Instance.List_AllinceUserGsn.Add(ServerConnectMgr.Instance.List_RoomUserGsn[j]);
			}
		}
		// Unhooked before the scene change so later match events are not handled here.
		RemoveSIO_Listener();
		StartInGame();
	}

	//매치 타임아웃 싱글로 플레이
	void SIO_MatchTimeoutCallback(SocketIOEvent _ev)
	{
		StartSingleGame();
	}

	//매치 캔슬 요청에 대한 응답
	void SIO_MatchCancelCallback(SocketIOEvent _ev)
	{
		// Shared by the server's MATCH_CANCEL reply and the offline cancel path; _ev is never
		// read, so null is accepted.
		ServerConnectMgr.Instance.List_RoomUserGsn.Clear();
		ServerConnectMgr.Instance.List_AllinceUserGsn.Clear();
		ServerConnectMgr.Instance.Dic_RoomUserInfo.Clear();
		ServerConnectMgr.Instance.UserGsn = string.Empty;
		ServerConnectMgr.Instance.SIO_Close();

		SelectHeroID = 0;
		Pan_WaitUser.SetActive(false);

		this.btn_MatchCancel.interactable = true;

		CancelInvoke("RefreshWaitTime_Invoke");
		this.gameObject.SetActive(false);
	}
	/// <summary>
	/// Builds a one-entry room keyed "Player" from local data, picks a map, and starts the game;
	/// reached from the scheduled Invoke and from MATCH_TIMEOUT.
	/// </summary>
	void StartSingleGame()
	{
		Pan_WaitUser.SetActive(false);
		Pan_LoadGame.SetActive(true);

		RemoveSIO_Listener();
		CancelInvoke("RefreshWaitTime_Invoke");
		ServerConnectMgr.Instance.List_RoomUserGsn.Clear();
		ServerConnectMgr.Instance.List_AllinceUserGsn.Clear();
		// Dic_RoomUserInfo is not cleared here; InitView cleared it, and the Add below throws if a
		// "Player" key is already present.
		ServerConnectMgr.Instance.UserGsn = string.Empty;
		var setUserInfo = new ServerConnectMgr.RoomUserInfo();
		setUserInfo.gsn = "Player";

		setUserInfo.nick = NetDataMgr.Instance.MyUserInfo_.nick_name_;

		setUserInfo.country = ServerConnectMgr.Instance.CountryCode;
		// An unknown hero falls back to the "C_001" prefab and leaves the level fields unset.
		if (TableDataMgr.Instance.TD_CharacterInfoSvID.ContainsKey(SelectHeroID) == false)
		{
			Debug.LogError ("TableDataMgr.Instance.TD_CharacterInfoSvID Not Contain : " + SelectHeroID);
			setUserInfo.chr = "C_001";
		}
		else
		{
			setUserInfo.chr = TableDataMgr.Instance.TD_CharacterInfoSvID[SelectHeroID].PrefabID_;

			//업글값 추가 20200623
			setUserInfo.lv_hp = NetDataMgr.Instance.Dic_HeroInfo_[SelectHeroID].health_lv_;
			setUserInfo.lv_pr = NetDataMgr.Instance.Dic_HeroInfo_[SelectHeroID].primary_lv_;
			setUserInfo.lv_sp = NetDataMgr.Instance.Dic_HeroInfo_[SelectHeroID].super_lv_;
		}
		ServerConnectMgr.Instance.Dic_RoomUserInfo.Add("Player", setUserInfo);
		// Gives map index 0, 1 or 2.
		ServerConnectMgr.Instance.NowMapIdx = Random.Range(0, 3);
		StartInGame();
	}

	void StartInGame()
	{
		AppUtil.AppLog("Click_BotHUD_BattleMode_Mode_GameStart", "Mode", NowGameMode.ToString());

		// Only BattleRoyale waits for the entry-fee web call before loading; the team modes load
		// directly and Boss matches no branch.
		if (NowGameMode == GameMode.BattleRoyale)
		{
			var _params = new Dictionary<string, object>() {
				{"pg", "game_entryfee" },
				{"gsn", NetDataMgr.Instance.MyGsn_},
				{"mode", ((int)GameMode.BattleRoyale).ToString() } };

			// The wait message stays up until OnResponseEntryFee hides it.
			SystemMsg.show_wait_msg(true);
			ServerConnectMgr.Instance.WebAPI(_params, OnResponseEntryFee);
		}
		else if (NowGameMode == GameMode.TeamDefense)
		{
			SceneManager.LoadScene("InGameScene_TDB");
		}
		else if (NowGameMode == GameMode.TeamJamBattle)
		{
			SceneManager.LoadScene("InGameScene_TJB");
		}


	}

	private void OnResponseEntryFee(bool _IsSuccess, JSONObject _Resp)
	{
		SystemMsg.show_wait_msg(false);
		// A failed call shows a message whose confirm restarts the app; a result other than
		// "success" shows the server's code and stays on this panel.
		if (_IsSuccess == false)
		{
			SystemMsg.show_msg(2000004, () =>
			{
				AppUtil.RestartApplication();
			});

			return;
		}

		JSONObject jsonData = _Resp["data"];
		string resultStr = _Resp["result"].str;

		if ((string.Compare("success", resultStr) != 0))
		{
			SystemMsg.net_error(jsonData["code"].str, MsgTy.kOK, null);
			return;
		}

		SceneManager.LoadScene("InGameScene_BR");
	}
}

/*
 * Runs a last-one-standing match on top of InGameMgr. The single-player load spawns the player and
 * bots up to a table count. The server load builds one character per room user, sends JOIN_ROOM,
 * then waits for StartMutiGame. Both loads end in StartGame, which starts a timer that switches
 * poison zones on one at a time. PoisonAddChr and PoisonRemoveChr keep the per-character zone
 * lists that Update uses to deal periodic damage. DeadChr and RespwanChr turn the count of
 * remaining enemy players into the rank and end the match, and GameTimeOver posts the result
 * through WebAPI, whose callback shows the result screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;  // for List, dictionary
using Wave.Common;  //extension

public class InGameMgr_BR : InGameMgr
{
	/// <summary>
	/// Stays 0 until DeadChr sets it to living enemy players + 1, or RespwanChr forces it to 1 when
	/// no enemy players remain. It is sent as battle_rank and picks the result sound.
	/// </summary>
	int rank_result;

	[SerializeField] Text lbl_resultRank;
	[SerializeField] Text lbl_resultUserNick;
	[SerializeField] Image img_resultUserFlag;
	[SerializeField] Transform Trans_resultChrRoot;
	[SerializeField] GameObject Obj_ptc_Win;
	/// <summary>
	/// Zones are enabled in list order by PoisonEnable_Invoke, and the schedule stops once the last
	/// entry is active.
	/// </summary>
	[SerializeField] List<GameObject> List_Poison = new List<GameObject>();

	/// <summary>
	/// Holds one entry per character standing in at least one zone; an entry is dropped when its
	/// zone list becomes empty.
	/// </summary>
	List<ContainChrInfo> List_PoisonEnterChr = new List<ContainChrInfo>();

	[SerializeField] AudioClip snd_topRank;
	[SerializeField] AudioClip snd_lowRank;
	[SerializeField] AudioClip snd_midRank;

    protected override IEnumerator SigleGameLoad_Routine()
    {
		Obj_PanLoading.SetActive(true);

		ServerConnectMgr.RoomUserInfo playerInfo = null;
		// Reuses an existing "Player" entry; otherwise creates one with a random open character so
		// the reads below have data.
		if (!ServerConnectMgr.Instance.Dic_RoomUserInfo.ContainsKey("Player")) {
			playerInfo = new ServerConnectMgr.RoomUserInfo();
			playerInfo.nick = "Player";
			playerInfo.chr = OpenChrIDs[Random.Range(0, OpenChrIDs.Length)];

			ServerConnectMgr.Instance.Dic_RoomUserInfo.Add("Player", playerInfo);
		} else {
			playerInfo = ServerConnectMgr.Instance.Dic_RoomUserInfo["Player"];
		}

		CheckAbleBot(playerInfo.chr, playerInfo.lv_hp, playerInfo.lv_pr, playerInfo.lv_sp);

		yield return new WaitForSeconds(0.5f);

		// Pool of unused spawn-point indices; each pick is removed so no two characters share a
		// point.
		List<int> list_rndSpwanIdx = new List<int>();
		for (int i=0; i<Trans_SpawnPoint.childCount; i++) {
			list_rndSpwanIdx.Add(i);
		}


		int maxChr = JsonTableMgr.inst_.battle_mode_.GetEntryMemberCount(2);

		int matAbleLv = JsonTableMgr.inst_.common_.GetBeginner_Level(0);
		for (int i = 0; i < maxChr; i++)
		{
			Ctr_Chr nowChr;
			// Index 0 is always the local player on the alliance side; every other index is a bot
			// added to List_Enemy.
			if (i == 0)
			{
				nowChr = GetPoolChr(playerInfo.chr);
				Chr_Player = nowChr;
				Chr_Player.isPlayer = true;
				Chr_Player.AutoTargeting = false;
				Chr_Player.SetNickName(playerInfo.nick, playerInfo.country);

				List_Alliance.Add(nowChr);
			}
			else
			{
				nowChr = GetPoolChr(GetAbleBotChrId(playerInfo.chr));
				nowChr.AutoTargeting = true;

				// Nickname and country are drawn with the same index and removed together, keeping
				// the two lists aligned. Once they run out, the fallback name is "G_" plus a
				// number from 100000 to 999999.
				if (List_BotNickname.Count > 0)
				{
					int rndIdx = Random.Range(0, List_BotNickname.Count);

					nowChr.SetNickName(List_BotNickname[rndIdx], List_BotCountry[rndIdx]);
					List_BotNickname.RemoveAt(rndIdx);
					List_BotCountry.RemoveAt(rndIdx);
				}
				else
				{
					nowChr.SetNickName("G_" + Random.Range(100000, 1000000), "g9");
				}

				List_Enemy.Add(nowChr);

				//보통 경기 게임중 유저레벨의 70프로 수준으로 수정해서 경기 진행
				if (NetDataMgr.Instance.MyUserInfo_.level_ < matAbleLv)
				{
					nowChr.SetCustomAtkRate(0.7f);
				}
			}


			nowChr.transform.SetParent(Trans_NodeChr);
			nowChr.transform.position = Vector3.zero;

			//현재 Bot 체크 레벨
			int nowBotLv = 0;
			// A bot character with no entry in Dic_BotCheckLv gets level 0 for all three stats.
			if (Dic_BotCheckLv.ContainsKey(nowChr.ChrID)) {
				nowBotLv = Dic_BotCheckLv[nowChr.ChrID];
			}

			// Once spawn points run out (i >= childCount), the character is placed at a random
			// point inside the world bounds.
			if (i < Trans_SpawnPoint.childCount)
			{
				int rndIdx = Random.Range(0, list_rndSpwanIdx.Count);

				if (i == 0)
				{
					nowChr.Init_Chr(Trans_SpawnPoint.GetChild(list_rndSpwanIdx[rndIdx]).position, playerInfo.lv_hp, playerInfo.lv_pr, playerInfo.lv_sp);
				}
				else
				{
					nowChr.Init_Chr(Trans_SpawnPoint.GetChild(list_rndSpwanIdx[rndIdx]).position, nowBotLv, nowBotLv, nowBotLv);
				}

				list_rndSpwanIdx.RemoveAt(rndIdx);
			}
			else
			{
				if (i == 0)
				{
					nowChr.Init_Chr(new Vector2(Random.Range(worldLeftBottom.x, worldRightTop.x), Random.Range(worldLeftBottom.y, worldRightTop.y)), playerInfo.lv_hp, playerInfo.lv_pr, playerInfo.lv_sp);
				}
				else
				{
					nowChr.Init_Chr(new Vector2(Random.Range(worldLeftBottom.x, worldRightTop.x), Random.Range(worldLeftBottom.y, worldRightTop.y)), nowBotLv, nowBotLv, nowBotLv);
				}
			}

			// Yields one frame per character so spawning is spread across frames.
			yield return null;
		}

		yield return new WaitForSeconds(1.5f);

		Obj_PanLoading.SetActive(false);
		StartGame();
    }

	protected override IEnumerator ConnectServer_Routine()
	{
		yield return new WaitForSeconds(0.1f);

		// Blocks until table data is loaded, because character setup reads it.
		while (!TableDataMgr.Instance.isLoadComplete)
		{
			yield return null;
		}




		ServerConnectMgr.RoomUserInfo playerInfo = ServerConnectMgr.Instance.Dic_RoomUserInfo[ServerConnectMgr.Instance.UserGsn];
		CheckAbleBot(playerInfo.chr, playerInfo.lv_hp, playerInfo.lv_pr, playerInfo.lv_sp);

		for (int i=0; i<ServerConnectMgr.Instance.List_RoomUserGsn.Count; i++)
		{
			string nowGsn = ServerConnectMgr.Instance.List_RoomUserGsn[i];
			ServerConnectMgr.RoomUserInfo nowUserInfo = ServerConnectMgr.Instance.Dic_RoomUserInfo[nowGsn];

				// GetPoolChr may return null; such a user is skipped entirely and never placed.
				Ctr_Chr nowChr = GetPoolChr(nowUserInfo.chr);

			yield return null;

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

				// Spawn child 0 is not used here: user i takes child i+1, so the third user (i=2)
				// takes child 3. Past the last child, a random in-bounds position is used.
				if ((i + 1) < Trans_SpawnPoint.childCount)
				{
					nowChr.Init_Chr(Trans_SpawnPoint.GetChild(i + 1).position, nowUserInfo.lv_hp, nowUserInfo.lv_pr, nowUserInfo.lv_sp);
				}
				else
				{
					nowChr.Init_Chr(new Vector2(Random.Range(worldLeftBottom.x, worldRightTop.x), Random.Range(worldLeftBottom.y, worldRightTop.y)), nowUserInfo.lv_hp, nowUserInfo.lv_pr, nowUserInfo.lv_sp);
				}
			}
		}




		JSONObject sendJson = new JSONObject();

		sendJson.AddField("gsn", ServerConnectMgr.Instance.UserGsn);
		sendJson.AddField("channelno", (int)NowGameMode);
		sendJson.AddField("roomid", ServerConnectMgr.Instance.NowRoomID);

		// Sent only after every room character is built, so the room join follows local setup.
		ServerConnectMgr.Instance.SIO_SendEvent("JOIN_ROOM", sendJson);

		yield return new WaitForSeconds(0.1f);

		// StartMutiGame is set outside this routine; the loading panel stays up until then.
		while (!StartMutiGame) {
			yield return null;
		}

		Obj_PanLoading.SetActive(false);
		StartGame();
	}

	public override void StartGame()
	{
		// The player's team is set before base.StartGame runs.
		Chr_Player.SetTeam(true);
		base.StartGame();

		// Looked up with NowGameMode - 1, and the label shows this full entry count at match
		// start.
		int entryCnt = JsonTableMgr.inst_.battle_mode_.GetEntryMemberCount((int)NowGameMode - 1);
		lbl_Score.text = string.Format(JsonTableMgr.inst_.get_localize_str (18030007, SystemLanguage.Unknown), entryCnt);

		// The first zone comes after SetGameTime/(n+6)+3 seconds and later ones every
		// SetGameTime/(n+6). For example, 180 with 4 zones gives 21 s, then every 18 s.
		Invoke("PoisonEnable_Invoke", SetGameTime / (List_Poison.Count+6) + 3.0f);
	}

	protected override void Update()
	{
		if (List_PoisonEnterChr.Count > 0)
		{
			float deltaTime = Time.deltaTime;

			// Each entry's timer grows every frame. A living character whose timer passes 2 s
			// takes 800 damage and the timer resets, so overlapping zones still hit only about
			// once per 2 s.
			for (int i = 0; i < List_PoisonEnterChr.Count; i++)
			{
				List_PoisonEnterChr[i].containTime += deltaTime;

				if (List_PoisonEnterChr[i].containChr.NowState != Ctr_Chr.ChrState.dead && List_PoisonEnterChr[i].containTime > 2.0f)
				{
					List_PoisonEnterChr[i].containChr.HitDamage(800, null, List_MyBotGSN.Count > 0);
					List_PoisonEnterChr[i].containTime = 0;
				}
			}
		}

		base.Update();
	}

	public override void PoisonAddChr(Ctr_Chr _chr, Ctr_WaveBR _enterPoison)
	{
		// Keeps one entry per character. A zone already listed is ignored, and a new entry starts
		// at 0 so the first hit lands just over 2 s later.
		ContainChrInfo nowInfo = List_PoisonEnterChr.Find(x => x.containChr.Equals(_chr));
		if (nowInfo == null)
		{
			nowInfo = new ContainChrInfo(_chr);
			nowInfo.list_enterPoison.Add(_enterPoison);

			List_PoisonEnterChr.Add(nowInfo);
		}
		else
		{
			if (!nowInfo.list_enterPoison.Contains(_enterPoison))
			{
				nowInfo.list_enterPoison.Add(_enterPoison);
			}
		}
	}

	public override void PoisonRemoveChr(Ctr_Chr _chr, Ctr_WaveBR _enterPoison)
	{
		// The entry is removed only when the last overlapping zone is left; leaving one of two
		// zones keeps the damage going.
		ContainChrInfo nowInfo = List_PoisonEnterChr.Find(x => x.containChr.Equals(_chr));
		if (nowInfo != null)
		{
			if (nowInfo.list_enterPoison.Contains(_enterPoison))
			{
				nowInfo.list_enterPoison.Remove(_enterPoison);

				if (nowInfo.list_enterPoison.Count == 0)
				{
					List_PoisonEnterChr.Remove(nowInfo);
				}
			}
		}
	}

	class ContainChrInfo
	{
		public float containTime;
		public Ctr_Chr containChr;
		public List<Ctr_WaveBR> list_enterPoison = new List<Ctr_WaveBR>();

		public ContainChrInfo (Ctr_Chr _chr)
		{
			containTime = 0;
			containChr = _chr;
		}
	}

	/// <summary>
	/// Turns on the first inactive zone, then reschedules itself unless the last zone is active or
	/// the result animation is showing.
	/// </summary>
	void PoisonEnable_Invoke()
	{
		for (int i = 0; i < List_Poison.Count; i++)
		{
			if (!List_Poison[i].activeSelf)
			{
				List_Poison[i].SetActive(true);
				break;
			}
		}

		if (!List_Poison[List_Poison.Count - 1].activeSelf && !Ani_Result.gameObject.activeSelf)
		{
			Invoke("PoisonEnable_Invoke", SetGameTime / (List_Poison.Count+6));
		}
	}

	protected override void GameTimeOver()
	{
		base.GameTimeOver();

		AppUtil.AppLog("Click_BotHUD_BattleMode_Mode_GameOver", string.Empty, string.Empty);

		// Results are sent one second after time-over.
		Invoke("GameResultAct_Invoke", 1.0f);
	}

	void GameResultAct_Invoke()
	{
		Dictionary<string, object> pDicParam = new Dictionary<string, object>();

		pDicParam.Add("pg", "game_singleresult");
		pDicParam.Add("gsn", NetDataMgr.Instance.MyUserInfo_.gsn_);
		pDicParam.Add("mode", 3);
		pDicParam.Add("map_idx", ServerConnectMgr.Instance.NowMapIdx);

		// With more than one room user, the real room id and user count are sent; otherwise the
		// count is 1 and a fresh GUID serves as room_id.
		if (ServerConnectMgr.Instance.List_RoomUserGsn.Count > 1)
		{
			pDicParam.Add("entry_user_cnt", ServerConnectMgr.Instance.List_RoomUserGsn.Count);
			pDicParam.Add("room_id", ServerConnectMgr.Instance.NowRoomID);
		}
		else
		{
			pDicParam.Add("entry_user_cnt", 1);
			pDicParam.Add("room_id", System.Guid.NewGuid().ToString());
		}

		pDicParam.Add("win", OurTeamResult);
		pDicParam.Add("win_side", 0);
		pDicParam.Add("win_type", (int)GameEnd_LeftTime);
		pDicParam.Add("battle_rank", rank_result);
		pDicParam.Add("first_kill", FirstKill_GSN);
		pDicParam.Add("boss", 0);
		pDicParam.Add("boss_play_time", 0);
		pDicParam.Add("boss_kill", "0");
		pDicParam.Add("boss_hp", 0);
		pDicParam.Add("mvp", "0");
		pDicParam.Add("tower_hp", "0");
		pDicParam.Add("turret_allience_hp", "0");
		pDicParam.Add("turret_enemy_hp", "0");
		pDicParam.Add("turret_kill", 0);
		pDicParam.Add("tower_damage", "0");

		pDicParam.Add("play_char_id", TableDataMgr.Instance.TD_CharacterInfo[Chr_Player.ChrID].CharacterID_);
		pDicParam.Add("total_kill", Chr_Player.Cnt_Total_Kill);
		pDicParam.Add("total_death", Chr_Player.Cnt_Total_Death);
		pDicParam.Add("get_potion", Chr_Player.Cnt_Total_GetPotion);
		pDicParam.Add("get_jam", 0);
		pDicParam.Add("primary_shot", Chr_Player.Cnt_Total_FireShot);
		pDicParam.Add("super_shot", Chr_Player.Cnt_Total_FireSkill);

		ServerConnectMgr.Instance.WebAPI(pDicParam, GameResultApi_Callback);
	}

	void GameResultApi_Callback(bool _result, JSONObject _data)
	{
		// Success requires both a true flag and data.result equal to "1"; anything else shows
		// message 2000004 and restarts the app.
		if (_result && _data.GetField("data").GetField("result").str.Equals("1"))
		{
			GameResultJson = _data.GetField("data");

			lbl_resultUserNick.text = Chr_Player.nickName;
			img_resultUserFlag.sprite = Chr_Player.Renderer_flag.sprite;

			GameObject chrFace = Instantiate(Resources.Load(string.Format("prefab/chr/result_ui/UI_{0}", Chr_Player.ChrID))) as GameObject;
			chrFace.transform.SetParent(Trans_resultChrRoot, false);

			AppUtil.AppLog("Click_BotHUD_BattleMode_Mode_Result", string.Empty, string.Empty);
			Ani_Result.Play("ingame_result");

			// Rank 1 plays the top sound and sets LastGameWin, ranks above 4 play the low sound,
			// and ranks 2–4 play the mid sound.
			if (rank_result == 1)
			{
				AudioMgr.Instance.PlaySFX(snd_topRank);

				ServerConnectMgr.Instance.LastGameWin = true;
			} else if (rank_result > 4) {
				AudioMgr.Instance.PlaySFX(snd_lowRank);
			} else {
				AudioMgr.Instance.PlaySFX(snd_midRank);
			}
		}
		else
		{
			SystemMsg.show_msg(2000004, ()=>{ AppUtil.RestartApplication(); });
		}
	}

	public override void RespwanChr(Ctr_Chr _chr)
	{
		base.RespwanChr(_chr);

		// This branch is for the local player with no AiMasterGSN: the label shows the enemy
		// players left and the match ends. If this client holds the bot master role, that role is
		// handed on.
		if (_chr.isPlayer && string.IsNullOrEmpty(_chr.AiMasterGSN))
		{
			int playerTotalCnt = 0;
			for (int i = 0; i < List_Enemy.Count; i++)
			{
				if (List_Enemy[i].NowChrType == Ctr_Chr.ChrType.Chr_Player)
				{
					playerTotalCnt++;
				}
			}
			lbl_Score.text = string.Format(JsonTableMgr.inst_.get_localize_str (18030007, SystemLanguage.Unknown), playerTotalCnt);

			if (!EndGame)
				GameTimeOver();

			if (!string.IsNullOrEmpty(Chr_Player.UserGsn) && NowBotMaster.Equals(ServerConnectMgr.Instance.UserGsn))
			{
				//내가 방장이면 방장을 넘겨준다
				SIO_SendChangeBotMaster();
			}
		}
		else
		{
			//다른 팀 처리
			if (_chr.NowChrType == Ctr_Chr.ChrType.Chr_Player)
				_chr.transform.SetParent(Pool_Chr);

			// Other characters leave List_Enemy, and those of player type go back to Pool_Chr. The
			// label counts the remaining enemy players plus the local player.
			List_Enemy.Remove(_chr);

			int playerTotalCnt = 0;
			for (int i = 0; i < List_Enemy.Count; i++)
			{
				if (List_Enemy[i].NowChrType == Ctr_Chr.ChrType.Chr_Player)
				{
					playerTotalCnt++;
				}
			}


			lbl_Score.text = string.Format(JsonTableMgr.inst_.get_localize_str (18030007, SystemLanguage.Unknown), playerTotalCnt + 1);

			// If the last enemy player is removed while rank is still 0, playerTotalCnt is 0, so
			// the rank becomes 1, the win effect shows and the match ends.
			if (playerTotalCnt == 0 || rank_result == 1)
			{
				if (rank_result == 0)
					rank_result = 1;

				Obj_ptc_Win.SetActive(true);

				if (!EndGame)
					GameTimeOver();
			}
		}
	}
	public override void DeadChr(Ctr_Chr _chr)
	{
		base.DeadChr(_chr);

		// Only the local player's death fixes the rank: with 3 enemy players still alive, the
		// label reads "No. 4".
		if (_chr.Equals(Chr_Player))
		{
			int playerTotalCnt = 0;
			for (int i = 0; i < List_Enemy.Count; i++)
			{
				if (List_Enemy[i].NowChrType == Ctr_Chr.ChrType.Chr_Player && List_Enemy[i].NowState != Ctr_Chr.ChrState.dead)
				{
					playerTotalCnt++;
				}
			}
			rank_result = playerTotalCnt + 1;

			lbl_resultRank.text = string.Format("No. {0}", rank_result);
		}
	}
}

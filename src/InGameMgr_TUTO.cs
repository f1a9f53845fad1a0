/*
 * Runs a scripted one-on-one tutorial match on top of InGameMgr. A loading coroutine spawns a
 * player and a 1200-HP enemy from the pool, starts the game and opens step 1. Update then moves
 * Step_Tuto from 1 to 4: the player reaches the move target twice, then damages the enemy once the
 * skill is charged. LockTutoPan pauses these checks and base updates until a timer or a button
 * clears it. The match ends when the player respawns or no normal enemies are left, and a fixed
 * first-place result follows one second later. The PlayerPrefs key "TUTO" records progress and
 * gates analytics and the skip and reward buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class InGameMgr_TUTO : InGameMgr
{
	[SerializeField]	private GameObject Obj_PanTuto;
	[SerializeField]	private GameObject Obj_TutoMove;
	[SerializeField]	private GameObject Obj_TutoMoveGrass;
	[SerializeField]	private GameObject Obj_TutoAtkNormal;
	[SerializeField]	private GameObject Obj_TutoAtkSkill;
	[SerializeField]	private GameObject Obj_BtnCloseTuto;
	[SerializeField]	private GameObject Obj_PanClearSubject;
	[SerializeField]	private Transform Trans_Click;
	/// <summary>
	/// Current tutorial step. It is 0 until ShowTuto(1) runs, then 1 to 4 as set by ShowTuto, and
	/// Update does nothing while it is 0.
	/// </summary>
	[SerializeField]	private int Step_Tuto;

	public string PlayerChrID = "C_001";
	public string EnemyChrID = "C_002";

	/// <summary>
	/// Trigger area for the move steps. Update tests the player's position against it, and step 1
	/// shifts its offset to the second target before step 2.
	/// </summary>
	[SerializeField]	private BoxCollider2D collider_moveDest;
	/// <summary>
	/// While true, Update returns early, so neither the step checks nor base.Update run. ShowTuto
	/// sets it, and a timer or a button click clears it.
	/// </summary>
	private bool LockTutoPan;

	[SerializeField]	private Text lbl_resultRank;
	[SerializeField]	private Text lbl_resultUserNick;
	[SerializeField]	private Transform Trans_resultChrRoot;
	[SerializeField]	private AudioClip snd_topRank;
	[SerializeField]	private AudioClip snd_popTuto;
	[SerializeField]	private GameObject Pan_NickChange;

	private Ctr_Chr Chr_Enmeny;

	/// <summary>
	/// Keeps the loading panel up, spawns the player at the first child of the spawn point and the
	/// enemy at the second, then starts the game and opens step 1 a second later.
	/// </summary>
	protected override IEnumerator SigleGameLoad_Routine()
	{
		Obj_PanLoading.SetActive(true);
		yield return new WaitForSeconds(0.5f);

		Obj_PanLoading.SetActive(true);
		yield return new WaitForSeconds(1f);

		int checkTempNum = 0;
		// A character only spawns when its ID starts with "C_0" and its last two characters parse
		// as an integer, e.g. "C_001" gives "01", which is 1. StartGame uses Chr_Player, so the
		// player ID has to pass this check.
		if(PlayerChrID.StartsWith("C_0") && int.TryParse(PlayerChrID.Substring(PlayerChrID.Length - 2), out checkTempNum))
		{
			Ctr_Chr chr = GetPoolChr(PlayerChrID);
			Chr_Player = chr;

			Chr_Player.isPlayer = true;			//컨트롤러로 조종 가능한지
			Chr_Player.AutoTargeting = false;	//기본공격 자동타겟
			Chr_Player.SetNickName("Player", "g9");

			chr.transform.SetParent(Trans_NodeChr);

			List_Alliance.Add(chr);

			chr.Init_Chr(Trans_SpawnPoint.GetChild(0).position,0,0,0);
		}
		yield return null;

		if (EnemyChrID.StartsWith("C_0") && int.TryParse(EnemyChrID.Substring(EnemyChrID.Length - 2), out checkTempNum))
		{
			Ctr_Chr chr = GetPoolChr(EnemyChrID);
			Chr_Enmeny = chr;

			chr.AutoTargeting = false;	//기본공격 자동타겟
			chr.SetNickName("Enemy", "g9");

			chr.transform.SetParent(Trans_NodeChr);

			List_Enemy.Add(chr);

			chr.Init_Chr(Trans_SpawnPoint.GetChild(1).position, 0, 0, 0);
			// The enemy gets a fixed 1200 HP, and its body collider is turned 180 degrees.
			chr.SetCustomHp(1200f, false);
			chr.Collider_Body.transform.localRotation = Quaternion.Euler(0, 0, 180f);

		}

		yield return new WaitForSeconds(1);
		Obj_PanLoading.SetActive(false);

		//스타트게임
		StartGame();

		yield return new WaitForSeconds(1);

		ShowTuto(1);
	}

	public override void StartGame()
	{
		// The player's team is assigned before the base start logic runs.
		Chr_Player.SetTeam(true);

		base.StartGame();
	}

	protected override void Update()
	{
		// Nothing runs before the tutorial starts or while the current popup is locked, and that
		// includes base.Update.
		if (Step_Tuto == 0 || LockTutoPan) return;

		// The step 1 popup closes on its own once the player starts moving, rather than through a
		// close button.
		if (Obj_PanTuto.activeSelf && Step_Tuto == 1)
		{
			if(Chr_Player.NowState == Ctr_Chr.ChrState.move)
			{
				Obj_PanTuto.SetActive(false);
			}
		}

		//Step1 체크 : 이동
		if (Step_Tuto == 1 && collider_moveDest.OverlapPoint(Chr_Player.transform.position))
		{
			// Moves the target marker to (0, 3.5) and the trigger offset to (0, 3.6), so the
			// second move goal sits at the new marker.
			Trans_MovePoint.position = new Vector3(0, 3.5f, 0);
			collider_moveDest.offset = new Vector2(0, 3.6f);

			//이동취소
			Chr_Player.SetChrState(Ctr_Chr.ChrState.idle);

			ShowTuto(2);
		}
		else if (Step_Tuto == 2 && collider_moveDest.OverlapPoint(Chr_Player.transform.position))
		{
			// The last move goal is reached, so the marker and trigger are switched off and the
			// step 2 check can't fire again.
			Trans_MovePoint.gameObject.SetActive(false);
			collider_moveDest.enabled = false;

			//이동취소
			Chr_Player.SetChrState(Ctr_Chr.ChrState.idle);

			ShowTuto(3);
		}
		//스킬체크
		else if (Step_Tuto == 3 && List_Enemy[0].leftHp < List_Enemy[0].MaxHp && Chr_Player.NowTime_FullSkillBullet >= Chr_Player.DataChrInfo.chrInfo.Super_ReloadTime_)
		{
			//강제로 스킬사용가능 상태로
			img_SkillTimeGauge.fillAmount = 1;
			// Step 3 ends once the enemy has taken damage and the player's skill charge has
			// reached Super_ReloadTime_. The gauge is then forced full and the skill button shown
			// before the step 4 popup.
			Obj_SkillBtn.SetActive(true);
			ShowTuto(4);
		}
		else
		{
			// The normal game update runs only on frames where no step changes.
			base.Update();

			if (Step_Tuto < 3)
			{
				// Before step 3 the remaining time is reset to SetGameTime every frame, so the
				// clock can't run out during the move steps. The skill charge and gauge are held
				// at zero over the same period.
				LeftgameTime = SetGameTime;
				//강제로 스킬불가 상태
				Chr_Player.NowTime_FullSkillBullet = 0;
				Obj_SkillGaugePan.SetActive(false);
			}

			//스킬타겟 팁 위치
			if (isSkillClicked && Chr_Enmeny != null && Chr_Enmeny.NowState != Ctr_Chr.ChrState.dead)
			{
				// While the skill is being aimed, the click hint is drawn on the enemy as long as
				// the enemy is alive.
				Trans_Click.gameObject.SetActive(true);
				Trans_Click.position = Chr_Enmeny.transform.position;
			}
			else
			{
				Trans_Click.gameObject.SetActive(false);
			}
		}
	}

	//게임이 시간으로 종료될때
	protected override void GameTimeOver()
	{
		base.GameTimeOver();

		//튜토 5단계 완료 여부 적합화 용도 로그
		if(PlayerPrefs.GetInt("TUTO") == 1)
		{
			AppUtil.AppLog("Click_BotHUD_BattleMode_Mode_GameOver");
		}

		// GameResultAct_Invoke runs one second after the match ends, and both ending paths in
		// RespwanChr come through here.
		Invoke("GameResultAct_Invoke", 1);
	}
	void GameResultAct_Invoke()
	{
		// The result data is fixed apart from the two reward amounts, which are read from the
		// common table at index 0.
		GameResultJson = new JSONObject();
		GameResultJson.AddField("accExp", "0");
		GameResultJson.AddField("trophy", "0");
		GameResultJson.AddField("winGold", JsonTableMgr.inst_.common_.GetTutoReward_Gold(0).ToString());
		GameResultJson.AddField("mvpGold", "0");
		GameResultJson.AddField("boosterGold", "0");
		GameResultJson.AddField("chestReceive", "1");
		GameResultJson.AddField("chestGrade", "2");
		GameResultJson.AddField("entryFeeType", "6");
		GameResultJson.AddField("entryFee", JsonTableMgr.inst_.common_.GetTutoReward_Jewel(0).ToString());

		lbl_resultRank.text = "No. 1";
		lbl_resultUserNick.text = Chr_Player.nickName;

		// Loads the result character prefab by the player's ChrID, e.g. ID "C_001" loads
		// prefab/chr/result_ui/UI_C_001.
		GameObject uiOb = Instantiate(Resources.Load(string.Format("prefab/chr/result_ui/UI_{0}", Chr_Player.ChrID))) as GameObject;
		uiOb.transform.SetParent(Trans_resultChrRoot, false);

		//튜토 5단계 완료 여부 적합화 용도 로그
		if (PlayerPrefs.GetInt("TUTO") == 1)
		{
			AppUtil.AppLog("07f_Tutorial_Rank_Clear");
			AppUtil.AppLog("Click_BotHUD_BattleMode_Mode_Result");
		}

		Ani_Result.Play("ingame_result");

		AudioMgr.Instance.PlaySFX(snd_topRank);
	}

	public override void RespwanChr(Ctr_Chr _chr)
	{
		base.RespwanChr(_chr);

		// A respawn of the player, other than a bot in List_MyBot, ends the match at once and
		// shows how many normal enemies remain.
		if (_chr.isPlayer && !List_MyBot.Contains(_chr))
		{
			int Cnt_enemy = 0;
			for (int i = 0; i < List_Enemy.Count; i++)
				if (List_Enemy[i].NowChrType == Ctr_Chr.ChrType.Normal) Cnt_enemy++;

			lbl_Score.text = string.Format("LeftUser : {0}", Cnt_enemy);
			GameTimeOver();

			//호스트 넘기기
			if (!string.IsNullOrEmpty(Chr_Player.UserGsn) && NowBotMaster.Equals(ServerConnectMgr.Instance.UserGsn))
			{
				// If this client is the bot master and the player has a user ID, bot control is
				// handed on.
				SIO_SendChangeBotMaster();
			}
		}
		else
		{
			// For any other character, normal characters go back under the pool root, and the
			// character is removed from List_Enemy before the recount.
			if (_chr.NowChrType == Ctr_Chr.ChrType.Normal)
				_chr.transform.SetParent(Pool_Chr);

			List_Enemy.Remove(_chr);

			int Cnt_enemy = 0;
			for (int i = 0; i < List_Enemy.Count; i++)
				if (List_Enemy[i].NowChrType == Ctr_Chr.ChrType.Normal) Cnt_enemy++;

			// The label shows the count plus one, e.g. no normal enemies left gives "LeftUser :
			// 1".
			lbl_Score.text = string.Format("LeftUser : {0}", Cnt_enemy+1);

			// With no normal enemies left, the clear-goal panel is hidden and the match ends.
			if (Cnt_enemy == 0)
			{
				Obj_PanClearSubject.SetActive(false);
				GameTimeOver();
			}
		}
		
	}
	public override void DeadChr(Ctr_Chr _chr)
	{
		base.DeadChr(_chr);
	}

	/// <summary>
	/// Hides every step panel and the close button, stores the step, locks Update, then enables
	/// that step's panel. Step 1 and any step above 4 unlock on a timer. Steps 2 and 3 show the
	/// close button after a delay and unlock on its click, and step 4 waits for BtnClick_TutoSkill.
	/// </summary>
	void ShowTuto(int _Step)
	{
		Obj_BtnCloseTuto.SetActive(false);
		Obj_PanTuto.SetActive(true);

		Obj_TutoMove.SetActive(false);
		Obj_TutoMoveGrass.SetActive(false);
		Obj_TutoAtkNormal.SetActive(false);
		Obj_TutoAtkSkill.SetActive(false);

		Step_Tuto = _Step;

		LockTutoPan = true;

		if (Step_Tuto == 1)
		{
			AudioMgr.Instance.PlaySFX(snd_popTuto);

			//튜토 Start GA, FA 로그 보내기
			if (PlayerPrefs.GetInt("TUTO") == 0 && !ServerConnectMgr.Instance.LoginDEV)
			{
				// Step events are sent only while "TUTO" is 0 and the login is not a dev login,
				// and steps 2 to 4 use the same gate.
				GOS_AppHelper.Instance.FA_LogEvent("Tutorial_Start");
				GOS_AppHelper.Instance.FB_LogEvent("07a_Tutorial_Start");
			}

			Obj_TutoMove.SetActive(true);
			Trans_MovePoint.gameObject.SetActive(true);
			isButtonClicked = true;

			// Unlocks after 0.2 s, while the popup itself hides when the player starts moving.
			Invoke("TutoPanCloseEnable_Invoke", 0.2f);
		}
		else if (Step_Tuto == 2)
		{
			AudioMgr.Instance.PlaySFX(snd_popTuto);

			//튜토 Move_Clear GA, FA 로그 보내기
			if (PlayerPrefs.GetInt("TUTO") == 0 && !ServerConnectMgr.Instance.LoginDEV)
			{
				GOS_AppHelper.Instance.FA_LogEvent("Tutorial_Move_Clear");
				GOS_AppHelper.Instance.FB_LogEvent("07b_Tutorial_Move_Clear");
			}

			Obj_TutoMoveGrass.SetActive(true);
			Trans_MovePoint.gameObject.SetActive(true);
			Invoke("TutoCloseBtnEnable_Invoke", 0.5f);
		}
		else if (Step_Tuto == 3)
		{
			AudioMgr.Instance.PlaySFX(snd_popTuto);

			//튜토 Hide_Clear GA, FA 로그 보내기
			if (PlayerPrefs.GetInt("TUTO") == 0 && !ServerConnectMgr.Instance.LoginDEV)
			{
				GOS_AppHelper.Instance.FA_LogEvent("Tutorial_Hide_Clear");
				GOS_AppHelper.Instance.FB_LogEvent("07c_Tutorial_Hide_Clear");
			}

			Obj_TutoAtkNormal.SetActive(true);

			Invoke("TutoCloseBtnEnable_Invoke", 0.2f);
		}
		else if (Step_Tuto == 4)
		{
			AudioMgr.Instance.PlaySFX(snd_popTuto);

			//튜토 Attack_Clear GA, FA 로그 보내기
			if (PlayerPrefs.GetInt("TUTO") == 0 && !ServerConnectMgr.Instance.LoginDEV)
			{
				GOS_AppHelper.Instance.FA_LogEvent("Tutorial_Attack_Clear");
				GOS_AppHelper.Instance.FB_LogEvent("07d_Tutorial_Attack_Clear");
			}

			Obj_TutoAtkSkill.SetActive(true);
			isButtonClicked = true;
		}
		else
		{
			// Any other step has no panel and unlocks after one second.
			Invoke("TutoPanCloseEnable_Invoke", 1);
		}
	}
	void TutoPanCloseEnable_Invoke()
	{
		LockTutoPan = false;
	}
	void TutoCloseBtnEnable_Invoke()
	{
		Obj_BtnCloseTuto.SetActive(true);
	}
	/// <summary>
	/// Close button for steps 2 and 3. Only step 3 shows the clear goal and starts the enemy's
	/// patrol.
	/// </summary>
	public void BtnClick_CloseTutoPan()
	{
		LockTutoPan = false;
		Obj_PanTuto.SetActive(false);

		if (Step_Tuto == 3 ) //1,2,4는 액션없는 팝업
		{
			Obj_PanClearSubject.SetActive(true);

			Chr_Enmeny.SetChrState(Ctr_Chr.ChrState.move);

			//MoveTest
			Chr_Enmeny.Collider_Body.transform.DORotate(new Vector3(0, 0, -90f), 0.2f);
			// The enemy first turns its body collider to -90 degrees and slides to x = 3 in 1.5 s,
			// then ChrEnemyMove takes over.
			Chr_Enmeny.transform.DOMoveX(3f, 1.5f).SetEase(Ease.Linear).OnComplete(() => ChrEnemyMove());
		}
	}
	/// <summary>
	/// Ping-pong patrol: from the right of x = 0 the enemy heads to x = -3, otherwise to x = 3,
	/// taking 3 s per 6-unit leg. Each tween calls this method again on completion, and the chain
	/// stops if the enemy is dead when a leg ends.
	/// </summary>
	public void ChrEnemyMove()
	{
		if (Chr_Enmeny.NowState != Ctr_Chr.ChrState.dead)
		{
			if (Chr_Enmeny.transform.position.x > 0)
			{
				Chr_Enmeny.Collider_Body.transform.DORotate(new Vector3(0, 0, 90f), 0.2f);
				Chr_Enmeny.transform.DOMoveX(-3f, 3f).SetEase(Ease.Linear).OnComplete(() => ChrEnemyMove());
			}
			else
			{
				Chr_Enmeny.Collider_Body.transform.DORotate(new Vector3(0, 0, -90f), 0.2f);
				Chr_Enmeny.transform.DOMoveX(3f, 3f).SetEase(Ease.Linear).OnComplete(() => ChrEnemyMove());
			}


		}
	}
	/// <summary>
	/// Skill button in step 4. It unlocks Update and fires the skill, and on the first run ("TUTO"
	/// at 0) it logs the event unless on a dev login and sets "TUTO" to 1.
	/// </summary>
	public void BtnClick_TutoSkill()
	{
		LockTutoPan = false;
		Obj_PanTuto.SetActive(false);

		BtnClickSkill();
		isButtonClicked = true;

		if (PlayerPrefs.GetInt("TUTO") == 0)
		{
			//튜토 Skill_Clear GA, FA 로그 보내기
			if (!ServerConnectMgr.Instance.LoginDEV)
			{
				GOS_AppHelper.Instance.FA_LogEvent("Tutorial_Skill_Clear");
				GOS_AppHelper.Instance.FB_LogEvent("07e_Tutorial_Skill_Clear");
			}

			PlayerPrefs.SetInt("TUTO", 1);
		}
	}

	/// <summary>
	/// With "TUTO" at 2 the skip goes straight to the OutGameTemp scene. Otherwise it opens the
	/// nickname panel and sets both "TUTO" and "TUTOSKIPNICK" to 1.
	/// </summary>
	public void BtnClick_TutoSkip()
	{
		//튜토 끝난 유저가 튜토 스킵 메시지 보냈을 때 인게임으로 

		if(PlayerPrefs.GetInt("TUTO") == 2)
		{
			SceneManager.LoadScene("OutGameTemp");
		}
		else
		{
			Pan_NickChange.SetActive(true);
			PlayerPrefs.SetInt("TUTO", 1);
			PlayerPrefs.SetInt("TUTOSKIPNICK", 1);
		}
	}
	/// <summary>
	/// Uses the same "TUTO" 2 shortcut as the skip button. Otherwise the base reward flow runs, and
	/// the reward event is logged unless on a dev login.
	/// </summary>
	public void BtnClick_TutoReward()
	{
		//튜토 끝난 유저가 튜토 스킵 메시지 보냈을 때 인게임으로 
		if (PlayerPrefs.GetInt("TUTO") == 2)
		{
			SceneManager.LoadScene("OutGameTemp");
		}
		else
		{
			BtnClickReward();

			if (!ServerConnectMgr.Instance.LoginDEV)
			{
				GOS_AppHelper.Instance.FA_LogEvent("Tutorial_Reward_Clear");
				GOS_AppHelper.Instance.FB_LogEvent("07g_Tutorial_Reward_Clear");
			}
		}
	}

	public void BtnClick_TutoRewardEnd()
	{
		// Opens the nickname panel after the rewards and logs that it appeared, again skipped on a
		// dev login.
		Pan_NickChange.SetActive(true);
		if (!ServerConnectMgr.Instance.LoginDEV)
		{
			GOS_AppHelper.Instance.FA_LogEvent("Tutorial_Nick_Pop");
			GOS_AppHelper.Instance.FB_LogEvent("07ga_Tutorial_Nick_Pop");
		}
	}
}

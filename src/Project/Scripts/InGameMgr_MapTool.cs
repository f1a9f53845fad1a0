/*
 * Drives a map-editing test match: the player spawns at the origin scaled by 1.5, and one
 * configured enemy plus four random bots spawn at (0,8). Characters respawn at fixed points
 * instead of being eliminated, the label shows team points and the player's death toggles the
 * respawn panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Wave.Common;  //extension

public class InGameMgr_MapTool : InGameMgr
{
	MapToolMgr maptool;

	[System.Serializable]
	public class TestChrSetInfo
	{
		public int lv_HP;
		public int lv_Pr;
		public int lv_SK;
		public string ChrID = "C_001";
	}

	public TestChrSetInfo PlayerChr = new TestChrSetInfo();
	public TestChrSetInfo EnemyChr = new TestChrSetInfo();

	/// <summary>
	/// World bounds are centred on the origin from MapSize; for example, (40,30) gives (-20,-15) to
	/// (20,15). The mode is fixed to TJB.
	/// </summary>
	protected override void Start()
	{
		base.Start();

		maptool = GetComponent<MapToolMgr>();

		worldLeftBottom = new Vector2(maptool.MapSize.x * -0.5f, maptool.MapSize.y * -0.5f);
		worldRightTop = new Vector2(maptool.MapSize.x * 0.5f, maptool.MapSize.y * 0.5f);
		NowGameMode = InGameMgr.GameMode.TJB;
	}

	protected override IEnumerator SigleGameLoad_Routine()
	{
		Obj_PanLoading.SetActive(true);

		yield return new WaitForSeconds(1.0f);

		int checkTempNum;

		// A character ID is used only if it starts with "C_0" and its last two characters parse as
		// an integer; otherwise that spawn is skipped.
		if (PlayerChr.ChrID.StartsWith("C_0") && int.TryParse(PlayerChr.ChrID.Substring(PlayerChr.ChrID.Length - 2), out checkTempNum))
		{
			Ctr_Chr nowChr = GetPoolChr(PlayerChr.ChrID);
			Chr_Player = nowChr;
			Chr_Player.isPlayer = true;
			Chr_Player.AutoTargeting = false;
			Chr_Player.SetNickName("Player", "g9");

			nowChr.transform.SetParent(Trans_NodeChr);
			nowChr.transform.position = Vector3.zero;

			List_Alliance.Add(nowChr);

			nowChr.Init_Chr(new Vector3(0, 0), PlayerChr.lv_HP, PlayerChr.lv_Pr, PlayerChr.lv_SK);
		}

		yield return null;

		Chr_Player.transform.localScale = Vector3.one * 1.5f;

		if (EnemyChr.ChrID.StartsWith("C_0") && int.TryParse(EnemyChr.ChrID.Substring(EnemyChr.ChrID.Length - 2), out checkTempNum))
		{
			Ctr_Chr nowChr = GetPoolChr(EnemyChr.ChrID);
			nowChr.AutoTargeting = true;
			nowChr.SetNickName("Bot_" + EnemyChr.ChrID, "g9");

			nowChr.transform.SetParent(Trans_NodeChr);
			nowChr.transform.position = Vector3.zero;

			List_Enemy.Add(nowChr);

			nowChr.Init_Chr(new Vector3(0, 8), EnemyChr.lv_HP, EnemyChr.lv_Pr, EnemyChr.lv_SK);
		}


		// Adds four bots with IDs C_001 to C_009 (the upper bound is exclusive), reusing the
		// enemy's name and levels.
		for (int i=0; i<4; i++)
		{
			Ctr_Chr nowChr = GetPoolChr("C_00" + Random.Range(1, 10));
			nowChr.AutoTargeting = true;
			nowChr.SetNickName("Bot_" + EnemyChr.ChrID, "g9");

			nowChr.transform.SetParent(Trans_NodeChr);
			nowChr.transform.position = Vector3.zero;

			List_Enemy.Add(nowChr);

			nowChr.Init_Chr(new Vector3(0, 8), EnemyChr.lv_HP, EnemyChr.lv_Pr, EnemyChr.lv_SK);
		}

		yield return new WaitForSeconds(0.2f);

		Obj_PanLoading.SetActive(false);
		StartGame();
	}

	public override void StartGame()
	{
		base.StartGame();
	}
	protected override void GameTimeOver()
	{
		base.GameTimeOver();

		Invoke("GameResultAct_Invoke", 1.0f);
	}

	void GameResultAct_Invoke()
	{
		Ani_Result.Play("ingame_result");
	}

	/// <summary>
	/// Does not call base.RespwanChr: allies return to the origin and all others to (0,8), using
	/// the levels in DataChrInfo.
	/// </summary>
	public override void RespwanChr(Ctr_Chr _chr)
	{
		if (List_Alliance.Contains(_chr))
		{
			_chr.Init_Chr(Vector3.zero, _chr.DataChrInfo.lv_hp, _chr.DataChrInfo.lv_shot, _chr.DataChrInfo.lv_skill);
		}
		else
		{
			_chr.Init_Chr(new Vector3(0, 8), _chr.DataChrInfo.lv_hp, _chr.DataChrInfo.lv_shot, _chr.DataChrInfo.lv_skill);
		}

		if (_chr.isPlayer)
			Obj_PanRespawn.SetActive(false);
	}
	public override void DeadChr(Ctr_Chr _chr)
	{
		base.DeadChr(_chr);

		// Shows Point_Alliance and Point_Enemy as they stand after base.DeadChr.
		lbl_Score.text = string.Format("{0} : Alliance\n{1} : Enemy", Point_Alliance, Point_Enemy);

		if (_chr.isPlayer)
			Obj_PanRespawn.SetActive(true);
	}
}

/*
 * Shows kill notices during a match: allied and enemy kills slide in from opposite sides. In BR
 * mode both kinds go to one shared panel that pops in by scale. Each public call stops the
 * previous coroutine for its panel before starting a new one, so a new kill replaces the notice on
 * screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class InGamePan_KillNoti : MonoBehaviour
{
	[SerializeField]	private RectTransform Trans_Allience;
	[SerializeField]	private RectTransform Trans_Enemy;

	[SerializeField]	private Text lbl_AllienceKiller;
	[SerializeField]	private Text lbl_AllienceKilled;
	[SerializeField]	private Text lbl_EnemyKiller;
	[SerializeField]	private Text lbl_EnemyKilled;

	[SerializeField]	private RectTransform Trans_KillNoti_BR;
	[SerializeField]	private Text lbl_Killer_BR;
	[SerializeField]	private Text lbl_Killed_BR;

	private IEnumerator RT_Allience;
	private IEnumerator RT_Enemy;
	private IEnumerator RT_BR;

	/// <summary>
	/// Hides all panels and parks the ally panel at x = -330 and the enemy panel at x = 330, the
	/// off-screen points the coroutines slide from.
	/// </summary>
	private void Start()
	{
		Trans_KillNoti_BR.gameObject.SetActive(false);

		Trans_Allience.gameObject.SetActive(false);
		Trans_Allience.anchoredPosition = new Vector2(-330f, Trans_Allience.anchoredPosition.y);
		Trans_Enemy.gameObject.SetActive(false);
		Trans_Enemy.anchoredPosition = new Vector2(330f, Trans_Enemy.anchoredPosition.y);
	}

	public void ShowKillNoti_Allience(string _killer, string _killed)
	{
		if(InGameMgr.Instance.NowGameMode == InGameMgr.GameMode.BR)
		{
			if (RT_BR != null)
				StopCoroutine(RT_BR);

			RT_BR = ShowKillPan_BR(_killer, _killed);
			StartCoroutine(RT_BR);
		}
		else
		{
			if (RT_Allience != null)
				StopCoroutine(RT_Allience);

			RT_Allience = ShowAllienceKillPan(_killer, _killed);
			StartCoroutine(RT_Allience);
		}
	}

	/// <summary>
	/// Resets the panel off-screen and hidden, fills in the names and waits one frame. It then
	/// slides to x = 0 in 0.4 s, holds for 3 s, slides back in 0.2 s and hides after 0.3 s, about
	/// 3.7 s in all.
	/// </summary>
	IEnumerator ShowAllienceKillPan(string _killer, string _killed)
	{
		Trans_Allience.gameObject.SetActive(false);
		Trans_Allience.anchoredPosition = new Vector2(-330f, Trans_Allience.anchoredPosition.y);

		lbl_AllienceKiller.text = _killer;
		lbl_AllienceKilled.text = _killed;

		yield return null;

		Trans_Allience.gameObject.SetActive(true);

		Trans_Allience.DOAnchorPosX(0, 0.4f).SetEase(Ease.OutQuart);

		yield return new WaitForSeconds(3f);

		Trans_Allience.DOAnchorPosX(-330f, 0.2f).SetEase(Ease.InQuart);
		yield return new WaitForSeconds(0.3f);

		Trans_Allience.gameObject.SetActive(false);
	}

	public void ShowKillNoti_Enemy(string _killer, string _killed)
	{
		if (InGameMgr.Instance.NowGameMode == InGameMgr.GameMode.BR)
		{
			if (RT_BR != null)
				StopCoroutine(RT_BR);

			RT_BR = ShowKillPan_BR(_killer, _killed);
			StartCoroutine(RT_BR);
		}
		else
		{
			if (RT_Enemy != null)
				StopCoroutine(RT_Enemy);

			RT_Enemy = ShowEnemyKillPan(_killer, _killed);
			StartCoroutine(RT_Enemy);
		}
	}

	/// <summary>
	/// Mirrors the ally panel on the right side, with the same timings.
	/// </summary>
	IEnumerator ShowEnemyKillPan(string _killer, string _killed)
	{
		Trans_Enemy.gameObject.SetActive(false);
		Trans_Enemy.anchoredPosition = new Vector2(330f, Trans_Enemy.anchoredPosition.y);

		lbl_EnemyKiller.text = _killer;
		lbl_EnemyKilled.text = _killed;

		yield return null;

		Trans_Enemy.gameObject.SetActive(true);

		Trans_Enemy.DOAnchorPosX(0, 0.4f).SetEase(Ease.OutQuart);
		yield return new WaitForSeconds(3f);
		
		Trans_Enemy.DOAnchorPosX(330f, 0.2f).SetEase(Ease.InQuart);
		yield return new WaitForSeconds(0.3f);

		Trans_Enemy.gameObject.SetActive(false);
	}

	/// <summary>
	/// The BR notice grows from scale 0 to 1 in 0.2 s and stays for 2.5 s. It then hides and
	/// returns to scale 0 for the next call.
	/// </summary>
	IEnumerator ShowKillPan_BR(string _killer, string _killed)
	{
		Trans_KillNoti_BR.gameObject.SetActive(false);
		
		Trans_KillNoti_BR.localScale = Vector3.zero;

		lbl_Killer_BR.text = _killer;
		lbl_Killed_BR.text = _killed;

		yield return null;

		Trans_KillNoti_BR.gameObject.SetActive(true);

		Trans_KillNoti_BR.DOScale(1, 0.2f).SetEase(Ease.OutQuart);

		yield return new WaitForSeconds(2.5f);

		Trans_KillNoti_BR.gameObject.SetActive(false);
		Trans_KillNoti_BR.localScale = Vector3.zero;
	}
}

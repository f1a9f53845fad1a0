/*
 * Runs the post-match reward screen. Each time the object is enabled it resets the panels and
 * labels, shows the player's current level and experience bar, moves the player's character model
 * out of a pool, and starts a timed coroutine sequence. RewardActStart reads the match result JSON
 * held by InGameMgr and starts the experience and trophy count-ups alongside each other. It then
 * reveals the gold, chest and entry-fee panels one after another and finally pops in the home
 * button. Level math uses JsonTableMgr's level table: row level-1 gives the experience accumulated
 * on reaching the current level, and row level gives what the next level needs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Ctr_Reward : MonoBehaviour
{
    /// <summary>
    /// Parent that the pooled character model is moved under; it is reparented with
    /// worldPositionStays false, so it takes this root's local layout.
    /// </summary>
    [SerializeField] private Transform Trans_ChrRoot = null;
    /// <summary>
    /// Pool whose direct children are named "UI_" plus a character ID; GetChrTrans searches it by
    /// that name.
    /// </summary>
    [SerializeField] private Transform Pool_Chr = null;

    [SerializeField] private GameObject Obj_Ptc_Win = null;
    [SerializeField] private GameObject Obj_BtnHome = null;
    [SerializeField] private GameObject Obj_LvUpText = null;
    [SerializeField] private GameObject Obj_MvpText = null;
    /// <summary>
    /// Shown at the end of the sequence only when the win, MVP and booster gold, the chest grade
    /// and the entry fee in the result are all zero.
    /// </summary>
    [SerializeField] private GameObject Pan_NoMoreReward = null;
    [SerializeField] private GameObject Obj_IconExp = null;
    [SerializeField] private GameObject Obj_IconTrophy = null;
    [SerializeField] private GameObject Pan_RewardRibbon = null;
    [SerializeField] private GameObject Pan_RewardVictory = null;
    [SerializeField] private GameObject Pan_RewardMVP = null;
    [SerializeField] private GameObject Pan_RewardBooster = null;
    [SerializeField] private GameObject Pan_RewardChest = null;
    [SerializeField] private GameObject Pan_SlotFull = null;
    [SerializeField] private GameObject Pan_RewardWin = null;

    /// <summary>
    /// Filled image used as the experience bar, with fillAmount from 0 to 1. LevelUpActStart reads
    /// its current value to time the fill to full.
    /// </summary>
    [SerializeField] private Image img_maskPlayerLv = null;
    [SerializeField] private Image img_Chest = null;
    [SerializeField] private Image img_winBonusType = null;
    [SerializeField] private Sprite Sprite_Gold = null;
    [SerializeField] private Sprite Sprite_Jam = null;
    /// <summary>
    /// Indexed by chestGrade minus one, so grade 1 uses element 0; the list needs at least as many
    /// sprites as the highest grade the result sends.
    /// </summary>
    [SerializeField] private List<Sprite> Sprites_Chest = new List<Sprite>();

    [SerializeField] private Text lbl_chrName = null;
    [SerializeField] private Text lbl_nowPlayerLv = null;
    [SerializeField] private Text lbl_nowExp = null;
    [SerializeField] private Text lbl_getExp = null;
    [SerializeField] private Text lbl_getTrophy = null;
    [SerializeField] private Text lbl_rewardVitory = null;
    [SerializeField] private Text lbl_rewardMVP = null;
    [SerializeField] private Text lbl_rewardBooster = null;
    [SerializeField] private Text lbl_rewardWin = null;

    /// <summary>
    /// Cleared in InitView and set in RewardActStart when every reward amount is zero.
    /// </summary>
    private bool NoMoreReward = false;
    [SerializeField] private AudioClip snd_pop = null;
    [SerializeField] private AudioClip snd_lvUp = null;
    [SerializeField] private AudioClip snd_getCoin = null;
    [SerializeField] private AudioClip snd_getGem = null;
    [SerializeField] private AudioClip snd_getChest = null;

    /// <summary>
    /// On first activation Unity calls OnEnable before Start, so this flag stays false there and
    /// InitView runs once, from Start. Later re-enables run it from OnEnable.
    /// </summary>
    bool isStart = false;
    void OnEnable()
    {
        if (isStart)
            InitView();
    }

    private void Start()
    {
        isStart = true;
        InitView();
    }

    /// <summary>
    /// Only activates the object; the view is built by Start the first time and by OnEnable after
    /// that.
    /// </summary>
    public void ShowGameResult()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Resets every panel and label to hidden or empty, draws the level bar from the stored user
    /// info, places the character model and starts the reward sequence. Because it runs on each
    /// enable, the screen replays from the start every time it is shown.
    /// </summary>
    void InitView()
    {
        Obj_BtnHome.SetActive(false);
        Obj_MvpText.SetActive(false);
        Obj_Ptc_Win.SetActive(false);
        Obj_IconExp.SetActive(false);
        Obj_IconTrophy.SetActive(false);

        lbl_chrName.text = NetDataMgr.Instance.MyUserInfo_.nick_name_;

        Pan_RewardRibbon.SetActive(false);
        Pan_RewardVictory.SetActive(false);
        Pan_RewardMVP.SetActive(false);
        Pan_RewardBooster.SetActive(false);
        Pan_RewardChest.SetActive(false);
        Pan_SlotFull.SetActive(false);
        Pan_RewardWin.SetActive(false);
        Pan_NoMoreReward.SetActive(false);
        NoMoreReward = false;

        // A stored level of 0 is written back as 1, so that nextLvIdx - 1 below indexes row 0
        // rather than -1.
        if (NetDataMgr.Instance.MyUserInfo_.level_ == 0)
            NetDataMgr.Instance.MyUserInfo_.level_ = 1;

        lbl_nowPlayerLv.text = NetDataMgr.Instance.MyUserInfo_.level_.ToString();

        // For example, if level_ is 3, total_exp_ is 250, row 2's AccumulateExp_ is 200 and row
        // 3's NecessaryExp_ is 100, the bar fills to 0.5 and the label reads "50/100".
        int nextLvIdx = NetDataMgr.Instance.MyUserInfo_.level_;
        // When the level has no next row in the table, the bar is drawn full and the experience
        // label left empty.
        if (NetDataMgr.Instance.MyUserInfo_.level_ < JsonTableMgr.inst_.user_level_.tables_.Count)
        {
            img_maskPlayerLv.fillAmount = (float)(NetDataMgr.Instance.MyUserInfo_.total_exp_ - JsonTableMgr.inst_.user_level_.tables_[nextLvIdx - 1].AccumulateExp_) / (float)JsonTableMgr.inst_.user_level_.tables_[nextLvIdx].NecessaryExp_;
            lbl_nowExp.text = string.Format("{0}/{1}", NetDataMgr.Instance.MyUserInfo_.total_exp_ - JsonTableMgr.inst_.user_level_.tables_[nextLvIdx - 1].AccumulateExp_, JsonTableMgr.inst_.user_level_.tables_[nextLvIdx].NecessaryExp_);
        }
        else
        {
            img_maskPlayerLv.fillAmount = 1f;
            lbl_nowExp.text = string.Empty;
        }

        lbl_getExp.text = string.Empty;
        lbl_getTrophy.text = string.Empty;
        lbl_rewardVitory.text = string.Empty;
        lbl_rewardMVP.text = string.Empty;
        lbl_rewardBooster.text = string.Empty;
        lbl_rewardWin.text = string.Empty;

        // The lookup key is the player character's ChrID; GetChrTrans turns it into the pooled
        // child's name.
        Transform getchrTrans = GetChrTrans(InGameMgr.Instance.Chr_Player.ChrID);
        getchrTrans.SetParent(Trans_ChrRoot, false);

        AppUtil.AppLog("Click_BotHUD_BattleMode_Mode_Reward", string.Empty, string.Empty);

        StartCoroutine(RewardActStart());
    }

    /// <summary>
    /// Master sequence for the result screen. Count-ups it starts are not awaited; the fixed waits
    /// between steps set the pacing, so a panel can appear while the previous number is still
    /// counting.
    /// </summary>
    IEnumerator RewardActStart()
    {
        yield return new WaitForSeconds(0.2f);

        // In BR mode the win particle appears only when no entry in List_Enemy has ChrType Player;
        // an empty list also counts as a win. In other modes it appears when the player is the
        // MVP.
        if (InGameMgr.Instance.NowGameMode == InGameMgr.GameMode.BR)
        {
            bool ck_enemy_die = true;
            for (int i = 0; i < InGameMgr.Instance.List_Enemy.Count; ++i)
            {
                if (InGameMgr.Instance.List_Enemy[i].NowChrType == Ctr_Chr.ChrType.Player)
                {
                    ck_enemy_die = false;
                    break;
                }
            }

            if (ck_enemy_die == true)
            {
                Obj_Ptc_Win.SetActive(true);
            }
        }

        if (InGameMgr.Instance.NowGameMode != InGameMgr.GameMode.BR
            && InGameMgr.Instance.Chr_MVP.Equals(InGameMgr.Instance.Chr_Player))
        {
            // The MVP text and the later ribbon and home button are scaled from zero to one over
            // 0.2s with DOTween to give a pop-in.
            Obj_MvpText.transform.localScale = Vector3.zero;
            Obj_MvpText.SetActive(true);
            Obj_MvpText.transform.DOScale(1f, 0.2f);

            // Effect
            Obj_Ptc_Win.SetActive(true);
        }

        yield return new WaitForSeconds(0.5f);

        // Result fields arrive as strings and go through int.Parse, which throws on non-numeric
        // text and ends the coroutine before later panels show. accExp is the player's total
        // experience after the match and is compared with the stored total_exp_, which this class
        // never updates.
        int accExp = int.Parse(InGameMgr.Instance.GameResultJson.GetField("accExp").str);
        StartCoroutine(GetExpStart(accExp));

        int nowGetTP = int.Parse(InGameMgr.Instance.GameResultJson.GetField("trophy").str);
        StartCoroutine(GetTrophyStart(nowGetTP));

        // A count-up runs about ten 0.1s ticks, so the 1.2s wait lets the experience or trophy
        // count finish before the ribbon. When neither will animate, only 0.2s is spent.
        if ((accExp > 0 && accExp > NetDataMgr.Instance.MyUserInfo_.total_exp_) || nowGetTP > 0)
            yield return new WaitForSeconds(1.2f);
        else
            yield return new WaitForSeconds(0.2f);

        Pan_RewardRibbon.transform.localScale = Vector3.zero;
        Pan_RewardRibbon.SetActive(true);
        Pan_RewardRibbon.transform.DOScale(1f, 0.2f);

        yield return new WaitForSeconds(0.3f);

        int winGold = int.Parse(InGameMgr.Instance.GameResultJson.GetField("winGold").str);
        int mvpGold = int.Parse(InGameMgr.Instance.GameResultJson.GetField("mvpGold").str);
        int boosterGold = int.Parse(InGameMgr.Instance.GameResultJson.GetField("boosterGold").str);
        int chestReceive = int.Parse(InGameMgr.Instance.GameResultJson.GetField("chestReceive").str);
        int chestGrade = int.Parse(InGameMgr.Instance.GameResultJson.GetField("chestGrade").str);

        int entryFeeType = int.Parse(InGameMgr.Instance.GameResultJson.GetField("entryFeeType").str);
        int entryFee = int.Parse(InGameMgr.Instance.GameResultJson.GetField("entryFee").str);

        // chestReceive is not part of this test, so a result with only a chest flag but grade 0
        // still counts as no reward.
        if (winGold == 0 && mvpGold == 0 && boosterGold == 0 && chestGrade == 0 && entryFee == 0)
            NoMoreReward = true;

        // Each gold block follows the same pattern: play the coin sound, show the panel, wait
        // 0.2s, start its count-up without waiting on it, then wait 0.5s before the next block.
        if (winGold > 0)
        {
            AudioMgr.Instance.PlaySFX(snd_getCoin);

            Pan_RewardVictory.SetActive(true);

            yield return new WaitForSeconds(0.2f);

            StartCoroutine(RewardVitoryStart(winGold));
            yield return new WaitForSeconds(0.5f);
        }
        if (mvpGold > 0)
        {
            AudioMgr.Instance.PlaySFX(snd_getCoin);

            Pan_RewardMVP.SetActive(true);

            yield return new WaitForSeconds(0.2f);

            StartCoroutine(RewardMVPStart(mvpGold));
            yield return new WaitForSeconds(0.5f);
        }
        if (boosterGold > 0)
        {
            AudioMgr.Instance.PlaySFX(snd_getCoin);

            Pan_RewardBooster.SetActive(true);

            yield return new WaitForSeconds(0.2f);

            StartCoroutine(RewardBoosterStart(boosterGold));
            yield return new WaitForSeconds(0.5f);
        }

        // The block is skipped when chestReceive is 0 or the grade is not positive. A value of -1
        // shows the slot-full panel instead of playing the chest sound; any other nonzero value
        // plays the sound.
        if (chestReceive != 0 && chestGrade > 0)
        {
            Pan_RewardChest.SetActive(true);

            // Grade 2, for example, shows Sprites_Chest[1].
            img_Chest.sprite = Sprites_Chest[chestGrade - 1];

            if (chestReceive == -1)
            {
                Pan_SlotFull.SetActive(true);
            }
            else
            {
                AudioMgr.Instance.PlaySFX(snd_getChest);
            }

            yield return new WaitForSeconds(0.7f);
        }

        // An entry-fee type equal to eResType.kJewel gets the gem sprite and sound; every other
        // type gets the gold sprite and coin sound.
        if (entryFee > 0)
        {
            if (entryFeeType == (int)eResType.kJewel)
            {
                AudioMgr.Instance.PlaySFX(snd_getGem);
                img_winBonusType.sprite = Sprite_Jam;
            }
            else
            {
                AudioMgr.Instance.PlaySFX(snd_getCoin);
                img_winBonusType.sprite = Sprite_Gold;
            }

            Pan_RewardWin.SetActive(true);

            yield return new WaitForSeconds(0.2f);

            StartCoroutine(RewardWinBonusStart(entryFee));
            yield return new WaitForSeconds(0.5f);
        }

        if (NoMoreReward)
        {
            Pan_NoMoreReward.SetActive(true);
        }

        // The home button appears 0.5s after the last reward step, whether or not the no-reward
        // panel was shown.
        yield return new WaitForSeconds(0.5f);
        Obj_BtnHome.transform.localScale = Vector3.zero;
        Obj_BtnHome.SetActive(true);
        Obj_BtnHome.transform.DOScale(1f, 0.2f);
    }

    /// <summary>
    /// Animates the experience gain from the stored total_exp_ to _accExp. It either starts the
    /// level-up animation or tweens the bar within the current level, then counts the gained amount
    /// up in tenths.
    /// </summary>
    IEnumerator GetExpStart(int _accExp)
    {
        // No animation when the new total is 0, is not above the stored total, or the level has no
        // next table row; the label just shows "+0".
        if (_accExp == 0 || (_accExp - NetDataMgr.Instance.MyUserInfo_.total_exp_) <= 0 || NetDataMgr.Instance.MyUserInfo_.level_ >= JsonTableMgr.inst_.user_level_.tables_.Count)
        {
            lbl_getExp.text = "+0";
            Obj_IconExp.SetActive(true);
            yield break;
        }

        AudioMgr.Instance.PlaySFX(snd_pop);

        Obj_IconExp.SetActive(true);
        lbl_nowExp.text = string.Empty;

        int next_lv = NetDataMgr.Instance.MyUserInfo_.level_;
        // Reaching the next row's accumulated experience hands the bar to LevelUpActStart, which
        // animates a single step to level_ + 1.
        if (_accExp >= JsonTableMgr.inst_.user_level_.tables_[next_lv].AccumulateExp_)
        {
            StartCoroutine(LevelUpActStart(_accExp));
        }
        else
        {
            // Otherwise the bar tweens over 1s to the new fraction of the current level, and
            // achievements are checked against the unchanged level.
            float exp_fillamount = (float)(_accExp - JsonTableMgr.inst_.user_level_.tables_[next_lv - 1].AccumulateExp_) / (float)JsonTableMgr.inst_.user_level_.tables_[next_lv].NecessaryExp_;
            img_maskPlayerLv.DOFillAmount(exp_fillamount, 1f);

            // Check Level
            CheckLevelAchiev(next_lv);
        }

        // The step is one tenth of the gain. With a gain of 50 the step is 5, the label shows +5,
        // +10 … +45, and on the tenth tick nowAddXP reaches 50, so the exact total is shown and
        // the loop ends.
        float nowGetExpGold = _accExp - NetDataMgr.Instance.MyUserInfo_.total_exp_;
        float oneTerm_MinusXP = nowGetExpGold * 0.1f;
        float nowAddXP = 0;

        // Experience already earned inside the current level before this match, as in InitView.
        float nowStartCurExp = (NetDataMgr.Instance.MyUserInfo_.total_exp_ - JsonTableMgr.inst_.user_level_.tables_[next_lv - 1].AccumulateExp_);
        float ckUpExp = 0;
        while (nowAddXP < nowGetExpGold)
        {
            nowAddXP += oneTerm_MinusXP;

            if (nowAddXP < nowGetExpGold)
                lbl_getExp.text = string.Format("+{0:F0}", nowAddXP);
            else
                lbl_getExp.text = string.Format("+{0:F0}", nowGetExpGold);

            // While the running value stays under the next level's requirement, the label counts
            // within the current level, capped at the final value.
            if ((nowStartCurExp + nowAddXP) < JsonTableMgr.inst_.user_level_.tables_[next_lv].NecessaryExp_)
            {
                ckUpExp = nowStartCurExp + nowAddXP;
                if (ckUpExp >= (nowStartCurExp + nowGetExpGold))
                    ckUpExp = (nowStartCurExp + nowGetExpGold);

                lbl_nowExp.text = string.Format("{0:F0}/{1}", ckUpExp, JsonTableMgr.inst_.user_level_.tables_[next_lv].NecessaryExp_);
            }
            else
            {
                // Past that point the label shows the overflow into the new level. For example, a
                // total of 250 plus 60 counted minus an accumulated 300 gives 10. Negative results
                // are clamped to 0, and the label is empty when no further row exists.
                ckUpExp = NetDataMgr.Instance.MyUserInfo_.total_exp_ + nowAddXP - JsonTableMgr.inst_.user_level_.tables_[next_lv].AccumulateExp_;
                if (ckUpExp < 0) ckUpExp = 0;

                lbl_nowExp.text = next_lv + 1 < JsonTableMgr.inst_.user_level_.tables_.Count ? string.Format("{0:F0}/{1}", ckUpExp, JsonTableMgr.inst_.user_level_.tables_[next_lv + 1].NecessaryExp_) : string.Empty;
            }

            // Each tick pulses the label to 1.1 scale for 0.1s and then restores it.
            lbl_getExp.transform.localScale = Vector3.one * 1.1f;
            yield return new WaitForSeconds(0.1f);
            lbl_getExp.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Fills the bar to full over a time equal to the missing fraction, so 0.3 missing takes 0.3s,
    /// keeping a rate of one full bar per second. It then shows the next level number and refills
    /// the bar for the new level.
    /// </summary>
    IEnumerator LevelUpActStart(int _accExp)
    {
        float tmpLevelTime = 1f - img_maskPlayerLv.fillAmount;
        img_maskPlayerLv.DOFillAmount(1f, tmpLevelTime);
        yield return new WaitForSeconds(tmpLevelTime);

        AudioMgr.Instance.PlaySFX(snd_lvUp);

        Obj_LvUpText.SetActive(true);
        // Only the label shows level_ + 1; the stored user level is left unchanged here.
        int nextLv_toPlayerlv = (NetDataMgr.Instance.MyUserInfo_.level_ + 1);
        lbl_nowPlayerLv.text = nextLv_toPlayerlv.ToString();
        lbl_nowPlayerLv.transform.localScale = Vector3.one * 1.2f;
        yield return new WaitForSeconds(0.1f);
        lbl_nowPlayerLv.transform.localScale = Vector3.one;

        int next_lv = NetDataMgr.Instance.MyUserInfo_.level_ + 1;
        // When the new level has a table row, the bar restarts at 0 and tweens to the new in-level
        // fraction in the time left from the first second. The numeric label is set once that
        // second has elapsed.
        if (next_lv < JsonTableMgr.inst_.user_level_.tables_.Count)
        {
            img_maskPlayerLv.fillAmount = 0;

            float exp_fillamount = (float)(_accExp - JsonTableMgr.inst_.user_level_.tables_[next_lv - 1].AccumulateExp_) / (float)JsonTableMgr.inst_.user_level_.tables_[next_lv].NecessaryExp_;
            img_maskPlayerLv.DOFillAmount(exp_fillamount, 0.9f - tmpLevelTime);

            yield return new WaitForSeconds(1f - tmpLevelTime);
            lbl_nowExp.text = string.Format("{0}/{1}", (_accExp - JsonTableMgr.inst_.user_level_.tables_[next_lv - 1].AccumulateExp_), JsonTableMgr.inst_.user_level_.tables_[next_lv].NecessaryExp_);
        }

        // Check Level
        CheckLevelAchiev(next_lv);
    }

    /// <summary>
    /// Unlocks level achievements at thresholds 5, 10, 15, 20 and 30. Each is guarded by a
    /// PlayerPrefs flag that is set to 1 afterwards, so each is attempted once per stored
    /// preferences. Android and iPhone use different IDs; other platforms only set the flag. A
    /// level of 30 passes every check in one call.
    /// </summary>
    private void CheckLevelAchiev(int _nowLv)
    {
        if (PlayerPrefs.GetInt("AC_LV1", 0) == 0 && _nowLv >= 5)
        {
            if (Application.platform == RuntimePlatform.Android)
                TORREREN_AppHelper.Instance.GPGS_AGC_UnlockAchievement("ACHIEVEMENT_ID_LEVELUP_01", 100f);
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
                TORREREN_AppHelper.Instance.GPGS_AGC_UnlockAchievement("TORREREN_HPA_A_LEVELUP_01", 100f);

            PlayerPrefs.SetInt("AC_LV1", 1);
        }

        if (PlayerPrefs.GetInt("AC_LV1", 0) == 0 && _nowLv >= 5)
        {
            if (Application.platform == RuntimePlatform.Android)
                TORREREN_AppHelper.Instance.GPGS_AGC_UnlockAchievement("ACHIEVEMENT_ID_LEVELUP_01", 100f);
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
                TORREREN_AppHelper.Instance.GPGS_AGC_UnlockAchievement("TORREREN_HPA_A_LEVELUP_01", 100f);

            PlayerPrefs.SetInt("AC_LV1", 1);
        }

        if (PlayerPrefs.GetInt("AC_LV2", 0) == 0 && _nowLv >= 10)
        {
            if (Application.platform == RuntimePlatform.Android)
                TORREREN_AppHelper.Instance.GPGS_AGC_UnlockAchievement("ACHIEVEMENT_ID_LEVELUP_02", 100f);
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
                TORREREN_AppHelper.Instance.GPGS_AGC_UnlockAchievement("TORREREN_HPA_A_LEVELUP_02", 100f);

            PlayerPrefs.SetInt("AC_LV2", 1);
        }

        if (PlayerPrefs.GetInt("AC_LV3", 0) == 0 && _nowLv >= 15)
        {
            if (Application.platform == RuntimePlatform.Android)
                TORREREN_AppHelper.Instance.GPGS_AGC_UnlockAchievement("ACHIEVEMENT_ID_LEVELUP_03", 100f);
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
                TORREREN_AppHelper.Instance.GPGS_AGC_UnlockAchievement("TORREREN_HPA_A_LEVELUP_03", 100f);

            PlayerPrefs.SetInt("AC_LV3", 1);
        }

        if (PlayerPrefs.GetInt("AC_LV4", 0) == 0 && _nowLv >= 20)
        {
            if (Application.platform == RuntimePlatform.Android)
                TORREREN_AppHelper.Instance.GPGS_AGC_UnlockAchievement("ACHIEVEMENT_ID_LEVELUP_04", 100f);
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
                TORREREN_AppHelper.Instance.GPGS_AGC_UnlockAchievement("TORREREN_HPA_A_LEVELUP_04", 100f);

            PlayerPrefs.SetInt("AC_LV4", 1);
        }

        if (PlayerPrefs.GetInt("AC_LV5", 0) == 0 && _nowLv >= 30)
        {
            if (Application.platform == RuntimePlatform.Android)
                TORREREN_AppHelper.Instance.GPGS_AGC_UnlockAchievement("ACHIEVEMENT_ID_LEVELUP_05", 100f);
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
                TORREREN_AppHelper.Instance.GPGS_AGC_UnlockAchievement("TORREREN_HPA_A_LEVELUP_05", 100f);

            PlayerPrefs.SetInt("AC_LV5", 1);
        }
    }

    /// <summary>
    /// Counts the trophy change up or down in tenths. A zero change shows "+0" and exits. A loss
    /// turns the label red and shows it without a plus sign. A gain first submits trophy_sum_ plus
    /// the gain as the leaderboard score: Android uses one ID and every other platform the other.
    /// </summary>
    IEnumerator GetTrophyStart(int _getTrophy)
    {
        float nowGetTP = _getTrophy;
        if (nowGetTP == 0)
        {
            lbl_getTrophy.text = "+0";
            Obj_IconTrophy.SetActive(true);
            yield break;
        }
        else if (nowGetTP < 0)
        {
            lbl_getTrophy.color = Color.red;
        }
        else
        {
            if (Application.platform == RuntimePlatform.Android)
                TORREREN_AppHelper.Instance.GPGS_AGC_SendLeaderboardScore((long)(NetDataMgr.Instance.MyUserInfo_.trophy_sum_ + nowGetTP), "LEADERBOARD_ID_TROPHY");
            else
                TORREREN_AppHelper.Instance.GPGS_AGC_SendLeaderboardScore((long)(NetDataMgr.Instance.MyUserInfo_.trophy_sum_ + nowGetTP), "TORREREN_HPA_L_TROPHY");
        }

        AudioMgr.Instance.PlaySFX(snd_pop);

        Obj_IconTrophy.SetActive(true);

        float oneTerm_MinusTP = nowGetTP * 0.1f;
        float nowAddTP = 0;
        // The loop ends on exact equality. That works because every tick clamps the running value
        // to the target once it passes it. For example, -20 steps by -2 and stops at -20 after ten
        // ticks.
        while (nowAddTP != nowGetTP)
        {
            nowAddTP += oneTerm_MinusTP;

            if (nowGetTP > 0)
            {
                if (nowAddTP > nowGetTP)
                    nowAddTP = nowGetTP;

                lbl_getTrophy.text = string.Format("+{0:F0}", nowAddTP);
            }
            else
            {
                if (nowAddTP < nowGetTP)
                    nowAddTP = nowGetTP;

                lbl_getTrophy.text = string.Format("{0:F0}", nowAddTP);
            }

            lbl_getTrophy.transform.localScale = Vector3.one * 1.1f;
            yield return new WaitForSeconds(0.1f);
            lbl_getTrophy.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Counts the win gold label up in steps of one tenth, one step every 0.1s with a pulse. The
    /// final tick prints the exact amount, so float rounding in the running sum never shows.
    /// </summary>
    IEnumerator RewardVitoryStart(int _getReward)
    {
        float nowGet = _getReward;
        float oneTerm_Minus = nowGet * 0.1f;
        float nowAdd = 0;
        while (nowAdd < nowGet)
        {
            nowAdd += oneTerm_Minus;

            if (nowAdd < nowGet)
                lbl_rewardVitory.text = string.Format("+{0:F0}", nowAdd);
            else
                lbl_rewardVitory.text = string.Format("+{0:F0}", nowGet);

            lbl_rewardVitory.transform.localScale = Vector3.one * 1.1f;
            yield return new WaitForSeconds(0.1f);
            lbl_rewardVitory.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// The same tenth-step count-up as RewardVitoryStart, driving the MVP gold label.
    /// </summary>
    IEnumerator RewardMVPStart(int _getReward)
    {
        float nowGet = _getReward;
        float oneTerm_Minus = nowGet * 0.1f;
        float nowAdd = 0;
        while (nowAdd < nowGet)
        {
            nowAdd += oneTerm_Minus;

            if (nowAdd < nowGet)
                lbl_rewardMVP.text = string.Format("+{0:F0}", nowAdd);
            else
                lbl_rewardMVP.text = string.Format("+{0:F0}", nowGet);

            lbl_rewardMVP.transform.localScale = Vector3.one * 1.1f;
            yield return new WaitForSeconds(0.1f);
            lbl_rewardMVP.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// The same tenth-step count-up, driving the booster gold label.
    /// </summary>
    IEnumerator RewardBoosterStart(int _getReward)
    {
        float nowGet = _getReward;
        float oneTerm_Minus = nowGet * 0.1f;
        float nowAdd = 0;
        while (nowAdd < nowGet)
        {
            nowAdd += oneTerm_Minus;

            if (nowAdd < nowGet)
                lbl_rewardBooster.text = string.Format("+{0:F0}", nowAdd);
            else
                lbl_rewardBooster.text = string.Format("+{0:F0}", nowGet);

            lbl_rewardBooster.transform.localScale = Vector3.one * 1.1f;
            yield return new WaitForSeconds(0.1f);
            lbl_rewardBooster.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// The same tenth-step count-up, driving the entry-fee bonus label, whose icon RewardActStart
    /// chose beforehand.
    /// </summary>
    IEnumerator RewardWinBonusStart(int _getReward)
    {
        float nowGet = _getReward;
        float oneTerm_Minus = nowGet * 0.1f;
        float nowAdd = 0;
        while (nowAdd < nowGet)
        {
            nowAdd += oneTerm_Minus;

            if (nowAdd < nowGet)
                lbl_rewardWin.text = string.Format("+{0:F0}", nowAdd);
            else
                lbl_rewardWin.text = string.Format("+{0:F0}", nowGet);

            lbl_rewardWin.transform.localScale = Vector3.one * 1.1f;
            yield return new WaitForSeconds(0.1f);
            lbl_rewardWin.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Linear search over Pool_Chr's direct children for the first whose name is "UI_" plus the ID;
    /// an ID of "A1" looks for "UI_A1". It returns null when no child matches.
    /// </summary>
    Transform GetChrTrans(string _id)
    {
        string chrName = string.Format("UI_{0}", _id);

        for (int i = 0; i < Pool_Chr.childCount; i++)
        {
            if (Pool_Chr.GetChild(i).gameObject.name.Equals(chrName))
            {
                return Pool_Chr.GetChild(i);
            }
        }

        return null;
    }
}

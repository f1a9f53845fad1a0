/*
 * Builds the end-of-match team screen from the game manager's character lists. InitView resets the
 * panels, removes character UI left from an earlier showing, then fills alliance and enemy slots
 * with each player-type character's result prefab, nickname, flag and, in TJB mode, jam count. It
 * parents the MVP mark to the MVP's slot, plays the sound and banner matching OurTeamResult, and
 * scales the team panels in with DOTween. InitView runs from Start and from every later OnEnable,
 * so re-enabling the object refreshes the screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class Ctr_ResultTeam : MonoBehaviour
{

    /// <summary>
    /// Team panels and the MVP mark start at zero scale and are tweened in at the end of InitView.
    /// </summary>
    [SerializeField] Transform Trans_Allience;
    [SerializeField] Transform Trans_Enemy;
    [SerializeField] Transform Trans_MVP;
    
    [SerializeField] GameObject Obj_ptc_Win;

    [SerializeField] GameObject Pan_TextWin;
    [SerializeField] GameObject Pan_TextLose;
    [SerializeField] GameObject Pan_TextDraw;

    [SerializeField] AudioClip snd_win;
    [SerializeField] AudioClip snd_lose;
    [SerializeField] AudioClip snd_draw;

    /// <summary>
    /// OnEnable runs before Start on first activation; this flag keeps InitView from running twice
    /// then.
    /// </summary>
    bool isStart;


    /// <summary>
    /// Each side's root, nick, flag and jam lists are parallel and indexed by slot, so each list
    /// needs at least as many entries as that side has player-type characters.
    /// </summary>
    [SerializeField]
    List<Transform> List_AllienceChrRoot = new List<Transform>();
    [SerializeField]
    List<Transform> List_EnemyChrRoot = new List<Transform>();

    [SerializeField]
    List<Text> List_AllienceNick = new List<Text>();
    [SerializeField]
    List<Text> List_EnemyNick = new List<Text>();

    [SerializeField]
    List<Image> List_AllienceFlag = new List<Image>();
    [SerializeField]
    List<Image> List_EnemyFlag = new List<Image>();

    [SerializeField]
    List<Text> List_AllienceJam = new List<Text>();
    [SerializeField]
    List<Text> List_EnemyJam = new List<Text>();



    private void OnEnable()
    {
        if(isStart)
            InitView();
    }
    // Start is called before the first frame update
    void Start()
    {
        isStart = true;
        InitView();
    }

    void InitView()
    {
        Trans_Allience.localScale = Vector3.zero;
        Trans_Enemy.localScale = Vector3.zero;
        Trans_MVP.localScale = Vector3.zero;
        Pan_TextWin.SetActive(false);
        Pan_TextLose.SetActive(false);
        Pan_TextDraw.SetActive(false);
        Obj_ptc_Win.SetActive(false);

        // the characters of an earlier result go; the MVP mark stays
        List<Transform> roots = new List<Transform>(List_AllienceChrRoot);
        roots.AddRange(List_EnemyChrRoot);
        foreach (Transform root in roots)
            for (int c = root.childCount - 1; c >= 0; c--)
                if (root.GetChild(c) != Trans_MVP)
                    Destroy(root.GetChild(c).gameObject);

        // Jam counters start hidden and are shown only for characters that hold jam in TJB mode.
        for (int i = 0; i < List_AllienceJam.Count; i++)
        {
            List_AllienceJam[i].gameObject.SetActive(false);
        }
        for(int i = 0; i < List_EnemyJam.Count; i++)
        {
            List_EnemyJam[i].gameObject.SetActive(false);
        }
        
        // Alliance slot 0 is reserved for the local player, so other allies start at slot 1; e.g.
        // allies [A, player, B] fill slots 1, 0, 2.
        int al = 1;
        int en = 0;

        for (int i = 0; i < InGameMgr.Instance.List_Alliance.Count; i++)
        {
            // Only player-type characters get a slot; others are skipped and do not advance the
            // slot counters.
            if (InGameMgr.Instance.List_Alliance[i].NowChrType != Ctr_Chr.ChrType.player)
                continue;

            if (InGameMgr.Instance.List_Alliance[i].Equals(InGameMgr.Instance.Chr_Player))
            {
                // The result prefab is loaded by character ID from Resources and parented without
                // keeping its world position.
                GameObject ui = Instantiate(Resources.Load(string.Format("prefab/chr/result_ui/UI_{0}", InGameMgr.Instance.Chr_Player.ChrID))) as GameObject;
                ui.transform.SetParent(List_AllienceChrRoot[0], false);
                List_AllienceNick[0].text = InGameMgr.Instance.Chr_Player.nickName;
                List_AllienceFlag[0].sprite = InGameMgr.Instance.Chr_Player.Renderer_flag.sprite;

                if( InGameMgr.Instance.NowGameMode == InGameMgr.GameMode.TJB && InGameMgr.Instance.Chr_Player.Cnt_HasJam > 0)
                {
                    List_AllienceJam[0].gameObject.SetActive(true);
                    List_AllienceJam[0].text = InGameMgr.Instance.Chr_Player.Cnt_HasJam.ToString();
                }

                // The MVP mark moves under this slot's root; if no shown character is the MVP, it
                // stays under its previous parent.
                if( InGameMgr.Instance.List_Alliance[i].Equals(InGameMgr.Instance.Chr_MVP))
                {
                    Trans_MVP.SetParent(List_AllienceChrRoot[0], false);
                }

            }
            else
            {
                GameObject ui = Instantiate(Resources.Load(string.Format("prefab/chr/result_ui/UI_{0}", InGameMgr.Instance.List_Alliance[i].ChrID))) as GameObject;
                ui.transform.SetParent(List_AllienceChrRoot[al], false);
                List_AllienceNick[al].text = InGameMgr.Instance.List_Alliance[i].nickName;
                List_AllienceFlag[al].sprite = InGameMgr.Instance.List_Alliance[i].Renderer_flag.sprite;

                if (InGameMgr.Instance.NowGameMode == InGameMgr.GameMode.TJB && InGameMgr.Instance.List_Alliance[i].Cnt_HasJam > 0)
                {
                    List_AllienceJam[al].gameObject.SetActive(true);
                    List_AllienceJam[al].text = InGameMgr.Instance.List_Alliance[i].Cnt_HasJam.ToString();
                }

                if (InGameMgr.Instance.List_Alliance[i].Equals(InGameMgr.Instance.Chr_MVP))
                {
                    Trans_MVP.SetParent(List_AllienceChrRoot[al], false);
                }
                al++;
            }
        }


        // Enemy slots fill from 0 in list order, using the same prefab, nick, flag and jam rules
        // as allies.
        for (int i = 0; i < InGameMgr.Instance.List_Enemy.Count; i++)
        {
            if (InGameMgr.Instance.List_Enemy[i].NowChrType != Ctr_Chr.ChrType.player)
                continue;

            GameObject ui = Instantiate(Resources.Load(string.Format("prefab/chr/result_ui/UI_{0}", InGameMgr.Instance.List_Enemy[i].ChrID))) as GameObject;
            ui.transform.SetParent(List_EnemyChrRoot[en], false);
            List_EnemyNick[en].text = InGameMgr.Instance.List_Enemy[i].nickName;
            List_EnemyFlag[en].sprite = InGameMgr.Instance.List_Enemy[i].Renderer_flag.sprite;

            if (InGameMgr.Instance.NowGameMode == InGameMgr.GameMode.TJB && InGameMgr.Instance.List_Enemy[i].Cnt_HasJam > 0)
            {
                List_EnemyJam[en].gameObject.SetActive(true);
                List_EnemyJam[en].text = InGameMgr.Instance.List_Enemy[i].Cnt_HasJam.ToString();
            }


            if (InGameMgr.Instance.List_Enemy[i].Equals(InGameMgr.Instance.Chr_MVP))
            {
                Trans_MVP.SetParent(List_EnemyChrRoot[en], false);
            }

            en++;
        }

        // A result of 3 is handled as a draw: both panels scale to full size together.
        if (InGameMgr.Instance.OurTeamResult == 3)
        {
            AudioMgr.Instance.PlaySFX(snd_draw);
            Pan_TextDraw.SetActive(true);
            Trans_Allience.DOScale(1.0f, 0.2f).SetDelay(0.2f);
            Trans_Enemy.DOScale(1.0f, 0.2f).SetDelay(0.2f);

        }
        else if (InGameMgr.Instance.OurTeamResult == (int)GameResultType.LOSE)
        {
            AudioMgr.Instance.PlaySFX(snd_lose);
            Pan_TextLose.SetActive(true);
            // The losing side ends at 0.9 scale and starts later than the winner, so the winning
            // panel appears first and larger.
            Trans_Allience.DOScale(0.9f, 0.2f).SetDelay(0.5f);
            Trans_Enemy.DOScale(1.0f, 0.2f).SetDelay(0.2f);

        }
        else if (InGameMgr.Instance.OurTeamResult == (int)GameResultType.WIN)
        {
            AudioMgr.Instance.PlaySFX(snd_win);
            Pan_TextWin.SetActive(true);

            // The win particle object turns on a second after the win banner.
            Invoke("WinRibbonEnable_Invoke", 1.0f);
            Trans_Allience.DOScale(1.0f, 0.2f).SetDelay(0.2f);
            Trans_Enemy.DOScale(0.9f, 0.2f).SetDelay(0.5f);

        }

        RectTransform mvpRectTr = (RectTransform)Trans_MVP;
        // SetParent with false keeps the old local values, so the mark's anchored position is
        // reset to sit above the slot.
        mvpRectTr.anchoredPosition = new Vector2(0, 80);
        Trans_MVP.gameObject.SetActive(true);
        Trans_MVP.DOScale(1, 0.2f).SetDelay(0.5f);
    }

    void WinRibbonEnable_Invoke()
    {
        Obj_ptc_Win.SetActive(true);
    }

}

/*
 * Lobby screen that routes the back key and starts matches. A mode button stores the chosen game
 * mode and opens character selection. Picking a character passes the character and the stored mode
 * to CtrUi_Battle.StartMatch. Start shows the user id and closes the socket connection.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class OutGameMgr : MonoBehaviour
{
    public CtrUi_Battle CTR_Battle;
    [SerializeField] GameObject Obj_ExitNotice;
    [SerializeField] GameObject Pan_SelectChr;
    [SerializeField] Text lbl_userNick;

    int nowSelectMode = 0;

    void Start()
    {
        if (!TableDataMgr.Instance.isLoadComplete)
        {
        }

        lbl_userNick.text = NetDataMgr.Instance.MyGsn_;

        ServerConnectMgr.Instance.SIO_Close();
    }

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape) )
        {
            CheckBackButtonUi();
        }
    }

    void CheckBackButtonUi()
    {
        // The battle controller gets the key first. A second press while the notice is still
        // shown, within its 2-second life, loads the OutGameTemp scene, and CancelInvoke drops the
        // pending hide.
        if (CTR_Battle.CheckBackKey())
            return;

        if (Obj_ExitNotice.activeSelf)
        {
            CancelInvoke();
            SceneManager.LoadScene("OutGameTemp");
        }
        else
        {
            Obj_ExitNotice.SetActive(true);
            Invoke("ExitNoticeInActive_Invoke", 2f);
        }
    }

    void ExitNoticeInActive_Invoke()
    {
        Obj_ExitNotice.SetActive(false);
    }

    public void BtnClickTJB()
    {
        nowSelectMode = (int)CtrUi_Battle.GameMode.TeamJamBattle;
        Pan_SelectChr.SetActive(true);
    }

    public void BtnClickTDB()
    {
        nowSelectMode = (int)CtrUi_Battle.GameMode.TeamDefense;
        Pan_SelectChr.SetActive(true);
    }

    public void BtnClickBR()
    {
        nowSelectMode = (int)CtrUi_Battle.GameMode.BattleRoyale;
        Pan_SelectChr.SetActive(true);
    }

    public void BtnClickSelectChrCancel()
    {
        nowSelectMode = 0;
        Pan_SelectChr.SetActive(false);
    }    

    public void BtnClickSelectChr(string _chrID)
    {        
        // After a cancel the stored mode is 0, and that value is what gets cast and passed.
        CTR_Battle.StartMatch(_chrID, (CtrUi_Battle.GameMode)nowSelectMode);
        Pan_SelectChr.SetActive(false);
    }
}

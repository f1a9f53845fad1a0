/*
 * Drives an in-game emoticon panel: a picker opened and closed by buttons, and a display that
 * briefly shows a chosen sprite with the sender's nickname. Picking one sends it to the server
 * when a user gsn exists, and shows it locally in every case.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Ctr_Emoticon : MonoBehaviour
{
    [SerializeField]
    GameObject Obj_btnEnable;
    [SerializeField]
    GameObject Obj_PanEmoContent;
    [SerializeField]
    GameObject Obj_PanShowEmo;
    [SerializeField]
    Image img_showEmo;
    [SerializeField]
    Text lbl_senderNick;

    [SerializeField]
    List<Sprite> List_EmoSprite = new List<Sprite>();

    public void ShowEmoticon(int _emoIdx, string _nick)
    {
        // Cancels pending show and hide calls, so a new emoticon restarts its timing instead of
        // being hidden early by an older one.
        CancelInvoke();

        Obj_PanShowEmo.SetActive(false);
        // The index is one-based: _emoIdx 1 uses List_EmoSprite[0].
        img_showEmo.sprite = List_EmoSprite[_emoIdx - 1];
        lbl_senderNick.text = _nick;
        // The panel is hidden, shown again after 0.1 s and hidden at 2.5 s, so it stays visible
        // for about 2.4 s.
        Invoke("ShowEmoEnable_Invoke", 0.1f);
        Invoke("ShowEmoDisable_Invoke", 2.5f);
    }
    
    void ShowEmoEnable_Invoke()
    {
        Obj_PanShowEmo.SetActive(true);
    }
    
    void ShowEmoDisable_Invoke()
    {
        Obj_PanShowEmo.SetActive(false);
    }

    public void BtnClick_SendEmo(int _emoIdx)
    {
        //서버에게 전송
        if (!string.IsNullOrEmpty(ServerConnectMgr.Instance.UserGsn))
        {
            // The event is sent only when a user gsn exists, but the local display below happens
            // either way.
            JSONObject jsonObject = new JSONObject();
            jsonObject.AddField("tag", "EMO");
            jsonObject.AddField("gsn", ServerConnectMgr.Instance.UserGsn);
            jsonObject.AddField("nick", NetDataMgr.Instance.MyUserInfo_.nick_name_);
            jsonObject.AddField("idx", _emoIdx);

            ServerConnectMgr.Instance.SIO_SendInGameEvent("HIPASS", jsonObject);
        }

        //화면에 보여진다
        ShowEmoticon(_emoIdx, NetDataMgr.Instance.MyUserInfo_.nick_name_);

        AppUtil.AppLog("Click_Ingame_Emoticon_Kind", "Number", _emoIdx.ToString());

        Obj_PanEmoContent.SetActive(false);
        Obj_btnEnable.SetActive(true);
    }

    public void BtnClick_Enable()
    {
        Obj_PanEmoContent.SetActive(true);
        Obj_btnEnable.SetActive(false);
        AppUtil.AppLog("Click_Ingame_Emoticon_Open", string.Empty, string.Empty);
    }

    public void BtnClick_Disable()
    {
        Obj_PanEmoContent.SetActive(false);
        Obj_btnEnable.SetActive(true);
        AppUtil.AppLog("Click_Ingame_Emoticon_Close", string.Empty, string.Empty);
    }


}

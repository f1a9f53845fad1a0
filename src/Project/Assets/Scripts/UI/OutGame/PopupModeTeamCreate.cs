/*
 * Opens and closes the team creation popup. Leaving the team asks for yes/no confirmation first,
 * and the portrait opens the shared hero select popup, whose callback only closes it again.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupModeTeamCreate : CtrUiPan
{
    public void open_ui(bool _open)
    {
        gameObject.SetActive(_open);
    }

    public void on_btn_close()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

        open_ui(false);
    }

    public void on_btn_game_exit()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

        // decide_exit_team is handed to the yes/no message as its callback and only closes this
        // popup.
        SystemMsg.show_msg(18020015, MsgTy.kYesNo, decide_exit_team);
    }

    void        decide_exit_team()
    {
        open_ui(false);
    }

    public void on_btn_join_game_click()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
    }

    public void on_btn_portrait_click()
    {
        // 팝업 오픈
        OutGameMgr_Temp.inst_.ui_battle.hero_select_ui.open_ui(true, delegate (int _hero_id) {

            // The chosen hero id is not used; picking a hero only closes the select popup.
            OutGameMgr_Temp.inst_.ui_battle.hero_select_ui.open_ui(false);
        });
    }

    public override bool CheckBackKey()
    {
        // 네이티브 백키 처리!!
        if (false == isStart)
        {
            return false;
        }

        if (true == gameObject.activeSelf)
        {
            AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

            open_ui(false);
            return true;
        }

        return false;
    }
}

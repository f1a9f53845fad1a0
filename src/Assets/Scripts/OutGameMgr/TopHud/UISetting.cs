/*
 * Runs the settings panel. It shows the language, sound, vibration and push toggles, the current
 * and latest version, and the user ID, and it opens the language, game data, credit and coupon
 * dialogs. open_ui calls refresh_info each time the panel opens, so the display always matches
 * PlayerPrefs and the loaded config. Each toggle flips its on-indicator and writes the new state
 * to PlayerPrefs under the same key refresh_info reads. CheckBackKey lets an open dialog take the
 * back key before the panel itself closes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UISetting : CtrUiPan {

	const int CUR_VER_STR_ID = 10000023;//현재버전 : {0}
	const int LAST_VER_STR_ID = 10000024;//최신버전 : {0}
	const int PUSH_ACCEPT_MSG_ID = 10000006;//푸쉬알림 동의 완료
	const int PUSH_DENY_MSG_ID = 10000007;//푸쉬알림 동의 철회

    [SerializeField] PopupLanguage dlg_select_lang_;
	[SerializeField] PopupGameData dlg_game_data_;
	[SerializeField] PopupCredit dlg_credit_;
	[SerializeField] PopupCouponInput dlg_coupon_;

	[SerializeField] GameObject bgm_on_;
	[SerializeField] GameObject sound_on_;
	[SerializeField] GameObject vive_on_;
	[SerializeField] GameObject push_noti_on_;
	[SerializeField] GameObject coupon_btn_;

	[SerializeField] Text txt_lang_;
	[SerializeField] Text txt_cur_version_;
	[SerializeField] Text txt_last_version_;
	[SerializeField] Text txt_user_gsn_;

	////////////////////////////////////////////////////////////////////////
	///////////////////////// Own Functions ////////////////////////////////
	////////////////////////////////////////////////////////////////////////

	public void open_ui(bool _open)	{
		// The panel is activated before refresh_info runs; closing it tells OutGameMgr_Temp to
		// check whether any menu is still open.
		this.gameObject.SetActive(_open);
		if (_open)	{
			refresh_info();
			AppUtil.AppLog("Click_TopHUD_Setting", string.Empty, string.Empty);
		} else	{
			OutGameMgr_Temp.inst_.check_empty_menu_ui();
		}
	}

	public void refresh_info()	{
		// Every dialog is closed first, so reopening the panel never shows a dialog left over from
		// the last visit.
		dlg_credit_.open_ui(false);
		dlg_game_data_.open_ui(false);
        dlg_select_lang_.open_ui(false);
        dlg_coupon_.open_ui(false);

		// Any nonzero coupon_open_ in the config shows the coupon button; zero hides it.
		bool is_coupon_open = (0 == JsonTableMgr.inst_.config_.coupon_open_) ? false : true;
		coupon_btn_.gameObject.SetActive(is_coupon_open);

		int lang = PlayerPrefs.GetInt("Language", -1);
		SystemLanguage syslang = (SystemLanguage)lang;
		// With no saved choice, the label follows the device's language instead.
		if (-1 == lang)	{
			syslang = Application.systemLanguage;
		}
		
		string change_lang = string.Empty;

		switch (syslang)
		{
			case SystemLanguage.Korean:
				change_lang = Const.LanguageKor;
				break;
			case SystemLanguage.Japanese:
				change_lang = Const.LanguageJpn;
				break;
            case SystemLanguage.ChineseSimplified:
            case SystemLanguage.Chinese:
                change_lang = Const.LanguageChSimplifi;
				break;
			case SystemLanguage.ChineseTraditional:
				change_lang = Const.LanguageChTradition;
				break;
			case SystemLanguage.Russian:
				change_lang = Const.LanguageRus;
				break;
			// Every language without its own case, English included, is shown with the English
			// label.
			default:
				change_lang = Const.LanguageEng;
				break;
		}

		txt_lang_.text = change_lang;

		// Toggles default to 1, so a setting that was never saved shows as on; any value other
		// than 1 shows as off.
		int is_on = PlayerPrefs.GetInt("Vive", 1);
        vive_on_.SetActive((1 == is_on) ? true : false);

		is_on = PlayerPrefs.GetInt("Sound", 1);
		sound_on_.SetActive((1 == is_on) ? true : false);

        is_on = PlayerPrefs.GetInt("BGM", 1);
        bgm_on_.SetActive((1 == is_on) ? true : false);

		is_on = PlayerPrefs.GetInt("Push", 1);
		push_noti_on_.SetActive((1 == is_on) ? true : false);

		string str_order = JsonTableMgr.inst_.get_localize_str(CUR_VER_STR_ID);
		string str_sub = JsonTableMgr.inst_.get_localize_str(LAST_VER_STR_ID);

		txt_cur_version_.text = string.Format(str_order, Application.version);
		txt_last_version_.text = string.Format(str_sub, JsonTableMgr.inst_.config_.version_);

        // On a dev login the ID gets a prefix, so an ID of "123" shows as "DEV_123".
        if (ServerConnectMgr.Instance.LoginDEV)
        {
            txt_user_gsn_.text = string.Format("DEV_{0}", NetDataMgr.Instance.MyGsn_);
        } else
        {
            txt_user_gsn_.text = NetDataMgr.Instance.MyGsn_;
        }
	}

	public void on_btn_close() {
		AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
		open_ui(false);
	}

	public void on_btn_game_data_sync()	{
		AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
		dlg_game_data_.open_ui(true);
	}

	public void on_btn_tutorial_replay() {
		AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
		AppUtil.AppLog("Click_TopHUD_Setting_Tutorial_Replay", string.Empty, string.Empty);
        // TUTO is set before the scene load so that the tutorial scene can read it.
        PlayerPrefs.SetInt("TUTO", 2);
        SceneManager.LoadScene("InGameScene_TUTO");
    }

	public void on_btn_language_select() 
	{
		AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
		AppUtil.AppLog("Click_TopHUD_Setting_Change_Language", string.Empty, string.Empty);
        dlg_select_lang_.open_ui(true);
    }

	public void on_btn_credit() {
		AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
		dlg_credit_.open_ui(true);
	}

	public void on_btn_coupon_input()	{
		AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
		dlg_coupon_.open_ui(true);
	}

	public void on_btn_logout_click()	{
		AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
		SystemMsg.show_msg("로그아웃 하시겠습니까?\n(미구현 기능 입니다)", MsgTy.kYesNo, ()=>	{

		});
	}

	public void on_btn_cs_click()	{
		AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

		AppUtil.AppLog("Click_TopHUD_Setting_CustomerSurvice", string.Empty, string.Empty);
        TORREREN_AppHelper.Instance.TORREREN_MailCS(
			Application.productName, NetDataMgr.Instance.MyGsn_, Application.version);
    }

    public void on_tgl_btn_bgm()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

        // The visible indicator decides the direction: when it is on, music is muted and 0 is
        // saved; then the indicator is flipped to match.
        if (bgm_on_.activeSelf)
        {
            AudioMgr.Instance.SetBgmVolume(0f);
            PlayerPrefs.SetInt("BGM", 0);
        }
        else
        {
            AudioMgr.Instance.SetBgmVolume(1f);
            PlayerPrefs.SetInt("BGM", 1);
        }

        bgm_on_.SetActive(!bgm_on_.activeSelf);
    }

    public void on_tgl_btn_sound()
	{
		// The click sound plays before muting, so turning sound off is still audible.
		AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
		if (sound_on_.activeSelf)
		{
			AudioMgr.Instance.MuteSFX = true;
			PlayerPrefs.SetInt("Sound", 0);
		}
		else
		{
			AudioMgr.Instance.MuteSFX = false;
			PlayerPrefs.SetInt("Sound", 1);
		}

		sound_on_.SetActive(!sound_on_.activeSelf);
	}

	public void on_tgl_btn_vive()
	{
		AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

		// The indicator is flipped first, and its new state is what gets saved.
		vive_on_.SetActive(!vive_on_.activeSelf);
		PlayerPrefs.SetInt("Vive", (vive_on_.activeSelf) ? 1 : 0);
	}

	public void on_tgl_btn_push_noti()	{
		AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
		push_noti_on_.SetActive(!push_noti_on_.activeSelf);
		PlayerPrefs.SetInt("Push", (push_noti_on_.activeSelf) ? 1 : 0);
        DateTime today = System.DateTime.Now;
		string alert_on_or_off = string.Empty;
		string date_string = JsonTableMgr.inst_.get_localize_str(8020010); // 0000.00.00
		if (push_noti_on_.activeSelf)
		{
			alert_on_or_off = JsonTableMgr.inst_.get_localize_str(PUSH_ACCEPT_MSG_ID);
		} else
		{
			alert_on_or_off = JsonTableMgr.inst_.get_localize_str(PUSH_DENY_MSG_ID);
		}

		// The localized date template takes year, month and day as arguments 0, 1 and 2.
		string url_header = System.String.Format(date_string, today.Year, today.Month, today.Day); // 0000년 00월 00일
		// The hour has no padding while minutes and seconds have two digits, so 9:05:07 shows as
		// "9:05:07".
		string minute_string = System.String.Format("{0:0}:{1:00}:{2:00}", today.Hour, today.Minute, today.Second); // 00:00:00

		string alert_msg = string.Format("{0}\n({1} {2})", alert_on_or_off, url_header, minute_string); 
        SystemMsg.toast_msg(alert_msg);
    }

    ////////////////////////////////////////////////////////////////////////
    ///////////////////////// Parent Functions /////////////////////////////
    ////////////////////////////////////////////////////////////////////////

    public override void InitView() {
		base.InitView();
    }

	public override bool CheckBackKey()	{
        if (false == isStart)
        {
            return false;
        }

        // Open dialogs are asked in turn, and the first one that closes stops the chain; the panel
        // closes itself only if none of them took the key.
        if (dlg_select_lang_.CheckBackKey())
        {
            return true;
        }

        if (dlg_game_data_.CheckBackKey())
        {
            return true;
        }

        if (dlg_credit_.CheckBackKey())
        {
            return true;
        }

        if (dlg_coupon_.CheckBackKey())
        {
            return true;
        }

		if (this.gameObject.activeSelf)
		{
			open_ui(false);
			return true;
		}
		return false;
	}
}

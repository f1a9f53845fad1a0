/*
 * Fills the lobby's top bar with the nickname, level, gold and jewels read from
 * NetDataMgr.Instance.MyUserInfo_, and shows or hides the profile's new-item mark. The profile,
 * league and setting buttons each play the shared button sound through AudioMgr, then ask
 * OutGameMgr_Temp to open the matching UI.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 로비 상단 HUD : 닉네임, 레벨, 골드, 보석
/// </summary>
public class UITopBar : MonoBehaviour
{
    [SerializeField] Text txt_nick_name_ = null;
    [SerializeField] Text txt_level_ = null;
    [SerializeField] Text txt_gold_ = null;
    [SerializeField] Text txt_jewel_ = null;
    [SerializeField] GameObject profile_new_noti_ = null;

    public void update_title_info()
    {
        // The values are read when this runs, so the texts keep their old numbers until this is
        // called again after the user info changes.
        NetUserInfo user = NetDataMgr.Instance.MyUserInfo_;
        txt_nick_name_.text = user.nick_name_;
        txt_level_.text = user.level_.ToString();
        txt_gold_.text = user.gold_.ToString();
        txt_jewel_.text = user.jewel_.ToString();
    }

    public void update_profile_new_noti(bool _on)
    {
        profile_new_noti_.SetActive(_on);
    }

    public void on_btn_profile_click()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
        OutGameMgr_Temp.inst_.open_ui(eUIIndex.kProfile);
    }

    public void on_btn_league_click()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
        OutGameMgr_Temp.inst_.open_ui(eUIIndex.kLeague);
    }

    public void on_btn_setting_click()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
        OutGameMgr_Temp.inst_.open_ui(eUIIndex.kSetting);
    }
}

/*
 * Runs the upgrade screen for an owned hero, where health, primary damage and super damage are
 * each raised one level at a time through a server request. open_ui caches the table row and the
 * live NetHeroInfo entry, closes any child popups, and fills the badge and the three
 * UpgradeContents rows through update_info. A row's info button opens one PopupSkillInfo, which
 * closes the other two and hides every row's upgradeable marker until that popup closes and calls
 * on_skill_info_close. on_btn_upgrade_click posts the request, and on_response_skill_upgrade
 * writes the returned gold, stones and levels back into the shared hero entry, then closes the
 * popups.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupHeroUpgrade : CtrUiPan
{
    /// <summary>
    /// Skill type codes sent to the server and echoed back in skill_type. Their order matches the
    /// rows in level_contetns_ (health, primary damage, super).
    /// </summary>
    public const int SKILL_TY_CON = 0;
    public const int SKILL_TY_DMG = 1;
    public const int SKILL_TY_SKILL = 2;
    private const int STR_CON_NAME_ID = 16020001;
    private const int STR_CON_DESC_ID = 16030001;
    private const int STR_UPGRADE_COMPLETE_ID = 16080026;

    // 각종 스킬들 정보 Object
    [SerializeField] private List<UpgradeContents> level_contetns_ = null;
    [SerializeField] private PopupSkillInfo popup_con_info_ = null;              // 체력 정보 팝업 UI
    [SerializeField] private PopupSkillInfo popup_dmg_info_ = null;              // 데미지 정보 팝업 UI
    [SerializeField] private PopupSkillInfo popup_skill_info_ = null;            // 스킬 정보 팝업 UI
    [SerializeField] private HeroUpgradeShopGuide shop_guide_ = null;        // 재화 상점 연결 팝업 UI

    // 영웅 배지
    [SerializeField] private Image card_frame_ = null;
    [SerializeField] private Image card_mask_in_ = null;
    [SerializeField] private Image card_mask_ = null;
    [SerializeField] private Image card_hero_icon_ = null;
    [SerializeField] private Image card_level_bg_ = null;
    [SerializeField] private Text txt_card_level_ = null;
    [SerializeField] private Text txt_name_ = null;
    [SerializeField] private Text txt_desc_ = null;

    // 재화 정보
    [SerializeField] private Text txt_coin_own_ = null;
    [SerializeField] private Text txt_stone_cnt_ = null;

    // 선택된 영웅의 정보
    private CharacterTableData tbl_hero_ = null;
    /// <summary>
    /// The same NetHeroInfo object stored in NetDataMgr.Dic_HeroInfo_, so the server response
    /// writes through it to the shared data that other screens read.
    /// </summary>
    private NetHeroInfo hero_ = null;

    /// <summary>
    /// Visibility changes before the ownership check, so a close call always hides the panel
    /// whatever ID it passes.
    /// </summary>
    public void open_ui(bool _open, int _hero_id = 0)
    {
        this.gameObject.SetActive(_open);

        if (NetDataMgr.Instance.Dic_HeroInfo_.ContainsKey(_hero_id) == false)
            return;

        if (_open == true)
        {
            AppUtil.AppLog("Click_BotHUD_Character_Detail_Upgrade", "Character", _hero_id.ToString());

            tbl_hero_ = JsonTableMgr.inst_.FindCharacterByID(_hero_id);
            hero_ = NetDataMgr.Instance.Dic_HeroInfo_[_hero_id];

            // Child popups are closed before the rows are filled. Their close_ui notifies this
            // class only if they were showing.
            popup_con_info_.close_ui();
            popup_dmg_info_.close_ui();
            popup_skill_info_.close_ui();
            shop_guide_.close_ui();

            set_hero_info();
            // Passing false suppresses the level-up effects, so opening the screen does not flash
            // pips that were already earned.
            update_info(false);
        }
    }

    public bool is_open()
    {
        return this.gameObject.activeSelf;
    }

    /// <summary>
    /// Refreshes currency, level and the three rows from hero_ and the user's gold. The default of
    /// true lets newly gained pips play their effect after an upgrade.
    /// </summary>
    public void update_info(bool _is_refresh = true)
    {
        txt_coin_own_.text = NetDataMgr.Instance.MyUserInfo_.gold_.ToString();
        txt_stone_cnt_.text = hero_.stone_.ToString();
        txt_card_level_.text = hero_.char_lv_.ToString();

        float max_hp = JsonTableMgr.GetMaxHp(tbl_hero_, hero_.health_lv_);
        float max_dmg = JsonTableMgr.GetPrimaryDmage(tbl_hero_, hero_.primary_lv_);
        float max_skill = JsonTableMgr.GetSuperDmageForUI(tbl_hero_, hero_.super_lv_);
        // Each row gets the stone count and its own stat level, and level_contetns_ is indexed 0
        // to 2 directly. Rows 0, 1 and 2 line up with SKILL_TY_CON, SKILL_TY_DMG and
        // SKILL_TY_SKILL.
        level_contetns_[0].set_info(tbl_hero_, hero_.stone_, hero_.health_lv_, max_hp.ToString("0"), _is_refresh);
        level_contetns_[1].set_info(tbl_hero_, hero_.stone_, hero_.primary_lv_, max_dmg.ToString("0"), _is_refresh);
        level_contetns_[2].set_info(tbl_hero_, hero_.stone_, hero_.super_lv_, max_skill.ToString("0"), _is_refresh);
 
        // An open info popup is reopened with fresh numbers. Each opener closes the other two
        // popups, so at most one of these checks can match.
        if (popup_con_info_.is_open() == true)
            on_btn_con_popup_info();
        else if (popup_dmg_info_.is_open() == true)
            on_btn_dmg_popup_info();
        else if (popup_skill_info_.is_open() == true)
            on_btn_skill_popup_info();
    }

    /// <summary>
    /// Called by a PopupSkillInfo when it closes; it restores each row's marker from that row's
    /// cached is_upgrade_able_.
    /// </summary>
    public void on_skill_info_close()
    {
        level_contetns_[0].set_show_upgradeable();
        level_contetns_[1].set_show_upgradeable();
        level_contetns_[2].set_show_upgradeable();
    }

    /// <summary>
    /// Unlike on_btn_back, this also calls the character UI's close_hero_detail before hiding this
    /// screen.
    /// </summary>
    public void on_btn_close()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
        OutGameMgr_Temp.inst_.ui_character.close_hero_detail();
        open_ui(false);
    }

    public void on_btn_back()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
        open_ui(false);
    }

    /// <summary>
    /// Shows a wait message that on_response_skill_upgrade clears. The request carries the page
    /// name, the MyGsn_ value, the hero ID as a string and the skill type as an int.
    /// </summary>
    public void on_btn_upgrade_click(int _type)
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.hero_upgrade_);
        SystemMsg.show_wait_msg(true);
        Dictionary<string, System.Object> send_data = new Dictionary<string, System.Object>();
        send_data.Add("pg", "character_upgradeskill");
        send_data.Add("gsn", NetDataMgr.Instance.MyGsn_);
        send_data.Add("char_id", tbl_hero_.CharacterID_.ToString());
        send_data.Add("skill_type", _type);

        switch (_type)
        {
            case SKILL_TY_CON:
                AppUtil.AppLog("Click_BotHUD_Character_Detail_Upgrade_HP", "Choice", "Upgrade"); break;
            case SKILL_TY_DMG:
                AppUtil.AppLog("Click_BotHUD_Character_Detail_Upg_Attack", "Choice", "Upgrade"); break;
            case SKILL_TY_SKILL:
                AppUtil.AppLog("Click_BotHUD_Character_Detail_Upg_Skill", "Choice", "Upgrade"); break;
        }

        ServerConnectMgr.Instance.WebAPI(send_data, on_response_skill_upgrade);
    }

    public void on_btn_con_popup_info()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
        // The gain shown is the next-level value minus the current value, kept at 0 when the next
        // level yields no positive value. For example, 3000 now and 3200 next shows "200".
        float cur_hp = JsonTableMgr.GetMaxHp(tbl_hero_, hero_.health_lv_);
        float next_hp = JsonTableMgr.GetMaxHp(tbl_hero_, hero_.health_lv_ + 1);
        float diff_val = 0f;
        if (0f < next_hp)
            diff_val = next_hp - cur_hp;

        // 체력 정보 보여주기
        popup_con_info_.open_ui(tbl_hero_, hero_.stone_, hero_.health_lv_,
            JsonTableMgr.inst_.get_localize_str(STR_CON_NAME_ID), JsonTableMgr.inst_.get_localize_str(STR_CON_DESC_ID),
            cur_hp.ToString("0"), diff_val.ToString("0"), SKILL_TY_CON);

        popup_dmg_info_.close_ui();
        popup_skill_info_.close_ui();

        // Row markers are hidden while an info popup is open, and on_skill_info_close puts them
        // back.
        level_contetns_[0].set_hide_upgradeable();
        level_contetns_[1].set_hide_upgradeable();
        level_contetns_[2].set_hide_upgradeable();
    }

    public void on_btn_dmg_popup_info()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
        float cur_dmg = JsonTableMgr.GetPrimaryDmage(tbl_hero_, hero_.primary_lv_);
        float next_dmg = JsonTableMgr.GetPrimaryDmage(tbl_hero_, hero_.primary_lv_ + 1);
        float diff_val = 0f;
        if (0f < next_dmg)
            diff_val = next_dmg - cur_dmg;

        popup_con_info_.close_ui();

        // 데미지 정보 보여주기
        popup_dmg_info_.open_ui(tbl_hero_, hero_.stone_, hero_.primary_lv_,
            JsonTableMgr.inst_.get_localize_str(tbl_hero_.Primary_Name_),
            JsonTableMgr.inst_.get_localize_str(tbl_hero_.Primary_Description_),
            cur_dmg.ToString("0"), diff_val.ToString("0"), SKILL_TY_DMG);

        popup_skill_info_.close_ui();

        level_contetns_[0].set_hide_upgradeable();
        level_contetns_[1].set_hide_upgradeable();
        level_contetns_[2].set_hide_upgradeable();
    }

    public void on_btn_skill_popup_info()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
        // 스킬 정보 보여주기
        float cur_skill_damage = JsonTableMgr.GetSuperDmageForUI(tbl_hero_, hero_.super_lv_);
        float next_skill_damage = JsonTableMgr.GetSuperDmageForUI(tbl_hero_, hero_.super_lv_ + 1);
        float diff_val = 0f;
        if (0f < next_skill_damage)
            diff_val = next_skill_damage - cur_skill_damage;

        popup_con_info_.close_ui();
        popup_dmg_info_.close_ui();

        popup_skill_info_.open_ui(tbl_hero_, hero_.stone_, hero_.super_lv_,
            JsonTableMgr.inst_.get_localize_str(tbl_hero_.Super_Name_),
            JsonTableMgr.inst_.get_localize_str(tbl_hero_.Super_Description_),
            cur_skill_damage.ToString("0"), diff_val.ToString("0"), SKILL_TY_SKILL);

        level_contetns_[0].set_hide_upgradeable();
        level_contetns_[1].set_hide_upgradeable();
        level_contetns_[2].set_hide_upgradeable();
    }

    /// <summary>
    /// Child popups get the back key first, so one press closes an open info popup and a second
    /// press closes this screen.
    /// </summary>
    public override bool CheckBackKey()
    {
        if (isStart == false)
            return false;

        if (popup_con_info_.CheckBackKey() == true)
            return true;

        if (popup_dmg_info_.CheckBackKey() == true)
            return true;

        if (popup_skill_info_.CheckBackKey() == true)
            return true;

        if (this.gameObject.activeSelf == true)
        {
            AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
            open_ui(false);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Badge parts that depend only on the table row are set once per open; the level text is
    /// refreshed separately by update_info.
    /// </summary>
    private void set_hero_info()
    {
        card_frame_.sprite = IconSprList.inst_.icon_[Const.CardGradeFrame[tbl_hero_.Tier_ - 1]];
        card_mask_in_.color = IconSprList.inst_.grade_mask_color_[tbl_hero_.Tier_ - 1];
        card_mask_.color = IconSprList.inst_.grade_mask_color_[tbl_hero_.Tier_ - 1];
        card_hero_icon_.sprite = IconSprList.inst_.icon_[tbl_hero_.IconName_];
        txt_name_.text = JsonTableMgr.inst_.get_localize_str(tbl_hero_.CharacterName_);                     // 이름
        txt_desc_.text = JsonTableMgr.inst_.get_localize_str(tbl_hero_.CharacterDescription_);              // 영웅 설명
        card_level_bg_.sprite = IconSprList.inst_.icon_[Const.LevelGradeBG[tbl_hero_.Tier_ - 1]];           // 영웅 레벨 배경
    }

    private void on_response_skill_upgrade(bool _is_success, JSONObject _resp)
    {
        // The wait message is cleared before any branch, so every outcome releases it.
        SystemMsg.show_wait_msg(false);

        if (_is_success == false)
        {
            // A failed request shows message 2000004, and its callback restarts the application.
            SystemMsg.show_msg(2000004, () => { AppUtil.RestartApplication(); });
            return;
        }

        JSONObject data = _resp["data"];
        // A reply whose result is not "success" shows the server's error code and changes no data.
        if("success" != _resp["result"].str)
        {
            SystemMsg.net_error(data["code"].str, MsgTy.kOK, null);
            return;
        }

        // The reply must be for the hero cached here. A mismatch logs an error and leaves all data
        // untouched.
        if (hero_.char_id_ != int.Parse(data["char_id"].str))
        {
            Debug.LogErrorFormat("Character ID Not Match!! - Request Char : {0} - Own Char : {1}", hero_.char_id_, data["char_id"].str);
            return;
        }

        // The server's remaining gold, stones and character level replace the local values, rather
        // than the costs being subtracted locally.
        NetDataMgr.Instance.MyUserInfo_.gold_ = long.Parse(data["remain_value"].str);
        hero_.stone_ = int.Parse(data["remain_stone"].str);
        hero_.char_lv_ = int.Parse(data["char_lv"].str);

        // skill_type selects which level field receives skill_value. An unknown type updates only
        // gold, stones and character level.
        switch (int.Parse(data["skill_type"].str))
        {
            case SKILL_TY_CON:
                {
                    hero_.health_lv_ = int.Parse(data["skill_value"].str);
                }
                break;

            case SKILL_TY_DMG:
                {
                    hero_.primary_lv_ = int.Parse(data["skill_value"].str);
                }
                break;

            case SKILL_TY_SKILL:
                {
                    hero_.super_lv_ = int.Parse(data["skill_value"].str);
                }
                break;
        }

        // The popups are closed after the shared data is updated, and each one that was open
        // restores the row markers through on_skill_info_close.
        OutGameMgr_Temp.inst_.ui_character.update_hero_info();
        OutGameMgr_Temp.inst_.ui_top_hud.update_title_info();
        popup_con_info_.close_ui();
        popup_dmg_info_.close_ui();
        popup_skill_info_.close_ui();
        SystemMsg.toast_msg(STR_UPGRADE_COMPLETE_ID);
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.hero_upgrade_icon_);
    }

    /// <summary>
    /// Represents one upgrade row: a run of level pips with matching effect objects, the level and
    /// stat texts, and a marker showing whether the next level is affordable. level_effect_list_ is
    /// indexed alongside level_list_, so it must be at least as long.
    /// </summary>
    [Serializable] public class UpgradeContents
    {
        public List<Toggle> level_list_ = null;
        public List<GameObject> level_effect_list_ = null;
        public Text txt_lv_ = null;
        public Text txt_stat_ = null;
        public GameObject upgrade_able_ = null;

        /// <summary>
        /// Cached by set_info so that set_show_upgradeable can restore the marker after an info
        /// popup has hidden it.
        /// </summary>
        public bool is_upgrade_able_ = false;

        public void set_info(CharacterTableData _tbl, int _hero_stone_cnt, int _level, string _stat_str, bool _is_refresh)
        {
            for (int i = 0; level_list_.Count > i; ++i)
            {
                // Pip i is on when i + 1 is at most the level, so at level 3 with five pips, pips
                // 0 to 2 are on. A pip that flips from off to on during a refresh shows its
                // effect.
                if (i + 1 <= _level)
                {
                    if (_is_refresh == true && level_list_[i].isOn == false)
                        level_effect_list_[i].SetActive(true);
                    else
                        level_effect_list_[i].SetActive(false);

                    level_list_[i].isOn = true;
                }
                else
                {
                    level_list_[i].isOn = false;
                    level_effect_list_[i].SetActive(false);
                }
            }

            txt_lv_.text = _level.ToString();
            txt_stat_.text = _stat_str;

            // The row is upgradeable only if a next level exists and both gold and this hero's
            // stones cover its costs. A null row marks the top level.
            CharacterUpgradeTableData upgrade_tbl = JsonTableMgr.inst_.FindCharacterUpgradeData(_tbl.Tier_, _level + 1);
            if (upgrade_tbl == null ||
                NetDataMgr.Instance.MyUserInfo_.gold_ < upgrade_tbl.Upgrade_Gold_ ||
                _hero_stone_cnt < upgrade_tbl.Upgrade_HeroStone_)
            {
                is_upgrade_able_ = false;
            }
            else
            {
                upgrade_able_.SetActive(true);
                is_upgrade_able_ = true;
            }

            upgrade_able_.SetActive(is_upgrade_able_);
        }
        public void set_hide_upgradeable()
        {
            upgrade_able_.SetActive(false);
        }
        public void set_show_upgradeable()
        {
            upgrade_able_.SetActive(is_upgrade_able_);
        }
    }
}

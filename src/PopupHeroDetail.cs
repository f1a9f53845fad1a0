/*
 * Shows a read-only detail card for one hero, chosen by ID, whether or not the player owns it.
 * open_ui activates the panel, loads the hero's table row, plays the hero's sound and calls
 * update_hero_detail_info. That method reads tbl_hero_ together with the player's entry in
 * NetDataMgr.Dic_HeroInfo_ to fill colors, sprites, texts and the upgrade hint. Owned heroes show
 * their server levels and trophies, while unowned ones fall back to base table values at level 0.
 * The upgrade button passes the same hero ID to the upgrade popup, and the back key closes the
 * panel.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PopupHeroDetail : CtrUiPan
{
    // 선택된 영웅의 정보
    private CharacterTableData tbl_hero_ = null;

    [SerializeField] private Image group_bg_ = null;
    [SerializeField] private Image card_frame_ = null;
    [SerializeField] private Image card_mask_in_ = null;
    [SerializeField] private Image card_mask_ = null;
    [SerializeField] private Image card_hero_icon_ = null;
    [SerializeField] private Image card_level_bg_ = null;
    [SerializeField] private Text txt_card_level_ = null;

    [SerializeField] private GameObject owned_txt_ = null;
    [SerializeField] private GameObject not_owned_txt_ = null;
    [SerializeField] private GameObject upgrade_disable_ = null;
    [SerializeField] private GameObject upgrade_effect_ = null;

    [SerializeField] private Text txt_name_ = null;
    [SerializeField] private Text txt_grade_ = null;
    [SerializeField] private Text txt_skill_name_ = null;
    [SerializeField] private Text txt_char_desc_ = null;
    [SerializeField] private Text txt_trophy_ = null;
    [SerializeField] private Text txt_hp_ = null;
    [SerializeField] private Text txt_move_ = null;
    [SerializeField] private Text txt_dmg_ = null;
    [SerializeField] private Text txt_skill_title_ = null;
    [SerializeField] private Text txt_skill_ = null;
    [SerializeField] private Text txt_att_range_ = null;
    [SerializeField] private Text txt_skill_range_ = null;

    /// <summary>
    /// Only the open path loads data, so closing with the default ID of -1 just hides the panel and
    /// touches nothing else.
    /// </summary>
    public void open_ui(bool _open, int _hero_id = -1)
    {
        this.gameObject.SetActive(_open);

        if (_open == true)
        {
            AppUtil.AppLog("Click_BotHUD_Character_Detail", "Character", _hero_id.ToString());

            tbl_hero_ = JsonTableMgr.inst_.FindCharacterByID(_hero_id);
            // The hero's IconName_ is also the key into the per-character sound table, so the
            // sound played matches the card icon.
            AudioMgr.Instance.PlaySFX(UISoundList.inst_.char_[tbl_hero_.IconName_]);
            update_hero_detail_info();
        }
    }

    public bool is_open()
    {
        return this.gameObject.activeSelf;
    }

    public void update_hero_detail_info()
    {
        JsonTableMgr json_tbl = JsonTableMgr.inst_;
        NetHeroInfo hero = null;
        // Ownership is decided by presence in the server hero dictionary; hero stays null for
        // heroes the player lacks, and every later owned/unowned branch depends on that.
        if(NetDataMgr.Instance.Dic_HeroInfo_.ContainsKey(tbl_hero_.CharacterID_))
        {
            hero = NetDataMgr.Instance.Dic_HeroInfo_[tbl_hero_.CharacterID_];
        }

        // Tier_ is 1-based while the grade tables are 0-based: a tier 1 hero reads entry 0 and a
        // tier 3 hero reads entry 2.
        group_bg_.color = IconSprList.inst_.grade_color_[tbl_hero_.Tier_ - 1];
        card_frame_.sprite = IconSprList.inst_.icon_[Const.CardGradeFrame[tbl_hero_.Tier_ - 1]];
        card_mask_in_.color = IconSprList.inst_.grade_mask_color_[tbl_hero_.Tier_ - 1];
        card_mask_.color = IconSprList.inst_.grade_mask_color_[tbl_hero_.Tier_ - 1];
        card_hero_icon_.sprite = IconSprList.inst_.icon_[tbl_hero_.IconName_];

        bool is_owned = hero != null ? true : false;
        owned_txt_.SetActive(is_owned);
        not_owned_txt_.SetActive(!is_owned);

        CharacterUpgradeTableData upgrade_tbl = null;
        if (is_owned == true)
        {
            // The upgrade row is looked up at level + 1, so a level of 4 asks for tier data at
            // level 5. A null result is treated like the top level and leaves the upgrade hint
            // disabled.
            int hero_level = NetDataMgr.Instance.GetLowestHeroLevel(tbl_hero_.CharacterID_);
            upgrade_tbl = JsonTableMgr.inst_.FindCharacterUpgradeData(tbl_hero_.Tier_, hero_level + 1);
        }

        if(is_owned == true && upgrade_tbl != null)
        {
            // Both costs must be met. With 30 stones against a cost of 50 the stone check fails,
            // so the disabled marker shows and the effect hides even when gold is enough.
            bool is_enough_stone = (hero.stone_ < upgrade_tbl.Upgrade_HeroStone_) ? false : true;
            bool is_enough_gold = (NetDataMgr.Instance.MyUserInfo_.gold_ < upgrade_tbl.Upgrade_Gold_) ? false : true;
            bool is_disable = (is_enough_stone == false || is_enough_gold == false) ? true : false;

            upgrade_disable_.SetActive(is_disable);
            upgrade_effect_.SetActive(!is_disable);
        }
        else
        {
            upgrade_disable_.SetActive(true);
            upgrade_effect_.SetActive(false);
        }

        txt_name_.text = json_tbl.get_localize_str(tbl_hero_.CharacterName_);              // 이름
        txt_grade_.text = json_tbl.get_localize_str(Const.GradTextIds[tbl_hero_.Tier_ - 1]);      // 등급
        txt_skill_name_.text = json_tbl.get_localize_str(tbl_hero_.Super_Name_);         // 스킬 이름
        txt_skill_title_.text = json_tbl.get_localize_str(tbl_hero_.UI_SkillSubTitle_);
        txt_char_desc_.text = json_tbl.get_localize_str(tbl_hero_.CharacterDescription_); // 캐릭터 설명

        // Unowned heroes show table base HP and level-0 damage, with the level badge hidden and a
        // dash for trophies. Owned heroes use their separate health, primary and super levels.
        if (is_owned == false)
        {
            card_level_bg_.gameObject.SetActive(false);
            txt_trophy_.text = "-";
            txt_hp_.text = tbl_hero_.Hp_.ToString();
            txt_dmg_.text = JsonTableMgr.GetPrimaryDmage(tbl_hero_, 0).ToString("0");
            txt_skill_.text = JsonTableMgr.GetSuperDmageForUI(tbl_hero_, 0).ToString("0");
        }
        else
        {
            card_level_bg_.gameObject.SetActive(true);
            card_level_bg_.sprite = IconSprList.inst_.icon_[Const.LevelGradeBG[tbl_hero_.Tier_ - 1]];

            txt_card_level_.text = hero.char_lv_.ToString(); ;
            txt_trophy_.text = hero.trophy_.ToString();
            txt_hp_.text = JsonTableMgr.GetMaxHp(tbl_hero_, hero.health_lv_).ToString("0");
            txt_dmg_.text = JsonTableMgr.GetPrimaryDmage(tbl_hero_, hero.primary_lv_).ToString("0");
            txt_skill_.text = JsonTableMgr.GetSuperDmageForUI(tbl_hero_, hero.super_lv_).ToString("0");
        }
            

        // 기본 공격 범위
        ShotTypeTableData basicShotData = json_tbl.FindShotTypeByShotID(tbl_hero_.Primary_ShotID_);

        // Attack range falls back in order: first a positive table range printed with one decimal
        // (6.5 shows as "6.5"), then a localized text ID from UI_BasicRange_, then blank. The
        // skill range below follows the same rule.
        if(0.0f < basicShotData.ShotRange_)
        {
            txt_att_range_.text = basicShotData.ShotRange_.ToString("0.0");
        }  
        else if(tbl_hero_.UI_BasicRange_ != 0)
        {
            txt_att_range_.text = JsonTableMgr.inst_.get_localize_str(tbl_hero_.UI_BasicRange_);
        }
        else
        {
            txt_att_range_.text = string.Empty;
        }

        // 스킬 공격 범위
        ShotTypeTableData super_shot = json_tbl.FindShotTypeByShotID(tbl_hero_.Super_ShotID_);

        if (0.0f < super_shot.ShotRange_)
        {
            txt_skill_range_.text = super_shot.ShotRange_.ToString("0.0");
        }
        else if (tbl_hero_.UI_SkillRange_ != 0)
        {
            txt_skill_range_.text = JsonTableMgr.inst_.get_localize_str(tbl_hero_.UI_SkillRange_);
        }
        else
        {
            txt_skill_range_.text = string.Empty;
        }

        // 이동 속도
        txt_move_.text = tbl_hero_.Speed_.ToString("0.0");
    }

    public void on_btn_close()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
        open_ui(false);
    }

    /// <summary>
    /// Does nothing for unowned heroes, since the upgrade popup needs the player's hero entry.
    /// </summary>
    public void on_btn_hero_upgrade()
    {
        if (NetDataMgr.Instance.Dic_HeroInfo_.ContainsKey(tbl_hero_.CharacterID_) == false)
            return;

        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
        OutGameMgr_Temp.inst_.ui_character.hero_upgrade_ui.open_ui(true, tbl_hero_.CharacterID_);
    }

    /// <summary>
    /// Returns true when the back key was consumed by closing this panel. Until the base class's
    /// isStart flag is set, the key is left for other handlers.
    /// </summary>
    public override bool CheckBackKey()
    {
        if (isStart == false)
            return false;

        if (this.gameObject.activeSelf == true)
        {
            AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
            open_ui(false);
            return true;
        }

        return false;
    }
}

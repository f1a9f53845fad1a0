/*
 * Shows one stat's upgrade detail inside the hero upgrade screen. It lists the current and next
 * level, the value with its per-level gain, and the gold and stone costs, and enables the upgrade
 * button only when both costs are affordable. PopupHeroUpgrade fills it through open_ui, and
 * close_ui reports back to that parent so it can restore its row markers.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupSkillInfo : CtrUiPan
{
    /// <summary>
    /// Example: value "3000" with gain "200" renders as 3000 followed by a green +200 through Unity
    /// rich text.
    /// </summary>
    private const string STAT_CHANGE_FORMAT = "{0} <Color=#45F400FF>+{1}</Color>";       // 수치 변경 포맷 [ {0}:기존 수치|{1}-해당 레벨당 올라가는 수치 ]
    private const int CUR_LEVEL_FORMAT = 16080012;               // {0}레벨의 효과 포맷
    private const int NEXT_LEVEL_FORMAT = 16080013;               // {0}레벨의 효과 포맷

    [SerializeField] private HeroUpgradeShopGuide popup_shop_guide_ = null;          // 재화 상점 연결
    [SerializeField] private Text txt_lv_ = null;
    [SerializeField] private Text txt_stat_ = null;
    [SerializeField] private GameObject upgrade_able_ = null;

    [SerializeField] private Transform guide_parent_ = null;
    [SerializeField] private Text txt_skill_name_ = null;
    [SerializeField] private Text txt_skill_desc_ = null;
    [SerializeField] private Text txt_cur_lv_ = null;
    [SerializeField] private Text txt_next_lv_ = null;
    [SerializeField] private Text txt_stat_change_ = null;
    [SerializeField] private Text txt_cost_gold_ = null;
    [SerializeField] private Text txt_cost_stone_ = null;
    [SerializeField] private GameObject max_upgrade_ = null;
    [SerializeField] private Button btn_upgrade_ = null;
    [SerializeField] private PopupHeroUpgrade parent_ = null;

    public void open_ui(CharacterTableData _tbl_hero, int _stone_cnt, int _stat_level, string _skill_name, string _skill_desc,
        string _stat_value, string _stat_interval, int _type)
    {
        this.gameObject.SetActive(true);
        txt_lv_.text = _stat_level.ToString();
        txt_stat_.text = _stat_value;
        txt_skill_name_.text = _skill_name;
        txt_skill_desc_.text = _skill_desc;
        txt_cur_lv_.text = string.Format(JsonTableMgr.inst_.get_localize_str(CUR_LEVEL_FORMAT), _stat_level);

        // A null upgrade row for level + 1 means the stat is at its top level. In that case the
        // costs show dashes, the value appears without a gain, the max marker shows and the button
        // is disabled.
        CharacterUpgradeTableData upgrade_tbl = JsonTableMgr.inst_.FindCharacterUpgradeData(_tbl_hero.Tier_, _stat_level + 1);
        if (upgrade_tbl == null)
        {
            txt_stat_change_.text = _stat_value;
            txt_cost_gold_.text = "-";
            txt_cost_stone_.text = "-";
            txt_next_lv_.text = string.Format(JsonTableMgr.inst_.get_localize_str(NEXT_LEVEL_FORMAT), "-");
            max_upgrade_.SetActive(true);
            btn_upgrade_.interactable = false;
            popup_shop_guide_.close_ui();
            upgrade_able_.SetActive(false);
        }
        else
        {
            bool is_need_gold = (NetDataMgr.Instance.MyUserInfo_.gold_ < upgrade_tbl.Upgrade_Gold_) ? true : false;
            bool is_need_stone = (_stone_cnt < upgrade_tbl.Upgrade_HeroStone_) ? true : false;
            Color enable_color = IconSprList.inst_.buy_cost_enable_color_;
            Color disable_color = IconSprList.inst_.buy_cost_disable_color_;
            
            // Each short currency opens the shop guide under guide_parent_ with the stat type,
            // passing 1 for gold or 2 for stone. When both are short, the stone call runs last.
            if(is_need_gold == true || is_need_stone == true)
            {
                if (is_need_gold == true)
                    popup_shop_guide_.open_ui(guide_parent_, _type, 1);

                if (is_need_stone == true)
                    popup_shop_guide_.open_ui(guide_parent_, _type, 2);

                upgrade_able_.SetActive(false);
                btn_upgrade_.interactable = false;
            }
            else
            {
                upgrade_able_.SetActive(true);
                popup_shop_guide_.close_ui();
                btn_upgrade_.interactable = true;
            }
                
            // Colors are set per currency, so only an unaffordable cost takes the disabled color.
            txt_cost_gold_.color = (is_need_gold == false) ? enable_color : disable_color;
            txt_cost_stone_.color = (is_need_stone == false) ? enable_color : disable_color;
            txt_stat_change_.text = string.Format(STAT_CHANGE_FORMAT, _stat_value, _stat_interval);
            txt_cost_gold_.text = upgrade_tbl.Upgrade_Gold_.ToString();
            txt_cost_stone_.text = upgrade_tbl.Upgrade_HeroStone_.ToString();
            txt_next_lv_.text = string.Format(JsonTableMgr.inst_.get_localize_str(NEXT_LEVEL_FORMAT), _stat_level + 1);
            max_upgrade_.SetActive(false);
        }
    }

    /// <summary>
    /// The parent is notified only when this popup was visible, so the blanket close calls in
    /// PopupHeroUpgrade do not restore row markers for popups that were never shown.
    /// </summary>
    public void close_ui()
    {
        if(this.gameObject.activeSelf == true)
        {
            parent_.on_skill_info_close();
        }

        this.gameObject.SetActive(false);
    }

    public bool is_open()
    {
        return this.gameObject.activeSelf;
    }

    /// <summary>
    /// Consumes the back key only while this popup is showing, which lets PopupHeroUpgrade fall
    /// through to the next popup or to itself.
    /// </summary>
    public override bool CheckBackKey()
    {
        if (isStart == false)
            return false;

        if (this.gameObject.activeSelf == true)
        {
            AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
            close_ui();
            return true;
        }

        return false;
    }
}

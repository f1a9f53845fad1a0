/*
 * One card in the battle-mode hero picker. initialize_data takes a hero's info and draws its icon,
 * tier colors, frame, level and localized name. A click passes the stored hero id back to the
 * owning popup.
 */
using UnityEngine;
using UnityEngine.UI;


public class DefaultBattleModeHeroSelectItemData : MonoBehaviour
{
    PopupBattleModeHeroSelect parent_;

    [SerializeField]
    Image icon_;
    [SerializeField]
    Image mask_col_;
    [SerializeField]
    Image mask2_col_;
    [SerializeField]
    Image card_frame_;
    [SerializeField]
    Image level_bg_;
    [SerializeField]
    Text txt_level_;
    [SerializeField]
    Text txt_name_;

    int hero_id_;
    public int hero_id { get => hero_id_; }

    public void initialize_data(PopupBattleModeHeroSelect _parent, NetHeroInfo _hero_info)
    {
        gameObject.SetActive(true);
        parent_ = _parent;

        hero_id_ = _hero_info.char_id_;

        // 캐릭터
        CharacterTableData char_tbl = JsonTableMgr.inst_.FindCharacterByID(hero_id_);
        icon_.sprite = IconSprList.inst_.icon_[char_tbl.IconName_];
        // Tier 1 uses index 0 of each tier-based table: mask color, card frame and level
        // background.
        mask_col_.color = IconSprList.inst_.grade_mask_color_[char_tbl.Tier_ - 1];
        mask2_col_.color = mask_col_.color;
        card_frame_.sprite = IconSprList.inst_.icon_[Const.CardGradeFrame[char_tbl.Tier_ - 1]];
        level_bg_.sprite = IconSprList.inst_.icon_[Const.LevelGradeBG[char_tbl.Tier_ - 1]];

        txt_level_.text = _hero_info.char_lv_.ToString();
        txt_name_.text = JsonTableMgr.inst_.get_localize_str(char_tbl.CharacterName_);
    }

    public void on_hero_selected()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
        // Only the hero id goes back; the popup handles the choice.
        parent_.on_hero_selected(hero_id_);
    }
}

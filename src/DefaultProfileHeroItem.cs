/*
 * Fills a profile hero slot from a NetHeroInfo by looking up its character table entry, then sets
 * the frame, mask colors, icon, level and localized name.
 */
using UnityEngine;
using UnityEngine.UI;

public class DefaultProfileHeroItem : MonoBehaviour
{
    [SerializeField] private Image grade_frame_;
    [SerializeField] private Image mask_color_;
    [SerializeField] private Image mask2_color_;
    [SerializeField] private Image hero_icon_;
    [SerializeField] private Image level_bg_;
    [SerializeField] private Text txt_level_;
    [SerializeField] private Text txt_name_;

    public void set_data(NetHeroInfo _net_hero)
    {
        gameObject.SetActive(true);
        CharacterTableData _cha_tb = JsonTableMgr.inst_.FindCharacterByID(_net_hero.char_id_);
        // Tier_ is 1-based, so tier 1 reads element 0 of each grade array. A tier of 0, or one
        // beyond an array's length, throws.
        grade_frame_.sprite = IconSprList.inst_.icon_[Const.CardGradeFrame[_cha_tb.Tier_ - 1]];
        mask_color_.color = IconSprList.inst_.grade_mask_color_[_cha_tb.Tier_ - 1];
        mask2_color_.color = mask_color_.color;
        hero_icon_.sprite = IconSprList.inst_.icon_[_cha_tb.IconName_];
        level_bg_.sprite = IconSprList.inst_.icon_[Const.LevelGradeBG[_cha_tb.Tier_ -1]];

        txt_level_.text = _net_hero.char_lv_.ToString();
        txt_name_.text = JsonTableMgr.inst_.get_localize_str(_cha_tb.CharacterName_, SystemLanguage.Unknown);
    }
}

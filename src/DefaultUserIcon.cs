/*
 * Shows one hero as a selectable icon in a UserIconSelectList: set_data fills the frame, mask
 * colours and portrait from the hero's table entry, and a click reports the hero id to the parent
 * list and marks this icon selected.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class DefaultUserIcon : MonoBehaviour
{
    [SerializeField] private Image card_frame_;
    [SerializeField] private Image mask_color_;
    [SerializeField] private Image mask2_color_;
    [SerializeField] private Image icon_img_;
    [SerializeField] private GameObject selected_;
    [SerializeField] private Button btn_;
    private int hero_id_;
    private UserIconSelectList parent_;

    public void set_data(UserIconSelectList _parent, int _hero_id, bool _is_selected)
    {
        this.gameObject.SetActive(true);

         parent_ = _parent;
         hero_id_ = _hero_id;
        CharacterTableData t_char = JsonTableMgr.inst_.FindCharacterByID(_hero_id);
        // Tier_ is 1-based while the frame and colour tables are 0-based, so a tier 1 hero uses
        // entry 0 of each.
        this.card_frame_.sprite = IconSprList.inst_.icon_[Const.CardGradeFrame[t_char.Tier_ - 1]];
        this.mask_color_.color = IconSprList.inst_.grade_mask_color_[t_char.Tier_ - 1];
        this.mask2_color_.color = this.mask_color_.color;
        this.icon_img_.sprite = IconSprList.inst_.icon_[t_char.IconName_];

        set_selected(_is_selected);
    }

    public void set_selected(bool _selected = false)
    {
        selected_.SetActive(_selected);
        // A selected icon can't be clicked again, so picking the current hero a second time sends
        // no repeat notification.
        btn_.interactable = !_selected;
    }

    public void on_btn_icon_select()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

        parent_.on_icon_select_changed(hero_id_);

        set_selected(true);
    }

    public int hero_id { get { return hero_id_; } }

    public bool is_selected { get { return selected_.activeSelf; } }
}

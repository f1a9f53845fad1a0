/*
 * Shows one hero card in the character list. initialize fills the card from table data in a
 * not-owned state: level, gauge and upgrade button are hidden, and the coming-soon marker shows
 * when ViewType_ is 2. update_hero_info then switches the card to owned, shows the level and
 * either upgrade progress or the max-level marker. A tap on the icon passes the character ID to
 * the parent UICharacter. initialize must run first, because the other methods read tbl_hero_ and
 * parent_.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class DefaultHeroItem : MonoBehaviour
{
	private UICharacter parent_;
	[SerializeField]
	private Image img_hero_icon_;
	[SerializeField]
	private Image img_card_grade_;
	[SerializeField]
	private Image mask_img_;
	[SerializeField]
	private Image img_level_bg_;
	[SerializeField]
	private Text txt_name_;
	[SerializeField]
	private Text txt_level_;
	[SerializeField]
	private GameObject level_up_btn_;
	[SerializeField]
	private GameObject max_level_;
	[SerializeField]
	private GameObject not_own_disabled_;
	[SerializeField]
	private GameObject not_found_;
	[SerializeField]
	private GameObject coming_soon_;
	[SerializeField]
	private Slider exp_gage_;
	[SerializeField]
	private Text txt_exp_;

	CharacterTableData tbl_hero_;

	/// <summary>
	/// True only if the last update_hero_info found enough hero stone and enough gold for the next
	/// upgrade.
	/// </summary>
	public bool is_upgrade_enabled { get { return level_up_btn_.activeSelf; } }

	public void on_btn_hero_icon()
	{
		// View type 2 is the coming-soon card, so the tap is ignored and no sound plays.
		if (2 == tbl_hero_.ViewType_)
		{
			return;
		}

		AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
		parent_.on_hero_selected(tbl_hero_.CharacterID_);
	}

	public void initialize(UICharacter _parent, CharacterTableData _tbl_hero)
	{
	    gameObject.SetActive(true);
		parent_ = _parent;
	    tbl_hero_ = _tbl_hero;

	    img_hero_icon_.sprite = IconSprList.inst_.icon_[_tbl_hero.IconName_];
		// Tier_ counts from 1, so tier 1 reads index 0 of these arrays and of grade_mask_color_; a
		// Tier_ of 0 would index out of range.
		img_level_bg_.sprite = IconSprList.inst_.icon_[Const.LevelGradeBG[_tbl_hero.Tier_ - 1]];
	    mask_img_.color = IconSprList.inst_.grade_mask_color_[_tbl_hero.Tier_ - 1];
	    txt_name_.text = JsonTableMgr.inst_.get_localize_str(_tbl_hero.CharacterName_, SystemLanguage.Unknown);
	    img_card_grade_.sprite = IconSprList.inst_.icon_[Const.CardGradeFrame[_tbl_hero.Tier_ - 1]];

	    // Every card starts as not owned; update_hero_info clears these overlays for owned heroes.
	    not_own_disabled_.SetActive(true);
	    not_found_.SetActive(true);
	    coming_soon_.SetActive(2 == _tbl_hero.ViewType_);

		img_level_bg_.gameObject.SetActive(false);
		txt_level_.gameObject.SetActive(false);
		exp_gage_.gameObject.SetActive(false);
		level_up_btn_.SetActive(false);
	}

	public void update_hero_info(NetHeroInfo _hero_info)
	{
		var low_lv = NetDataMgr.Instance.GetLowestHeroLevel(_hero_info);
		// The next upgrade row is found by tier and the lowest hero level plus one; null means no
		// further upgrade and is shown as max level.
		var next_tbl = JsonTableMgr.inst_.FindCharacterUpgradeData(tbl_hero_.Tier_, low_lv + 1);

		not_own_disabled_.SetActive(false);
		not_found_.SetActive(false);
		img_level_bg_.gameObject.SetActive(true);
		txt_level_.gameObject.SetActive(true);
		txt_level_.text = _hero_info.char_lv_.ToString();

		if (null != next_tbl)
		{
			AppUtil.SetSliderValue(exp_gage_, _hero_info.stone_, next_tbl.Upgrade_HeroStone_);
			// The checks include equality, so 10 stones against a cost of 10 counts as enough.
			var is_enough_hero_stone = (_hero_info.stone_ < next_tbl.Upgrade_HeroStone_ ? false : true);
			var is_enough_gold = (NetDataMgr.Instance.MyUserInfo_.gold_ < next_tbl.Upgrade_Gold_ ? false : true);
			var is_enabled_up = (is_enough_hero_stone && is_enough_gold ? true : false);

			level_up_btn_.SetActive(is_enabled_up);
			txt_exp_.text = string.Format("{0}/{1}", _hero_info.stone_, next_tbl.Upgrade_HeroStone_);

			max_level_.SetActive(false);
			// The gauge and the upgrade button take the same spot: the gauge shows only while the
			// button is hidden.
			exp_gage_.gameObject.SetActive(false == level_up_btn_.activeSelf);
		}
		else
		{
			level_up_btn_.SetActive(false);
			max_level_.SetActive(true);
			exp_gage_.gameObject.SetActive(false);
		}
	}
}

/*
 * Fills one league card with its icon, localized name and first reward chest icon, and toggles the
 * conquered overlay. For the player's own league it also shows the record group with the
 * representative hero icon. Three properties expose the record transform, the conquered image and
 * the record background to other code.
 */
using UnityEngine;
using UnityEngine.UI;

public class DefaultLeagueGradeCard : MonoBehaviour
{
	[SerializeField]
	private GameObject arrow_icon_;
	[SerializeField]
	private GameObject my_record_group_;
	[SerializeField]
	private GameObject my_record_bg_;
	[SerializeField]
	private GameObject conqured_;

	[SerializeField]
	private Image league_icon_;
	[SerializeField]
	private Image chest_icon_;
	[SerializeField]
	private Image my_hero_icon_;
	[SerializeField]
	private Text league_name_;

	[HideInInspector]
	public bool is_my_league_ = false;

	public void set_data(LeagueTableData _tbl_league, bool _is_conqured, bool _is_my_league)
	{
		this.gameObject.SetActive(true);

		arrow_icon_.SetActive(true);
		conqured_.SetActive(_is_conqured);
		// Resets the fill to full so a value set earlier through conquered_img does not carry over
		// when the card is refilled.
		conquered_img.fillAmount = 1.0f;

		// 리그 아이콘
		league_icon_.sprite = IconSprList.inst_.icon_[_tbl_league.LeagueIcon_];

		// 리그 이름
		league_name_.text = JsonTableMgr.inst_.get_localize_str(_tbl_league.LeagueName_, SystemLanguage.Unknown);

		// 보상 상자 아이콘
		var tbl_rewards = JsonTableMgr.inst_.FindLeagueRewardsByID(_tbl_league.LeagueID_);
		// Only the first reward sets the chest icon; with none the previous sprite stays.
		if (null != tbl_rewards && tbl_rewards.Count > 0)
		{
			var tbl_chest = JsonTableMgr.inst_.FindChestByID(tbl_rewards[0].RewardChestID_);
			// Grade minus one indexes ChestGradeIcons, e.g. grade 2 reads element 1.
			chest_icon_.sprite = IconSprList.inst_.icon_[Const.ChestGradeIcons[tbl_chest.ChestGrade_ - 1]];
		}

		// 나인가?
		is_my_league_ = _is_my_league;
		my_record_bg_.SetActive(_is_my_league);
		my_record_group_.SetActive(_is_my_league);
		// Reset to the card origin each call, so a position set earlier through my_record_trans
		// does not remain.
		my_record_group_.transform.localPosition = Vector3.zero;
		if (_is_my_league)
		{
			var tbl_hero = JsonTableMgr.inst_.FindCharacterByID(NetDataMgr.Instance.MyUserInfo_.rep_hero_);
			my_hero_icon_.sprite = IconSprList.inst_.icon_[tbl_hero.IconName_];
		}
	}

	public void hide_arrow()
	{
		arrow_icon_.SetActive(false);
	}

	public Transform my_record_trans { get { return my_record_group_.transform; } }
	/// <summary>
	/// Fetches the Image component on each access.
	/// </summary>
	public Image conquered_img { get { return conqured_.GetComponent<Image>(); } }
	public GameObject my_record_bg { get { return my_record_bg_; } }
}

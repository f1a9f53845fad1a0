/*
 * Fills one ranking row: the frame and trophy background depend on whether it is the player's row,
 * top ranks get a medal, and the hero icon, rank, nickname and score are shown. It stores the
 * row's gsn in a public field and always clears the clan text.
 */
using UnityEngine;
using UnityEngine.UI;

public class DefaultLeagueItemData : MonoBehaviour
{
	[SerializeField]
	private Sprite my_frame_sprite_;
	[SerializeField]
	private Sprite other_frame_sprite_;
	[SerializeField]
	private Image league_frame_;
	[SerializeField]
	private Image trophy_bg_color_;
	[SerializeField]
	private Image rank_medal_bg_;

	[SerializeField]
	private Image rep_hero_icon_;

	[SerializeField]
	private Text txt_rank_;
	[SerializeField]
	private Text txt_nick_;
	[SerializeField]
	private Text txt_clan_;
	[SerializeField]
	private Text txt_trophy_cnt_;

	[SerializeField]
	private Color trophy_my_bg_color_ = Color.white;
	[SerializeField]
	private Color trophy_other_bg_color_ = Color.white;

	[HideInInspector]
	public string gsn_ = string.Empty;

	public void set_league_data(int _hero_id, string _gsn, string _nick, int _ranking, int _socre, bool is_my_rank)
	{
		this.gameObject.SetActive(true);
		gsn_ = _gsn;

		if (is_my_rank)
		{
			league_frame_.sprite = my_frame_sprite_;
			trophy_bg_color_.color = trophy_my_bg_color_;
		}
		else
		{
			league_frame_.sprite = other_frame_sprite_;
			trophy_bg_color_.color = trophy_other_bg_color_;
		}

		// 메달
		if (_ranking <= Const.IconMedalNames.Length)
		{
			rank_medal_bg_.gameObject.SetActive(true);
			rank_medal_bg_.sprite = IconSprList.inst_.icon_[Const.IconMedalNames[_ranking - 1]];
		}
		else
		{
			rank_medal_bg_.gameObject.SetActive(false);
		}

		// 대표 영웅
		var tbl_char = JsonTableMgr.inst_.FindCharacterByID(_hero_id);
		// An unknown hero ID falls back to a fixed icon name.
		if (tbl_char != null)
			rep_hero_icon_.sprite = IconSprList.inst_.icon_[tbl_char.IconName_];
		else
			rep_hero_icon_.sprite = IconSprList.inst_.icon_["1_magicgirl"];	// 원활한 데모 시연을 위해 튀지 않도록 처리.

		txt_rank_.text = _ranking.ToString();
		txt_nick_.text = _nick;
		txt_clan_.text = string.Empty;
		txt_trophy_cnt_.text = _socre.ToString();
	}
}

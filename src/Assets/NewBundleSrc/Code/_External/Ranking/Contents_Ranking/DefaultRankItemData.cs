/*
 * One row of a ranking list. The JSON overload parses the row's string fields, marks the row as
 * the user's own when its gsn matches MyGsn_, and passes everything to the typed overload. The
 * typed overload activates the row, picks the own or other frame and colour, shows a medal for top
 * ranks, sets the hero icon with a fallback, and fills the texts. int.Parse throws if rank, icon
 * or score is not numeric.
 */
using UnityEngine;
using UnityEngine.UI;

public class DefaultRankItemData : MonoBehaviour
{
    [SerializeField] Sprite my_frame_sprite_;
    [SerializeField] Sprite other_frame_sprite_;
    [SerializeField] Image rank_frame_;
    [SerializeField] Image trophy_bg_color_;
    [SerializeField] Color trophy_my_bg_color_ = Color.white;
    [SerializeField] Color trophy_other_bg_color_ = Color.white;
    [SerializeField] Image rank_medal_bg_;
    [SerializeField] Image rep_hero_icon_;
    [SerializeField] Text txt_rank_;
    [SerializeField] Text txt_nick_;
    [SerializeField] Text txt_clan_;
    [SerializeField] Text txt_trophy_cnt_;

    public void set_rank_data(JSONObject _json_rank)
    {
        int rank = int.Parse(_json_rank["rank"].str);
        string gsn = _json_rank["gsn"].str;
        int hero_id = int.Parse(_json_rank["icon"].str);
        string nick = _json_rank["nickname"].str;
        int score = int.Parse(_json_rank["score"].str);
        // Only the gsn decides the own-row styling in list entries.
        bool is_my_rank = (NetDataMgr.Instance.MyGsn_ == gsn);
        set_rank_data(hero_id, nick, rank, score, is_my_rank);
    }

    public void set_rank_data(int _hero_id, string _nick, int _ranking, int _socre, bool is_my_rank = true)
    {
        // Rows are cloned from a hidden template, so each one must activate itself.
        gameObject.SetActive(true);

        if (is_my_rank)
        {
            rank_frame_.sprite = my_frame_sprite_;
            trophy_bg_color_.color = trophy_my_bg_color_;
        }
        else
        {
            rank_frame_.sprite = other_frame_sprite_;
            trophy_bg_color_.color = trophy_other_bg_color_;
        }

        // A medal shows only for ranks 1 through the number of medal names. With three names, rank
        // 2 uses index 1, while rank 0 or rank 4 hides the medal.
        if (_ranking > 0 && _ranking <= Const.IconMedalNames.Length)
        {
            rank_medal_bg_.gameObject.SetActive(true);
            rank_medal_bg_.sprite = IconSprList.inst_.icon_[Const.IconMedalNames[_ranking - 1]];
        }
        else
        {
            rank_medal_bg_.gameObject.SetActive(false);
        }
        CharacterTableData character_data = JsonTableMgr.inst_.FindCharacterByID(_hero_id);
        if (null != character_data)
        {
            rep_hero_icon_.sprite = IconSprList.inst_.icon_[character_data.IconName_];
        }
        else
        {
            // A hero id missing from the table falls back to one fixed icon key.
            rep_hero_icon_.sprite = IconSprList.inst_.icon_["1_magicgirl"];
        }

        txt_rank_.text = _ranking.ToString();
        txt_nick_.text = _nick;
        // The clan text is always blanked.
        txt_clan_.text = string.Empty;
        txt_trophy_cnt_.text = _socre.ToString();
    }
}

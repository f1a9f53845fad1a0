/*
 * Fills the profile panel from NetDataMgr's current user record and the JsonTableMgr tables:
 * nickname, id, level progress, trophy counts, representative hero icon, league icon, owned-hero
 * count and a list of owned-hero items. refresh_profile_info does all of this in one pass and ends
 * by rebuilding the hero list from a hidden template. The representative icon can change in two
 * ways: a full refresh, or UserIconSelectList calling on_select_rep_hero after the server accepts
 * a new choice. The back key is offered to the two child popups, and this window is never closed
 * by it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ProfileWindow : CtrUiPan
{
    [SerializeField] PopupNickNameChange popup_nick_change_;
    [SerializeField] UserIconSelectList user_icon_list_;
    [SerializeField] DefaultProfileHeroItem default_hero_item_;
    [SerializeField] Transform contents_parent_;
    [SerializeField] Text txt_nick_;
    [SerializeField] Text txt_user_gsn_;
    [SerializeField] Text txt_clan_name_;
    [SerializeField] Text txt_level_;
    [SerializeField] Text txt_exp_;
    [SerializeField] Text txt_trophy_cnt_;
    [SerializeField] Text txt_max_trophy_;
    [SerializeField] Text txt_win_cnt_;
    [SerializeField] Text txt_hero_own_cnt_;
    [SerializeField] Image rep_hero_icon_;
    [SerializeField] Image league_icon_;
    [SerializeField] Slider level_gage_;

    List<DefaultProfileHeroItem> cached_hero_list_;

    void Awake()
    {
        // The template stays in the hierarchy only so it can be cloned. Hiding it keeps it out of
        // the visible list, and clones made from it start inactive too.
        default_hero_item_.gameObject.SetActive(false);
    }

    public void refresh_profile_info()
    {
        NetUserInfo my_info = NetDataMgr.Instance.MyUserInfo_;
        txt_nick_.text = my_info.nick_name_;
        // The clan field is always blanked here. No clan data is read.
        txt_clan_name_.text = string.Empty;
        txt_user_gsn_.text = NetDataMgr.Instance.MyGsn_;
        
        // 레벨 정보
        int necessary_exp = JsonTableMgr.inst_.user_level_.GetNecessaryExp(my_info.level_);
        // The level display shows only progress inside the current level. For example, at level 3,
        // if GetAccumulateExp(2) returns 300 and total_exp_ is 350 while GetNecessaryExp(3)
        // returns 200, the text reads "50/200" and the slider gets 50 of 200.
        int acc_exp = JsonTableMgr.inst_.user_level_.GetAccumulateExp(my_info.level_ - 1); // level에 누적된 경험치
        int current_exp = (my_info.total_exp_ - acc_exp); // 이번 레벨에 얻은 경험치
        txt_level_.text = my_info.level_.ToString();
        txt_exp_.text = string.Format("{0}/{1}", current_exp, necessary_exp);
        AppUtil.SetSliderValue(level_gage_, current_exp, necessary_exp);

        // 트로피 정보
        txt_trophy_cnt_.text = my_info.trophy_sum_.ToString();
        txt_max_trophy_.text = my_info.trophy_max_.ToString();
        txt_win_cnt_.text = my_info.total_win_cnt_.ToString();

        // 대표 영웅
        NetHeroInfo net_hero_info = NetDataMgr.Instance.Dic_HeroInfo_[my_info.rep_hero_];
        CharacterTableData hero_data = null;
        // If the entry is null, hero_data stays null and the icon keeps whatever sprite it already
        // had.
        if (null != net_hero_info)
        {
            hero_data = JsonTableMgr.inst_.FindCharacterByID(net_hero_info.char_id_);
        }
        if (null != hero_data)
        {
            rep_hero_icon_.sprite = IconSprList.inst_.icon_[hero_data.IconName_];
        }

        // 리그 정보
        LeagueTableData league_data = JsonTableMgr.inst_.FindLeagueByID(my_info.league_id_);
        // The league icon is looked up by the table's LeagueIcon_ name with no fallback.
        league_icon_.sprite = IconSprList.inst_.icon_[league_data.LeagueIcon_];

        // 소유 영웅 정보
        txt_hero_own_cnt_.text = string.Format("{0}/{1}",
                NetDataMgr.Instance.GetOwnedHeroCount(), JsonTableMgr.GetActiveCharacterTotalCount());

        // The hero list is rebuilt on every refresh, so it always matches the current
        // Dic_HeroInfo_.
        re_create_hero_list();
    }

    // UI Nav.
    public void open_ui(bool _open)
    {
        // Opening closes both child popups, so neither is left showing from an earlier visit.
        this.gameObject.SetActive(_open);
        if (_open)
        {
            AppUtil.AppLog("Click_TopHUD_Profile");
            // 팝업
            user_icon_list_.open_ui(false);
            popup_nick_change_.open_ui(false);
        }
    }

    public void on_btn_user_rep_hero_change()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
        // Passing this lets the icon list call back into on_select_rep_hero once the server
        // confirms.
        user_icon_list_.open_ui(true, this);
    }

    /// <summary>
    /// Called by UserIconSelectList after a successful server update. It closes the list and swaps
    /// only the icon; the other fields wait for the next refresh_profile_info.
    /// </summary>
    public void on_select_rep_hero(int _hero_index)
    {
        user_icon_list_.open_ui(false);
        NetHeroInfo my_hero_info = NetDataMgr.Instance.Dic_HeroInfo_[_hero_index];
        CharacterTableData my_hero_data = JsonTableMgr.inst_.FindCharacterByID(my_hero_info.char_id_);
        rep_hero_icon_.sprite = IconSprList.inst_.icon_[my_hero_data.IconName_];
    }

    public void on_change_nick_name()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
        popup_nick_change_.open_ui(true);
    }

    public void on_close()
    {
        this.open_ui(false);
    }

    public override void InitView()
    {
        base.InitView();
    }

    public override bool CheckBackKey()
    {
        // Returns false until the base class has set isStart.
        if (false == isStart)
        {
            return false;
        }

        // 팝업
        if (true == popup_nick_change_.CheckBackKey())
        {
            return true;
        }
        if (true == user_icon_list_.CheckBackKey())
        {
            return true;
        }

        // Returning false leaves the back key for the parent UIProfile, which closes the whole
        // panel.
        return false;
    }

    private void re_create_hero_list()
    {
        // The first call only allocates the list. Later calls destroy the clones from the previous
        // build before cloning again.
        if (null != cached_hero_list_)
        {
            foreach (var elem in cached_hero_list_)
            {
                GameObject.Destroy(elem.gameObject);
            }
            cached_hero_list_.Clear();
        }
        else
        {
            cached_hero_list_ = new List<DefaultProfileHeroItem>();
        }

        // Rows follow the order returned by CharacterSorter, one item per owned hero.
        List<NetHeroInfo> sorted_hero_list = CharacterSorter.get_sorted_own_hero_list(NetDataMgr.Instance.Dic_HeroInfo_);
        foreach (var hero_info in sorted_hero_list)
        {
            DefaultProfileHeroItem hero_item = GameObject.Instantiate(default_hero_item_, contents_parent_);
            hero_item.set_data(hero_info);
            cached_hero_list_.Add(hero_item);
        }
    }
}

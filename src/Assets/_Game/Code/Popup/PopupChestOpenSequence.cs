/*
 * Runs the chest-opening popup. One of three setup methods clears the card list, fills it from a
 * server JSON reward payload, picks the closed and open box sprites, and restarts the chest
 * animation. Taps and the back key then advance one card at a time through next_sequence_step.
 * That step waits for is_chest_start_complete_, which on_chest_start_complete sets. After the
 * first card it also waits for is_chest_open_complete_, which on_chest_open_complete sets. Once
 * every card has been shown, the next tap or back key passes the box sprite name, the card list
 * and the 2x flag to the out-game manager.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PopupChestOpenSequence : CtrUiPan
{
    /// <summary>
    /// One reward card. For character cards the constructor has side effects: it stores the hero's
    /// stone count through NetDataMgr, whose return value becomes is_new_, then reads the hero
    /// info, and for a new hero rebuilds the character list UI.
    /// </summary>
    public class CardData
    {
        public NetHeroInfo hero_info_ = null;
        public CharacterTableData tbl_hero_ = null;

        public eShopCategory category_;

        public int char_id_;
        public long seq_id_;
        public long count_;
        public long remain_cnt_;

        public bool is_new_;

        public CardData(eShopCategory _category, int _item_id, int _count, long _remain_cnt, long _seq_id)
        {
            category_ = _category;
            char_id_ = _item_id;
            count_ = _count;
            remain_cnt_ = _remain_cnt;
            seq_id_ = _seq_id;

            if (category_ == eShopCategory.kCharacter)
            {
                tbl_hero_ = JsonTableMgr.inst_.FindCharacterByID(char_id_);

                // remain_cnt_ is narrowed to int here, though the field itself is a long.
                is_new_ = NetDataMgr.set_hero_stone(char_id_, (int)remain_cnt_);
                hero_info_ = NetDataMgr.Instance.Dic_HeroInfo_[char_id_];

                if (is_new_ == true)
                {
                    OutGameMgr_Temp.inst_.ui_character.init_hero_list();
                }
            }
        }
    }

    /// <summary>
    /// Minimum gap in seconds between accepted next-card taps, measured with
    /// Time.realtimeSinceStartup.
    /// </summary>
    const float NEXT_TAB_COOL_TIME = 0.3f;

    [SerializeField]
    GameObject  reward_info_group_;
    [SerializeField]
    Text        txt_card_cnt_;
    [SerializeField]
    GameObject  card_desc_group_;
    [SerializeField]
    Image       box_icon_;
    [SerializeField]
    Image       box_open_icon_;
    [SerializeField]
    Image       hero_grade_frame_;
    [SerializeField]
    Image       mask_color_;
    [SerializeField]
    Image       mask2_color_;
    [SerializeField]
    Image       hero_icon_;
    [SerializeField]
    Text        txt_get_cnt_;
    [SerializeField]
    Text        txt_hero_name_;
    [SerializeField]
    Text        txt_grade_;
    [SerializeField]
    Text        txt_stone_cnt_;
    [SerializeField]
    GameObject  level_up_marker_;
    [SerializeField]
    GameObject  new_get_marker_;
    [SerializeField]
    GameObject  effect_epic_card_;
    [SerializeField]
    GameObject  effect_legend_card_;
    [SerializeField]
    Animator    chest_ani_;
    [SerializeField]
    Animator    card_ani_;

    /// <summary>
    /// Filled in a fixed order: the gold card if any, then the jewel card if any, then character
    /// cards in payload order.
    /// </summary>
    List<CardData> card_list_;

    /// <summary>
    /// Index of the next card to show. After a card is shown it points one past it, so
    /// card_seq_num_ - 1 is the card on screen.
    /// </summary>
    int             card_seq_num_;
    bool            enabled_2x_;
    bool            is_chest_open_complete_;
    bool            is_chest_start_complete_;
    
    float           cool_time_;

    /// <summary>
    /// The popup stays hidden until open_ui(true) is called.
    /// </summary>
    void Awake()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Showing hides the contents HUD, stops the BGM and plays the drop sound. Hiding restores the
    /// HUD and the BGM.
    /// </summary>
    public void open_ui(bool _open)
    {
        gameObject.SetActive(_open);

        if (_open)
        {
            OutGameMgr_Temp.inst_.set_show_contents_hud(false);

            AudioMgr.Instance.StopBGM();
            AudioMgr.Instance.PlaySFX(UISoundList.inst_.chest_drop_);
        }
        else
        {
            OutGameMgr_Temp.inst_.set_show_contents_hud(true);

            AudioMgr.Instance.PlayBGM(UISoundList.inst_.bgm_);
        }
    }

    /// <summary>
    /// Shop purchases never enable 2x. The closed sprite key is the table's ProductImage_, and the
    /// open key appends "_open", so "box_a" becomes "box_a_open".
    /// </summary>
    public void set_shop_mode(int _shop_id, JSONObject _data)
    {
        if (card_list_ == null)
        {
            card_list_ = new List<CardData>();
        }
        else
        {
            card_list_.Clear();
        }

        collect_card_data(false, _data);

        ShopTableData _table = JsonTableMgr.inst_.FindShopDataByID(_shop_id);

        box_icon_.sprite = IconSprList.inst_.icon_[_table.ProductImage_];

        string open_path = string.Format("{0}_open", _table.ProductImage_);
        box_open_icon_.sprite = IconSprList.inst_.icon_[open_path];

        start_sequence();
    }

    /// <summary>
    /// Chest with 2x enabled, so per-reward sequence ids are read from the payload. ChestGrade_ is
    /// 1-based: grade 1 selects ChestGradeIcons[0].
    /// </summary>
    public void set_2x_enable_chest_mode(int _chest_id, JSONObject _data)
    {
        if (card_list_ == null)
        {
            card_list_ = new List<CardData>();
        }
        else
        {
            card_list_.Clear();
        }

        collect_card_data(true, _data);

        ChestTableData _table = JsonTableMgr.inst_.FindChestByID(_chest_id);

        box_icon_.sprite = IconSprList.inst_.icon_[Const.ChestGradeIcons[_table.ChestGrade_ - 1]];

        string open_path = string.Format("{0}_open", Const.ChestGradeIcons[_table.ChestGrade_ - 1]);
        box_open_icon_.sprite = IconSprList.inst_.icon_[open_path];

        start_sequence();
    }

    /// <summary>
    /// Same as the 2x-enabled setup, except the 2x flag is false and every sequence id is 0.
    /// </summary>
    public void set_2x_disable_chest_mode(int _chest_id, JSONObject _data)
    {
        if (card_list_ == null)
        {
            card_list_ = new List<CardData>();
        }
        else
        {
            card_list_.Clear();
        }

        collect_card_data(false, _data);

        ChestTableData _table = JsonTableMgr.inst_.FindChestByID(_chest_id);

        box_icon_.sprite = IconSprList.inst_.icon_[Const.ChestGradeIcons[_table.ChestGrade_ - 1]];

        string open_path = string.Format("{0}_open", Const.ChestGradeIcons[_table.ChestGrade_ - 1]);
        box_open_icon_.sprite = IconSprList.inst_.icon_[open_path];

        start_sequence();
    }

    public void on_card_ani_complete()
    {
        reward_info_group_.SetActive(true);
        card_desc_group_.SetActive(true);
    }

    /// <summary>
    /// Reveals the card chosen by the first step (index card_seq_num_ - 1) once the chest has
    /// opened. It sets the flag that lets later taps proceed.
    /// </summary>
    public void on_chest_open_complete()
    {
        if(card_list_.Count <= card_seq_num_ - 1)
        {
            return;
        }

        card_ani_.Play("run");
        is_chest_open_complete_ = true;

        CardData _card = card_list_[card_seq_num_ - 1];
        
        if(_card.is_new_)
        {
            AudioMgr.Instance.PlaySFX(UISoundList.inst_.chest_new_card_);
        }
        else
        {
            AudioMgr.Instance.PlaySFX(UISoundList.inst_.chest_click_);
        }

        // Matches the remaining count set for the first card: with 5 cards it shows 4.
        txt_card_cnt_.text = (card_list_.Count - 1).ToString();
    }

    public void on_chest_start_complete()
    { 
        is_chest_start_complete_ = true;
    }

    public void on_tab_next_click()
    {
        float now_time = Time.realtimeSinceStartup;
        // A tap inside the cooldown is dropped. A tap that next_sequence_step then ignores still
        // starts a new cooldown.
        if (now_time > cool_time_)
        {
            cool_time_ = now_time + NEXT_TAB_COOL_TIME;

            // card_seq_num_ equals Count once every card has been shown, so this tap finishes the
            // sequence.
            if (card_list_.Count <= card_seq_num_)
            {
                OutGameMgr_Temp.inst_.on_chest_open_sequence_complete(box_icon_.sprite.name, card_list_, enabled_2x_);
            }
            else
            {
                next_sequence_step();
            }
        }
    }

    /// <summary>
    /// Before the base class's isStart is set the key is not consumed. While visible it acts like a
    /// tap without the cooldown and always consumes the key.
    /// </summary>
    public override bool CheckBackKey()
    {
        if (isStart == false)
        {
            return false;
        }

        if (gameObject.activeSelf)
        {
            if (card_list_.Count <= card_seq_num_)
            {
                OutGameMgr_Temp.inst_.on_chest_open_sequence_complete(box_icon_.sprite.name, card_list_, enabled_2x_);
            }
            else
            {
                next_sequence_step();
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Resets the index and both flags, so taps are ignored until on_chest_start_complete runs. The
    /// counter shows the full card count.
    /// </summary>
    private void start_sequence()
    {
        chest_ani_.Play("start", 0, 0f);
        card_seq_num_ = 0;
        is_chest_start_complete_ = false;
        is_chest_open_complete_ = false;

        txt_card_cnt_.text = card_list_.Count.ToString();
        reward_info_group_.SetActive(false);
    }

    /// <summary>
    /// Returning before the increment means a blocked tap does not use up a card.
    /// </summary>
    private void next_sequence_step()
    {
        if (card_list_.Count <= card_seq_num_ || false == is_chest_start_complete_)
        {
            return;
        }

        reward_info_group_.SetActive(false);

        CardData _card = card_list_[card_seq_num_];

        // For the first card only chest_touch plays here. Its card animation and sound come from
        // on_chest_open_complete.
        if (card_seq_num_ == 0)
        {
            chest_ani_.Play("chest_touch", 0, 0f);
            AudioMgr.Instance.PlaySFX(UISoundList.inst_.chest_open_);
        }
        else
        {
            if (is_chest_open_complete_ == false)
            {
                return;
            }

            chest_ani_.Play("open_touch", 0, 0f);
            card_ani_.Play("run");

            if (_card.is_new_)
            {
                AudioMgr.Instance.PlaySFX(UISoundList.inst_.chest_new_card_);
            }
            else
            {
                AudioMgr.Instance.PlaySFX(UISoundList.inst_.chest_click_);
            }
        }

        // Cards still hidden after this one: with 3 cards, index 0 shows 2 and index 2 shows 0.
        txt_card_cnt_.text = (card_list_.Count - card_seq_num_ - 1).ToString();

        if (_card.category_ == eShopCategory.kCharacter)
        {
            set_hero_ui_data(_card);
        }
        else
        {
            set_cost_ui_data(_card);
        }

        // Incremented only after the UI is filled, which keeps card_seq_num_ - 1 pointing at the
        // displayed card.
        card_seq_num_++;
    }

    /// <summary>
    /// Tier_ is 1-based. Tier 1 uses index 0 in the frame, mask-colour, grade-text and grade-colour
    /// arrays, and maps to eCardGrade value 0.
    /// </summary>
    private void set_hero_ui_data(CardData _card)
    {
        hero_grade_frame_.sprite = IconSprList.inst_.icon_[Const.CardGradeFrame[_card.tbl_hero_.Tier_ - 1]];
        mask_color_.color = IconSprList.inst_.grade_mask_color_[_card.tbl_hero_.Tier_ - 1];
        mask2_color_.color = mask_color_.color;

        hero_icon_.sprite = IconSprList.inst_.icon_[_card.tbl_hero_.IconName_];

        txt_get_cnt_.text = _card.count_.ToString();
        txt_hero_name_.text = JsonTableMgr.inst_.get_localize_str(_card.tbl_hero_.CharacterName_);
        txt_grade_.text = JsonTableMgr.inst_.get_localize_str(Const.GradTextIds[_card.tbl_hero_.Tier_ - 1]);
        
        txt_grade_.color = IconSprList.inst_.grade_question_mark_[_card.tbl_hero_.Tier_ - 1];
        txt_grade_.gameObject.SetActive(true);

        txt_stone_cnt_.text = _card.remain_cnt_.ToString();
        
        show_card_effect_by_grade((eCardGrade)(_card.tbl_hero_.Tier_ - 1));

        if (_card.is_new_ == true)
        {
            new_get_marker_.SetActive(true);
            level_up_marker_.SetActive(false);
        }
        else
        {
            new_get_marker_.SetActive(false);

            // Looks up the upgrade row for the level after the hero's lowest level.
            int cur_lv = NetDataMgr.Instance.GetLowestHeroLevel(_card.hero_info_);
            CharacterUpgradeTableData upgrade_info = JsonTableMgr.inst_.FindCharacterUpgradeData(_card.tbl_hero_.Tier_, cur_lv + 1);

            if (null == upgrade_info) // 최고 레벨
            {
                level_up_marker_.SetActive(false);
            }
            else
            {
                // The marker shows only when owned stones strictly exceed the requirement. An
                // equal count hides it.
                level_up_marker_.SetActive(_card.hero_info_.stone_ > upgrade_info.Upgrade_HeroStone_ ? true : false);
            }
        }
    }

    /// <summary>
    /// Gold and jewel cards reuse the first grade's frame and mask colour, hide the grade text and
    /// show no effect.
    /// </summary>
    private void set_cost_ui_data(CardData _card)
    {
        hero_grade_frame_.sprite = IconSprList.inst_.icon_[Const.CardGradeFrame[0]];
        mask_color_.color = IconSprList.inst_.grade_mask_color_[0];
        mask2_color_.color = mask_color_.color;

        txt_grade_.gameObject.SetActive(false);

        show_card_effect_by_grade(eCardGrade.kNormal);

        if (_card.category_ == eShopCategory.kGold)
        {
            hero_icon_.sprite = IconSprList.inst_.icon_["icon_shop_coin1"];
            txt_hero_name_.text = JsonTableMgr.inst_.get_localize_str(15000001);
        }
        else if(_card.category_ == eShopCategory.kJewel)
        {
            hero_icon_.sprite = IconSprList.inst_.icon_["icon_shop_jewel1"];
            txt_hero_name_.text = JsonTableMgr.inst_.get_localize_str(15000002);
        }

        new_get_marker_.SetActive(false);

        txt_get_cnt_.text = _card.count_.ToString();
        txt_stone_cnt_.text = _card.remain_cnt_.ToString();
        level_up_marker_.SetActive(false);
    }

    /// <summary>
    /// Every JSON value is a string and is parsed here. A non-numeric value makes Parse throw.
    /// Sequence ids are read only in 2x mode and are otherwise 0.
    /// </summary>
    private void collect_card_data(bool _2x_enable, JSONObject _json_data)
    {
        enabled_2x_ = _2x_enable;

        if ("0" != _json_data["gold"].str)
        {
            long seq_id = _2x_enable ? long.Parse(_json_data["gSeq"].str) : 0;

            // The user's gold is updated before the card is built, so the card's remaining count
            // is the new total.
            NetDataMgr.Instance.MyUserInfo_.gold_ = long.Parse(_json_data["curGold"].str);
            card_list_.Add(new CardData(eShopCategory.kGold, 0, int.Parse(_json_data["gold"].str), NetDataMgr.Instance.MyUserInfo_.gold_, seq_id));
        }

        // The jewel total is stored even when no jewel card is added.
        NetDataMgr.Instance.MyUserInfo_.jewel_ = long.Parse(_json_data["curJewel"].str);

        if ("0" != _json_data["jewel"].str)
        {
            long seq_id = _2x_enable ? long.Parse(_json_data["jSeq"].str) : 0;

            card_list_.Add(new CardData(eShopCategory.kJewel, 0, int.Parse(_json_data["jewel"].str), NetDataMgr.Instance.MyUserInfo_.jewel_, seq_id));
        }

        List<JSONObject> _json_card_list = _json_data["card"].list;
        foreach (JSONObject _data in _json_card_list)
        {
            long seq_id = _2x_enable ? long.Parse(_data["cSeq"].str) : 0;
            card_list_.Add(new CardData(eShopCategory.kCharacter, int.Parse(_data["id"].str), int.Parse(_data["count"].str), long.Parse(_data["curCount"].str), seq_id));
        }
    }

    /// <summary>
    /// Only epic and legend grades have effects. Any other grade hides both.
    /// </summary>
    private void show_card_effect_by_grade(eCardGrade _grade)
    {
        if (_grade == eCardGrade.kEpic)
        {
            effect_epic_card_.SetActive(true);
            effect_legend_card_.SetActive(false);
        }
        else if (_grade == eCardGrade.kLegend)
        {
            effect_epic_card_.SetActive(false);
            effect_legend_card_.SetActive(true);
        }
        else
        {
            effect_epic_card_.SetActive(false);
            effect_legend_card_.SetActive(false);
        }
    }
}

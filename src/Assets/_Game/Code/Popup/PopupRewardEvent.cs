using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PopupChestOpenResult : CtrUiPan
{
    const int    CHECK_X2_REWARD_MSG                = 17000020;

    [System.Serializable]
    public class RewardCardInfo
    {
        public GameObject    reward_root_;
        public GameObject    select_eff_;
        public GameObject    x2_icon_;
        public GameObject    new_mark_;
        public GameObject    epic_eff_;
        public GameObject    legend_eff_;

        public Button        btn_;
        public Image         frame_;
        public Image         mask_color_;
        public Image         mask2_color_;
        public Image         hero_icon_;
        public Text          txt_count_;

        [HideInInspector]
        public     NetHeroInfo            hero_info_;
        [HideInInspector]
        public     CharacterTableData     tbl_hero_;
        [HideInInspector]
        public     eShopCategory          category_;
        [HideInInspector]
        public     long                   seq_id_;

        public RewardCardInfo()
        {

        }

        public void set_data(bool _is_2x_enable, PopupChestOpenSequence.CardData _data)
        {
            category_ = _data.category_;
            hero_info_ = _data.hero_info_;
            tbl_hero_ = _data.tbl_hero_;

            reward_root_.SetActive(true);
            select_eff_.SetActive(false);
            x2_icon_.SetActive(false);
            new_mark_.SetActive(_data.is_new_);
            
            btn_.interactable = _is_2x_enable;
            txt_count_.text = _data.count_.ToString();
            seq_id_ = _data.seq_id_;

            if (category_ == eShopCategory.kCharacter)
            {
                frame_.sprite = IconSprList.inst_.icon_[Const.CardGradeFrame[tbl_hero_.Tier_ - 1]];
                mask_color_.color = IconSprList.inst_.grade_mask_color_[tbl_hero_.Tier_ - 1];
                mask2_color_.color = mask_color_.color;

                hero_icon_.sprite = IconSprList.inst_.icon_[tbl_hero_.IconName_];

                if((tbl_hero_.Tier_ - 1) == 2)
                {
                    epic_eff_.SetActive(true);
                    legend_eff_.SetActive(false);
                }
                else if ((tbl_hero_.Tier_ - 1) == 3)
                {
                    epic_eff_.SetActive(false);
                    legend_eff_.SetActive(true);
                }
                else
                {
                    epic_eff_.SetActive(false);
                    legend_eff_.SetActive(false);
                }
            }
            else
            {
                epic_eff_.SetActive(false);
                legend_eff_.SetActive(false);

                frame_.sprite = IconSprList.inst_.icon_[Const.CardGradeFrame[0]];
                mask_color_.color = IconSprList.inst_.grade_mask_color_[0];
                mask2_color_.color = mask_color_.color;

                if (category_ == eShopCategory.kGold)
                {
                    hero_icon_.sprite = IconSprList.inst_.icon_["icon_shop_coin1"];
                }
                else if(category_ == eShopCategory.kJewel)
                {
                    hero_icon_.sprite = IconSprList.inst_.icon_["icon_shop_jewel1"];
                }
            }
        }

        public void set_selected(bool _selected)
            {
                select_eff_.SetActive(_selected);
            }

        public bool is_active()
        {
            return reward_root_.activeSelf;
        }

        public void hide_data()
        {
            reward_root_.SetActive(false);
        }
    }

    [SerializeField]
    List<RewardCardInfo>   reward_list_;
    [SerializeField]
    GameObject          x2_desc_;
    [SerializeField]
    GameObject          btn_ad_view_;
    [SerializeField]
    GameObject          btn_get_reward_;
    [SerializeField]
    GameObject          btn_get_2x_reward_;
    [SerializeField]
    Image               chest_icon_;

    int                 selected_index_ = -1;
    bool                is_2x_reward_ready_ = false;
    bool                is_2x_enabled_ = false;

    void Awake()
    {
        gameObject.SetActive(false);
    }

    public void open_ui(bool _open, string _chest_icon = "0", List<PopupChestOpenSequence.CardData> _ref_cards = null, bool _is_2x_enable = false)
    {
        gameObject.SetActive(_open);

        if (_open)
        {
            x2_desc_.SetActive(false);

            string path = string.Format("{0}_open", _chest_icon);
            chest_icon_.sprite = IconSprList.inst_.icon_[path];

            if (_is_2x_enable == true && GOS_AppHelper.Instance.isVideoAdsAble == true)
            {
                btn_ad_view_.SetActive(false);
            }
            else
            {
                btn_ad_view_.SetActive(false);
            }

            Button btn = btn_ad_view_.GetComponent<Button>();
            btn.interactable = false;

            btn_get_reward_.SetActive(true);
            btn_get_2x_reward_.SetActive(false);

            is_2x_reward_ready_ = false;

            is_2x_enabled_ = false;

            update_reward_info(_ref_cards, false);
            AudioMgr.Instance.PlaySFX(UISoundList.inst_.chest_result_);
        }
    }

    public void on_btn_close()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

        open_ui(false);
    }

    public void on_item_selected(int _select_index)
    {
        if (reward_list_.Count > _select_index && 0 <= _select_index)
        {
            if(is_2x_enabled_ == true && is_2x_reward_ready_ == false && reward_list_[_select_index].is_active() == true)
            {
                selected_index_ = _select_index;

                for (int index = 0; reward_list_.Count > index; index++)
                {
                    if (_select_index == index)
                    {
                        reward_list_[index].set_selected(true);
                    }
                    else
                    {
                        reward_list_[index].set_selected(false);
                    }
                }
            }
        }
    }

    public void on_btn_reward_ad_view()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

        if (0 > selected_index_)
        {
            SystemMsg.show_msg(CHECK_X2_REWARD_MSG);
        }
        else
        {
            Button add = btn_ad_view_.GetComponent<Button>();
            add.interactable = false;

            reward_list_[selected_index_].x2_icon_.SetActive(true);

            btn_ad_view_.SetActive(false);
            btn_get_reward_.SetActive(false);
            btn_get_2x_reward_.SetActive(true);

            is_2x_reward_ready_ = true;
        }
    }

    public void on_btn_reward_confirm()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

        OutGameMgr_Temp.inst_.ui_top_hud.update_title_info();
        open_ui(false);
    }

    public void on_btn_get_2x_reward()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

        if (is_2x_reward_ready_ == true)
        {
            RewardCardInfo _info = reward_list_[selected_index_];

            Dictionary<string, object> _param = new Dictionary<string, object>();
            _param.Add("pg", "chest_double");
            _param.Add("gsn", NetDataMgr.Instance.MyGsn_);

            string log_ty = "1";
            if (_info.category_ == eShopCategory.kJewel)
            {
                log_ty = "2";
            }
            else if (_info.category_ == eShopCategory.kCharacter)
            {
                log_ty = "3";
            }
            _param.Add("logType", log_ty);
            _param.Add("logSeq", _info.seq_id_.ToString());

            SystemMsg.show_wait_msg(true);

            ServerConnectMgr.Instance.WebAPI(_param, on_response_2x_reward);
        }
        else
        {
            open_ui(false);
        }
    }

    public override bool CheckBackKey()
    {
        if (isStart == false)
        {
            return false;
        }

        if (gameObject.activeSelf)
        {
            if (0 <= selected_index_ && is_2x_reward_ready_)
            {
                on_btn_get_2x_reward();
            }
            else
            {
                AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

                open_ui(false);
            }

            return true;
        }

        return false;
    }

    private void update_reward_info(List<PopupChestOpenSequence.CardData> _ref_cards, bool _is_2x_enable)
    {
        for (int index = 0; reward_list_.Count > index; index++)
        {
            if (_ref_cards.Count > index)
            {
                reward_list_[index].set_data(_is_2x_enable, _ref_cards[index]);
            }
            else
            {
                reward_list_[index].hide_data();
            }
        }
    }

    private void on_response_2x_reward(bool _is_success, JSONObject _resp)
    {
        SystemMsg.show_wait_msg(false);

        if (_is_success == false)
        {
            SystemMsg.show_msg(2000004, delegate ()
            {
                AppUtil.RestartApplication();
            });
            return;
        }

        JSONObject _data = _resp["data"];
        if (_resp["result"].str != "success")
        {
            SystemMsg.net_error(_data["code"].str);
            return;
        }

        int log_type = int.Parse(_data["logType"].str);
        long cur_cnt = long.Parse(_data["curValue"].str);

        if (log_type == 1)
        {
            NetDataMgr.Instance.MyUserInfo_.gold_ = cur_cnt;
        }
        else if (log_type == 2)
        {
            NetDataMgr.Instance.MyUserInfo_.jewel_ = cur_cnt;
        }
        else if(log_type == 3)
        {
            RewardCardInfo _info = reward_list_[selected_index_];
            NetDataMgr.set_hero_stone(_info.hero_info_.char_id_, (int)cur_cnt);
        }

        OutGameMgr_Temp.inst_.ui_top_hud.update_title_info();
        open_ui(false);
    }
}

public class PopupChestOpenSequence : CtrUiPan
{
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

                is_new_ = NetDataMgr.set_hero_stone(char_id_, (int)remain_cnt_);
                hero_info_ = NetDataMgr.Instance.Dic_HeroInfo_[char_id_];

                if (is_new_ == true)
                {
                    OutGameMgr_Temp.inst_.ui_character.init_hero_list();
                }
            }
        }
    }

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

    List<CardData> card_list_;

    int             card_seq_num_;
    bool            enabled_2x_;
    bool            is_chest_open_complete_;
    bool            is_chest_start_complete_;
    
    float           cool_time_;

    void Awake()
    {
        gameObject.SetActive(false);
    }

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

        txt_card_cnt_.text = (card_list_.Count - 1).ToString();
    }

    public void on_chest_start_complete()
    { 
        is_chest_start_complete_ = true;
    }

    public void on_tab_next_click()
    {
        float now_time = Time.realtimeSinceStartup;
        if (now_time > cool_time_)
        {
            cool_time_ = now_time + NEXT_TAB_COOL_TIME;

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

    private void start_sequence()
    {
        chest_ani_.Play("start", 0, 0f);
        card_seq_num_ = 0;
        is_chest_start_complete_ = false;
        is_chest_open_complete_ = false;

        txt_card_cnt_.text = card_list_.Count.ToString();
        reward_info_group_.SetActive(false);
    }

    private void next_sequence_step()
    {
        if (card_list_.Count <= card_seq_num_ || false == is_chest_start_complete_)
        {
            return;
        }

        reward_info_group_.SetActive(false);

        CardData _card = card_list_[card_seq_num_];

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

        txt_card_cnt_.text = (card_list_.Count - card_seq_num_ - 1).ToString();

        if (_card.category_ == eShopCategory.kCharacter)
        {
            set_hero_ui_data(_card);
        }
        else
        {
            set_cost_ui_data(_card);
        }

        card_seq_num_++;
    }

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

            int cur_lv = NetDataMgr.Instance.GetLowestHeroLevel(_card.hero_info_);
            CharacterUpgradeTableData upgrade_info = JsonTableMgr.inst_.FindCharacterUpgradeData(_card.tbl_hero_.Tier_, cur_lv + 1);

            if (null == upgrade_info) // 최고 레벨
            {
                level_up_marker_.SetActive(false);
            }
            else
            {
                level_up_marker_.SetActive(_card.hero_info_.stone_ > upgrade_info.Upgrade_HeroStone_ ? true : false);
            }
        }
    }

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

    private void collect_card_data(bool _2x_enable, JSONObject _json_data)
    {
        enabled_2x_ = _2x_enable;

        if ("0" != _json_data["gold"].str)
        {
            long seq_id = _2x_enable ? long.Parse(_json_data["gSeq"].str) : 0;

            NetDataMgr.Instance.MyUserInfo_.gold_ = long.Parse(_json_data["curGold"].str);
            card_list_.Add(new CardData(eShopCategory.kGold, 0, int.Parse(_json_data["gold"].str), NetDataMgr.Instance.MyUserInfo_.gold_, seq_id));
        }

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

/*
 * Shows the reward cards from an opened chest and can let the player pick one card to receive
 * twice through a web API call. open_ui fills the serialized card slots from the card data list,
 * hides unused slots and resets the 2x flags. on_item_selected, on_btn_reward_ad_view and
 * on_btn_get_2x_reward are the select, lock and request steps, gated by is_2x_enabled_ and
 * is_2x_reward_ready_. The server reply overwrites gold, jewel or hero stone counts in NetDataMgr
 * according to the returned log type, refreshes the top HUD and closes the popup.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PopupChestOpenResult : CtrUiPan
{
    /// <summary>
    /// Message id shown when the ad button is pressed before any card has been selected.
    /// </summary>
    const int    CHECK_X2_REWARD_MSG                = 17000020;

    /// <summary>
    /// One card slot wired in the Inspector; set_data copies a card's data into the hidden fields
    /// and styles the slot to match.
    /// </summary>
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

        /// <summary>
        /// Tier_ is 1-based, so Tier_ - 1 indexes both the frame table and the mask colours and
        /// must stay within their lengths. For example, Tier_ 3 gives index 2 and the epic effect,
        /// Tier_ 4 gives index 3 and the legend effect, and any other tier shows neither.
        /// Non-character cards always use grade index 0.
        /// </summary>
        public void set_data(bool _is_2x_enable, PopupChestOpenSequence.CardData _data)
        {
            category_ = _data.category_;
            hero_info_ = _data.hero_info_;
            tbl_hero_ = _data.tbl_hero_;

            // The root may have been turned off by hide_data on an earlier open, so it is switched
            // back on, and the selection and x2 markers are cleared.
            reward_root_.SetActive(true);
            select_eff_.SetActive(false);
            x2_icon_.SetActive(false);
            new_mark_.SetActive(_data.is_new_);
            
            // The card button can only be clicked when 2x was enabled for this fill.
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

                // Only gold and jewel get a fixed icon here; any other non-character category
                // keeps whatever sprite hero_icon_ already had.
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

        /// <summary>
        /// A slot counts as holding a reward only while its root is active, which lets
        /// on_item_selected ignore hidden slots.
        /// </summary>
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

    /// <summary>
    /// -1 means no card is chosen; on_btn_reward_ad_view and CheckBackKey test this before indexing
    /// reward_list_.
    /// </summary>
    int                 selected_index_ = -1;
    /// <summary>
    /// Set once a card is locked in by the ad step; it freezes selection and makes
    /// on_btn_get_2x_reward send the request instead of closing.
    /// </summary>
    bool                is_2x_reward_ready_ = false;
    /// <summary>
    /// Gates on_item_selected; a card can only be selected while this is true.
    /// </summary>
    bool                is_2x_enabled_ = false;

    void Awake()
    {
        // The popup starts hidden until open_ui(true) is called.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Closing needs only the first argument. When opening, _ref_cards must not be null, because
    /// update_reward_info reads its Count.
    /// </summary>
    public void open_ui(bool _open, string _chest_icon = "0", List<PopupChestOpenSequence.CardData> _ref_cards = null, bool _is_2x_enable = false)
    {
        gameObject.SetActive(_open);

        if (_open)
        {
            x2_desc_.SetActive(false);

            // The sprite key is the chest icon plus "_open", e.g. "chest3" becomes "chest3_open",
            // and it must exist in the icon dictionary.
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

            // Whichever branch ran, the ad button ends up inactive and non-interactable, the plain
            // reward button is shown and the 2x button is hidden.
            Button btn = btn_ad_view_.GetComponent<Button>();
            btn.interactable = false;

            btn_get_reward_.SetActive(true);
            btn_get_2x_reward_.SetActive(false);

            is_2x_reward_ready_ = false;

            is_2x_enabled_ = false;

            // Cards are filled with false, so every card button starts non-interactable.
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
        // Out-of-range indexes are ignored. Selection happens only while 2x is enabled, the choice
        // is not yet locked and the slot is visible; exactly one card is then highlighted.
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

        // With no selection a message is shown. Otherwise the chosen card gets the x2 mark, the
        // plain reward button is swapped for the 2x button, and selection is locked.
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

        // Without a locked choice this button only closes the popup. With one, it sends
        // "chest_double" with the user gsn, the log type and the card's seq id, and shows a wait
        // message until on_response_2x_reward runs.
        if (is_2x_reward_ready_ == true)
        {
            RewardCardInfo _info = reward_list_[selected_index_];

            Dictionary<string, object> _param = new Dictionary<string, object>();
            _param.Add("pg", "chest_double");
            _param.Add("gsn", NetDataMgr.Instance.MyGsn_);

            // Log type "1" is the default, covering kGold and any category other than jewel or
            // character.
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
        // The key is left for others before the base class has started or while the popup is
        // hidden. When the popup is visible the key is consumed: a locked choice sends the 2x
        // request, and anything else closes the popup.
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
        // Slot i shows card i. With 5 slots and 3 cards, slots 0-2 are filled and slots 3-4 are
        // hidden; cards beyond the slot count are ignored.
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
        // The wait message is cleared first on every path. A transport failure shows a message
        // whose callback restarts the app, and a non-success result passes the error code to
        // net_error and leaves the popup open.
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
        // curValue is a new total, not a change, so it replaces the stored gold, jewel or hero
        // stone count; hero stones are cast to int.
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
            // The character id is read from the selected card, so selected_index_ must not change
            // between the request and the reply.
            RewardCardInfo _info = reward_list_[selected_index_];
            NetDataMgr.set_hero_stone(_info.hero_info_.char_id_, (int)cur_cnt);
        }

        OutGameMgr_Temp.inst_.ui_top_hud.update_title_info();
        open_ui(false);
    }
}

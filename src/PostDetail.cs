/*
 * Detail view for one mailbox post, looked up in NetDataMgr's post dictionary by id. Opening an
 * unread post sends post_read in the background. The body comes either from the post's own strings
 * or from the localized post-message table, and the reward slots in post_items_ are filled from
 * the post's items. Receiving or deleting sends a request whose success removes the post from
 * local data, decrements the post count and rebuilds the profile's post list; a chest reward first
 * plays the chest-opening popups through a coroutine before finishing.
 */
using System; 
using System.Collections; 
using System.Collections.Generic; 
using UnityEngine; 
using UnityEngine.UI;
using DG.Tweening;

public class PostDetail : CtrUiPan
{
    #region String ID

    private const int POST_DELETE_COMPLETE_ID = 8020012;	// 메일이 삭제 되었습니다.
    private const int POST_GET_COMPLETE_ID = 8020011;		// 메일을 수령 하였습니다.

    #endregion
    
    [SerializeField] private List<PostItem> post_items_;
    [SerializeField] private Text txt_contents_;
    [SerializeField] private Text txt_title_;
    [SerializeField] private GameObject btn_get_;
    [SerializeField] private GameObject btn_delete_;
    /// <summary>
    /// Holds a received chest reward between the receive response and the coroutine that opens it;
    /// it is cleared once the chest popup has its data.
    /// </summary>
    private JSONObject chest_open_data_;
    private NetPostInfo net_post_;

    public void open_ui(int _post_id)
    {
        this.gameObject.SetActive(true);

        net_post_ = NetDataMgr.Instance.Dic_PostInfo_[_post_id];

        // The read request shows no wait message and its reply only updates state, so the detail
        // displays without waiting for it.
        if (net_post_.status_ == NetPostInfo.NEW_POST)	// not read complete post
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("pg", "post_read");
            data.Add("gsn", NetDataMgr.Instance.MyGsn_);
            data.Add("post_seq", net_post_.post_seq_.ToString());
            ServerConnectMgr.Instance.WebAPI(data, this.on_response_post_read);
        }

        // A local_id_ of zero or less means the server supplied the text; a positive id selects
        // the localized title and body from the post-message table.
        if (net_post_.local_id_ <= 0)
        {
            txt_contents_.text = net_post_.contents_str_;
            txt_title_.text = net_post_.title_str_;
        }
        else
        {
            PostMessageTableData t_pd = JsonTableMgr.inst_.FindPostMessageByID(net_post_.local_id_);
            txt_contents_.text = JsonTableMgr.inst_.get_localize_str(t_pd.PostDetail_);
            txt_title_.text = JsonTableMgr.inst_.get_localize_str(t_pd.PostTitle_);
        }

        set_item_list(net_post_.items_);
    }

    public void close_ui(bool _force_kill = false)
    {
        if (false == _force_kill)
            AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

        this.gameObject.SetActive(false);
    }


    /// <summary>
    /// One reward slot: set_data shows the frame and picks icon and frame by item type, while clear
    /// hides the slot. Item types outside the four handled cases show the count with whatever icon
    /// the slot already had.
    /// </summary>
    [Serializable]
    public class PostItem
    {
        public Image grade_frame_;
        public Image mask_color_;
        public Image mask2_color_;
        public Image item_icon_;
        public Text txt_count_;

        public void set_data(eItemType _item_ty, int _item_id, long _count)
        {
            grade_frame_.gameObject.SetActive(true);

            txt_count_.text = _count.ToString();

            switch (_item_ty)
            {
                case eItemType.kCharacter: set_hero_info(_item_id); break;
                case eItemType.kChest: set_chest_info(_item_id); break;
                case eItemType.kJewel: set_jewel_info(); break;
                case eItemType.kGold: set_gold_info(); break;
            }
        }

        public void clear()
        {
            grade_frame_.gameObject.SetActive(false);
        }


        private void set_hero_info(int _hero_id)
        {
            CharacterTableData t_hero = JsonTableMgr.inst_.FindCharacterByID(_hero_id);
            item_icon_.sprite = IconSprList.inst_.icon_[t_hero.IconName_];
            set_grade_frame((eCardGrade)(t_hero.Tier_ - 1));
        }

        private void set_chest_info(int _chest_id)
        {
            ChestTableData t_chest = JsonTableMgr.inst_.FindChestByID(_chest_id);

            // The frame index is capped at 3 but the icon index is not; for example, chest grade 5
            // uses icon entry 4 with the frame and colour of index 3.
            int n_idx = t_chest.ChestGrade_ - 1;
            if (3 < n_idx) n_idx = 3;

            item_icon_.sprite = IconSprList.inst_.icon_[Const.ChestGradeIcons[t_chest.ChestGrade_ - 1]];
            set_grade_frame((eCardGrade)n_idx);
        }

        private void set_jewel_info()
        {
            item_icon_.sprite = IconSprList.inst_.icon_["icon_shop_jewel1"];
            set_grade_frame(eCardGrade.kNormal);
        }

        private void set_gold_info()
        {
            item_icon_.sprite = IconSprList.inst_.icon_["icon_shop_coin1"];
            set_grade_frame(eCardGrade.kNormal);
        }

        private void set_grade_frame(eCardGrade _grade)
        {
            int n_idx = (int)_grade;
            // The grade index selects the frame sprite and one colour applied to both mask images.
            grade_frame_.sprite = IconSprList.inst_.icon_[Const.CardGradeFrame[n_idx]];
            mask_color_.color = IconSprList.inst_.grade_mask_color_[n_idx];
            mask2_color_.color = mask_color_.color;
        }
    }

    public void on_btn_get_item_click()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.quest_complete_);

        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("pg", "post_receive");
        data.Add("gsn", NetDataMgr.Instance.MyGsn_);
        data.Add("post_seq", net_post_.post_seq_.ToString());

        SystemMsg.show_wait_msg(true);
        ServerConnectMgr.Instance.WebAPI(data, this.on_response_post_get);
    }

    public void on_btn_delete_post_click()
    {
        AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);

        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("pg", "post_postdelete");
        data.Add("gsn", NetDataMgr.Instance.MyGsn_);
        data.Add("post_seq", net_post_.post_seq_.ToString());

        SystemMsg.show_wait_msg(true);
        ServerConnectMgr.Instance.WebAPI(data, this.on_response_post_delete);
    }

    public override void InitView()
    {
        base.InitView();
    }

    public override bool CheckBackKey()
    {
        // Back key closes only an open detail; the sound is played here because close_ui(true)
        // stays silent.
        if (!this.isStart)
            return false;

        if (this.gameObject.activeSelf)
        {
            AudioMgr.Instance.PlaySFX(UISoundList.inst_.btn_);
            this.close_ui(true);
            return true;
        }
        else
            return false;
    }


    private void set_item_list(List<NetPostInfo.ItemInfo> _net_items)
    {
        // A post with rewards offers only the receive button, and one without rewards offers only
        // delete.
        bool is_get = (0 >= net_post_.items_.Count ? false : true);
        btn_get_.SetActive(is_get);
        btn_delete_.SetActive(!is_get);

        // Slots beyond the reward count are hidden; rewards beyond the slot count are not shown.
        for (int i = 0; i < post_items_.Count; i++)
        {
            if (_net_items.Count <= i)
            {
                post_items_[i].clear();
                continue;
            }

            post_items_[i].set_data(_net_items[i].item_ty_, _net_items[i].item_id_, _net_items[i].item_cnt_);
        }
    }


    #region Server Communication

    private void on_response_post_read(bool _is_success, JSONObject _resp)
    {
        if (false == _is_success)
        {
            SystemMsg.show_msg(2000004, () => { AppUtil.RestartApplication(); });
            return;
        }

        var data_json = _resp["data"];

        // A non-success read result is ignored silently, unlike receive and delete, which show the
        // error code.
        if ("success" != _resp["result"].str)
            return;

        net_post_.status_ = int.Parse(data_json["state"].str);
        OutGameMgr_Temp.inst_.ui_profile.update_post_state(net_post_.post_seq_);
    }

    private void update_hero_stone(JSONObject _json_hero_data)
    {
        var hero_id = int.Parse(_json_hero_data["item_id"].str);
        var current_hero_stone = int.Parse(_json_hero_data["item_curCnt"].str);
        // Character rewards carry the current stone count; the hero list is rebuilt only when
        // set_hero_stone reports success.
        var set_ok = NetDataMgr.set_hero_stone(hero_id, current_hero_stone);

        if (set_ok)
            OutGameMgr_Temp.inst_.ui_character.init_hero_list();
    }

    private void on_response_post_get(bool _is_success, JSONObject _resp)
    {
        SystemMsg.show_wait_msg(false);

        if (false == _is_success)
        {
            SystemMsg.show_msg(2000004, () => { AppUtil.RestartApplication(); });
            return;
        }

        var data_json = _resp["data"];

        if ("success" != _resp["result"].str)
        {
            SystemMsg.net_error(data_json["code"].str);
            return;
        }

        // The post is dropped from local data and net_post_ is cleared before the reward list is
        // read.
        NetDataMgr.Instance.Dic_PostInfo_.Remove(net_post_.post_seq_);
        NetDataMgr.Instance.MyUserInfo_.post_cnt_--;
        net_post_ = null;

        var json_reward_array = data_json["receiveList"].list;
        var type = eItemType.kError;
        var user_data = NetDataMgr.Instance.MyUserInfo_;

        // Gold and jewel entries carry the new total, not the amount added; when there are several
        // chest entries, only the last one is kept.
        foreach (var json_reward_data in json_reward_array)
        {
            type = (eItemType)int.Parse(json_reward_data["item_type"].str);
            switch (type)
            {
                case eItemType.kCharacter: update_hero_stone(json_reward_data); break;
                case eItemType.kChest: chest_open_data_ = json_reward_data; break;
                case eItemType.kGold: user_data.gold_ = long.Parse(json_reward_data["item_curCnt"].str); break;
                case eItemType.kJewel: user_data.jewel_ = long.Parse(json_reward_data["item_curCnt"].str); break;
            }
        }

        // With a chest reward, the HUD refresh and completion wait until the chest popups close.
        if (chest_open_data_ != null)
        {
            StartCoroutine(chest_reward_complete_waits());
            return;
        }

        OutGameMgr_Temp.inst_.ui_top_hud.update_title_info();

        popup_complete(POST_GET_COMPLETE_ID);
    }

    private void on_response_post_delete(bool _is_success, JSONObject _resp)
    {
        SystemMsg.show_wait_msg(false);

        if (false == _is_success)
        {
            SystemMsg.show_msg(2000004, () => { AppUtil.RestartApplication(); });
            return;
        }

        var data_json = _resp["data"];

        if ("success" != _resp["result"].str)
        {
            SystemMsg.net_error(data_json["code"].str);
            return;
        }

        NetDataMgr.Instance.Dic_PostInfo_.Remove(net_post_.post_seq_);
        NetDataMgr.Instance.MyUserInfo_.post_cnt_--;
        net_post_ = null;

        popup_complete(POST_DELETE_COMPLETE_ID);
    }

    private void popup_complete(int _msg_id)
    {
        // close_ui(true) skips the click sound; the profile post list and the notification are
        // then rebuilt from the updated data.
        close_ui(true);

        OutGameMgr_Temp.inst_.ui_profile.recreate_post_list();
        OutGameMgr_Temp.inst_.update_post_notify();
        SystemMsg.toast_msg(_msg_id);
    }

    private IEnumerator chest_reward_complete_waits()
    {
        var chest_seq = OutGameMgr_Temp.inst_.popup_chest_seq;
        var chest_result = OutGameMgr_Temp.inst_.popup_chest_result;

        var chest_id = int.Parse(chest_open_data_["item_id"].str);

        // The chest data is handed to the chest popup before being cleared, so a later receive
        // starts with no chest pending.
        chest_seq.open_ui(true);
        chest_seq.set_2x_disable_chest_mode(chest_id, chest_open_data_["item_chest"]);
        chest_open_data_ = null;

        // Polls in unscaled real time every 0.1 s until both the chest-opening popup and the
        // result popup have closed.
        while (chest_seq.gameObject.activeSelf || chest_result.gameObject.activeSelf)
            yield return new WaitForSecondsRealtime(0.1f);

        OutGameMgr_Temp.inst_.ui_top_hud.update_title_info();

        popup_complete(POST_GET_COMPLETE_ID);

        yield return null;
    }

    #endregion
}

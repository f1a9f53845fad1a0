/*
 * Runs a first-session tutorial overlay that points the player first at a locked reward chest and
 * then at the gem battle mode. The static check_tutorial decides whether to load the prefab, using
 * the player's total experience, two PlayerPrefs flags and the chest stored under key 3. open_ui
 * then shows one pointer, with the chest taking priority. The chest path runs slot click, popup,
 * unlock request and on_response_chest_unlock. The play path runs mode button, popup, hero select
 * and match start. The static inst_ holds the live instance and is set to null whenever the object
 * is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ChestUITutorial : MonoBehaviour
{
    // 마법소녀 아이디
    const int MAGIC_GIRL_ID = 201001;

    /// <summary>
    /// A card grade counts as a guaranteed reward only when its table rate is at least this value.
    /// </summary>
    const int RATE_MAX = 10000;

    const string CHEST_TUTORIAL_PREFAB_PATH = "prefab/out_ui/chest_tutorial";

    #region Serialized variable

    [SerializeField]
    GameObject slot1_chest_ui_;  // 첫 상자(오는 중 상자) - 터치해서 open!
    [SerializeField]
    GameObject play_mode_ui_;    // 플레이 모드 가리키는 UI

    // 슬롯 1 UI
    [SerializeField]
    Image slot_chest_icon_;      // 상자 아이콘
    [SerializeField]
    Text slot_time_remain_;      // 남은 시간

    //-------------------------------------------------------------------------
    // 상자 상세 팝업
    [SerializeField]
    List<CardItem> pop_cards_items_;

    /// <summary>
    /// Serializable so the inspector list pop_cards_items_ can fill each slot's text and image
    /// references.
    /// </summary>
    [System.Serializable]
    public class CardItem
    {
        public Text txt_card_cnt_;
        public Image Card_frame_;
        public Image Card_icon_;

        /// <summary>
        /// Shows the slot, writes the count, and uses the grade enum's integer value as the index
        /// into both the frame table and the grade colour table.
        /// </summary>
        public void set_card(CardMinReward _data)
        {
            Card_frame_.gameObject.SetActive(true);

            txt_card_cnt_.text = _data.count_.ToString();
            Card_frame_.sprite = IconSprList.inst_.icon_[Const.CardGradeFrame[(int)_data.eGrade_]];
            Card_icon_.color = IconSprList.inst_.grade_question_mark_[(int)_data.eGrade_];
        }

        public void set_disable() {
            Card_frame_.gameObject.SetActive(false);
        }
    }


    [SerializeField]
    Text txt_pop_gold_;
    [SerializeField]
    Image pop_chest_icon_;       // 팝업이 대충 중앙에 있기 때문에 따로..

    
    [SerializeField]
    GameObject btn_contents_;    // 버튼 컨텐츠들 - 팝업 중엔 사라지도록 한다
    [SerializeField]
    GameObject chest_popup_;
    #endregion  // Serialized variable

    #region Play mode game objects

    /// <summary>
    /// 젬 배틀 설명 팝업
    /// </summary>
    [SerializeField]
    GameObject jam_mode_popup_;

    /// <summary>
    /// 캐릭터 선택 팝업
    /// </summary>
    [SerializeField]
    GameObject hero_select_popup_;

    /// <summary>
    /// 마법소녀 빙의 패널
    /// </summary>
    [SerializeField]
    DefaultBattleModeHeroSelectItemData hero_item_;

    #endregion

    #region Private variable

    // 플레이 틀정 별 튜토리얼 진행 지점 저장
    bool is_play_mode_;

    // 현재 떠 있는 튜토리얼 UI
    public static ChestUITutorial inst_;

    /// <summary>
    /// Pairs a card grade with the minimum count a chest gives for it; the kError and 0 defaults
    /// are always replaced by the constructor.
    /// </summary>
    public class CardMinReward
    {
        public eCardGrade eGrade_ = eCardGrade.kError;
        public int count_ = 0;

        public CardMinReward(eCardGrade _e, int _c)
        {
            eGrade_ = _e;
            count_ = _c;
        }
    }

    #endregion

    #region Static function


    /// <summary>
    /// 튜토리얼 체크 - 코드 상에서 튜토리얼 UI 를 생성해준다.
    /// </summary>
    public static void check_tutorial(Transform _parent)
    {
        // 유저의 레벨 확인 및 상자 확인 또는 플레잉 튜토리얼 확인
        bool first_open_chest = false;
        bool first_play_battle = false;

        // Both tutorials apply only while total experience is zero. The chest step also needs the
        // Chest1Tutorial flag unset, a positive chest id under key 3, and that chest still in the
        // TYPE_LOCK state.
        if (0 == NetDataMgr.Instance.MyUserInfo_.total_exp_ )  // 유저 레벨이 1인지
        {
            if (0 >= PlayerPrefs.GetInt("Chest1Tutorial", 0))  // PlayerPref Chest1Tutorial 에 이 유무가 있는지 확인한다.
            {
                // Key 3 is the chest the tutorial targets; the unlock button, open_ui and the
                // response handler read the same key.
                var chest_data = NetDataMgr.Instance.Dic_ChestInfo_[3];
                if( 0 < chest_data.chest_id_ )                  // 상자의 interaction 이 필요한지...?
                {
                    if( NetChestInfo.TYPE_LOCK == chest_data.complete_type_ )   // 1회도 오픈하지 않은 경우
                    {
                        first_open_chest = true;
                    }
                }
            }
        }

        if (0 == NetDataMgr.Instance.MyUserInfo_.total_exp_)
        {
            // This check ignores chest state, so both flags can be true; open_ui then shows the
            // chest first, and is_play_mode_ brings the play step back after the unlock.
            if (0 >= PlayerPrefs.GetInt("PlayTotorial", 0))
            {
                first_play_battle = true;
            }
        }

        // 둘 중 하나
        // 상자이거나...
        // 플레이 모드를 처음 진입할때 보여줄 화면
        // 둘중 하나가 있는 경우이다.
        if(first_open_chest || first_play_battle)
        {
            // inst_ is set before open_ui so check_back_key can see the instance at once.
            inst_ = AppUtil.LoadUI<ChestUITutorial>( _parent, CHEST_TUTORIAL_PREFAB_PATH );
            inst_.open_ui( first_open_chest, first_play_battle );
        }
    }


    /// <summary>
    /// Reports whether the tutorial is showing; it does not close or hide anything.
    /// </summary>
    public static bool check_back_key()
    {
        if(null != inst_)
        {
            return inst_.gameObject.activeSelf;
        }
        return false;
    }

    #endregion

    #region Button event

    public void on_btn_slot1_click()
    {
        AudioMgr.Instance.PlaySFX( UISoundList.inst_.btn_ );

        // btn_contents_ is hidden while the popup is up so the underlying buttons cannot be
        // pressed.
        chest_popup_.SetActive( true );
        btn_contents_.SetActive( false );
        slot1_chest_ui_.SetActive( false );

        AppUtil.AppLog( "Click_Tutorial_Chest_Open", string.Empty, string.Empty );
    }


    public void on_btn_unlock_click()
    {
        // The wait message is cleared by on_response_chest_unlock on every path, success or
        // failure.
        SystemMsg.show_wait_msg( true );
        AudioMgr.Instance.PlaySFX( UISoundList.inst_.chest_unlock_ );

        var chest_info = NetDataMgr.Instance.Dic_ChestInfo_[3];
        var dic_post = new Dictionary<string, object>();
        dic_post.Add( "pg", "chest_unlock" );
        dic_post.Add( "gsn", NetDataMgr.Instance.MyGsn_ );
        dic_post.Add( "chest_id", chest_info.chest_id_.ToString() );
        dic_post.Add( "slot_id", chest_info.chest_slot_id_.ToString() );

        AppUtil.AppLog( "Click_BotHUD_BattleMode_RewardChest_Lock", "Choice", "Unlock" );
        ServerConnectMgr.Instance.WebAPI( dic_post, on_response_chest_unlock );

        AppUtil.AppLog( "Click_Tutorial_Chest_Unlock", string.Empty, string.Empty );
    }


    public void on_btn_jem_battle_mode()
    {
        AudioMgr.Instance.PlaySFX( UISoundList.inst_.btn_ );

        AppUtil.AppLog( "Click_Tutorial_GemMode_Btn", string.Empty, string.Empty );

        btn_contents_.SetActive( false );
        play_mode_ui_.SetActive( false );
        jam_mode_popup_.SetActive( true );
    }


    public void on_btn_jem_battle_enter()
    {
        AudioMgr.Instance.PlaySFX( UISoundList.inst_.btn_ );

        AppUtil.AppLog( "Click_Tutorial_GemMode_Enter", string.Empty, string.Empty );

        jam_mode_popup_.SetActive( false );
        hero_select_popup_.SetActive( true );

        var hero_info = NetDataMgr.Instance.Dic_HeroInfo_[ MAGIC_GIRL_ID ];
        hero_item_.initialize_data( null, hero_info );
    }


    public void on_btn_jem_battle_char_select()
    {
        // The flag is written before the match starts, so check_tutorial will not set
        // first_play_battle again once this button has been pressed.
        PlayerPrefs.SetInt( "PlayTotorial", 1 );

        AudioMgr.Instance.PlaySFX( UISoundList.inst_.btn_ );

        AppUtil.AppLog( "Click_Tutorial_GemMode_Char_Select", string.Empty, string.Empty );

        OutGameMgr_Temp.inst_.Ctr_BattleMatch.StartMatch( MAGIC_GIRL_ID, CtrUi_Battle.GameMode.TeamJamBattle, true );
        // inst_ is cleared alongside the destroy so check_back_key returns false afterwards.
        Destroy(this.gameObject);
        inst_ = null;
    }

    #endregion          // Button event


    /// <summary>
    /// Hides every panel except btn_contents_, then turns on one pointer; when both arguments are
    /// true, only the chest pointer is shown.
    /// </summary>
    void open_ui(bool _slot1, bool _play)
    {
        is_play_mode_ = _play;

        this.gameObject.SetActive(true);

        btn_contents_.SetActive( true );
        chest_popup_.SetActive( false );

        play_mode_ui_.SetActive( false );
        jam_mode_popup_.SetActive( false );
        hero_select_popup_.SetActive( false );

        if(_slot1)
        {
            slot1_chest_ui_.SetActive( true );

            // 첫 상자의 슬롯 1 info
            var slot_chest_info = NetDataMgr.Instance.Dic_ChestInfo_[3];
            var slot_tbl_chest_data = JsonTableMgr.inst_.FindChestByID( slot_chest_info.chest_id_ );
            // ChestGrade_ is treated as 1-based, so grade 1 uses icon index 0.
            slot_chest_icon_.sprite = IconSprList.inst_.icon_[ Const.ChestGradeIcons[ slot_tbl_chest_data.ChestGrade_ - 1 ] ];

            // 남은 시간 등록 - 무조건 오픈시간으로만 채워질 경우를 가정한다.
            var open_time = new System.TimeSpan( 0, slot_tbl_chest_data.OpenTime_, 0 );
            // OpenTime_ is in minutes. For example, 90 gives "1:30:00". The whole hour count is
            // written, so 1500 minutes gives "25:00:00" rather than wrapping at a day.
            slot_time_remain_.text = string.Format("{0:0}:{1:00}:{2:00}", (int)open_time.TotalHours, open_time.Minutes, open_time.Seconds);

            // 보상 정보
            set_reward_info( slot_tbl_chest_data );

            AppUtil.AppLog( "View_Tutorial_Chest_Pointing", string.Empty, string.Empty );
        }
        else if(_play)
        {
            // 플레이 모드 가리킴
            slot1_chest_ui_.SetActive( false );
            play_mode_ui_.SetActive( true );

            AppUtil.AppLog( "View_Tutorial_GemMode_Pointing", string.Empty, string.Empty );
        }

    }

    /// <summary>
    /// Adds a grade only when its minimum is above zero and its rate reaches RATE_MAX. The order is
    /// common, rare, epic, legend. For example, common min 5 at rate 10000 and rare min 2 at rate
    /// 3000 yields only (kNormal, 5).
    /// </summary>
    List<CardMinReward> collect_min_rewards(ChestTableData _tbl_chest)
    {
        var list = new List<CardMinReward>();
        if(0 < _tbl_chest.CommonCard_Min_ && RATE_MAX <= _tbl_chest.CommonCard_Rate_)
        {
            list.Add( new CardMinReward( eCardGrade.kNormal, _tbl_chest.CommonCard_Min_) );
        }

        if(0 < _tbl_chest.RareCard_Min_ && RATE_MAX <= _tbl_chest.RareCard_Rate_)
        {
            list.Add( new CardMinReward( eCardGrade.kRare, _tbl_chest.RareCard_Min_ ) );
        }

        if(0 < _tbl_chest.EpicCard_Min_ && RATE_MAX <= _tbl_chest.EpicCard_Rate_)
        {
            list.Add( new CardMinReward( eCardGrade.kEpic, _tbl_chest.EpicCard_Min_ ) );
        }

        if(0 < _tbl_chest.LegendCard_Min_ && RATE_MAX <= _tbl_chest.LegendCard_Rate_)
        {
            list.Add( new CardMinReward( eCardGrade.kLegend, _tbl_chest.LegendCard_Min_ ) );
        }

        return list;
    }


    void set_reward_info(ChestTableData _tbl)
    {
        var item_cnt = pop_cards_items_.Count;
        var min_rewards = collect_min_rewards( _tbl );

        // Slots past the reward count are hidden, and rewards past the slot count are not shown.
        // With 4 slots and 1 reward, slot 0 is filled and slots 1 to 3 are disabled.
        for(int k = 0; k < item_cnt; ++k)
        {
            if(min_rewards.Count <= k)
            {
                pop_cards_items_[k].set_disable();
            }
            else
            {
                pop_cards_items_[k].set_card( min_rewards[k] );
            }
        }

        txt_pop_gold_.text = _tbl.Gold_Min_.ToString();
        pop_chest_icon_.sprite = IconSprList.inst_.icon_[Const.ChestGradeIcons[_tbl.ChestGrade_ - 1]];
    }


    void on_response_chest_unlock(bool _is_success, JSONObject _resp)
    {
        SystemMsg.show_wait_msg( false );

        // A failed request shows message 2000004 and restarts the application when it is
        // confirmed.
        if( false == _is_success )
        {
            SystemMsg.show_msg( 2000004, delegate ()
            {
                AppUtil.RestartApplication();
            } );
            return;
        }

        var res_data = _resp[ "data" ];
        // A server-side failure shows the returned code and leaves the flag unset and the popup
        // open, so the unlock can be tried again.
        if( "success" != _resp[ "result" ].str )
        {
            SystemMsg.net_error( res_data[ "code" ].str, MsgTy.kOK, null );
            return;
        }

        // The chest tutorial is marked done only after the server confirms the unlock.
        PlayerPrefs.SetInt( "Chest1Tutorial", 1 );

        var chest_info = NetDataMgr.Instance.Dic_ChestInfo_[3];
        // Updates the cached chest's open time and state from the response before the chest group
        // UI is refreshed from it.
        chest_info.open_time_ = res_data[ "completeValue" ].str;
        chest_info.complete_type_ = 1;

        // 상자 타이머 튜토리얼용 지워진 player prefs 저장 
        string prefs_key = string.Format( "Chest{0}Ads", chest_info.chest_slot_id_ );
        // Writes 0 under the per-slot ads key built from the chest's slot id.
        PlayerPrefs.SetInt( prefs_key, 0 );
        
        OutGameMgr_Temp.inst_.ui_battle.chest_group.update_chest_info();

        // 다시 보상 수령 튜토리얼 - 카드뽑기 연출이 없으므로 따로 두번 터치 하지 않고 바로 닫아주도록 한다.
        chest_popup_.SetActive( false );

        // 보상 수령 튜토리얼 으로 돌아감...
        if(true == is_play_mode_)
        {
            // The play step is still pending, so the hidden buttons come back and the gem mode
            // pointer is shown.
            btn_contents_.SetActive( true );

            play_mode_ui_.SetActive( true );

            AppUtil.AppLog( "View_Tutorial_GemMode_Pointing", string.Empty, string.Empty );
        }
        else
        {
            // No play step is left, so the tutorial object is removed and inst_ is cleared.
            Destroy(this.gameObject);
            inst_ = null;
        }
    }

}

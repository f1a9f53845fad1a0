/*
 * Lobby controller with one live instance, reachable through the static inst_. Awake applies the
 * safe-area layout, prepares tables and audio settings, and instantiates eight menu panels into
 * ui_list_ plus the chest and review popups. Start sends check_lobby; that response stores user,
 * chest and battle-mode data and then requests the character list. Only the second response opens
 * the battle-modes panel, hides the wait message and runs the review and tutorial checks. Update
 * polls the back key and, once per second, the daily shop refresh time.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Security.Cryptography;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.EventSystems;
using DG.Tweening.Plugins;
using System.Text;
using UnityEngine.SceneManagement;

public class OutGameMgr_Temp : MonoBehaviour
{
    /// <summary>
    /// Seconds of real time between checks of the daily shop refresh time in Update.
    /// </summary>
    private const float UI_CHECK_UPDATE_INTERVAL = 1.0f;
    private const string UI_PREFAB_PROFILE = "prefab/out_ui/ui_profile";
    private const string UI_PREFAB_LEAGUE = "prefab/out_ui/ui_league";
    private const string UI_PREFAB_SETTING = "prefab/out_ui/ui_setting";
    private const string UI_PREFAB_CHARACTER = "prefab/out_ui/ui_character";
    private const string UI_PREFAB_SHOP = "prefab/out_ui/ui_shop";
    private const string UI_PREFAB_SOCIAL = "prefab/out_ui/ui_social";
    private const string UI_PREFAB_RANKING = "prefab/out_ui/ui_ranking";
    private const string UI_PREFAB_BATTLE_MODES = "prefab/out_ui/ui_battle_modes";
    private const string POPUP_CHEST_OPEN_COST_PATH = "prefab/out_ui/popup/pop_chest_cost_open";
    private const string POPUP_CHEST_OPEN_RESULT_PATH = "prefab/out_ui/popup/pop_chest_open_result";
    private const string POPUP_CHEST_OPEN_SEQ_PATH = "prefab/out_ui/popup/pop_chest_open_sequence";
    private const string POPUP_REVIEW_PATH = "prefab/out_ui/popup/popup_review";

    //InGame BattleMath
    public CtrUi_Battle Ctr_BattleMatch;

    [SerializeField] private Transform contents_parent_;
    [SerializeField] private Transform popup_parent_;
    [SerializeField] private UITopBar top_hud_;

    /// <summary>
    /// Set in Awake; panels such as UILeague call back through it.
    /// </summary>
    public static OutGameMgr_Temp inst_;
    /// <summary>
    /// Filled by load_ui_prefabs in eUIIndex order. The typed properties at the end cast entries by
    /// that index.
    /// </summary>
    private List<CtrUiPan> ui_list_ = new List<CtrUiPan>();
    /// <summary>
    /// Timestamp string for the next daily shop refresh. It stays empty until Update first reads it
    /// from PlayerPrefs or from a shop rebuild.
    /// </summary>
    private string next_today_shop_refresh_time_ = string.Empty;
    private PopupChestCostOpen popup_chest_cost_;
    private PopupChestOpenResult popup_chest_result_;
    private PopupChestOpenSequence popup_chest_sequence_;
    private GameObject popup_review_;
    /// <summary>
    /// realtimeSinceStartup value after which Update runs its next shop check. It starts at 0, so
    /// the first frame checks at once.
    /// </summary>
    private float next_ui_update_time_;
    /// <summary>
    /// True from the moment request_refresh_lobby_data sends check_lobby until its response
    /// arrives, whether that response succeeds or fails.
    /// </summary>
    private bool is_check_lobby_waiting_ = false;

    private void Awake()
    {
        // inst_ is set before anything else so code run during Awake can reach it. The safe area
        // is applied to the parents before any panels are instantiated under them.
        inst_ = this;
        SetSafeAreaUI();
        // Reading Instance is enough to create the table manager; the value itself is not used.
        var tableMgr_InitOnly = TableDataMgr.Instance;
        JsonTableMgr.create_instnace();
        JsonTableMgr.inst_.load_json_data();

        // A BGM or Sound preference of 1, which is also the default when unset, keeps that channel
        // on. Any other value mutes it.
        if (PlayerPrefs.GetInt("BGM", 1) != 1)
        {
            AudioMgr.Instance.SetBgmVolume(0);
        }
        AudioMgr.Instance.MuteSFX = (PlayerPrefs.GetInt("Sound", 1) != 1);
        load_ui_prefabs();
    }

    private void Start()
    {
        EventSystem es = FindObjectOfType<EventSystem>();
        if (null != es)
        {            
            // Sets the drag threshold to half a centimetre in pixels. At 320 dpi, 0.5 * 320 / 2.54
            // = 62.99, which truncates to 62. A dpi of 0 gives a threshold of 0.
            es.pixelDragThreshold = (int)((0.5f * Screen.dpi) / 2.54f);
        }

        // When no user id is held yet, the one saved under USER_GSN is restored into both
        // NetDataMgr fields.
        if (string.IsNullOrEmpty(NetDataMgr.Instance.MyGsn_))
        {
            NetDataMgr.Instance.MyGsn_ = PlayerPrefs.GetString("USER_GSN");
            NetDataMgr.Instance.MyUserInfo_.gsn_ = NetDataMgr.Instance.MyGsn_;
            Debug.LogFormat("PlayerPrefs-Gsn : {0}", NetDataMgr.Instance.MyGsn_);
        }        

        AppUtil.AppLog("Enter_Lobby", string.Empty, string.Empty);
        Dictionary<string, object> _sendData = new Dictionary<string, object>();
        _sendData.Add("pg", "check_lobby");
        _sendData.Add("gsn", NetDataMgr.Instance.MyGsn_);
        ServerConnectMgr.Instance.WebAPI(_sendData, on_check_lobby_response);
        // The wait message stays up until on_character_get_list_response finishes the startup
        // chain.
        SystemMsg.show_wait_msg(true);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            CheckBackButtonUi();
        }

        // Runs at most once per UI_CHECK_UPDATE_INTERVAL seconds of real time, unaffected by time
        // scale.
        if (Time.realtimeSinceStartup > next_ui_update_time_)
        {
            next_ui_update_time_ = Time.realtimeSinceStartup + UI_CHECK_UPDATE_INTERVAL;
            // The refresh time comes from the TodayRefresh preference. When that is also empty,
            // the shop list is rebuilt and the time it returns is kept.
            if (string.IsNullOrEmpty(next_today_shop_refresh_time_))
            {
                next_today_shop_refresh_time_ = PlayerPrefs.GetString("TodayRefresh", string.Empty);
                if (string.IsNullOrEmpty(next_today_shop_refresh_time_))
                    next_today_shop_refresh_time_ = ui_shop.re_create_today_shop_list();
            }

            TimeSpan _rst = AppUtil.GetRemainTimeSpan(next_today_shop_refresh_time_, false);
            // A negative remaining span means the refresh time has passed. The list is rebuilt and
            // the new time kept, so the next check compares against that new time.
            if (0 > _rst.Ticks)
            {
                next_today_shop_refresh_time_ = ui_shop.re_create_today_shop_list();
            }
        }
    }

    //================================================ <public>
    public void request_refresh_lobby_data()
    {
        if (is_check_lobby_waiting_)
            return;         // 조명이 끝나지 않았으면 재요청 하지 마세요

        // Uses the lighter response handler, which refreshes user, chest and battle-mode data
        // without fetching the character list again.
        SystemMsg.show_wait_msg(true);
        Dictionary<string, object> _sendData = new Dictionary<string, object>();
        _sendData.Add("pg", "check_lobby");
        _sendData.Add("gsn", NetDataMgr.Instance.MyGsn_);
        ServerConnectMgr.Instance.WebAPI(_sendData, on_check_lobby_response_no_chararacter);
        is_check_lobby_waiting_ = true;
    }

    public void open_ui(eUIIndex _ui)
    {
        bool _is_open = false;
        // Settings opens on top of whatever is showing. Any other index closes every panel except
        // the requested one, Settings included.
        if (eUIIndex.kSetting == _ui)
        {
            ui_setting.open_ui(true);
            return;
        }

        // The loop relies on eUIIndex values 0 to Count-1 matching the order of ui_list_. For
        // example, open_ui(kShop) calls open_ui(false) on every other panel and open_ui(true) on
        // the shop.
        for(int i=0;i<ui_list_.Count;i++)
        {
            if (_ui == (eUIIndex)i)
                _is_open = true;
            else
                _is_open = false;

            eUIIndex _cur_index = (eUIIndex)i;
            switch(_cur_index)
            {
                case eUIIndex.kProfile: ui_profile.open_ui(_is_open); break;
                case eUIIndex.kLeague: ui_league.open_ui(_is_open, false); break;
                case eUIIndex.kSetting: ui_setting.open_ui(_is_open); break;
                case eUIIndex.kCharacter: ui_character.open_ui(_is_open); break;
                case eUIIndex.kShop: ui_shop.open_ui(_is_open); break;
                case eUIIndex.kSocial: ui_social.open_ui(_is_open); break;
                case eUIIndex.kRanking: ui_ranking.open_ui(_is_open); break;
                case eUIIndex.kBattleModes: ui_battle.open_ui(_is_open); break;
            }
        }
    }

    public void check_empty_menu_ui()
    {
        // Counts the panels that are active, whatever the variable's name suggests. When none is
        // active, the battle-modes panel is reopened, so closing the last panel falls back to
        // battle modes.
        int _empty_cnt = 0;
        foreach(CtrUiPan ui in ui_list_)
        {
            if (ui.gameObject.activeSelf)
                ++_empty_cnt;
        }

        if (0 >= _empty_cnt)
            ui_battle.open_ui(true);
    }

    public void set_show_contents_hud(bool _show)
    {
        contents_parent_.gameObject.SetActive(_show);
        top_hud_.gameObject.SetActive(_show);
    }

    public void on_chest_open_sequence_complete(string _chest_icon, List<PopupChestOpenSequence.CardData> _cards, bool _enable_2x)
    {
        popup_chest_sequence_.open_ui(false);
        popup_chest_result_.open_ui(true, _chest_icon, _cards, _enable_2x);
    }

    public void update_character_notify(bool _enabled)
    {
        ui_shop.ui_buttom.update_character_new_notify(_enabled);
        ui_character.ui_buttom.update_character_new_notify(_enabled);
        ui_battle.ui_buttom.update_character_new_notify(_enabled);
        ui_social.ui_buttom.update_character_new_notify(_enabled);
        ui_ranking.ui_buttom.update_character_new_notify(_enabled);
    }

    public void update_shop_notify()
    {
        int     _today_confirmable = PlayerPrefs.GetInt("TodayConfirm", 0);
        // A positive TodayConfirm preference turns the shop badge off. A value of 0, or no value,
        // turns it on across all five bottom bars.
        bool    _on = 0 < _today_confirmable ? false : true;
        ui_shop.ui_buttom.update_shop_new_notify(_on);
        ui_character.ui_buttom.update_shop_new_notify(_on);
        ui_battle.ui_buttom.update_shop_new_notify(_on);
        ui_social.ui_buttom.update_shop_new_notify(_on);
        ui_ranking.ui_buttom.update_shop_new_notify(_on);
    }

    public void update_post_notify()
    {
        // The profile badge and the HUD badge light up when post_cnt_ is above zero.
        bool _on = 0 < NetDataMgr.Instance.MyUserInfo_.post_cnt_ ? true : false;
        ui_profile.update_post_new_notify(_on);
        top_hud_.update_profile_new_noti(_on);
    }
    //================================================ <private>
    private void CheckBackButtonUi()
    {
        // Handlers are asked in a fixed order: the system message, the tutorial, the three chest
        // popups, then the panels. The first one that consumes the key ends the search.
        if (null != SystemMsg.inst_ && SystemMsg.inst_.CheckBackKey())
            return;

        if (ChestUITutorial.check_back_key())
            return;

        if (popup_chest_cost_.CheckBackKey())
            return;

        if (popup_chest_result_.CheckBackKey())
            return;

        if (popup_chest_sequence_.CheckBackKey())
            return;

        bool _check_ui = false;
        for (int i = 0; i < ui_list_.Count; i++)
        {
            if (ui_list_[i].CheckBackKey())
            {
                _check_ui = true;
                break;
            }
        }

        // If a panel closed itself, the lobby falls back to battle modes when nothing else remains
        // open. If nothing handled the key, the exit prompt is shown instead.
        if( _check_ui )
        {
            check_empty_menu_ui();
        }
        else
        {
            int _msg_id = 21000006;                                 // Is Exit Game? : 게임을 종료하시겠습니다?
            int _msg_ty = 1;                                        // OK_CANCEL
            SystemMsg.show_msg(_msg_id, (MsgTy)_msg_ty, () => {
                // On confirm, a LoginDEV session quits the application; any other session runs
                // AppUtil.HomeButtonClick(true).
                if (ServerConnectMgr.Instance.LoginDEV)
                    Application.Quit();
                else
                    AppUtil.HomeButtonClick(true);
            });
        }
    }

    private void load_ui_prefabs()
    {
        // The add order fixes each panel's index and must match eUIIndex. The first three panels
        // go under popup_parent_ and the rest under contents_parent_.
        ui_list_.Add(load_ui(UI_PREFAB_PROFILE, popup_parent_));
        ui_list_.Add(load_ui(UI_PREFAB_LEAGUE, popup_parent_));
        ui_list_.Add(load_ui(UI_PREFAB_SETTING, popup_parent_));
        ui_list_.Add(load_ui(UI_PREFAB_CHARACTER, contents_parent_));
        ui_list_.Add(load_ui(UI_PREFAB_SHOP, contents_parent_));
        ui_list_.Add(load_ui(UI_PREFAB_SOCIAL, contents_parent_));
        ui_list_.Add(load_ui(UI_PREFAB_RANKING, contents_parent_));
        ui_list_.Add(load_ui(UI_PREFAB_BATTLE_MODES, contents_parent_));

        popup_chest_cost_ = AppUtil.LoadUI<PopupChestCostOpen>(popup_parent_, POPUP_CHEST_OPEN_COST_PATH);
        popup_chest_result_ = AppUtil.LoadUI<PopupChestOpenResult>(popup_parent_, POPUP_CHEST_OPEN_RESULT_PATH);
        popup_chest_sequence_ = AppUtil.LoadUI<PopupChestOpenSequence>(popup_parent_, POPUP_CHEST_OPEN_SEQ_PATH);
        popup_review_ = AppUtil.LoadUI(popup_parent_, POPUP_REVIEW_PATH);
    }

    /// <summary>
    /// Static, so the count survives scene reloads within one process and restarts at -1 only when
    /// the app restarts.
    /// </summary>
    private static int game_play_cnt_ = -1;
    private void check_game_play_review()
    {
        // Counts lobby entries, but the step that reaches review_turn_ happens only after a win.
        // With review_turn_ 3, the first three calls give 0, 1 and 2. The fourth reaches 3 only if
        // LastGameWin; otherwise the count stays at 2 and the check repeats next time. At 3 the
        // popup shows unless Review is set, and later calls move past 3, so it does not show again
        // in that process.
        if (game_play_cnt_ + 1 == JsonTableMgr.inst_.config_.review_turn_)
        {
            if (ServerConnectMgr.Instance.LastGameWin)
            {
                ++game_play_cnt_;
            }
        }
        else
        {
            ++game_play_cnt_;
        }
        if (game_play_cnt_ == JsonTableMgr.inst_.config_.review_turn_)
        {
            int _is_review = PlayerPrefs.GetInt("Review", 0);
            if (0 >= _is_review)
                popup_review_.SetActive(true);
        }
    }

    private CtrUiPan load_ui(string _prefab_path, Transform _parent)
    {
        // A failed load is logged and returns null. The null is still added to ui_list_, which
        // keeps the later indexes aligned.
        CtrUiPan _obj = AppUtil.LoadUI<CtrUiPan>(_parent, _prefab_path);
        if (null == _obj)
        {
            Debug.LogErrorFormat("Class CtrUiPan Must inherit! - Res:{0}", _prefab_path);
            return null;
        }

        // Each panel receives popup_parent_ to host its own popups.
        _obj.load_popup_ui(popup_parent_);
        return _obj;
    }

    private void SetSafeAreaUI()
    {
        // Unity's safeArea is measured in pixels from the bottom-left corner. Its y is the bottom
        // inset, and screen height minus (y + height) is the top inset. Both insets are turned
        // into fractions of the screen height and scaled by 1280.
        float screen_height = Screen.height;
        Rect screen_safe_area = Screen.safeArea;
        RectTransform contentsRect = contents_parent_.GetComponent<RectTransform>();
        RectTransform popupRect = popup_parent_.GetComponent<RectTransform>();
        RectTransform hudRect = top_hud_.GetComponent<RectTransform>();
        float safe_bottom = 0.0f;
        float safe_top = 0.0f;

        if (0.0f < screen_safe_area.y)
        {
            //hud position fix
            safe_bottom = (screen_safe_area.y / screen_height) * 1280.0f;
            hudRect.anchoredPosition = new Vector2(hudRect.anchoredPosition.x, hudRect.anchoredPosition.y - safe_bottom);
        }
        if (0.0f > screen_safe_area.y + screen_safe_area.height - screen_height)
        {
            safe_top = ((screen_height - (screen_safe_area.y + screen_safe_area.height)) / screen_height) * 1280.0f;
        }

        // Example: screen height 2560, y 80 and safe height 2400 give bottom 40, top 40 and a
        // centre shift of 0, so both rects lose 80 in height. With only a top inset of 64 units,
        // the rects lose 64 in height and move up by 32.
        if (0.0f < safe_top || 0.0f < safe_bottom)
        {
            float safe_center_y = (safe_top - safe_bottom) / 2f;
            float height;

            //---------------------------------------------------------- contents position & size
            height = contentsRect.rect.height;
            contentsRect.anchoredPosition = new Vector2(contentsRect.anchoredPosition.x, contentsRect.anchoredPosition.y + safe_center_y);
            float content_out = height - safe_top - safe_bottom;
            // c_dt_h always equals -(safe_top + safe_bottom), and sizeDelta changes by exactly
            // that amount. The popup block below follows the same steps.
            float c_dt_h = content_out - height;

            contentsRect.sizeDelta = new Vector2(contentsRect.sizeDelta.x, contentsRect.sizeDelta.y + c_dt_h);

            //---------------------------------------------------------- popup position & size
            height = popupRect.rect.height;
            popupRect.anchoredPosition = new Vector2(popupRect.anchoredPosition.x, popupRect.anchoredPosition.y + safe_center_y);
            float popup_out = height - safe_top - safe_bottom;
            float new_h = popup_out - height;
            popupRect.sizeDelta = new Vector2(popupRect.sizeDelta.x, popupRect.sizeDelta.y + new_h);
        }
    }

    // 로비 캐릭터 데이터 받기 전까지는 UI 를 띄우지 마세요!!! 
    private void on_check_lobby_response(bool _is_success, JSONObject _resp)
    {
        // A transport failure shows message 2000004 and restarts the app once the message is
        // dismissed.
        if (false == _is_success)
        {
            Debug.LogError("check_lobby Connection Error!");
            SystemMsg.show_msg(2000004, () => AppUtil.RestartApplication());
            return;
        }

        JSONObject _data_json = _resp["data"];
        string _result = _resp["result"].str;
        if ("success" != _result)
        {
            SystemMsg.net_error(_data_json["code"].str, MsgTy.kOK, () => AppUtil.RestartApplication());
            return;
        }

        // 이 데이터 받기 전까지는 UI 를 띄우지 마세요!!!
        NetDataMgr.Instance.MyUserInfo_.set_user_info(_data_json.GetField("user_info"));
        NetDataMgr.Instance.SetChestList(_data_json.GetField("chest_info"));
        NetDataMgr.Instance.SetBattleModeList(_data_json.GetField("battle_mode"));
        // The battle panel is refreshed only if it is already showing. On first entry it is opened
        // later, in on_character_get_list_response.
        if(ui_battle.gameObject.activeSelf)
        {
            ui_battle.chest_group.update_chest_info();
            ui_battle.update_battle_gold_info();
        }
        PushMgr.clear_all_push();
        Dictionary<string, object> _cha_list_send = new Dictionary<string, object>();
        _cha_list_send.Add("pg", "character_getlist");
        _cha_list_send.Add("gsn", NetDataMgr.Instance.MyGsn_);
        _cha_list_send.Add("char_id", "0");
        // The character list response is what finishes startup. char_id is sent as "0" with this
        // request.
        ServerConnectMgr.Instance.WebAPI(_cha_list_send, on_character_get_list_response);
    }

    // 로비 UI 갱신 전용!!
    private void on_check_lobby_response_no_chararacter(bool _is_success, JSONObject _resp)
    {
        // The wait flag and the wait message are cleared before any check, so a failed or rejected
        // refresh still allows the next request. Unlike startup, a rejected result here shows the
        // error without restarting the app.
        SystemMsg.show_wait_msg(false);
        is_check_lobby_waiting_ = false;
        if (false == _is_success)
        {
            SystemMsg.show_msg(2000004, () => AppUtil.RestartApplication());
            return;
        }

        JSONObject _data_json = _resp["data"];
        string _result = _resp["result"].str;
        if ("success" != _result)
        {
            SystemMsg.net_error(_data_json["code"].str, MsgTy.kOK);
            return;
        }

        // 이 데이터 받기 전까지는 UI 를 띄우지 마세요!!!
        NetDataMgr.Instance.MyUserInfo_.set_user_info(_data_json.GetField("user_info"));
        NetDataMgr.Instance.SetChestList(_data_json.GetField("chest_info"));
        NetDataMgr.Instance.SetBattleModeList(_data_json.GetField("battle_mode"));
        if (ui_battle.gameObject.activeSelf)
        {
            ui_battle.chest_group.update_chest_info();
            ui_battle.update_battle_gold_info();
        }
        PushMgr.clear_all_push();
    }

    public void on_character_get_list_response(bool _is_success, JSONObject _resp)
    {
        if (false == _is_success)
        {
            SystemMsg.show_msg(2000004, () => AppUtil.RestartApplication());
            return;
        }

        JSONObject _data_json = _resp["data"];
        string _result = _resp["result"].str;
        if ("success" != _result)
        {
            SystemMsg.net_error(_data_json["code"].str, MsgTy.kOK, () => AppUtil.RestartApplication());
            return;
        }

        // Character data is stored first, because the character panel, HUD title and badges are
        // then built from NetDataMgr.
        NetDataMgr.Instance.SetHeroList(_data_json.GetField("characterList"));
        ui_character.init_hero_list();
        top_hud_.update_title_info();
        update_shop_notify();
        update_post_notify();

        open_ui(eUIIndex.kBattleModes);
        // A positive league_event_ is reset to 0 before the league panel opens in reward mode over
        // battle modes, so each received value triggers the panel only once.
        if (0 < NetDataMgr.Instance.MyUserInfo_.league_event_)
        {
            NetDataMgr.Instance.MyUserInfo_.league_event_ = 0;
            ui_league.open_ui(true, true);
        }

        SystemMsg.show_wait_msg(false);
        check_game_play_review();
        ChestUITutorial.check_tutorial(popup_parent_);
        AudioMgr.Instance.PlayBGM(UISoundList.inst_.bgm_);

        // Runs last, after all panels and popups for this lobby entry have been set up.
        Resources.UnloadUnusedAssets();
    }
    //////////////////////////////////////////////////////////////// Property
    public UIProfile    ui_profile          { get { return (UIProfile)ui_list_[(int)eUIIndex.kProfile]; } }
    public UILeague     ui_league           { get { return (UILeague)ui_list_[(int)eUIIndex.kLeague]; } }
    public UISetting    ui_setting          { get { return (UISetting)ui_list_[(int)eUIIndex.kSetting]; } }
    public UICharacter  ui_character        { get { return (UICharacter)ui_list_[(int)eUIIndex.kCharacter]; } }
    public UIShop       ui_shop             { get { return (UIShop)ui_list_[(int)eUIIndex.kShop]; } }
    public UISocial     ui_social           { get { return (UISocial)ui_list_[(int)eUIIndex.kSocial]; } }
    public UIRanking    ui_ranking          { get { return (UIRanking)ui_list_[(int)eUIIndex.kRanking]; } }
    public UIBattleModes    ui_battle       { get { return (UIBattleModes)ui_list_[(int)eUIIndex.kBattleModes]; } }
    public UITopBar         ui_top_hud      { get { return top_hud_; } }
    public PopupChestCostOpen       popup_chest_cost    { get { return popup_chest_cost_; } }
    public PopupChestOpenResult     popup_chest_result  { get { return popup_chest_result_; } }
    public PopupChestOpenSequence   popup_chest_seq     { get { return popup_chest_sequence_; } }
}

/*
 * Runs the app's startup sequence: it plays the logo fade, downloads a remote config and any
 * changed data tables, checks the maintenance and required-version flags, logs in to the web API,
 * and then loads the next scene. Start picks the dev or live server and waits for the helper's
 * InitHelper callback before it starts IntroGame. The coroutines hand off in a chain: IntroGame,
 * try_json_update_and_load, on_json_update_completed, agree_policy, Login, request_logon. The
 * login response handler ends the chain by setting intro_state_ to kComplete, which Update picks
 * up. intro_state_, devServer, update_need_tables_, downloaded_jsons_ and is_download_complete_
 * are shared between these steps, and the waiting steps poll them in loops rather than receive
 * results directly.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;
using Firebase.Messaging;

/// <summary>
/// Component for the startup scene; the serialized fields are wired in the inspector, and every
/// step of the intro runs as a coroutine or callback on this object.
/// </summary>
public class LogoMgr : MonoBehaviour
{
    /// <summary>
    /// Seconds allowed for the game-service sign-in callback in GameCenterLogon; a callback that
    /// arrives later than this does not start Login.
    /// </summary>
    const float GAME_CENTER_LOGON_TIME_OUT          = 2.0f;
    /// <summary>
    /// 로딩 이미지
    /// </summary>
    [SerializeField] Transform              loading_img_            = null;

    /// <summary>
    /// 로딩 텍스트 배경(패치정보)
    /// </summary>
    [SerializeField] RectTransform          text_info_bg_           = null;

    /// <summary>
    /// 테이블 파일 다운받는 진행 상황 표시
    /// </summary>
    [SerializeField] Text                   text_info_              = null;

    /// <summary>
    /// Optional override field: when it holds non-empty text, request_logon sends that text as the
    /// gsn instead of USER_GSN, and on_login_response then leaves the stored USER_GSN unchanged.
    /// </summary>
    [SerializeField] Text                   temp_replace_logon_gsn_ = null;

    /// <summary>
    /// Absolute deadline on the Time.realtimeSinceStartup clock, e.g. a call at 10.0 s gives 12.0
    /// s.
    /// </summary>
    float           game_center_logon_time_out_;

    /// <summary>
    /// 개인정보 동의 화면
    /// </summary>
    [SerializeField] GameObject             Pan_AgreeGlobal         = null;
    /// <summary>
    /// Shown during the logo fade and hidden by IntroGame once the fade has finished.
    /// </summary>
    [SerializeField] GameObject             Pan_Logo                = null;
    /// <summary>
    /// Turned on by IntroGame at the same moment Pan_Logo is turned off.
    /// </summary>
    [SerializeField] GameObject             Pan_Intro               = null;
    /// <summary>
    /// Holder of the GSN reset button; it is made visible only on non-mobile platforms in Start and
    /// hidden again in agree_policy, just before Login starts.
    /// </summary>
    [SerializeField] GameObject             Obj_ClearGsn            = null;
    /// <summary>
    /// 로고
    /// </summary>
    [SerializeField] Image                  img_logo                = null;

    /// <summary>
    /// DevServer 여부 (true DevServer / false LIVE)
    /// </summary>
    bool devServer = false;

    /// <summary>
    /// Read only on non-mobile platforms; true sends desktop runs to the live URLs, and false (the
    /// default) sends them to the dev server.
    /// </summary>
    [SerializeField]
    bool EditorServerLive = false;

    /// <summary>
    /// Consulted only on non-mobile platforms when EditorServerLive is false; it then sets
    /// ServerConnectMgr.SuperDev.
    /// </summary>
    [SerializeField]
    bool RenreNo = false;

    /// <summary>
    /// 인트로 단계
    /// </summary>
    eIntroSequence          intro_state_            = eIntroSequence.kError;

    /// <summary>
    /// 테이블 다운받을 url 타임아웃 체크
    /// </summary>
    const float             NETURL_TIME_OUT         = 20.0f;

    /// <summary>
    /// 점검데이터
    /// </summary>
    JSONObject              inspect_state_data_     = null;

    /// <summary>
    /// 업데이트에 필요한 테이블 목록
    /// </summary>
    List<eTables>           update_need_tables_     = new List<eTables>();

    /// <summary>
    /// 다운받는동안 끝났는지
    /// </summary>
    bool                    is_download_complete_   = false;

    /// <summary>
    /// 새로 다운받은 json데이터
    /// </summary>
    List<string>            downloaded_jsons_       = new List<string>();

    /// <summary>
    /// GSN 초기화 버튼 누른지
    /// </summary>
    bool                    is_gsn_clear_event_     = false;

    #region 유니티 콜백
    /// <summary>
    /// Prepares the connection manager and the layout before Start runs, and keeps the loading
    /// spinner hidden until IntroGame reaches its loading step.
    /// </summary>
    void Awake()
    {
        ServerConnectMgr.Instance.InitMgr();
        // A non-zero bottom offset of the safe area makes the info text background 40 units
        // taller, e.g. a height of 80 becomes 120.
        if(0 < Screen.safeArea.y)
        {
            text_info_bg_.sizeDelta = new Vector2(text_info_bg_.sizeDelta.x, text_info_bg_.sizeDelta.y + 40f);
        }
        loading_img_.gameObject.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {
        // Resets QuitAppState to 0 on every launch.
        PlayerPrefs.SetInt("QuitAppState", 0);

        // Desktop and editor runs choose the server from the inspector flags. On Android the
        // launch intent can switch to dev, and every other mobile platform keeps devServer at its
        // default of false, which means live.
        if (Application.isMobilePlatform == false)
        {
            // 개발서버로 연결
            if (EditorServerLive)
            {
                devServer = false;
            }
            else
            {
                devServer = true;
                // Marks that a dev login happened; on_receive_config deletes this key on the next
                // live run.
                PlayerPrefs.SetInt("LASTDEVLOGIN", 1);
                if (RenreNo)
                {
                    ServerConnectMgr.Instance.SuperDev = true;
                }
            }
            
            Obj_ClearGsn.SetActive(true);
        }
        else
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                Check_CustomLauncher();
            }
        }

        // The whole intro sequence starts only inside this callback, so IntroGame does not begin
        // until the helper reports that it is ready.
        TORREREN_AppHelper.Instance.InitHelper("688", delegate() 
        {
            TORREREN_AppHelper.Instance.AppsFlyer_SendInfo("YOUR_APPSFLYER_DEV_KEY", "YOUR_APPLE_APP_ID", "com.obberex.heroes.pocket.arena.pvp");
            StartCoroutine(IntroGame());
        });
    }

    /// <summary>
    /// Reads the extras of the Android launch intent. When Server equals "dev" in any letter case,
    /// it switches to the dev server and can also override the socket IP and port. The work runs
    /// through runOnUiThread, so these fields change whenever the Android UI thread runs the
    /// runnable, not inline in Start. IP and port set here are later overwritten by the config
    /// values in on_receive_config.
    /// </summary>
    void Check_CustomLauncher()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            currentActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                AndroidJavaObject intent = currentActivity.Call<AndroidJavaObject>("getIntent");
                if (intent.Call<bool>("hasExtra", "Server"))
                {
                    string server = intent.Call<string>("getStringExtra", "Server");

                    // ToLower lets "DEV" or "Dev" match as well.
                    if (server.ToLower().Equals("dev"))
                    {
                        devServer = true;
                        PlayerPrefs.SetInt("LASTDEVLOGIN", 1);
                        if (intent.Call<bool>("hasExtra", "IP"))
                        {
                            ServerConnectMgr.Instance.SocketServerIP = intent.Call<string>("getStringExtra", "IP");
                        }

                        if (intent.Call<bool>("hasExtra", "Port"))
                        {
                            ServerConnectMgr.Instance.SocketServerPort = intent.Call<string>("getStringExtra", "Port");
                        }
                    }
                }
            }));
        }
    }

    /// <summary>
    /// Reapplies the socket IP and port from the launch intent without touching devServer.
    /// agree_policy calls it after on_receive_config has written the config host and port, so the
    /// intent values win. It also sets SuperDev, but only when the SuperDev extra equals "RenreNo"
    /// exactly, with case counted.
    /// </summary>
    void Check_CustomSocketServer()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            currentActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                AndroidJavaObject intent = currentActivity.Call<AndroidJavaObject>("getIntent");
                if (intent.Call<bool>("hasExtra", "Server"))
                {
                    string server = intent.Call<string>("getStringExtra", "Server");

                    if (server.ToLower().Equals("dev"))
                    {
                        if (intent.Call<bool>("hasExtra", "IP"))
                        {
                            ServerConnectMgr.Instance.SocketServerIP = intent.Call<string>("getStringExtra", "IP");
                        }

                        if (intent.Call<bool>("hasExtra", "Port"))
                        {
                            ServerConnectMgr.Instance.SocketServerPort = intent.Call<string>("getStringExtra", "Port");
                        }

                        if (intent.Call<bool>("hasExtra", "SuperDev"))
                        {
                            string superDev = intent.Call<string>("getStringExtra", "SuperDev");
                            if (superDev.Equals("RenreNo"))
                            {
                                ServerConnectMgr.Instance.SuperDev = true;
                            }
                        }
                    }

                }
            }));
        }
    }

    /// <summary>
    /// Polls the intro state every frame; only kComplete triggers any action.
    /// </summary>
    void Update()
    {
        switch (intro_state_)
        {
            case eIntroSequence.kComplete:
                {
                    // The state is reset before the scene load, so LoadOutGame runs once and not
                    // on every later frame.
                    intro_state_ = eIntroSequence.kError;

                    LoadOutGame();
                }
                break;
        }
    }

    #endregion

    #region 버튼 이벤트
    /// <summary>
    /// Deletes the stored identity and tutorial keys and sets TUTO to 0, so the next scene load
    /// goes to the tutorial. The flag it sets makes on_login_response return early, so this run
    /// never reaches kComplete or a scene load.
    /// </summary>
    public void on_btn_gsn_clear()
    {
        Debug.LogWarningFormat("Clearing GSN : {0}", PlayerPrefs.GetString("USER_GSN", string.Empty));
        is_gsn_clear_event_ = true;
        PlayerPrefs.DeleteKey("USER_GSN");
        PlayerPrefs.DeleteKey("RNDGUID");
        PlayerPrefs.DeleteKey("Chest1Tutorial");
        PlayerPrefs.DeleteKey("PlayTotorial");
        PlayerPrefs.SetInt("TUTO", 0);
        PlayerPrefs.Save();
    }
    #endregion
    
    #region 시퀀스 함수
    /// <summary>
    /// 인게임씬을 로드
    /// </summary>
    void LoadOutGame()
    {
        // A missing TUTO key or a value of 0 loads the tutorial scene; any other value loads
        // OutGameTemp.
        if (0 == PlayerPrefs.GetInt("TUTO", 0))
        {
            SceneManager.LoadScene("InGameScene_TUTO");
        }
        else
        {
            SceneManager.LoadScene("OutGameTemp");
        }
    }
    #endregion

    #region 로컬 인트로 시퀀셜
    /// <summary>
    /// Analytics setup and events run only on the live server. The logo fades in over 0.2 s and out
    /// over 0.4 s, each followed by a 0.5 s wait, so about 1.2 s pass before the intro panel
    /// appears and the table update coroutine starts.
    /// </summary>
    IEnumerator IntroGame()
    {
        if (false == devServer)
        {
            TORREREN_AppHelper.Instance.FB_Init();
            TORREREN_AppHelper.Instance.FA_Init();
        }

        yield return new WaitForSeconds(0.1f);

        if (false == devServer)
        {
            TORREREN_AppHelper.Instance.FA_LogEvent("App_Open");
            TORREREN_AppHelper.Instance.FB_LogEvent("01_App_Open");
        }

        yield return new WaitForSeconds(0.1f);

        img_logo.DOFade(1.0f, 0.2f);
        yield return new WaitForSeconds(0.5f);

        img_logo.DOFade(0.0f, 0.4f);
        yield return new WaitForSeconds(0.5f);

        if (false == devServer)
        {
            TORREREN_AppHelper.Instance.FA_LogEvent("Logo");
            TORREREN_AppHelper.Instance.FB_LogEvent("02_Logo");
        }

        Pan_Logo.SetActive(false);
        Pan_Intro.SetActive(true);

        // Held only briefly: try_json_update_and_load sets kConfigDownload as soon as it runs.
        intro_state_ = eIntroSequence.kStart;

        if (false == devServer)
        {
            TORREREN_AppHelper.Instance.FA_LogEvent("Loading");
            TORREREN_AppHelper.Instance.FB_LogEvent("04_Loading");
        }

        loading_img_.gameObject.SetActive(true);

        StartCoroutine(try_json_update_and_load());
        yield return null;
    }

    /// <summary>
    /// Registers the push message handlers, sets up ads, passes the dev flag to the connection
    /// manager, updates the daily-login counter, and starts the game-service sign-in. It then waits
    /// 0.3 s and starts Login. Check_CustomSocketServer runs here on dev Android builds, so its
    /// values override the config host and port.
    /// </summary>
    IEnumerator agree_policy()
    {
        // 개인정보 동의
        intro_state_ = eIntroSequence.kAgreePolicy;

        InitFirbaseMSG();

        bool initTableData = TableDataMgr.Instance.isLoadComplete;
        add_test_device_id();

        TORREREN_AppHelper.Instance.Init_AdMobRewardAds("YOUR_ADMOB_AD_UNIT_ID_A", "YOUR_ADMOB_AD_UNIT_ID_B");

        // 개발버전
        ServerConnectMgr.Instance.LoginDEV = devServer;

        // 커스텀 소켓서버 처리
        if (devServer && Application.platform == RuntimePlatform.Android)
        {
            Check_CustomSocketServer();
        }

        // Daily Login
        string dayLoginDate = PlayerPrefs.GetString("DAILYLOGIN", string.Empty);

        // First launch: it logs Day1 and starts the counter at 1.
        if (string.IsNullOrEmpty(dayLoginDate))
        {
            AppUtil.AppLog("DailyLogin", "Login", "Day1");

            PlayerPrefs.SetString("DAILYLOGIN", DateTime.UtcNow.Date.ToShortDateString());
            PlayerPrefs.SetInt("DAILYLOGINCOUNT", 1); // 처음 시작하면 1부터 
        }
        else
        {
            DateTime dt = DateTime.UtcNow;
            // Whole days between the stored UTC date and today. The date is written with
            // ToShortDateString and read back with DateTime.Parse, both under the current culture.
            // Example: stored three days ago with a count of 5 gives dayLoginCount 3 and dl 8, so
            // the counter grows by calendar days elapsed.
            int dayLoginCount = (int)(dt.Date - DateTime.Parse(dayLoginDate).Date).TotalDays;

            // The same day (0), or a stored date later than today (negative), leaves both keys
            // unchanged.
            if (0 < dayLoginCount)
            {
                int dl = PlayerPrefs.GetInt("DAILYLOGINCOUNT", 0) + dayLoginCount;

                AppUtil.AppLog("DailyLogin", "Login", string.Format("Day{0}", dl));

                PlayerPrefs.SetString("DAILYLOGIN", DateTime.UtcNow.Date.ToShortDateString());
                PlayerPrefs.SetInt("DAILYLOGINCOUNT", dl);
            }
        }

        // 게임센터에 로그온
        intro_state_ = eIntroSequence.kGameCenterLogon;
        // The callback is null, so the result is not awaited; the sequence simply continues after
        // the fixed 0.3 s delay.
        TORREREN_AppHelper.Instance.Init_GPGS_AGC(null);
        yield return new WaitForSeconds(0.3f);

        if(false == Application.isMobilePlatform)
        {
            Obj_ClearGsn.SetActive(false);
        }

        // 로그인 (회원가입)
        StartCoroutine(Login());
    }

    /// <summary>
    /// Subscribes to the Firebase token and message events; OnDestroy removes the same handlers
    /// when this object is destroyed.
    /// </summary>
    public void InitFirbaseMSG()
    {
        FirebaseMessaging.TokenReceived += OnTokenReceived;
        FirebaseMessaging.MessageReceived += OnMessageReceived;
    }

    void OnDestroy()
    {
        FirebaseMessaging.TokenReceived -= OnTokenReceived;
        FirebaseMessaging.MessageReceived -= OnMessageReceived;
    }

    public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        UnityEngine.Debug.Log("Received Registration Token: " + token.Token);
    }

    public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
        UnityEngine.Debug.Log("Received a new message from: " + e.Message.From);
    }

    /// <summary>
    /// Starts the sign-in with a deadline. If the callback arrives in time, Login starts whatever
    /// _result is; if it arrives late, nothing further happens.
    /// </summary>
    IEnumerator GameCenterLogon()
    {
        intro_state_ = eIntroSequence.kGameCenterLogon;
        game_center_logon_time_out_ = GAME_CENTER_LOGON_TIME_OUT + Time.realtimeSinceStartup;

        TORREREN_AppHelper.Instance.Init_GPGS_AGC(delegate(bool _result)
        {
            if (Time.realtimeSinceStartup <= game_center_logon_time_out_)
            {
                StartCoroutine(Login());
            }
        });

        yield return null;
    }

    /// <summary>
    /// 광고테스트 ID 넣어줌
    /// </summary>
    void add_test_device_id()
    {
        // Registers a fixed list of device ids with the helper's ad test-device list; the values
        // are passed through unchanged.
        TORREREN_AppHelper.Instance.Add_AdsTestDeviceIDs("361CDD250050F87D1F6388C04F6B9B14");
        TORREREN_AppHelper.Instance.Add_AdsTestDeviceIDs("39c85c2974796bb9e75f20abe296b41b");
        TORREREN_AppHelper.Instance.Add_AdsTestDeviceIDs("E8ED2F21AE68A6968A0DF488FB8EB4EF");
        TORREREN_AppHelper.Instance.Add_AdsTestDeviceIDs("EDC7A998A9481DB29EFDD590B82334F3");
        TORREREN_AppHelper.Instance.Add_AdsTestDeviceIDs("4D25C354FD9B711C8FD1AB63AA72911D");
        TORREREN_AppHelper.Instance.Add_AdsTestDeviceIDs("E1991E851D308D88CCDBA9713957DE54");
        TORREREN_AppHelper.Instance.Add_AdsTestDeviceIDs("d3c86c5c602cb60b53ca2fb8955c543e");
        TORREREN_AppHelper.Instance.Add_AdsTestDeviceIDs("9ac5ba75acf41550401011b2b45aa314");
        TORREREN_AppHelper.Instance.Add_AdsTestDeviceIDs("97e82ccd2cbb840917023f35bfddb64b");
        TORREREN_AppHelper.Instance.Add_AdsTestDeviceIDs("5763d195c440123509cfbc9d22678cf9");
        TORREREN_AppHelper.Instance.Add_AdsTestDeviceIDs("9102619b1244c9672e8c9df9410d05d3");
        TORREREN_AppHelper.Instance.Add_AdsTestDeviceIDs("80AA1AE72EF21DC5B68778FBA24A1E45");
        TORREREN_AppHelper.Instance.Add_AdsTestDeviceIDs("890FEB1BF244D5C8C0F8D349B1EE0435");
        TORREREN_AppHelper.Instance.Add_AdsTestDeviceIDs("1cf469d0ab0293b54a1110c181f163cc");
        TORREREN_AppHelper.Instance.Add_AdsTestDeviceIDs("4e755542185fc66ac42a5c5028ee3212");
        TORREREN_AppHelper.Instance.Add_AdsTestDeviceIDs("6E2750FCE635E4715BCE4C717D7DA677");
        TORREREN_AppHelper.Instance.Add_AdsTestDeviceIDs("12B9749A61BF1CD5B9DE99B49CACB957");
        TORREREN_AppHelper.Instance.Add_AdsTestDeviceIDs("d3c86c5c602cb60b53ca2fb8955c543e");
        TORREREN_AppHelper.Instance.Add_AdsTestDeviceIDs("0243b1afc82979fe67204045eafa7e31");
        TORREREN_AppHelper.Instance.Add_AdsTestDeviceIDs("2D88C70B39E9FBA78B176CB7E106D55B");
        TORREREN_AppHelper.Instance.Add_AdsTestDeviceIDs("D244CEEB2DC4CE8BE3CE574A51CF7FF2");
        TORREREN_AppHelper.Instance.Add_AdsTestDeviceIDs("fa28d60149ee9d564431234afa076099");
        TORREREN_AppHelper.Instance.Add_AdsTestDeviceIDs("3413f4e19000fd0d01404031603a5306");
        TORREREN_AppHelper.Instance.Add_AdsTestDeviceIDs("a16efabee494817dedc708185e703af8");
        TORREREN_AppHelper.Instance.Add_AdsTestDeviceIDs("c65f6df1734e4b9fa9d016a1b20555b7");
        TORREREN_AppHelper.Instance.Add_AdsTestDeviceIDs("4bbadfaf38fb14b4a3144f449caa696e");
        TORREREN_AppHelper.Instance.Add_AdsTestDeviceIDs("62412B1E5D037B287A16892FD2737289");
        TORREREN_AppHelper.Instance.Add_AdsTestDeviceIDs("800E8C5D9F59B4988A909FA9DD0312C7");
        TORREREN_AppHelper.Instance.Add_AdsTestDeviceIDs("6EEAB98868307EF65151567899341D87");
        TORREREN_AppHelper.Instance.Add_AdsTestDeviceIDs("7C4AF4FA4C829B5477B07747F4B0F4EA");
        TORREREN_AppHelper.Instance.Add_AdsTestDeviceIDs("F941EBAC662264DD9EA710EEC26B1099");
        TORREREN_AppHelper.Instance.Add_AdsTestDeviceIDs("0e881ef0ae9bcf77dec0b86430483ed7");
        TORREREN_AppHelper.Instance.Add_AdsTestDeviceIDs("fe621354af8f464ea1f1113ea7a4f92e");
        TORREREN_AppHelper.Instance.Add_AdsTestDeviceIDs("1363F031F0B759C84F1A18C6D984C781");
    }

    /// <summary>
    /// _num 1 opens the first policy document and any other value opens the second. A Korean system
    /// language picks the Korean page, and every other language picks the English one.
    /// </summary>
    public void ClickedAgreeBtns(int _num)
    {
        if (1 == _num)
        {
            if (Application.systemLanguage == SystemLanguage.Korean)
            {
                Application.OpenURL("https://policy.example/doc1/ko");
            }
            else
            {
                Application.OpenURL("https://policy.example/doc1/en");
            }
        }
        else
        {
            if (Application.systemLanguage == SystemLanguage.Korean)
            {
                Application.OpenURL("https://policy.example/doc2/ko");
            }
            else
            {
                Application.OpenURL("https://policy.example/doc2/en");
            }
        }
    }

    /// <summary>
    /// Records consent in AGREEPOLICY, sends analytics events only on the live server, and hides
    /// the consent panel after 0.2 s.
    /// </summary>
    public void BtnClick_AgreeGlobal()
    {
        PlayerPrefs.SetInt("AGREEPOLICY", 1);

        if (false == devServer)
        {
            TORREREN_AppHelper.Instance.FA_LogEvent("PrivacyPolicy_Agree");
            TORREREN_AppHelper.Instance.FB_LogEvent("03b_PrivacyPolicy_Agree");
        }

        // Invoke finds the method by its name string, so renaming DisableAgreePan would stop the
        // panel from closing, with no compile error.
        Invoke("DisableAgreePan", 0.2f);
    }

    void DisableAgreePan()
    {
        Pan_AgreeGlobal.SetActive(false);
    }
    #endregion
    #region 테이블 다운로드 관련

    string CONFIG_PATH
    {
        // devServer is read each time the property is used, so the URL follows any server switch
        // made before try_json_update_and_load runs.
        get { return devServer ? "https://tables.example/PocketHeroesArena/DEV/mph_config.json" : "https://tables.example/PocketHeroesArena/LIVE/mph_config.json"; }
    }

    string JSON_FILE_FORMAT
    {
        // {0} is filled with the ConfigData.TABLE_NAMES entry at the table's enum index in
        // download_tables.
        get { return devServer ? "https://tables.example/PocketHeroesArena/DEV/JSON{0}.json" : "https://tables.example/PocketHeroesArena/LIVE/JSON{0}.json"; }
    }

    #region 테이블 업데이트 및 로딩
    /// <summary>
    /// Loads the local config first, so that on_receive_config can compare it with the remote one.
    /// A failed request shows an error and leaves the state at kConfigDownload, so the wait loop
    /// below keeps polling until the app restarts. On success, any tables that differ are
    /// downloaded and saved. If the download falls short, it falls back to the locally stored data.
    /// </summary>
    IEnumerator try_json_update_and_load()
    {
        intro_state_ = eIntroSequence.kConfigDownload;
        JsonTableMgr.create_instnace();
        JsonTableMgr.inst_.load_config();

        text_info_.text = "5_Loading Config Data";
        // 먼저 config 파일 내려받기
        ServerConnectMgr.Instance.NetRequestUrl(CONFIG_PATH, null, delegate (bool _result, JSONObject _data)
        {
            // 파싱하기
            on_receive_config(_result, _data);
            if (_result)
            {
                string targetStr = string.Empty;
                // The maintenance field carries JSON as an escaped string; its backslashes are
                // stripped before it is parsed into inspect_state_data_.
                targetStr = AppUtil.RemoveCharacterFromString(_data.GetField("maintenance").str, '\\');
                inspect_state_data_ = JSONObject.Create(targetStr);
                intro_state_ = eIntroSequence.kJsonPatchCheck;
            }
        });

        while (eIntroSequence.kConfigDownload == intro_state_)
        {
            yield return new WaitForSeconds(0.2f);
        }

        text_info_.text = "7_Checking Updated Table Data";
        // With no tables to update, it goes straight to on_json_update_completed, and nothing is
        // downloaded or saved.
        if (eIntroSequence.kJsonPatchCheck == intro_state_ && 0 < update_need_tables_.Count)
        {
            // 해당 테이블 내려받기
            StartCoroutine(download_tables());

            while(false == is_download_complete_)
            {
                yield return new WaitForSeconds(0.2f);
            }

            // The counts differ only when download_tables stopped early. In that case local tables
            // are rebuilt and the new config is not written to disk.
            if (update_need_tables_.Count != downloaded_jsons_.Count)
            {
                ServerConnectMgr.Instance.NetRequestRetry(false);

                try_create_local_json();
            }
            else
            {
                // Tables are saved first and the config file second, in that order.
                save_to_downloaded_jsons();

                AppUtil.SaveBinaryFile(JsonTableMgr.inst_.config_.loaded_string_, ConfigData.CONFIG_FILE_NAME);
            }
        }

        on_json_update_completed();
    }

    /// <summary>
    /// 서버에서 테이블을 모두 받음
    /// </summary>
    void on_json_update_completed()
    {
        // Loads the table data, then checks three cases in turn: maintenance, then a forced
        // update, and otherwise the next intro step. Maintenance and forced update both stop the
        // sequence here. Maintenance restarts the app after OK; forced update only opens the store
        // page.
        JsonTableMgr.inst_.load_json_data();

        // 점검 인가
        if (inspect_state_data_.GetField("onoff").str.Equals("1"))
        {
            string msg = JsonTableMgr.inst_.get_localize_str(2000003);
            // Localized string 2000003 is formatted with start_day as {0} and end_day as {1}.
            SystemMsg.show_msg(string.Format(msg, inspect_state_data_.GetField("start_day").str, inspect_state_data_.GetField("end_day").str), MsgTy.kOK, delegate ()
            {
                AppUtil.RestartApplication();
            });
        }

        // 강제 업데이트 인가
        else if (NeedUpdateVersion(JsonTableMgr.inst_.config_.version_))
        {
            // String id 2000002. The callback opens the Android store page on Android and the iOS
            // store link on every other platform.
            SystemMsg.show_msg(2000002, delegate ()
            {
                // 스토어 페이지로 이동
                if (Application.platform == RuntimePlatform.Android)
                {
                    Application.OpenURL("market://details?id=com.obberex.heroes.pocket.arena.pvp");
                }
                else
                {
                    Application.OpenURL("itms-apps://itunes.apple.com/us/app/apple-store/idYOUR_APPLE_APP_ID");
                }
            });
        }
        else
        {
            StartCoroutine(agree_policy());
        }
    }

    /// <summary>
    /// config 받고 파싱하기
    /// </summary>
    void on_receive_config(bool _result, JSONObject _data)
    {
        // On failure it shows the error with a restart and returns, so update_need_tables_ and
        // config_ stay unchanged.
        if (_result == false)
        {
            Debug.LogError("Network Error!");
            SystemMsg.show_msg("NETWORK ERROR!", MsgTy.kOK, delegate () 
            {
                AppUtil.RestartApplication();
            });
            return;
        }
        text_info_.text = "6_Parsing Config Data";
        // The API URL and socket host and port come from the config. On dev Android they are later
        // replaced by Check_CustomSocketServer.
        ServerConnectMgr.Instance.WEB_API_URL = _data.GetField("api").str;

        ServerConnectMgr.Instance.SocketServerIP = _data.GetField("host").str;

        ServerConnectMgr.Instance.SocketServerPort = _data.GetField("port").str;
        ConfigData data_config = new ConfigData();
        data_config.load_config(_data.ToString());
        // Compares the still-current local config with the new one to fill update_need_tables_.
        // This has to happen before config_ is replaced below, or the comparison would be against
        // itself.
        JsonTableMgr.inst_.config_.get_update_require_tables(update_need_tables_, data_config);

        // A live run after a dev login clears the LASTDEVLOGIN marker.
        if (!devServer && 0 < PlayerPrefs.GetInt("LASTDEVLOGIN", 0))
        {
            PlayerPrefs.DeleteKey("LASTDEVLOGIN");
            PlayerPrefs.Save();
        }
		
        // From here on JsonTableMgr holds the remote config, whichever branch
        // try_json_update_and_load takes next.
        JsonTableMgr.inst_.config_ = data_config;
    }
    void save_to_downloaded_jsons()
    {
        // Pairs downloaded_jsons_[i] with update_need_tables_[i]. The two lists line up because
        // download_tables appends in the same order, and this method runs only when the counts
        // match. Table kinds without a case are skipped without error.
        JsonTableMgr mgr = JsonTableMgr.inst_;
        string str = string.Empty;
        for (int i = 0; i < downloaded_jsons_.Count; ++i)
        {
            str = downloaded_jsons_[i];
            text_info_.text = string.Format("9_Saving Downloaded Table Data! ({0}/{1})", i + 1, downloaded_jsons_.Count);
            switch (update_need_tables_[i])
            {
                case eTables.kBattleMode: mgr.battle_mode_.save_to_binary(str); break;
                case eTables.kBulletType: mgr.bullet_type_.save_to_binary(str); break;
                case eTables.kChestCharacterRate: mgr.chest_char_rate_.save_to_binary(str); break;
                case eTables.kCharacter: mgr.character_.save_to_binary(str); break;
                case eTables.kCharacterUpgrade: mgr.char_upgrade_.save_to_binary(str); break;
                case eTables.kCommon: mgr.common_.save_to_binary(str); break;
                case eTables.kChest: mgr.chest_.save_to_binary(str); break;
                case eTables.kClanAttendReward: mgr.clan_attend_reward_.save_to_binary(str); break;
                case eTables.kClanLevel: mgr.clan_level_.save_to_binary(str); break;
                case eTables.kEventReward: mgr.event_reward_.save_to_binary(str); break;
                case eTables.kEvent: mgr.event_.save_to_binary(str); break;
                case eTables.kIngameReward: mgr.ingame_reward_.save_to_binary(str); break;
                case eTables.kLeagueReward: mgr.league_reward_.save_to_binary(str); break;
                case eTables.kLeague: mgr.league_.save_to_binary(str); break;
                case eTables.kPackageItem: mgr.package_item_.save_to_binary(str); break;
                case eTables.kPackageList: mgr.package_list_.save_to_binary(str); break;
                case eTables.kPostMessage: mgr.post_message_.save_to_binary(str); break;
                case eTables.kQuest: mgr.quest_.save_to_binary(str); break;
                case eTables.kQuestReward: mgr.quest_reward_.save_to_binary(str); break;
                case eTables.kRandomNickname: mgr.random_nick_.save_to_binary(str); break;
                case eTables.kShop: mgr.shop_.save_to_binary(str); break;
                case eTables.kShotType: mgr.shot_type_.save_to_binary(str); break;
                case eTables.kStringTable: mgr.string_local_.save_to_binary(str); break;
                case eTables.kTipMessage: mgr.tip_message_.save_to_binary(str); break;
                case eTables.kUserLevel: mgr.user_level_.save_to_binary(str); break;
                case eTables.kResetTiming: mgr.reset_timing_.save_to_binary(str); break;
            }
        }
    }

    void try_create_local_json()
    {
        // Walks every eTables value from kBattleMode up to kMaxEnumState, loading each table and
        // caching it. Tables that were not loaded from a binary file are written back out in
        // binary form. Enum values without a case are passed over.
        JsonTableMgr mgr = JsonTableMgr.inst_;
        for(eTables tb = eTables.kBattleMode; tb < eTables.kMaxEnumState; ++tb)
        {
            switch (tb)
            {
                case eTables.kBattleMode: mgr.battle_mode_.LoadAndCache(); if (false == mgr.battle_mode_.is_binary_load_) { mgr.battle_mode_.save_to_binary(); } break;
                case eTables.kBulletType: mgr.bullet_type_.LoadAndCache(); if (false == mgr.bullet_type_.is_binary_load_) { mgr.bullet_type_.save_to_binary(); } break;
                case eTables.kChestCharacterRate: mgr.chest_char_rate_.LoadAndCache(); if (false == mgr.chest_char_rate_.is_binary_load_) { mgr.chest_char_rate_.save_to_binary(); } break;
                case eTables.kCharacter: mgr.character_.LoadAndCache(); if (false == mgr.character_.is_binary_load_) { mgr.character_.save_to_binary(); } break;
                case eTables.kCharacterUpgrade: mgr.char_upgrade_.LoadAndCache(); if (false == mgr.char_upgrade_.is_binary_load_) { mgr.char_upgrade_.save_to_binary(); } break;
                case eTables.kCommon: mgr.common_.LoadAndCache(); if (false == mgr.common_.is_binary_load_) { mgr.common_.save_to_binary(); } break;
                case eTables.kChest: mgr.chest_.LoadAndCache(); if (false == mgr.chest_.is_binary_load_) { mgr.chest_.save_to_binary(); } break;
                case eTables.kClanAttendReward: mgr.clan_attend_reward_.LoadAndCache(); if (false == mgr.clan_attend_reward_.is_binary_load_) { mgr.clan_attend_reward_.save_to_binary(); } break;
                case eTables.kClanLevel: mgr.clan_level_.LoadAndCache(); if (false == mgr.clan_level_.is_binary_load_) { mgr.clan_level_.save_to_binary(); } break;
                case eTables.kEventReward: mgr.event_reward_.LoadAndCache(); if (false == mgr.event_reward_.is_binary_load_) { mgr.event_reward_.save_to_binary(); } break;
                case eTables.kEvent: mgr.event_.LoadAndCache(); if (false == mgr.event_.is_binary_load_) { mgr.event_.save_to_binary(); } break;
                case eTables.kIngameReward: mgr.ingame_reward_.LoadAndCache(); if (false == mgr.ingame_reward_.is_binary_load_) { mgr.ingame_reward_.save_to_binary(); } break;
                case eTables.kLeagueReward: mgr.league_reward_.LoadAndCache(); if (false == mgr.league_reward_.is_binary_load_) { mgr.league_reward_.save_to_binary(); } break;
                case eTables.kLeague: mgr.league_.LoadAndCache(); if (false == mgr.league_.is_binary_load_) { mgr.league_.save_to_binary(); } break;
                case eTables.kPackageItem: mgr.package_item_.LoadAndCache(); if (false == mgr.package_item_.is_binary_load_) { mgr.package_item_.save_to_binary(); } break;
                case eTables.kPackageList: mgr.package_list_.LoadAndCache(); if (false == mgr.package_list_.is_binary_load_) { mgr.package_list_.save_to_binary(); } break;
                case eTables.kPostMessage: mgr.post_message_.LoadAndCache(); if (false == mgr.post_message_.is_binary_load_) { mgr.post_message_.save_to_binary(); } break;
                case eTables.kQuest: mgr.quest_.LoadAndCache(); if (false == mgr.quest_.is_binary_load_) { mgr.quest_.save_to_binary(); } break;
                case eTables.kQuestReward: mgr.quest_reward_.LoadAndCache(); if (false == mgr.quest_reward_.is_binary_load_) { mgr.quest_reward_.save_to_binary(); } break;
                case eTables.kRandomNickname: mgr.random_nick_.LoadAndCache(); if (false == mgr.random_nick_.is_binary_load_) { mgr.random_nick_.save_to_binary(); } break;
                case eTables.kShop: mgr.shop_.LoadAndCache(); if (false == mgr.shop_.is_binary_load_) { mgr.shop_.save_to_binary(); } break;
                case eTables.kShotType: mgr.shot_type_.LoadAndCache(); if (false == mgr.shot_type_.is_binary_load_) { mgr.shot_type_.save_to_binary(); } break;
                case eTables.kStringTable: mgr.string_local_.LoadAndCache(); if (false == mgr.string_local_.is_binary_load_) { mgr.string_local_.save_to_binary(); } break;
                case eTables.kTipMessage: mgr.tip_message_.LoadAndCache(); if (false == mgr.tip_message_.is_binary_load_) { mgr.tip_message_.save_to_binary(); } break;
                case eTables.kUserLevel: mgr.user_level_.LoadAndCache(); if (false == mgr.user_level_.is_binary_load_) { mgr.user_level_.save_to_binary(); } break;
                case eTables.kResetTiming: mgr.reset_timing_.LoadAndCache(); if (false == mgr.reset_timing_.is_binary_load_) { mgr.reset_timing_.save_to_binary(); } break;
            }
        }

        // Kept aside because the manager instance is released and recreated, and the new instance
        // would otherwise lose the remote config.
        ConfigData save_data = JsonTableMgr.inst_.config_;
        // 인스턴스 재등록
        JsonTableMgr.release_instance();
        JsonTableMgr.create_instnace();
        JsonTableMgr.inst_.config_ = save_data;
    }

    IEnumerator download_tables()
    {
        // Downloads the tables one at a time. Each request is polled until it finishes, fails, or
        // has used 20 s of accumulated frame time. The first failure stops the loop with
        // is_download_complete_ set, leaving downloaded_jsons_ shorter than the list. Example:
        // with 3 tables and a failure on the second, downloaded_jsons_ holds 1 entry and the
        // caller takes the fallback path.
        int count = 0;

        WWW www_data = null;
        string url = string.Empty;
        float time_out_check = 0.0f;
        is_download_complete_ = false;
        downloaded_jsons_.Clear();

        foreach (var table in update_need_tables_)
        {
            ++count;
            time_out_check = 0.0f;
            text_info_.text = string.Format("8_DownLoading TableData ({0}/{1})", count, update_need_tables_.Count);

            url = string.Format(JSON_FILE_FORMAT, ConfigData.TABLE_NAMES[(int)table]);
            www_data = new WWW(url);

            while(false == www_data.isDone && string.IsNullOrEmpty(www_data.error) && time_out_check < NETURL_TIME_OUT)
            {
                yield return null;
                // Time.deltaTime is scaled time, so the timeout counts game time, not wall-clock
                // time.
                time_out_check += Time.deltaTime;
            }

            if(NETURL_TIME_OUT <= time_out_check || null != www_data.error)
            {
                Debug.LogErrorFormat("TABLE DOWNLOAD ERROR! {0} : {1}", ConfigData.TABLE_NAMES[(int)table], www_data.error);
                text_info_.text = string.Format("TABLE DOWNLOAD Check!\n {0}", url);
                www_data.Dispose();
                is_download_complete_ = true;
                yield break; // 문제 있음
            }

            downloaded_jsons_.Add(www_data.text);
            www_data.Dispose();
            www_data = null;
        }

        is_download_complete_ = true;
        yield return null;
    }

    bool NeedUpdateVersion(string _reqVer)
    {
        // Compares major, minor and patch numerically, not as text. Example: 1.10.0 against a
        // required 1.9.5 returns false, because 10 > 9, while 1.2.9 against 1.3.0 returns true at
        // the minor check. Both strings need at least three dot-separated integer parts: extra
        // parts are ignored, and fewer parts or non-numeric parts make the parsing throw.
        string[] nowVer = Application.version.Split(new string[] { "." }, StringSplitOptions.None);
        string[] reqVer = _reqVer.Split(new string[] { "." }, StringSplitOptions.None);

        int[] nowVerNum = new int[] { int.Parse(nowVer[0]), int.Parse(nowVer[1]), int.Parse(nowVer[2]) };
        int[] reqVerNum = new int[] { int.Parse(reqVer[0]), int.Parse(reqVer[1]), int.Parse(reqVer[2]) };

        // 숫자가 작으면 true
        if (nowVerNum[0] < reqVerNum[0])
            return true;
        if (nowVerNum[0] == reqVerNum[0] && nowVerNum[1] < reqVerNum[1])
            return true;
        if (nowVerNum[0] == reqVerNum[0] && nowVerNum[1] == reqVerNum[1] && nowVerNum[2] < reqVerNum[2])
            return true;

        return false;
    }
    #endregion
    #endregion

    IEnumerator Login()
    {
        // Sets kAPILogon and sends the logon after 0.5 s. It then polls until a successful
        // response changes the state. Error responses leave the state unchanged, so the loop keeps
        // polling.
        intro_state_ = eIntroSequence.kAPILogon;
        yield return new WaitForSeconds(0.5f);
        request_logon();

        while (eIntroSequence.kAPILogon == intro_state_)
            yield return new WaitForSeconds(0.1f);
        yield return null;
    }

    #region 로그인 관련
    /// <summary>
    /// 로그인 날림
    /// </summary>
    void request_logon()
    {
        // The gsn comes from the override text field if that is filled, otherwise from USER_GSN.
        // The placeholder values "", "-1", "0" and their quoted forms are all sent as an empty
        // gsn. memberId is a random GUID created once per install and kept in RNDGUID.
        Dictionary<string, object> parameters = new Dictionary<string, object>();

        string gsn = PlayerPrefs.GetString("USER_GSN", string.Empty);

        if(null != temp_replace_logon_gsn_ && false == string.IsNullOrEmpty(temp_replace_logon_gsn_.text))
        {
            gsn = temp_replace_logon_gsn_.text;
        }

        string rndGUID = PlayerPrefs.GetString("RNDGUID", string.Empty);

        if(string.IsNullOrEmpty(rndGUID))
        {
            rndGUID = Guid.NewGuid().ToString();
            PlayerPrefs.SetString("RNDGUID", rndGUID);
        }
        if (string.Empty == gsn || "-1" == gsn || "0" == gsn || "\"-1\"" == gsn || "\"0\"" == gsn)
        {
            Debug.LogFormat("Gsn NotFound! - OldGsn:{0}", gsn);
            gsn = string.Empty;
        }

        parameters.Add("pg",                "check_login");
        parameters.Add("gsn",               gsn);
        parameters.Add("memberType",        "1");
        parameters.Add("memberId",          rndGUID);
        // Local UTC offset in minutes, e.g. +09:00 gives "540" and -05:00 gives "-300".
        parameters.Add("timezone_offset",   DateTimeOffset.Now.Offset.TotalMinutes.ToString());

        ServerConnectMgr.Instance.WebAPI(parameters, on_login_response);
    }

    /// <summary>
    /// 회원가입 응답
    /// </summary>
    void on_member_register(bool _is_success, JSONObject _resp)
    {
        // Connection failures only log. A failed result shows the server's error code. An empty or
        // "-1" gsn shows message 2000004 and restarts; a valid one is stored, and request_logon
        // runs again with it.
        if (false == _is_success)
        {
            Debug.LogError("check_login - connection error!");
            return;
        }

        if ("success" != _resp.GetField("result").str)
        {
            Debug.LogError("member_register - result failed!");
            SystemMsg.net_error(_resp["data"]["code"].str, MsgTy.kOK, null);
            return;
        }

        JSONObject data = _resp["data"];

        string gsn = data["gsn"].str;

        if (string.Empty == gsn || "-1" == gsn)
        {
            SystemMsg.show_msg(2000004, delegate ()
            {
                AppUtil.RestartApplication();
            });
            return;
        }

        PlayerPrefs.SetString("USER_GSN", gsn);

        request_logon();
    }

    /// <summary>
    /// 로그인 요청 응답
    /// </summary>
    void on_login_response(bool _is_success, JSONObject _resp)
    {
        // A connection failure restarts the app, and a failed result shows the server's error
        // code. In both cases intro_state_ stays kAPILogon. When the GSN reset button was pressed,
        // the response is dropped after these checks.
        if (false == _is_success)
        {
            AppUtil.RestartApplication();
            Debug.LogError("check_login - connection error!");
            return;
        }

        JSONObject data = _resp["data"];

        if ("success" != _resp["result"].str)
        {
            Debug.LogError("check_login - result failed!");
            SystemMsg.net_error(data["code"].str, MsgTy.kOK, null);
            return;
        }

        // Returning here leaves intro_state_ at kAPILogon, so Update never loads a scene in this
        // run.
        if (true == is_gsn_clear_event_)
            return;

        // 국가코드
        ServerConnectMgr.Instance.CountryCode = data["country"].str;

        // gsn
        NetDataMgr.Instance.MyGsn_              = data["gsn"].str;
        NetDataMgr.Instance.MyUserInfo_.gsn_    = NetDataMgr.Instance.MyGsn_;

        if (false == devServer)
        {
            // Runs before USER_GSN is written below. An empty stored gsn is therefore reported as
            // a new user (NRU) and a stored one as a returning user (RU).
            if(string.IsNullOrEmpty(PlayerPrefs.GetString("USER_GSN", string.Empty)))
            {
                TORREREN_AppHelper.Instance.FA_LogEvent("Account_Check", "Account", "NRU");
                TORREREN_AppHelper.Instance.FB_LogEvent("05_Account_Check", "Account", "NRU");
            }
            else
            {
                TORREREN_AppHelper.Instance.FA_LogEvent("Account_Check", "Account", "RU");
                TORREREN_AppHelper.Instance.FB_LogEvent("05_Account_Check", "Account", "RU");
            }
        }

        // The server's gsn is stored only when no override gsn was typed, so testing with an
        // override keeps the device's own identity.
        if (null == temp_replace_logon_gsn_ || string.IsNullOrEmpty(temp_replace_logon_gsn_.text))
        {
            PlayerPrefs.SetString("USER_GSN", NetDataMgr.Instance.MyGsn_);
        }

        IAPPurchase.initialize_iap_purchase();

        // Update sees this on the next frame and loads the scene chosen by TUTO.
        intro_state_ = eIntroSequence.kComplete;
    }
    #endregion

    /// <summary>
    /// The values are only compared for equality. kError is both the starting value and the idle
    /// value Update sets after completion, so neither one triggers a scene load.
    /// </summary>
    private enum eIntroSequence
    {
        kError              = -1,   // 실패
        kStart,                     // 인트로 시작
        kConfigDownload,            // 컨피그 데이터 다운로드
        kJsonPatchCheck,            // json패치 검사
        kAgreePolicy,               // 개인정보동의
        kGameCenterLogon,           // 게임센터 로그인
        kAPILogon,                  // API서버 로그인
        kComplete,                  // 인트로 시퀀스 완료
    }
}

// Stand-in for the publisher's app helper plugins (TORREREN_AppHelper, GOS_AppHelper): InitHelper
// calls back at once; analytics events are logged to the console; the game-center sign-in answers
// that no account is signed in; ads show a blank ad and report it watched.
using System;
using UnityEngine;

public class TORREREN_AppHelper
{
    static TORREREN_AppHelper inst_;
    public static TORREREN_AppHelper Instance { get { return inst_ ?? (inst_ = new TORREREN_AppHelper()); } }

    public void InitHelper(string _app_id, Action _on_ready)
    {
        Debug.Log("AppHelper: InitHelper " + _app_id);
        if (_on_ready != null)
            _on_ready();
    }

    public void AppsFlyer_SendInfo(string _dev_key, string _apple_app_id, string _bundle_id) { Debug.Log("AppHelper: AppsFlyer " + _bundle_id); }
    public void FB_Init() { Debug.Log("AppHelper: FB_Init"); }
    public void FA_Init() { Debug.Log("AppHelper: FA_Init"); }
    public void FA_LogEvent(string _event) { Debug.Log("Analytics FA: " + _event); }
    public void FA_LogEvent(string _event, string _param, string _value) { Debug.Log(string.Format("Analytics FA: {0} {1}={2}", _event, _param, _value)); }
    public void FB_LogEvent(string _event) { Debug.Log("Analytics FB: " + _event); }
    public void FB_LogEvent(string _event, string _param, string _value) { Debug.Log(string.Format("Analytics FB: {0} {1}={2}", _event, _param, _value)); }
    public void Add_AdsTestDeviceIDs(string _device_id) { }
    public void Init_AdMobRewardAds(string _unit_a, string _unit_b) { }

    public void GPGS_AGC_UnlockAchievement(string _achievement_id, float _progress) { Debug.Log(string.Format("AppHelper: achievement {0} {1}%", _achievement_id, _progress)); }
    public void GPGS_AGC_SendLeaderboardScore(long _score, string _leaderboard_id) { Debug.Log(string.Format("AppHelper: leaderboard {0} {1}", _leaderboard_id, _score)); }
    public void IAP_FinishPurchase(string _product_id) { Debug.Log("AppHelper: purchase finished " + _product_id); }
    public void TORREREN_MailCS(string _product_name, string _gsn, string _version) { Debug.Log(string.Format("AppHelper: mail to support ({0}, {1}, {2})", _product_name, _gsn, _version)); }

    /// <summary>Ads: a rewarded video can always be shown.</summary>
    public bool isVideoAdsAble { get { return true; } }

    /// <summary>Shows a blank rewarded ad and reports it watched on the next frame.</summary>
    public void ShowRewardedAds(Action<bool> _on_complete)
    {
        Debug.Log("AppHelper: rewarded ad shown (blank)");
        Engine.Post(() => _on_complete(true));
    }

    /// <summary>The home button: the desktop player's window closes.</summary>
    public void HomeButtonClick(bool _exit)
    {
        Debug.Log("AppHelper: home button");
        Application.Quit();
    }

    /// <summary>The native restart: the player starts again from IntroScene.</summary>
    public void AppRestart()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("IntroScene");
    }

    /// <summary>Game-center sign-in: no account here, so it answers false.</summary>
    public void Init_GPGS_AGC(Action<bool> _on_result)
    {
        Debug.Log("AppHelper: game-center sign-in unavailable");
        if (_on_result != null)
            _on_result(false);
    }
}

public class GOS_AppHelper : TORREREN_AppHelper
{
    static GOS_AppHelper inst_;
    public static new GOS_AppHelper Instance { get { return inst_ ?? (inst_ = new GOS_AppHelper()); } }
}

/*
 * The weekly ranking page. Opening requests the list from the server unless a successful reply
 * came less than LIST_GET_COOL_TIME seconds ago. The reply fills the user's own row, stores the
 * deadline string and rebuilds the rank rows from a hidden template. Once a deadline is known,
 * Update refreshes the countdown text every UPDATE_INTERVAL seconds.
 */
using System.Collections.Generic;
using System.Dynamic;
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.UI;

public class WeekRankingPage : MonoBehaviour
{
    /// <summary>
    /// Both intervals are measured in seconds against Time.realtimeSinceStartup, which is not
    /// affected by Time.timeScale.
    /// </summary>
    const float LIST_GET_COOL_TIME  = 60.0f;
    const float UPDATE_INTERVAL     = 1.0f;
    const int RANK_CLEARING_MSG_ID  = 20030014;
    const int RANK_TIMER_FORMAT_ID  = 20030011;

    // 내 정보
    [SerializeField] DefaultRankItemData my_rank_;
    [SerializeField] Text txt_week_limit_time_;

    // 랭킹 리스트
    [SerializeField] DefaultRankItemData default_rank_item_;
    [SerializeField] Transform contents_parent_;

    List<DefaultRankItemData> cached_rank_list_;

    /// <summary>
    /// Starts at 0, so the first open always requests the list.
    /// </summary>
    float next_get_list_enabled_time_;
    float next_update_time_;
        
    /// <summary>
    /// Empty until the first successful reply. While it is empty, Update leaves the countdown
    /// alone.
    /// </summary>
    string week_limit_time_ = string.Empty;

    public void Awake()
    {
        default_rank_item_.gameObject.SetActive(false);
    }

    void Update()
    {
        if (false == string.IsNullOrEmpty(week_limit_time_) &&
            Time.realtimeSinceStartup > next_update_time_)
        {
            // For example, at a real time of 10.2 with next_update_time_ at 10.0, the text updates
            // and the next update is due at 11.2.
            next_update_time_ = Time.realtimeSinceStartup + UPDATE_INTERVAL;
            update_week_limit_time();
        }
    }

    public void open_ui(bool _open)
    {
        this.gameObject.SetActive(_open);
        if (_open)
        {
            AppUtil.AppLog("Click_BotHUD_Ranking");
            // Reopening within the cooldown shows the rows from the previous reply.
            if (Time.realtimeSinceStartup > next_get_list_enabled_time_)
            {
                request_week_rank_list();
            }
        }
    }

    void update_week_limit_time()
    {
        System.TimeSpan time_span = AppUtil.GetRemainTimeSpan(week_limit_time_, true);
        // A negative span means the deadline has passed, so the clearing message replaces the
        // countdown.
        if (0 > time_span.Ticks)
        {
            txt_week_limit_time_.text = JsonTableMgr.inst_.get_localize_str(RANK_CLEARING_MSG_ID);
        }
        else
        {
            string format = JsonTableMgr.inst_.get_localize_str(RANK_TIMER_FORMAT_ID);
            // The format receives whole days, hours and minutes. For example, 2 days 5 hours 30
            // minutes 20 seconds gives TotalDays of about 2.23, so the arguments are 2, 5, 30.
            txt_week_limit_time_.text = string.Format(format, (int)time_span.TotalDays, time_span.Hours, time_span.Minutes);
        }
    }

    // 통신
    void request_week_rank_list()
    {
        Dictionary<string, object> req_protocol = new Dictionary<string, object>();
        req_protocol.Add("pg", "ranking_weekly");
        req_protocol.Add("gsn", NetDataMgr.Instance.MyGsn_);

        SystemMsg.show_wait_msg(true);
        ServerConnectMgr.Instance.WebAPI(req_protocol, on_response_week_rank_list);
    }

    void on_response_week_rank_list(bool _is_success, JSONObject _resp)
    {
        SystemMsg.show_wait_msg(false);
        if (false == _is_success)
        {
            SystemMsg.show_msg(2000004, () =>
            {
                AppUtil.RestartApplication();
            });
            return;
        }

        JSONObject resp_data = _resp["data"];
        if ("success" != _resp["result"].str)
        {
            SystemMsg.net_error(resp_data["code"].str, MsgTy.kOK, null);
            return;
        }

        // The cooldown starts only after a successful reply, so a failed request lets the next
        // open retry.
        next_get_list_enabled_time_ = Time.realtimeSinceStartup + LIST_GET_COOL_TIME;
        
        week_limit_time_ = resp_data["next_ranking"].str;

        // 0. 내 랭크 정보 세팅
        int my_rank_hero_id = int.Parse(resp_data["my_icon"].str);
        string my_rank_nick = resp_data["my_nickname"].str;
        int my_rank = int.Parse(resp_data["my_rank"].str);
        int my_trohpy_score = int.Parse(resp_data["my_score"].str);
        my_rank_.set_rank_data(my_rank_hero_id, my_rank_nick, my_rank, my_trohpy_score, true);

        // Updating at once shows the countdown without waiting for the next Update tick.
        update_week_limit_time();

        // 1. 이전 랭크 아이템 정리.
        if (null != cached_rank_list_)
        {
            foreach(var elem in cached_rank_list_)
            {
                GameObject.Destroy(elem.gameObject);
            }
            cached_rank_list_.Clear();
        }
        else
        {
            cached_rank_list_ = new List<DefaultRankItemData>();
        }

        // 2. 랭크 리스트 셋업
        JSONObject rank_list_node = resp_data["rank"];
        DefaultRankItemData rank_item = null;
        // Each node in the "rank" array becomes one row, in array order.
        foreach(JSONObject node in rank_list_node.list)
        {
            rank_item = GameObject.Instantiate(default_rank_item_, contents_parent_);
            rank_item.set_rank_data(node);
            cached_rank_list_.Add(rank_item);
        }
    }
}

/*
 * Checks the lobby's league and ranking screens against the test server. A second user is created
 * through the server's HTTP API, so the lists hold two users. The week-end test rewrites the
 * server config so that the next login promotes the player and mails a reward. The items helper
 * counts only instantiated list entries, whose names end in (Clone), so template objects in the
 * hierarchy are not counted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using Xunit;

public class LeagueTests : TestEnv
{
    /// <summary>Another player's login on the stand-in server (a new user there).</summary>
    static void other_user_logs_in(string _member_id)
    {
        using (HttpClient http = new HttpClient())
        {
            // The form posts check_login with a new member id, and the server's answer body must
            // contain success.
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "pg", "check_login" }, { "memberId", _member_id } });
            Assert.Contains("success", http.PostAsync(Environment.GetEnvironmentVariable("GAME_SERVER_URL") + "/api", form).Result.Content.ReadAsStringAsync().Result);
        }
    }

    static int items<T>(Component _root) where T : Component
    {
        return _root.GetComponentsInChildren<T>().Count(i => i.name.EndsWith("(Clone)"));
    }

    [Fact]
    public void my_league_lists_its_users_and_the_total_ranking_lists_all_users()
    {
        StartServer();
        other_user_logs_in("other-player");
        OutGameMgr_Temp mgr = run_to_lobby();

        mgr.ui_top_hud.on_btn_league_click();
        // The league button sends a request and shows the wait message, so its hiding marks the
        // answer.
        Assert.True(Engine.RunUntil(() => !SystemMsg.inst_.gameObject.activeSelf, 10f));
        MyLeaguePage my_league = mgr.ui_league.GetComponentInChildren<MyLeaguePage>();
        // Two entries: the player and the other-player account created above.
        Assert.Equal(2, items<DefaultLeagueItemData>(my_league));
        Assert.Contains(JsonTableMgr.inst_.get_localize_str(JsonTableMgr.inst_.FindLeagueByID(1).LeagueName_), Engine.DumpScreen());
        // A positive remaining time means the league's end time lies in the future.
        Assert.True(AppUtil.GetRemainTimeSpan(my_league.league_limit_time, true).Ticks > 0);
        mgr.ui_league.on_tab_total_league();
        // The total tab shows one grade card for each league table row.
        Assert.Equal(JsonTableMgr.inst_.league_.tables_.Count, items<DefaultLeagueGradeCard>(mgr.ui_league));
        mgr.ui_league.on_btn_close();

        mgr.ui_battle.ui_buttom.on_btn_ranking_click();
        mgr.ui_ranking.on_tab_total_click();
        Assert.True(Engine.RunUntil(() => !SystemMsg.inst_.gameObject.activeSelf, 10f));
        TotalRankingPage total = mgr.ui_ranking.GetComponentInChildren<TotalRankingPage>();
        // the week page's answer may hide the wait message before the total page's answer comes
        Assert.True(Engine.RunUntil(() => 2 == items<DefaultRankItemData>(total), 10f));
    }

    [Fact]
    public void the_weeks_end_promotes_the_top_mails_the_reward_and_shows_the_reward_popup()
    {
        // The week end is inserted right after the coupon entry and starts far in the future, so
        // the first login stays in league 1.
        StartServer(ServerConfig(c => c.Replace("\"coupon\": 1,", "\"coupon\": 1, \"league_week_end\": \"2099-01-05 00:00\",")));
        OutGameMgr_Temp mgr = run_to_lobby();
        Assert.Equal(1, NetDataMgr.Instance.MyUserInfo_.league_id_);

        // the config ends the week
        string config = Path.Combine(data_path_, "server-config.json");
        // Moving the week end to one minute ago, in UTC, makes the next login end the week. For
        // example, at 12:30 UTC the entry becomes 12:29 of the same day.
        File.WriteAllText(config, File.ReadAllText(config).Replace("2099-01-05 00:00", DateTime.UtcNow.AddMinutes(-1).ToString("yyyy-MM-dd HH:mm")));
        // PlayerPrefs are saved before the reset so that the second run logs in as the same user.
        PlayerPrefs.Save();
        ResetGame();
        mgr = run_to_lobby();
        // Promotion moves the league id from 1 to 2, and the reward arrives as one mail.
        Assert.Equal(2, NetDataMgr.Instance.MyUserInfo_.league_id_);
        Assert.Equal(1, NetDataMgr.Instance.MyUserInfo_.post_cnt_);

        PopupLeagueReward reward = mgr.ui_league.GetComponentInChildren<PopupLeagueReward>();
        Assert.NotNull(reward);
        // The rank page is created after the popup, so the test waits for it.
        Assert.True(Engine.RunUntil(() => reward.GetComponentInChildren<PopupLeagueRewardRankPage>() != null, 10f));
        Assert.Equal(1, items<DefaultLeagueItemData>(reward));
        // OK on the rank page moves the popup on to its grade page.
        reward.on_btn_rank_page_ok_click();
        Assert.NotNull(reward.GetComponentInChildren<PopupLeagueRewardGradePage>());
    }
}

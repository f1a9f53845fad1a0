/*
 * Holds the account's basic data, read by set_user_info from a JSON object flattened to string
 * pairs. Each value is parsed field by field, and is_initialized_ marks a completed load.
 */
using System.Collections.Generic;


/// <summary>
/// 계정 기본 데이터 저장 스트럭쳐
/// </summary>
public class NetUserInfo
{
    public string gsn_ = string.Empty;
    public string nick_name_ = string.Empty;
    public int league_id_ = -1;
    public int rep_hero_ = -1;
    public long gold_;
    public long jewel_;
    public int level_;
    public int total_exp_;
    public int trophy_max_;     // 트로피 최대
    public int trophy_sum_;     // 트로피 총합
    public int total_win_cnt_;
    public int post_cnt_;
    public int league_event_;   // 리그 이벤트 플래그

    public int achievement_complete_cnt_;
    public int quest_complete_cnt_;

    public bool is_initialized_;

    public NetUserInfo() { }

    public void set_user_info(JSONObject _json_data)
    {
        Dictionary<string, string> _data = _json_data.ToDictionary();
        nick_name_ = _data["nickname"];
        rep_hero_ = int.Parse(_data["rep_hero"]);
        // league_id_ comes from the "grade" key.
        league_id_ = int.Parse(_data["grade"]);
        level_ = int.Parse(_data["level"]);
        gold_ = long.Parse(_data["gold"]);
        jewel_ = long.Parse(_data["jewel"]);
        total_exp_ = int.Parse(_data["exp"]);
        post_cnt_ = int.Parse(_data["post_cnt"]);
        trophy_max_ = int.Parse(_data["trophy_max"]);
        trophy_sum_ = int.Parse(_data["trophy_sum"]);
        // total_win_cnt_ comes from the "win_sum" key.
        total_win_cnt_ = int.Parse(_data["win_sum"]);
        achievement_complete_cnt_ = int.Parse(_data["achievement_cnt"]);
        quest_complete_cnt_ = int.Parse(_data["quest_cnt"]);
        league_event_ = int.Parse(_data["league_flag"]);

        // This is set only after every field has parsed, so a missing key or bad number leaves the
        // flag false.
        is_initialized_ = true;
    }
}

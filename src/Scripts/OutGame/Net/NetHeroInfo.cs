/*
 * Holds one owned hero's stats, filled from a server JSON value by set_data. The payload's string
 * is stripped of backslashes, reparsed as JSON and flattened to string pairs, and each field is
 * parsed as an int. A missing key or non-numeric value throws midway, so fields assigned before it
 * keep their new values.
 */
using System.Collections.Generic;


/// <summary>
/// 유저가 소유한 캐릭터 정보
/// </summary>
public class NetHeroInfo
{
    public int char_id_;
    public int char_lv_ = 1;      // 새 영웅은 레벨 1 (서버와 같음)
    public int skin_id_;
    public int trophy_;     // 캐릭터 트로피
    public int stone_;
    public int health_lv_ = 1;
    public int primary_lv_ = 1;
    public int super_lv_ = 1;

    public NetHeroInfo() { }

    public void set_data(JSONObject _json_data)
    {
        // The hero data arrives as an escaped JSON string inside _json_data.str, so backslashes
        // are removed before it can be reparsed.
        string escape_string = AppUtil.RemoveCharacterFromString(_json_data.str, '\\');
        Dictionary<string, string> temp_dic = JSONObject.Create(escape_string).ToDictionary();

        char_id_ = int.Parse(temp_dic["char_id"]);
        char_lv_ = int.Parse(temp_dic["char_lv"]);
        skin_id_ = int.Parse(temp_dic["skin_id"]);
        trophy_ = int.Parse(temp_dic["trophy"]);
        stone_ = int.Parse(temp_dic["stone"]);
        health_lv_ = int.Parse(temp_dic["health_lv"]);
        primary_lv_ = int.Parse(temp_dic["primary_lv"]);
        super_lv_ = int.Parse(temp_dic["super_lv"]);
    }
}

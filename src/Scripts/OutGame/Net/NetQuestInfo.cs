/*
 * Quest progress read from a server JSON object flattened to string pairs; status_ stays -1 until
 * set_data parses it.
 */
using System.Collections.Generic;


public class NetQuestInfo
{
    public const int COMPLETE = 2;
    public int quest_id_;
    public int cur_cnt_;
    public int status_ = -1;

    public static readonly int[] QUEST_CNT_IDS =
    {
        11200001
    };

    public NetQuestInfo() { }

    public void set_data(JSONObject _json_data)
    {
        Dictionary<string, string> _data = _json_data.ToDictionary();
        quest_id_ = int.Parse(_data["id"]);
        cur_cnt_ = int.Parse(_data["progressCnt"]);
        status_ = int.Parse(_data["status"]);
    }
}

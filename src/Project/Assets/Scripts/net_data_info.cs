/*
 * Keeps client-side copies of server data that arrive as JSONObject payloads. Each Net*Info class
 * reads one JSON record in set_data by turning it into a string dictionary and parsing the fields
 * it needs. NetDataMgr's Set*List methods clear one dictionary and refill it from a JSON array,
 * keyed by each record's id, so every payload fully replaces the earlier one. NetDataMgr is a
 * lazily created singleton reached through Instance, and release_instance drops it so the next
 * access builds a fresh one. NetErrorCode turns server error codes into localized message text.
 */
using UnityEngine;
using System.Collections.Generic;

public class NetAchieveInfo
{
    public const int COMPLETE = 2;
    public int achieve_id_;
    public int step_;
    public int cur_cnt_;
    /// <summary>
    /// Stays -1 until set_data has parsed a record.
    /// </summary>
    public int status_ = -1;

    /// <summary>
    /// Every key is required: a missing key throws KeyNotFoundException from the dictionary
    /// indexer, and a non-numeric value throws FormatException from int.Parse.
    /// </summary>
    public void set_data(JSONObject _json_data)
    {
        Dictionary<string, string> data = _json_data.ToDictionary();

        achieve_id_ = int.Parse(data["id"]);
        step_ = int.Parse(data["step"]);
        cur_cnt_ = int.Parse(data["progressCnt"]);
        status_ = int.Parse(data["status"]);
    }
}

public class NetBattleModeInfo
{
    public eBATTLE_MODE mode_id_;
    public long bonus_gold_;
    public string refresh_time_ = string.Empty;

    public void set_data(JSONObject _json_data)
    {
        Dictionary<string, string> data = _json_data.ToDictionary();

        mode_id_ = (eBATTLE_MODE)int.Parse(data["modeId"]);
        bonus_gold_ = long.Parse(data["bonusGold"]);
        // The refresh time is kept as the raw server string and is not parsed here.
        refresh_time_ = data["init_time"];
    }
}

/// <summary>
/// Slot 1 is the free timed slot and slot 2 the play-count slot, while slots 3 to 6 are the range
/// scanned by NetDataMgr.IsOtherChestRunning; complete_type_ decides what complete_value means.
/// </summary>
public class NetChestInfo
{
    public const int CHEST_SLOT_MIN = 3;
    public const int CHEST_SLOT_MAX = 6;
    public const int FREE_CHEST_SLOT = 1;
    public const int PLAY_CHEST_SLOT = 2;

    public const int TYPE_LOCK = 0;
    public const int TYPE_TIMER = 1;
    public const int TYPE_COUNT = 2;
    public const int TYPE_ADS_OPEN = 3;

    public int chest_slot_id_ = -1;
    public int chest_id_;
    public int complete_type_;
    public string open_time_ = string.Empty;
    public int cur_play_cnt_;

    public void set_data(JSONObject _json_data)
    {
        Dictionary<string, string> data = _json_data.ToDictionary();

        chest_slot_id_ = int.Parse(data["slot_id"]);
        chest_id_ = int.Parse(data["chest_id"]);
        complete_type_ = int.Parse(data["complete_type"]);

        // For the lock and ad-open types neither open_time_ nor cur_play_cnt_ is set, so they keep
        // their defaults on the fresh objects made by SetChestList.
        if (complete_type_ == TYPE_TIMER)
            open_time_ = data["complete_value"];
        else if (complete_type_ == TYPE_COUNT)
            cur_play_cnt_ = int.Parse(data["complete_value"]);
    }

    /// <summary>
    /// Resets the chest, then picks its type in a fixed order: a chest id of zero or less locks it,
    /// a positive ad flag comes before the slot checks, and then the slot decides. On any other
    /// slot, complete_type_ keeps its previous value.
    /// </summary>
    public void refresh_chest_data(int _chest_id, int _ad_show)
    {
        chest_id_ = _chest_id;
        cur_play_cnt_ = 0;
        open_time_ = string.Empty;

        if (0 >= chest_id_)
        {
            complete_type_ = TYPE_LOCK;
            return;
        }

        if (0 < _ad_show)
        {
            complete_type_ = TYPE_ADS_OPEN;
        }
        else if (chest_slot_id_ == FREE_CHEST_SLOT)
        {
            complete_type_ = TYPE_TIMER;
            ChestTableData table = JsonTableMgr.inst_.FindChestByID(chest_id_);
            // The open time is UTC now plus the table's minutes, e.g. 12:00 with OpenTime_ 30
            // gives 12:30, formatted with TIME_14_FORMAT.
            System.DateTime OpenTime = System.DateTime.UtcNow.AddMinutes(table.OpenTime_);
            open_time_ = OpenTime.ToString(Const.TIME_14_FORMAT);
        }
        else if (chest_slot_id_ == PLAY_CHEST_SLOT)
        {
            complete_type_ = TYPE_COUNT;
        }
    }
}

public class NetDataMgr
{
    /// <summary>
    /// Created on first read of Instance and cleared by release_instance.
    /// </summary>
    static NetDataMgr inst_;

    public long booster_max_gold_;
    public long booster_cur_get_;
    public int total_post_cnt_;

    public Dictionary<int, NetChestInfo> Dic_ChestInfo_ = new Dictionary<int, NetChestInfo>();
    public Dictionary<eBATTLE_MODE, NetBattleModeInfo> Dic_BattleModeInfo_ = new Dictionary<eBATTLE_MODE, NetBattleModeInfo>();
    public Dictionary<int, NetHeroInfo> Dic_HeroInfo_ = new Dictionary<int, NetHeroInfo>();
    public Dictionary<int, NetQuestInfo> Dic_QuestInfo_ = new Dictionary<int, NetQuestInfo>();
    public Dictionary<int, NetAchieveInfo> Dic_AchieveInfo_ = new Dictionary<int, NetAchieveInfo>();
    public Dictionary<int, NetPostInfo> Dic_PostInfo_ = new Dictionary<int, NetPostInfo>();
    public NetUserInfo MyUserInfo_ = new NetUserInfo();
    public string MyGsn_ = string.Empty;

    public NetDataMgr()
    {
    }

    /// <summary>
    /// Nulls the collections as well as the instance, so a caller still holding the old object sees
    /// null dictionaries; on_quest_completed checks for this.
    /// </summary>
    public static void release_instance()
    {
        if (null == inst_) return;
        inst_.Dic_ChestInfo_ = null;
        inst_.Dic_BattleModeInfo_ = null;
        inst_.Dic_HeroInfo_ = null;
        inst_.Dic_QuestInfo_ = null;
        inst_.Dic_AchieveInfo_ = null;
        inst_.Dic_PostInfo_ = null;
        inst_.MyUserInfo_ = null;
        inst_ = null;
    }


    /// <summary>
    /// A later record with the same slot id overwrites an earlier one, and an empty list leaves the
    /// dictionary empty.
    /// </summary>
    public void SetChestList(JSONObject _json_data)
    {
        Dic_ChestInfo_.Clear();

        foreach (JSONObject cur_net_data in _json_data.list)
        {
            NetChestInfo info = new NetChestInfo();
            info.set_data(cur_net_data);
            Dic_ChestInfo_[info.chest_slot_id_] = info;
        }
    }

    public void SetBattleModeList(JSONObject _json_data)
    {
        Dic_BattleModeInfo_.Clear();

        foreach (JSONObject cur_net_data in _json_data.list)
        {
            NetBattleModeInfo info = new NetBattleModeInfo();
            info.set_data(cur_net_data);
            Dic_BattleModeInfo_[info.mode_id_] = info;
        }
    }

    public void SetHeroList(JSONObject _json_data)
    {
        Dic_HeroInfo_.Clear();

        foreach (JSONObject cur_net_data in _json_data.list)
        {
            NetHeroInfo info = new NetHeroInfo();
            info.set_data(cur_net_data);
            Dic_HeroInfo_[info.char_id_] = info;
        }
    }

    public void SetQuestList(JSONObject _json_data)
    {
        Dic_QuestInfo_.Clear();

        foreach (JSONObject cur_net_data in _json_data.list)
        {
            NetQuestInfo info = new NetQuestInfo();
            info.set_data(cur_net_data);
            Dic_QuestInfo_[info.quest_id_] = info;
        }
    }

    public void SetAchieveList(JSONObject _json_data)
    {
        Dic_AchieveInfo_.Clear();

        foreach (JSONObject cur_net_data in _json_data.list)
        {
            NetAchieveInfo info = new NetAchieveInfo();
            info.set_data(cur_net_data);
            Dic_AchieveInfo_[info.achieve_id_] = info;
        }
    }

    public void SetPostList(JSONObject _json_data)
    {
        Dic_PostInfo_.Clear();
        // total_cnt is read on its own and does not depend on how many entries the "post" array
        // holds.
        total_post_cnt_ = int.Parse(_json_data["total_cnt"].str);

        JSONObject post_list = _json_data["post"];
        foreach (JSONObject cur_net_data in post_list.list)
        {
            NetPostInfo info = new NetPostInfo();
            info.set_data(cur_net_data);
            Dic_PostInfo_[info.post_seq_] = info;
        }
    }

    public int GetOwnedHeroCount()
    {
        return Dic_HeroInfo_.Count;
    }

    /// <summary>
    /// Returns 0 for a hero that is not owned instead of throwing.
    /// </summary>
    public int GetLowestHeroLevel(int _char_id)
    {
        NetHeroInfo hero_Info = null;
        if (!Dic_HeroInfo_.TryGetValue(_char_id, out hero_Info))
            return 0;

        return GetLowestHeroLevel(hero_Info);
    }

    /// <summary>
    /// Returns the smallest of the three upgrade levels, starting from 99: health 5, primary 3 and
    /// super 7 give 3, while levels all above 99 still return 99.
    /// </summary>
    public int GetLowestHeroLevel(NetHeroInfo _hero)
    {
        int cur_lowest = 99;
        if (cur_lowest > _hero.health_lv_)
            cur_lowest = _hero.health_lv_;
        if (cur_lowest > _hero.primary_lv_)
            cur_lowest = _hero.primary_lv_;
        if (cur_lowest > _hero.super_lv_)
            cur_lowest = _hero.super_lv_;
        return cur_lowest;
    }


    /// <summary>
    /// Returns true if any slot from 3 to 6 other than _SlotID holds a timer chest whose open time
    /// is still in the future. Missing, locked and non-timer slots are skipped, and slots 1 and 2
    /// are never checked.
    /// </summary>
    public bool IsOtherChestRunning(int _SlotID)
    {
        NetChestInfo chest = null;

        for (int idx = NetChestInfo.CHEST_SLOT_MIN; idx < NetChestInfo.CHEST_SLOT_MAX + 1; ++idx)
        {
            if (!Dic_ChestInfo_.TryGetValue(idx, out chest))
                continue;

            if (_SlotID == chest.chest_slot_id_)
                continue;

            if (0 >= chest.chest_id_)
                continue;

            if (NetChestInfo.TYPE_TIMER != chest.complete_type_)
                continue;

            System.TimeSpan span = AppUtil.GetRemainTimeSpan(chest.open_time_, true);
            // Zero or negative ticks mean the timer has already run out, so that slot does not
            // count as running.
            if (0 < span.Ticks)
                return true;
        }
        return false;
    }


    /// <summary>
    /// Adds one to cur_cnt_ of each quest in QUEST_CNT_IDS that the player has. IDs not present are
    /// skipped.
    /// </summary>
    public void on_quest_completed()
    {
        if (null == Dic_QuestInfo_)
            return;

        foreach (var quest_id in NetQuestInfo.QUEST_CNT_IDS)
        {
            if (Dic_QuestInfo_.ContainsKey(quest_id))
            {
                Dic_QuestInfo_[quest_id].cur_cnt_++;
            }
        }
    }

    /// <summary>
    /// Never returns null while the dictionary exists: an unknown id gets a new hero with only
    /// char_id_ set, inserted before it is returned.
    /// </summary>
    public static NetHeroInfo get_hero(int _hero_id)
    {
        // Reading Instance here makes sure inst_ exists before the direct inst_ uses below.
        if (null == Instance.Dic_HeroInfo_)
            return null;

        if (!inst_.Dic_HeroInfo_.ContainsKey(_hero_id))
        {
            NetHeroInfo new_hero = new NetHeroInfo();
            new_hero.char_id_ = _hero_id;
            inst_.Dic_HeroInfo_.Add(_hero_id, new_hero);
        }

        return inst_.Dic_HeroInfo_[_hero_id];
    }
    /// <summary>
    /// added_new must be computed before get_hero, because get_hero inserts the missing hero and
    /// the check would then always be false. Example: hero 7 absent, add 5 gives a new entry with
    /// stone_ 5 and returns true.
    /// </summary>
    public static bool add_hero_stone(int _hero_id, int _add_cnt)
    {
        if (null == Instance.Dic_HeroInfo_)
            return false;

        bool added_new = (!inst_.Dic_HeroInfo_.ContainsKey(_hero_id));
        NetHeroInfo new_hero_info = get_hero(_hero_id);
        new_hero_info.stone_ += _add_cnt;
        return added_new;
    }

    /// <summary>
    /// Same as add_hero_stone, except the stone count is overwritten instead of added to.
    /// </summary>
    public static bool set_hero_stone(int _hero_id, int _total_cnt)
    {
        if (null == Instance.Dic_HeroInfo_)
            return false;

        bool added_new = (!inst_.Dic_HeroInfo_.ContainsKey(_hero_id));
        NetHeroInfo new_hero_info = get_hero(_hero_id);
        new_hero_info.stone_ = _total_cnt;
        return added_new;
    }

    /// <summary>
    /// Lazily creates the single manager, so it never returns null.
    /// </summary>
    public static NetDataMgr Instance
    {
        get
        {
            // 스태틱 변수가 null 이면 객체를 생성한다.
            if (inst_ == null)
                inst_ = new NetDataMgr();
            // 해당 스크립트의 인스턴스를 리턴한다.
            return inst_;
        }
    }
}

public static class NetErrorCode
{
    private const int DEFAULT_ERROR_MSG_ID = 2000005;

    /// <summary>
    /// Known codes return their mapped localized string. Any other code uses the default message as
    /// a format string with the code as its argument.
    /// </summary>
    public static string GetSysMsgByErrorCode(int _code)
    {
        if (DIC_ID_CODES.ContainsKey(_code))
        {
            return JsonTableMgr.inst_.get_localize_str(DIC_ID_CODES[_code], SystemLanguage.Unknown);
        }
        string unknown_error = JsonTableMgr.inst_.get_localize_str(DEFAULT_ERROR_MSG_ID, SystemLanguage.Unknown);
        return string.Format(unknown_error, _code);
    }

    /// <summary>
    /// Maps server error codes to localization ids, and codes not listed fall back to
    /// DEFAULT_ERROR_MSG_ID.
    /// </summary>
    private static readonly Dictionary<int, int> DIC_ID_CODES = new Dictionary<int, int>()
    {
        { 4,   2000006 },
        { 5,   2000007 },
        { 6,   2000008 },

        { 301,  2000009 },
        { 302,  2000010 },
        { 303,  2000011 },
        { 304,  2000012 },
        { 305,  2000013 },

        { 310,  2000014 },
        { 311,  2000015 },
        { 312,  2000016 },
        { 313,  2000017 },
        { 314,  2000018 },
        { 315,  2000019 },
        { 316,  2000020 },
        { 317,  2000021 },
        { 318,  2000022 },
        { 319,  2000023 },
        { 320,  2000024 },
        { 330,  2000025 },

        { 500,  2000026 },
        { 501,  2000027 },
        { 502,  2000028 },
    };
}

/*
 * Holds a downloaded configuration: ad and review turn counters, a version string, a coupon flag
 * and one version number per data table. TABLE_NAMES, table_num_list_ and eTables are parallel,
 * because each index i is cast to eTables and used as a position in both.
 * get_update_require_tables compares two instances slot by slot to pick the tables that need
 * refreshing. load_config() loads the saved copy through AppUtil, while load_config(string) parses
 * text directly.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConfigData
{
    public const string CONFIG_FILE_NAME = "ConfigData";

    // ★해당 리스트의 값 변경시 저장된 서버 검사 목록도 같이 초기화해줘야 한다. AppUtil.LoadData(Application.persistentDataPath, "ConfigData"); <- 이 값을 PlayPrefs.DeleteKey하면됨.
    public static readonly string[] TABLE_NAMES = { 
                "BattleModeTable"      
                , "BulletTypeTable"      
                , "ChestCharacterRateTable"      
                , "CharacterTable"      
                , "CharacterUpgradeTable"      
                , "CommonTable"      
                , "ChestTable"      
            , "ClanAttendRewardTable"
            , "ClanLevelTable"      
                , "EventRewardTable"      
                , "EventTable"      
                , "IngameRewardTable"      
                , "LeagueRewardTable"      
                , "LeagueTable"      
                , "PackageItemTable"      
                , "PackageListTable"      
                , "PostMessageTable"      
                , "QuestTable"      
                , "QuestRewardTable"      
                , "RandomNicknameTable"      
                , "ShopTable"      
                , "ShotTypeTable"      
                , "TipMessageTable"      
                , "UserLevelTable"      
                , "ResetTimingTable"      
                , "StringTable"      
                , };

    /// <summary>
    /// -1 marks a counter that was not loaded; review_turn_ keeps it when the config has no
    /// review_turn key.
    /// </summary>
    public int more_game_turn_ = -1;
    public int interad_turn_ = -1;
    public int review_turn_ = -1;

    public string version_ = string.Empty;
    /// <summary>
    /// Raw text passed to the last load_config call.
    /// </summary>
    public string loaded_string_ = string.Empty;

    public int coupon_open_;

    /// <summary>
    /// One entry per TABLE_NAMES slot, -1 meaning no number known.
    /// </summary>
    public List<int> table_num_list_;
    public Dictionary<string, string> config_;

    public ConfigData()
    {
        table_num_list_ = new List<int>();
        for (int i = 0; TABLE_NAMES.Length > i; ++i)
        {
            table_num_list_.Add(-1);
        }
    }

    /// <summary>
    /// Requires the keys moregame_turn, interad_turn, version and coupon, whose values must parse
    /// as integers where int.Parse is used; a missing key throws KeyNotFoundException.
    /// </summary>
    public void load_config(string _loaded_data)
    {
        loaded_string_ = _loaded_data;

        config_ = JSONObject.Create(_loaded_data).ToDictionary();
        more_game_turn_ = int.Parse(config_["moregame_turn"]);
        interad_turn_ = int.Parse(config_["interad_turn"]);
        if (config_.ContainsKey("review_turn"))
            review_turn_ = int.Parse(config_["review_turn"]);
        version_ = config_["version"];

        coupon_open_ = int.Parse(config_["coupon"]);

        // Without tabledata, table_num_list_ keeps its earlier values: -1 from the constructor, or
        // whatever a previous load set.
        if (!config_.ContainsKey("tabledata"))
            return;

        // Backslashes are stripped so the nested JSON text can be parsed as its own object.
        string json_table_data = AppUtil.RemoveCharacterFromString(config_["tabledata"], '\\');
        Dictionary<string, string> table_data = JSONObject.Create(json_table_data).ToDictionary();

        for (int i = 0; TABLE_NAMES.Length > i; ++i)
            table_num_list_[i] = get_table_number(table_data, (eTables)i);
    }

    public void load_config()
    {
        object config_data = AppUtil.LoadBinaryData(CONFIG_FILE_NAME);
        if (null == config_data)
            return;
        load_config(config_data.ToString());
    }

    /// <summary>
    /// Fills _ret, after clearing it, with tables whose numbers differ between _check and this
    /// instance. For example, this holding [3, 5, -1] and _check holding [3, 6, -1] gives only
    /// (eTables)1. A LASTDEVLOGIN preference above 0 (the default is 0 when unset) selects every
    /// table. _check.table_num_list_ must have at least TABLE_NAMES.Length entries.
    /// </summary>
    public void get_update_require_tables(List<eTables> _ret, ConfigData _check)
    {
        _ret.Clear();

        if (PlayerPrefs.GetInt("LASTDEVLOGIN", 0) > 0)
        {
            for (int i = 0; TABLE_NAMES.Length > i; ++i)
            {
                _ret.Add((eTables)i);
            }
        }
        else
        {
            for (int i = 0; TABLE_NAMES.Length > i; ++i)
            {
                if (_check.table_num_list_[i] != table_num_list_[i])
                    _ret.Add((eTables)i);
            }
        }
    }

    /// <summary>
    /// The number is read as a float and cast to int, which truncates toward zero, so 4.9 becomes
    /// 4; a table absent from the config gives -1.
    /// </summary>
    private int get_table_number(Dictionary<string, string> _config_data, eTables _enum_key)
    {
        string table_name = TABLE_NAMES[(int)_enum_key];
        if (_config_data.ContainsKey(table_name))
            return (int)JSONObject.Create(_config_data[table_name]).f;
        return -1;
    }

}

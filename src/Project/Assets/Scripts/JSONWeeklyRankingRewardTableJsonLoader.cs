/*
 * Loads a weekly ranking reward table whose rows each hold a reward ID, a minimum rank, a maximum
 * rank and a chest ID as integers. The base class parses the JSONWeeklyRankingRewardTable resource
 * with MiniJSON and converts one field per getter call, returning -1 for a JSON null. The derived
 * loader first reads WeeklyRankingRewardTable.bytes from the persistent data path, which
 * save_to_binary fills with the resource text, and falls back to the resource when that file is
 * missing or unparseable. It then builds a typed row for every entry, and its getters read those
 * rows by list position.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections.Generic;
using MiniJSON;

public class JSONWeeklyRankingRewardTableJsonLoader
{
    /// <summary>
    /// Holds the resource rows after base LoadAndCache; stays null if only the saved file was
    /// parsed.
    /// </summary>
    public List<object> JsonData_;

    private string LoadJsonText()
    {
        var Asset = Resources.Load("JsonRes/JSONWeeklyRankingRewardTable") as TextAsset;
        return Asset.text;
    }

    public virtual void LoadAndCache()
    {
        JsonData_ = Json.Deserialize(LoadJsonText()) as List<object>;
    }

    public virtual int GetWeeklyRankingRewardID(int _Index)
    {
        object ret = null;

        // Looks up the key in the row at that list position; an absent key throws, and only a null
        // value maps to -1.
        ret = (JsonData_[_Index] as Dictionary<string, object>)["WeeklyRankingRewardID"];
        if (ret == null)
            return -1;
        // Convert.ChangeType turns the parsed integer or floating value into an int and throws
        // OverflowException beyond the int range.
        return (int)Convert.ChangeType(ret, typeof(int));
    }

    public virtual int GetMinRank(int _Index)
    {
        object ret = null;

        ret = (JsonData_[_Index] as Dictionary<string, object>)["MinRank"];
        if (ret == null)
            return -1;
        return (int)Convert.ChangeType(ret, typeof(int));
    }

    public virtual int GetMaxRank(int _Index)
    {
        object ret = null;

        ret = (JsonData_[_Index] as Dictionary<string, object>)["MaxRank"];
        if (ret == null)
            return -1;
        return (int)Convert.ChangeType(ret, typeof(int));
    }

    public virtual int GetChestID(int _Index)
    {
        object ret = null;

        ret = (JsonData_[_Index] as Dictionary<string, object>)["ChestID"];
        if (ret == null)
            return -1;
        return (int)Convert.ChangeType(ret, typeof(int));
    }

    public void save_to_binary(string _data_string)
    {
        string file_path = string.Empty;
        // Same file name that LoadBinaryData reads, so both must change together.
        file_path = string.Format("{0}/WeeklyRankingRewardTable.bytes", Application.persistentDataPath);
        File.WriteAllText(file_path, _data_string);
    }

    public void save_to_binary()
    {
        string json_string = LoadJsonText();
        // The resource text is saved as is; an empty asset is logged and no file is written.
        if (string.IsNullOrEmpty(json_string))
        {
            Debug.LogError("WeeklyRankingRewardTable Save To Binary Failed!");
            return;
        }
        save_to_binary(json_string);
    }


}

public class WeeklyRankingRewardTableData
{
    /// <summary>
    /// Defaults of -1 mark a row field that was never assigned.
    /// </summary>
    public int WeeklyRankingRewardID_ = -1;
    public int MinRank_ = -1;
    public int MaxRank_ = -1;
    public int ChestID_ = -1;
    
    /// <summary>
    /// Returns a separate object with the four values copied, so edits to it do not reach tables_.
    /// </summary>
    public WeeklyRankingRewardTableData get_clone()
    {
        WeeklyRankingRewardTableData retData = new WeeklyRankingRewardTableData();
        retData.WeeklyRankingRewardID_ = WeeklyRankingRewardID_;
        retData.MinRank_ = MinRank_;
        retData.MaxRank_ = MaxRank_;
        retData.ChestID_ = ChestID_;
        return retData;
    }
}

public class WeeklyRankingRewardTableLoader : JSONWeeklyRankingRewardTableJsonLoader
{
    /// <summary>
    /// Rows in file or resource order, replaced by a new list on every LoadAndCache call.
    /// </summary>
    public List<WeeklyRankingRewardTableData> tables_;
    /// <summary>
    /// Reports whether the last LoadAndCache used the saved file (true) or the resource (false).
    /// </summary>
    public bool is_binary_load_ = false;

    /// <summary>
    /// Yields the saved text, or null when the file is absent so LoadAndCache falls back.
    /// </summary>
    private object LoadBinaryData()
    {
        object ret = null;
        string file_path = string.Empty;
        file_path = string.Format("{0}/WeeklyRankingRewardTable.bytes", Application.persistentDataPath);

        if (!string.IsNullOrEmpty(file_path) && File.Exists(file_path))
        {
            ret = File.ReadAllText(file_path);
        }

        return ret;
    }

    /// <summary>
    /// Picks a source, then rebuilds tables_. Order matters: the resource is loaded before
    /// json_data is chosen so the fallback list is ready.
    /// </summary>
    public override void LoadAndCache()
    {
        var binObj = LoadBinaryData();
        if (binObj == null)
        {
            Debug.LogError("WeeklyRankingRewardTable.bytes Load Failed! - Auto Try Json Load!");
            base.LoadAndCache();
        }
        // A saved file that is present but malformed or not a top-level array gives null here and
        // triggers the resource fallback below.
        var json_data = binObj == null ? JsonData_ : MiniJSON.Json.Deserialize(binObj.ToString()) as List<object>;
        if (json_data == null)
        {
            Debug.LogError("WeeklyRankingRewardTable.bytes Load Failed! - Auto Try Json Load!");
            base.LoadAndCache();
            json_data = JsonData_;
        }
        // True only when json_data is the list parsed from the file, since that list is never the
        // one stored in JsonData_.
        is_binary_load_ = json_data != JsonData_;
        tables_ = new List<WeeklyRankingRewardTableData>();

        // Expects every element to be an object carrying all four keys with numbers; for example
        // {"MinRank": 1, "MaxRank": 10, ...} gives MinRank_ 1 and MaxRank_ 10. A null value throws
        // here.
        foreach(Dictionary<string, object> data in json_data)
        {
            WeeklyRankingRewardTableData tempTable = new WeeklyRankingRewardTableData();
            tempTable.WeeklyRankingRewardID_ = (int)Convert.ChangeType(data["WeeklyRankingRewardID"], typeof(int));
            tempTable.MinRank_ = (int)Convert.ChangeType(data["MinRank"], typeof(int));
            tempTable.MaxRank_ = (int)Convert.ChangeType(data["MaxRank"], typeof(int));
            tempTable.ChestID_ = (int)Convert.ChangeType(data["ChestID"], typeof(int));
            tables_.Add(tempTable);
        }
    }
    /// <summary>
    /// Hands out the shared cached row; use GetClone when the caller needs to modify it.
    /// </summary>
    public WeeklyRankingRewardTableData Get(int _index)
    {
        return tables_[_index];
    }

    public WeeklyRankingRewardTableData GetClone(int _index)
    {
        return tables_[_index].get_clone();
    }


    /// <summary>
    /// Overrides read from tables_ rather than JsonData_, so they match whichever source
    /// LoadAndCache used and throw before it has run.
    /// </summary>
    public override int GetWeeklyRankingRewardID(int _index)
    {
        return tables_[_index].WeeklyRankingRewardID_;
    }
    public override int GetMinRank(int _index)
    {
        return tables_[_index].MinRank_;
    }
    public override int GetMaxRank(int _index)
    {
        return tables_[_index].MaxRank_;
    }
    public override int GetChestID(int _index)
    {
        return tables_[_index].ChestID_;
    }
}

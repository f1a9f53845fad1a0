/*
 * Loads a user level table whose rows each hold a level, two experience values and two reward
 * slots of type, ID and count, all integers. The base class parses the JSONUserLevelTable text
 * asset from Resources with MiniJSON, and its getters look a key up in the parsed row dictionary
 * on every call. save_to_binary copies that resource text to UserLevelTable.bytes in
 * Application.persistentDataPath. The derived loader reads that file first, falls back to the
 * resource when the file is absent or does not parse to a list, and caches typed rows that its
 * overriding getters return.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections.Generic;
using MiniJSON;

public class JSONUserLevelTableJsonLoader
{
    /// <summary>
    /// One dictionary per row in resource order; an index used by the getters is a position in this
    /// list.
    /// </summary>
    public List<object> JsonData_;

    private string LoadJsonText()
    {
        // The path is relative to a Resources folder with no extension; the asset must be a
        // TextAsset.
        var Asset = Resources.Load("JsonRes/JSONUserLevelTable") as TextAsset;
        return Asset.text;
    }

    public virtual void LoadAndCache()
    {
        // Replaces any earlier list, so calling it again re-parses the resource from scratch.
        JsonData_ = Json.Deserialize(LoadJsonText()) as List<object>;
    }

    public virtual int GetUserLevel(int _Index)
    {
        object ret = null;

        // Only a key present with a JSON null value yields -1; an absent key throws
        // KeyNotFoundException. A parsed 12 converts to 12, and a fractional 2.5 is rounded to
        // even, giving 2.
        ret = (JsonData_[_Index] as Dictionary<string, object>)["UserLevel"];
        if (ret == null)
            return -1;
        return (int)Convert.ChangeType(ret, typeof(int));
    }

    public virtual int GetNecessaryExp(int _Index)
    {
        object ret = null;

        ret = (JsonData_[_Index] as Dictionary<string, object>)["NecessaryExp"];
        if (ret == null)
            return -1;
        return (int)Convert.ChangeType(ret, typeof(int));
    }

    public virtual int GetAccumulateExp(int _Index)
    {
        object ret = null;

        ret = (JsonData_[_Index] as Dictionary<string, object>)["AccumulateExp"];
        if (ret == null)
            return -1;
        return (int)Convert.ChangeType(ret, typeof(int));
    }

    public virtual int GetLevelUpReward1Type(int _Index)
    {
        object ret = null;

        ret = (JsonData_[_Index] as Dictionary<string, object>)["LevelUpReward1Type"];
        if (ret == null)
            return -1;
        return (int)Convert.ChangeType(ret, typeof(int));
    }

    public virtual int GetLevelUpReward1ID(int _Index)
    {
        object ret = null;

        ret = (JsonData_[_Index] as Dictionary<string, object>)["LevelUpReward1ID"];
        if (ret == null)
            return -1;
        return (int)Convert.ChangeType(ret, typeof(int));
    }

    public virtual int GetLevelUpReward1Count(int _Index)
    {
        object ret = null;

        ret = (JsonData_[_Index] as Dictionary<string, object>)["LevelUpReward1Count"];
        if (ret == null)
            return -1;
        return (int)Convert.ChangeType(ret, typeof(int));
    }

    public virtual int GetLevelUpReward2Type(int _Index)
    {
        object ret = null;

        ret = (JsonData_[_Index] as Dictionary<string, object>)["LevelUpReward2Type"];
        if (ret == null)
            return -1;
        return (int)Convert.ChangeType(ret, typeof(int));
    }

    public virtual int GetLevelUpReward2ID(int _Index)
    {
        object ret = null;

        ret = (JsonData_[_Index] as Dictionary<string, object>)["LevelUpReward2ID"];
        if (ret == null)
            return -1;
        return (int)Convert.ChangeType(ret, typeof(int));
    }

    public virtual int GetLevelUpReward2Count(int _Index)
    {
        object ret = null;

        ret = (JsonData_[_Index] as Dictionary<string, object>)["LevelUpReward2Count"];
        if (ret == null)
            return -1;
        return (int)Convert.ChangeType(ret, typeof(int));
    }

    public void save_to_binary(string _data_string)
    {
        string file_path = string.Empty;
        // The text is written unchanged; once this file exists, the derived loader uses it instead
        // of the resource on every later load.
        file_path = string.Format("{0}/UserLevelTable.bytes", Application.persistentDataPath);
        File.WriteAllText(file_path, _data_string);
    }

    public void save_to_binary()
    {
        // Copies the bundled resource text so the saved file matches it row for row; an empty text
        // is logged and nothing is written.
        string json_string = LoadJsonText();
        if (string.IsNullOrEmpty(json_string))
        {
            Debug.LogError("UserLevelTable Save To Binary Failed!");
            return;
        }
        save_to_binary(json_string);
    }


}

public class UserLevelTableData
{
    /// <summary>
    /// Every field starts at -1 and keeps that value only if a row is built without assigning it;
    /// LoadAndCache assigns all nine.
    /// </summary>
    public int UserLevel_ = -1;
    public int NecessaryExp_ = -1;
    public int AccumulateExp_ = -1;
    public int LevelUpReward1Type_ = -1;
    public int LevelUpReward1ID_ = -1;
    public int LevelUpReward1Count_ = -1;
    public int LevelUpReward2Type_ = -1;
    public int LevelUpReward2ID_ = -1;
    public int LevelUpReward2Count_ = -1;
    
    /// <summary>
    /// Field-by-field copy of all nine values, returning an independent row the caller may change
    /// freely.
    /// </summary>
    public UserLevelTableData get_clone()
    {
        UserLevelTableData retData = new UserLevelTableData();
        retData.UserLevel_ = UserLevel_;
        retData.NecessaryExp_ = NecessaryExp_;
        retData.AccumulateExp_ = AccumulateExp_;
        retData.LevelUpReward1Type_ = LevelUpReward1Type_;
        retData.LevelUpReward1ID_ = LevelUpReward1ID_;
        retData.LevelUpReward1Count_ = LevelUpReward1Count_;
        retData.LevelUpReward2Type_ = LevelUpReward2Type_;
        retData.LevelUpReward2ID_ = LevelUpReward2ID_;
        retData.LevelUpReward2Count_ = LevelUpReward2Count_;
        return retData;
    }
}

public class UserLevelTableLoader : JSONUserLevelTableJsonLoader
{
    /// <summary>
    /// Typed rows in the same order as the parsed list; null until LoadAndCache runs.
    /// </summary>
    public List<UserLevelTableData> tables_;
    /// <summary>
    /// Lets callers tell which source filled tables_: true for the saved file, false for the
    /// resource.
    /// </summary>
    public bool is_binary_load_ = false;

    /// <summary>
    /// Returns the file text as a string, or null when the file does not exist.
    /// </summary>
    private object LoadBinaryData()
    {
        object ret = null;
        string file_path = string.Empty;
        file_path = string.Format("{0}/UserLevelTable.bytes", Application.persistentDataPath);

        if (!string.IsNullOrEmpty(file_path) && File.Exists(file_path))
        {
            ret = File.ReadAllText(file_path);
        }

        return ret;
    }

    public override void LoadAndCache()
    {
        var binObj = LoadBinaryData();
        // No saved file, so the resource is parsed into JsonData_ before the source is picked
        // below.
        if (binObj == null)
        {
            Debug.LogError("UserLevelTable.bytes Load Failed! - Auto Try Json Load!");
            base.LoadAndCache();
        }
        // When the file exists, its text is parsed here and JsonData_ is not touched; if it is not
        // a JSON array, the result is null.
        var json_data = binObj == null ? JsonData_ : MiniJSON.Json.Deserialize(binObj.ToString()) as List<object>;
        // Handles a saved file whose contents did not parse to a list by reloading the resource
        // and using it instead.
        if (json_data == null)
        {
            Debug.LogError("UserLevelTable.bytes Load Failed! - Auto Try Json Load!");
            base.LoadAndCache();
            json_data = JsonData_;
        }
        // A reference comparison: only a list parsed from the file differs from JsonData_. For
        // example, a valid file gives true, and a missing file gives false.
        is_binary_load_ = json_data != JsonData_;
        tables_ = new List<UserLevelTableData>();

        // Each element must be an object containing all nine keys with numeric values, or the
        // cast, lookup or conversion throws and LoadAndCache stops partway.
        foreach(Dictionary<string, object> data in json_data)
        {
            UserLevelTableData tempTable = new UserLevelTableData();
            // A row like {"UserLevel": 3, "NecessaryExp": 150, ...} becomes UserLevel_ 3 and
            // NecessaryExp_ 150; the same conversion rules as the base getters apply, except that
            // a null value throws.
            tempTable.UserLevel_ = (int)Convert.ChangeType(data["UserLevel"], typeof(int));
            tempTable.NecessaryExp_ = (int)Convert.ChangeType(data["NecessaryExp"], typeof(int));
            tempTable.AccumulateExp_ = (int)Convert.ChangeType(data["AccumulateExp"], typeof(int));
            tempTable.LevelUpReward1Type_ = (int)Convert.ChangeType(data["LevelUpReward1Type"], typeof(int));
            tempTable.LevelUpReward1ID_ = (int)Convert.ChangeType(data["LevelUpReward1ID"], typeof(int));
            tempTable.LevelUpReward1Count_ = (int)Convert.ChangeType(data["LevelUpReward1Count"], typeof(int));
            tempTable.LevelUpReward2Type_ = (int)Convert.ChangeType(data["LevelUpReward2Type"], typeof(int));
            tempTable.LevelUpReward2ID_ = (int)Convert.ChangeType(data["LevelUpReward2ID"], typeof(int));
            tempTable.LevelUpReward2Count_ = (int)Convert.ChangeType(data["LevelUpReward2Count"], typeof(int));
            tables_.Add(tempTable);
        }
    }
    /// <summary>
    /// Returns the cached instance itself, so changes made by the caller are seen by every later
    /// Get and getter call.
    /// </summary>
    public UserLevelTableData Get(int _index)
    {
        return tables_[_index];
    }

    /// <summary>
    /// Use this when the row will be modified, so the cached table stays as loaded.
    /// </summary>
    public UserLevelTableData GetClone(int _index)
    {
        return tables_[_index].get_clone();
    }


    /// <summary>
    /// These overrides replace the dictionary lookups with reads from tables_, so they never return
    /// -1 for a JSON null and throw if LoadAndCache has not run.
    /// </summary>
    public override int GetUserLevel(int _index)
    {
        return tables_[_index].UserLevel_;
    }
    public override int GetNecessaryExp(int _index)
    {
        return tables_[_index].NecessaryExp_;
    }
    public override int GetAccumulateExp(int _index)
    {
        return tables_[_index].AccumulateExp_;
    }
    public override int GetLevelUpReward1Type(int _index)
    {
        return tables_[_index].LevelUpReward1Type_;
    }
    public override int GetLevelUpReward1ID(int _index)
    {
        return tables_[_index].LevelUpReward1ID_;
    }
    public override int GetLevelUpReward1Count(int _index)
    {
        return tables_[_index].LevelUpReward1Count_;
    }
    public override int GetLevelUpReward2Type(int _index)
    {
        return tables_[_index].LevelUpReward2Type_;
    }
    public override int GetLevelUpReward2ID(int _index)
    {
        return tables_[_index].LevelUpReward2ID_;
    }
    public override int GetLevelUpReward2Count(int _index)
    {
        return tables_[_index].LevelUpReward2Count_;
    }
}

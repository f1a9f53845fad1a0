/*
 * Loads a tip message table whose rows each carry TipID, TipType and TipStringID integers. The
 * base loader parses a Resources text asset with MiniJSON and reads a field from the parsed
 * dictionaries on every call. The derived loader prefers a saved copy in the persistent data
 * folder, falls back to the resource, and converts each row into a TipMessageTableData once so its
 * overriding getters read cached values.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections.Generic;
using MiniJSON;

public class JSONTipMessageTableJsonLoader
{
    /// <summary>
    /// Parsed resource rows as string-to-object dictionaries; null until LoadAndCache runs, and not
    /// filled by the derived loader when the saved file parses.
    /// </summary>
    public List<object> JsonData_;

    private string LoadJsonText()
    {
        var Asset = Resources.Load("JsonRes/JSONTipMessageTable") as TextAsset;
        return Asset.text;
    }

    public virtual void LoadAndCache()
    {
        JsonData_ = Json.Deserialize(LoadJsonText()) as List<object>;
    }

    public virtual int GetTipID(int _Index)
    {
        object ret = null;

        // _Index is a list position, not a TipID. A missing key throws from the dictionary, only a
        // JSON null gives -1, and Convert.ChangeType throws if the number is outside int range.
        ret = (JsonData_[_Index] as Dictionary<string, object>)["TipID"];
        if (ret == null)
            return -1;
        return (int)Convert.ChangeType(ret, typeof(int));
    }

    public virtual int GetTipType(int _Index)
    {
        object ret = null;

        ret = (JsonData_[_Index] as Dictionary<string, object>)["TipType"];
        if (ret == null)
            return -1;
        return (int)Convert.ChangeType(ret, typeof(int));
    }

    public virtual int GetTipStringID(int _Index)
    {
        object ret = null;

        ret = (JsonData_[_Index] as Dictionary<string, object>)["TipStringID"];
        if (ret == null)
            return -1;
        return (int)Convert.ChangeType(ret, typeof(int));
    }

    public void save_to_binary(string _data_string)
    {
        string file_path = string.Empty;
        // Writes the string as plain text to the path that the derived loader reads first.
        file_path = string.Format("{0}/TipMessageTable.bytes", Application.persistentDataPath);
        File.WriteAllText(file_path, _data_string);
    }

    public void save_to_binary()
    {
        string json_string = LoadJsonText();
        if (string.IsNullOrEmpty(json_string))
        {
            Debug.LogError("TipMessageTable Save To Binary Failed!");
            return;
        }
        save_to_binary(json_string);
    }


}

public class TipMessageTableData
{
    public int TipID_ = -1;
    public int TipType_ = -1;
    public int TipStringID_ = -1;
    
    /// <summary>
    /// Copies all three fields, so the caller can edit the result without touching the shared row
    /// that Get returns.
    /// </summary>
    public TipMessageTableData get_clone()
    {
        TipMessageTableData retData = new TipMessageTableData();
        retData.TipID_ = TipID_;
        retData.TipType_ = TipType_;
        retData.TipStringID_ = TipStringID_;
        return retData;
    }
}

public class TipMessageTableLoader : JSONTipMessageTableJsonLoader
{
    public List<TipMessageTableData> tables_;
    /// <summary>
    /// Set by LoadAndCache: true when the rows came from the saved file, false after falling back
    /// to the resource.
    /// </summary>
    public bool is_binary_load_ = false;

    private object LoadBinaryData()
    {
        object ret = null;
        string file_path = string.Empty;
        file_path = string.Format("{0}/TipMessageTable.bytes", Application.persistentDataPath);

        if (!string.IsNullOrEmpty(file_path) && File.Exists(file_path))
        {
            ret = File.ReadAllText(file_path);
        }

        return ret;
    }

    public override void LoadAndCache()
    {
        var binObj = LoadBinaryData();
        if (binObj == null)
        {
            Debug.LogError("TipMessageTable.bytes Load Failed! - Auto Try Json Load!");
            base.LoadAndCache();
        }
        // With no file, JsonData_ was just filled from the resource. Otherwise the file text is
        // parsed, and text that does not parse to a list leaves null for the next check.
        var json_data = binObj == null ? JsonData_ : MiniJSON.Json.Deserialize(binObj.ToString()) as List<object>;
        if (json_data == null)
        {
            Debug.LogError("TipMessageTable.bytes Load Failed! - Auto Try Json Load!");
            base.LoadAndCache();
            json_data = JsonData_;
        }
        is_binary_load_ = json_data != JsonData_;
        tables_ = new List<TipMessageTableData>();

        // Each element must be an object holding all three keys as numbers; unlike the base
        // getters, a JSON null throws here rather than becoming -1.
        foreach(Dictionary<string, object> data in json_data)
        {
            TipMessageTableData tempTable = new TipMessageTableData();
            tempTable.TipID_ = (int)Convert.ChangeType(data["TipID"], typeof(int));
            tempTable.TipType_ = (int)Convert.ChangeType(data["TipType"], typeof(int));
            tempTable.TipStringID_ = (int)Convert.ChangeType(data["TipStringID"], typeof(int));
            tables_.Add(tempTable);
        }
    }
    public TipMessageTableData Get(int _index)
    {
        return tables_[_index];
    }

    public TipMessageTableData GetClone(int _index)
    {
        return tables_[_index].get_clone();
    }


    /// <summary>
    /// These overrides read the rows cached by LoadAndCache, so they work with either source but
    /// throw until it has run.
    /// </summary>
    public override int GetTipID(int _index)
    {
        return tables_[_index].TipID_;
    }
    public override int GetTipType(int _index)
    {
        return tables_[_index].TipType_;
    }
    public override int GetTipStringID(int _index)
    {
        return tables_[_index].TipStringID_;
    }
}

/*
 * Exposes the reset-timing table, a JSON array of row objects loaded from a Resources text asset,
 * through per-field getters that take a row index. It also copies the raw JSON into a binary file
 * under the persistent data path. LoadAndCache fills JsonData_, which every getter reads, so it
 * has to come first. ResetTimingTableLoader overrides the load and the getters so that they serve
 * typed rows instead.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using MiniJSON;
using UnityEngine;

public class JSONResetTimingTableJsonLoader
{
    public System.Collections.Generic.List<object> JsonData_;

    public JSONResetTimingTableJsonLoader()
    {
    }

    string LoadJsonText()
    {
        // If no text asset exists at this path, the as-cast yields null and reading text throws
        // NullReferenceException.
        TextAsset json = Resources.Load("JsonRes/JSONResetTimingTable") as TextAsset;
        return json.text;
    }

    public virtual void LoadAndCache()
    {
        JsonData_ = MiniJSON.Json.Deserialize(LoadJsonText()) as System.Collections.Generic.List<object>;
    }

    public virtual int GetSeq(int _Index)
    {
        object item = null;
        // MiniJSON hands whole JSON numbers over as long, so ChangeType narrows them and throws
        // OverflowException outside int range; a fractional 2.5 would round to even and give 2.
        item = (JsonData_[ _Index ] as Dictionary<string, object>)["Seq"];
        if (item == null)
        {
            return -1;
        }
        return (int)System.Convert.ChangeType(item, typeof(int));
    }

    public virtual int GetResetType(int _Index)
    {
        object item = null;
        item = (JsonData_[ _Index ] as Dictionary<string, object>)["ResetType"];
        if (item == null)
        {
            return -1;
        }
        return (int)System.Convert.ChangeType(item, typeof(int));
    }

    public virtual int GetStartDay(int _Index)
    {
        object item = null;
        item = (JsonData_[ _Index ] as Dictionary<string, object>)["StartDay"];
        if (item == null)
        {
            return -1;
        }
        return (int)System.Convert.ChangeType(item, typeof(int));
    }

    public virtual string GetStartTime(int _Index)
    {
        object item = null;
        // Start and end times stay as the strings the JSON holds; nothing here parses them into
        // times.
        item = (JsonData_[ _Index ] as Dictionary<string, object>)["StartTime"];
        if (item == null)
        {
            return string.Empty;
        }
        return (string)System.Convert.ChangeType(item, typeof(string));
    }

    public virtual int GetEndDay(int _Index)
    {
        object item = null;
        item = (JsonData_[ _Index ] as Dictionary<string, object>)["EndDay"];
        if (item == null)
        {
            return -1;
        }
        return (int)System.Convert.ChangeType(item, typeof(int));
    }

    public virtual string GetEndTime(int _Index)
    {
        object item = null;
        item = (JsonData_[ _Index ] as Dictionary<string, object>)["EndTime"];
        if (item == null)
        {
            return string.Empty;
        }
        return (string)System.Convert.ChangeType(item, typeof(string));
    }

    public void save_to_binary(string _data_string)
    {
        string bin_path = string.Empty;
        // File.Create replaces any existing file, so each call writes a fresh file holding just
        // this one serialized string.
        bin_path = string.Format("{0}/ResetTimingTable.bytes", Application.persistentDataPath);
        BinaryFormatter binary_formatter_ = new BinaryFormatter();
        using FileStream binary_stream = File.Create(bin_path);
        binary_formatter_.Serialize(binary_stream, _data_string);
        binary_stream.Close();
    }

    public void save_to_binary()
    {
        string data = LoadJsonText();
        if (string.IsNullOrEmpty(data))
        {
            Debug.LogError("ResetTimingTable Save To Binary Failed!");
            return;
        }
        save_to_binary(data);
    }
}

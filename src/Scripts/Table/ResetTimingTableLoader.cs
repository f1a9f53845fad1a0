/*
 * Pairs a typed reset-timing row, ResetTimingTableData, with a loader that caches a list of them
 * and answers the inherited per-column getters from that list. LoadAndCache reads
 * ResetTimingTable.bytes from the persistent data path first. If that file is missing, or its text
 * does not parse to a JSON array, it loads the Resources JSON through the base class and builds
 * the rows from that. After loading, is_binary_load_ records which source was used.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using MiniJSON;
using UnityEngine;

/// <summary>
/// Defaults of -1 and the empty string mirror the base getters' null fallbacks, so a new, unfilled
/// row reads like a row of JSON nulls.
/// </summary>
public class ResetTimingTableData
{
    public int Seq_ = -1;
    public int ResetType_ = -1;
    public int StartDay_ = -1;
    public string StartTime_ = string.Empty;
    public int EndDay_ = -1;
    public string EndTime_ = string.Empty;

    public ResetTimingTableData()
    {
    }

    /// <summary>
    /// Ints and immutable strings copy by value here, so editing the clone never alters the cached
    /// row.
    /// </summary>
    public ResetTimingTableData get_clone()
    {
        ResetTimingTableData TableData = new ResetTimingTableData();
        TableData.Seq_ = Seq_;
        TableData.ResetType_ = ResetType_;
        TableData.StartDay_ = StartDay_;
        TableData.StartTime_ = StartTime_;
        TableData.EndDay_ = EndDay_;
        TableData.EndTime_ = EndTime_;
        return TableData;
    }
}

public class ResetTimingTableLoader : JSONResetTimingTableJsonLoader
{
    public System.Collections.Generic.List<ResetTimingTableData> tables_ = null;
    public bool is_binary_load_ = false;

    public ResetTimingTableLoader()
        : base()
    {
    }

    object LoadBinaryData()
    {
        object result = null;
        string bin_path = string.Empty;
        // This is the same file that JSONResetTimingTableJsonLoader.save_to_binary writes, so that
        // method has to have run on this device before the binary path can be taken.
        bin_path = string.Format("{0}/ResetTimingTable.bytes", Application.persistentDataPath);
        if (string.IsNullOrEmpty(bin_path) == false)
        {
            if (File.Exists(bin_path))
            {
                using FileStream binary_stream = File.OpenRead(bin_path);
                byte[] binary_data = new byte[binary_stream.Length];
                binary_stream.Read(binary_data, 0, (int)binary_stream.Length);
                MemoryStream memory_stream = new MemoryStream(binary_data);
                BinaryFormatter binary_formatter_ = new BinaryFormatter();
                binary_formatter_.Binder = new StringOnlyBinder();
                result = binary_formatter_.Deserialize(memory_stream);
                binary_stream.Close();
            }
        }
        return result;
    }

    public override void LoadAndCache()
    {
        // A missing file triggers the resource load here, so base.JsonData_ is ready for the
        // source selection below.
        var binary_data = LoadBinaryData();
        if (binary_data == null)
        {
            Debug.LogError("ResetTimingTable.bytes Load Failed! - Auto Try Json Load!");
            base.LoadAndCache();
        }
        // rows from the cached binary, else from the Json resource
        {
            var JsonData_ = binary_data == null ? base.JsonData_ : MiniJSON.Json.Deserialize(binary_data.ToString()) as System.Collections.Generic.List<object>;
            // Covers a binary file whose text is not a JSON array; the resource list then replaces
            // it, and is_binary_load_ comes out false.
            if (JsonData_ == null)
            {
                Debug.LogError("ResetTimingTable.bytes Load Failed! - Auto Try Json Load!");
                base.LoadAndCache();
                JsonData_ = base.JsonData_;
            }
            is_binary_load_ = JsonData_ != base.JsonData_;
            tables_ = new System.Collections.Generic.List<ResetTimingTableData>();
            foreach (var item in JsonData_)
            {
                var data = item as Dictionary<string, object>;
                ResetTimingTableData TableData = new ResetTimingTableData();
                // Seq is read from the row's own field; the getters' index refers to the list
                // position, not to Seq.
                TableData.Seq_ = (int)System.Convert.ChangeType(data["Seq"], typeof(int));
                TableData.ResetType_ = (int)System.Convert.ChangeType(data["ResetType"], typeof(int));
                TableData.StartDay_ = (int)System.Convert.ChangeType(data["StartDay"], typeof(int));
                // A time stored as a JSON number becomes its decimal text, so 930 gives "930"; a
                // JSON null gives a null string rather than an empty one.
                TableData.StartTime_ = (string)System.Convert.ChangeType(data["StartTime"], typeof(string));
                TableData.EndDay_ = (int)System.Convert.ChangeType(data["EndDay"], typeof(int));
                TableData.EndTime_ = (string)System.Convert.ChangeType(data["EndTime"], typeof(string));
                tables_.Add(TableData);
            }
        }
    }

    public ResetTimingTableData Get(int _index)
    {
        return tables_[ _index ];
    }

    public ResetTimingTableData GetClone(int _index)
    {
        return tables_[ _index ].get_clone();
    }

    public override int GetSeq(int _index)
    {
        return tables_[ _index ].Seq_;
    }

    public override int GetResetType(int _index)
    {
        return tables_[ _index ].ResetType_;
    }

    public override int GetStartDay(int _index)
    {
        return tables_[ _index ].StartDay_;
    }

    public override string GetStartTime(int _index)
    {
        return tables_[ _index ].StartTime_;
    }

    public override int GetEndDay(int _index)
    {
        return tables_[ _index ].EndDay_;
    }

    public override string GetEndTime(int _index)
    {
        return tables_[ _index ].EndTime_;
    }
}

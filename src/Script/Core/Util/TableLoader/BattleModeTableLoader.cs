/*
 * Builds the battle mode table as a list of typed BattleModeTableData rows. It first tries the
 * JSON text cached in BattleModeTable.bytes under the persistent data path, which the base class's
 * save_to_binary writes. If that file is missing, empty or not a JSON array, it falls back to the
 * bundled resource that base.LoadAndCache loads into JsonData_. LoadAndCache must run before any
 * getter, because every override indexes tables_, which stays null until then.
 */
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using System.IO;

public class BattleModeTableLoader : JSONBattleModeTableJsonLoader
{
    /// <summary>
    /// Parsed rows in source order; every getter's _index is a position in this list.
    /// </summary>
    public List<BattleModeTableData> tables_;

    /// <summary>
    /// Set by LoadAndCache: true only when the rows came from the cache file, false after either
    /// fallback.
    /// </summary>
    public bool is_binary_load_ = false;
    public BattleModeTableLoader()
    {
    }

    /// <summary>
    /// Returns the cached JSON text, or null when the file does not exist or holds an empty string;
    /// LoadAndCache treats null as the signal to fall back.
    /// </summary>
    private object LoadBinaryData()
    {
        object loaded_data = null;
        string binary_data_file_path = string.Empty;
        binary_data_file_path = string.Format("{0}/BattleModeTable.bytes", Application.persistentDataPath);
        if (!string.IsNullOrEmpty(binary_data_file_path) && File.Exists(binary_data_file_path))
        {
            using FileStream file = File.OpenRead(binary_data_file_path);
            // The whole file is buffered so the reader below works on memory rather than the open
            // file.
            byte[] file_buffer = new byte[file.Length];
            file.Read(file_buffer, 0, (int)file.Length);

            MemoryStream memory_stream = new MemoryStream(file_buffer);
            BinaryReader reader = new BinaryReader(memory_stream);
            // ReadString expects the length prefix that BinaryWriter.Write(string) puts in front
            // of the text in save_to_binary; if the prefix claims more bytes than the file has,
            // this throws EndOfStreamException.
            string loaded_text = reader.ReadString();
            if (!string.IsNullOrEmpty(loaded_text))
                loaded_data = loaded_text;
            file.Close();
        }

        return loaded_data;
    }

    public override void LoadAndCache()
    {
        object data_json = LoadBinaryData();

        if (null == data_json)
        {
            Debug.LogError("BattleModeTable.bytes Load Failed! - Auto Try Json Load!");
            // Fills JsonData_ from the bundled resource so the next line can pick that list up
            // when no cached text exists.
            base.LoadAndCache();
        }
        // Cached text that does not deserialize to a JSON array becomes null through the as cast
        // and triggers the second fallback below.
        List<object> json_data = null == data_json ? JsonData_ : Json.Deserialize(data_json.ToString()) as List<object>;
        if (null == json_data)
        {
            Debug.LogError("BattleModeTable.bytes Load Failed! - Auto Try Json Load!");
            base.LoadAndCache();
            json_data = JsonData_;
        }
        // Reference comparison: a list deserialized from the cache is a new object, whereas after
        // either fallback json_data and JsonData_ are the same list.
        is_binary_load_ = json_data != JsonData_;

        tables_ = new List<BattleModeTableData>();
        // Every key read below must exist in each row or the dictionary indexer throws
        // KeyNotFoundException. MiniJSON gives long for whole numbers and double for fractions;
        // converting a double to int rounds half to even, so 2.5 becomes 2 and 3.5 becomes 4. A
        // null value throws for the int fields but yields null for the string fields.
        foreach (object data in json_data)
        {
            Dictionary<string, object> _data = data as Dictionary<string, object>;
            BattleModeTableData newData = new BattleModeTableData();
            newData.ModeID_ = (int)System.Convert.ChangeType(_data["ModeID"], typeof(int));
            newData.NameNotUse_ = (string)System.Convert.ChangeType(_data["NameNotUse"], typeof(string));
            newData.ModeName_ = (int)System.Convert.ChangeType(_data["ModeName"], typeof(int));
            newData.ModeDescription_ = (int)System.Convert.ChangeType(_data["ModeDescription"], typeof(int));
            newData.BonusGold_ = (int)System.Convert.ChangeType(_data["BonusGold"], typeof(int));
            newData.CriteriaTime_ = (string)System.Convert.ChangeType(_data["CriteriaTime"], typeof(string));
            newData.BonusGoldResetTerm_ = (int)System.Convert.ChangeType(_data["BonusGoldResetTerm"], typeof(int));
            newData.EntryFeeType_ = (int)System.Convert.ChangeType(_data["EntryFeeType"], typeof(int));
            newData.EntryFee_ = (int)System.Convert.ChangeType(_data["EntryFee"], typeof(int));
            newData.EntryMemberCount_ = (int)System.Convert.ChangeType(_data["EntryMemberCount"], typeof(int));
            newData.PlayTimeType_ = (int)System.Convert.ChangeType(_data["PlayTimeType"], typeof(int));
            newData.PlayTime_ = (int)System.Convert.ChangeType(_data["PlayTime"], typeof(int));
            newData.ModeImage_ = (string)System.Convert.ChangeType(_data["ModeImage"], typeof(string));
            tables_.Add(newData);
        }
    }

    /// <summary>
    /// Throws ArgumentOutOfRangeException when _index is negative or not less than tables_.Count;
    /// GetClone has the same range rule and returns the row's get_clone result instead.
    /// </summary>
    public BattleModeTableData Get(int _index)
    {
        return tables_[_index];
    }

    public BattleModeTableData GetClone(int _index)
    {
        return tables_[_index].get_clone();
    }

    /// <summary>
    /// The overrides read tables_ rather than JsonData_, so they work when the rows came from the
    /// cache and JsonData_ was never filled. Unlike the base getters, they have no -1 or empty
    /// sentinel, because conversion already happened while loading.
    /// </summary>
    public override int GetModeID(int _index)
    {
        return tables_[_index].ModeID_;
    }

    public override string GetNameNotUse(int _index)
    {
        return tables_[_index].NameNotUse_;
    }

    public override int GetModeName(int _index)
    {
        return tables_[_index].ModeName_;
    }

    public override int GetModeDescription(int _index)
    {
        return tables_[_index].ModeDescription_;
    }

    public override int GetBonusGold(int _index)
    {
        return tables_[_index].BonusGold_;
    }

    public override string GetCriteriaTime(int _index)
    {
        return tables_[_index].CriteriaTime_;
    }

    public override int GetBonusGoldResetTerm(int _index)
    {
        return tables_[_index].BonusGoldResetTerm_;
    }

    public override int GetEntryFeeType(int _index)
    {
        return tables_[_index].EntryFeeType_;
    }

    public override int GetEntryFee(int _index)
    {
        return tables_[_index].EntryFee_;
    }

    public override int GetEntryMemberCount(int _index)
    {
        return tables_[_index].EntryMemberCount_;
    }

    public override int GetPlayTimeType(int _index)
    {
        return tables_[_index].PlayTimeType_;
    }

    public override int GetPlayTime(int _index)
    {
        return tables_[_index].PlayTime_;
    }

    public override string GetModeImage(int _index)
    {
        return tables_[_index].ModeImage_;
    }
}

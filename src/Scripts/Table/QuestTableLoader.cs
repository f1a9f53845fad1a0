/*
 * Extends JSONQuestTableJsonLoader by turning the quest rows into QuestTableData objects held in
 * tables_, so the overridden getters return cached fields instead of reading dictionaries.
 * LoadAndCache first tries QuestTable.bytes in the persistent data path, whose payload is parsed
 * as JSON text. It falls back to base.LoadAndCache when that file is absent or does not parse to a
 * JSON array. Get, GetClone and the getters all need LoadAndCache to have run, because tables_
 * starts null.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using MiniJSON;
using UnityEngine;

public class QuestTableLoader : JSONQuestTableJsonLoader
{
    public System.Collections.Generic.List<QuestTableData> tables_ = null;
    /// <summary>
    /// True only when the rows came from the binary file; LoadAndCache sets it by comparing list
    /// references.
    /// </summary>
    public bool is_binary_load_ = false;

    public QuestTableLoader()
        : base()
    {
    }

    /// <summary>
    /// Returns null when the file is absent, which is LoadAndCache's signal to fall back to JSON;
    /// otherwise the whole file is buffered into memory and deserialized from there.
    /// </summary>
    object LoadBinaryData()
    {
        object result = null;
        string bin_path = string.Empty;
        bin_path = string.Format("{0}/QuestTable.bytes", Application.persistentDataPath);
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
        var binary_data = LoadBinaryData();
        if (binary_data == null)
        {
            Debug.LogError("QuestTable.bytes Load Failed! - Auto Try Json Load!");
            base.LoadAndCache();
        }
        // rows from the cached binary, else from the Json resource
        {
            // This local shadows the inherited field: with no binary data it takes the list
            // base.LoadAndCache just produced, otherwise it parses the deserialized object's text
            // as JSON.
            var JsonData_ = binary_data == null ? base.JsonData_ : MiniJSON.Json.Deserialize(binary_data.ToString()) as System.Collections.Generic.List<object>;
            // Reached when the binary text is not a JSON array, or when the base load also gave no
            // list.
            if (JsonData_ == null)
            {
                Debug.LogError("QuestTable.bytes Load Failed! - Auto Try Json Load!");
                base.LoadAndCache();
                JsonData_ = base.JsonData_;
            }
            // A list parsed from the binary file is a different object from base.JsonData_, so
            // this is true only on the binary path.
            is_binary_load_ = JsonData_ != base.JsonData_;
            tables_ = new System.Collections.Generic.List<QuestTableData>();
            foreach (var item in JsonData_)
            {
                var data = item as Dictionary<string, object>;
                QuestTableData TableData = new QuestTableData();
                // Every key must be present, or KeyNotFoundException is thrown, and a JSON null in
                // an int or bool column makes ChangeType throw InvalidCastException. An exception
                // partway through leaves tables_ holding only the rows built so far.
                TableData.QuestID_ = (int)System.Convert.ChangeType(data["QuestID"], typeof(int));
                TableData.Active_ = (bool)System.Convert.ChangeType(data["Active"], typeof(bool));
                TableData.QuestStep_ = (int)System.Convert.ChangeType(data["QuestStep"], typeof(int));
                TableData.Category_ = (int)System.Convert.ChangeType(data["Category"], typeof(int));
                TableData.QuestType_ = (int)System.Convert.ChangeType(data["QuestType"], typeof(int));
                TableData.QuestTitle_ = (int)System.Convert.ChangeType(data["QuestTitle"], typeof(int));
                TableData.QuestDescription_ = (int)System.Convert.ChangeType(data["QuestDescription"], typeof(int));
                TableData.QuestCount_ = (int)System.Convert.ChangeType(data["QuestCount"], typeof(int));
                TableData.QuestRewardID_ = (int)System.Convert.ChangeType(data["QuestRewardID"], typeof(int));
                TableData.QuestIcon_ = (string)System.Convert.ChangeType(data["QuestIcon"], typeof(string));
                TableData.NextQuestID_ = (int)System.Convert.ChangeType(data["NextQuestID"], typeof(int));
                tables_.Add(TableData);
            }
        }
    }

    public QuestTableData Get(int _index)
    {
        // Returns the cached instance itself, so changes a caller makes show up in every later
        // lookup; GetClone gives an independent copy instead.
        return tables_[ _index ];
    }

    public QuestTableData GetClone(int _index)
    {
        return tables_[ _index ].get_clone();
    }

    public override int GetQuestID(int _index)
    {
        return tables_[ _index ].QuestID_;
    }

    public override bool GetActive(int _index)
    {
        return tables_[ _index ].Active_;
    }

    public override int GetQuestStep(int _index)
    {
        return tables_[ _index ].QuestStep_;
    }

    public override int GetCategory(int _index)
    {
        return tables_[ _index ].Category_;
    }

    public override int GetQuestType(int _index)
    {
        return tables_[ _index ].QuestType_;
    }

    public override int GetQuestTitle(int _index)
    {
        return tables_[ _index ].QuestTitle_;
    }

    public override int GetQuestDescription(int _index)
    {
        return tables_[ _index ].QuestDescription_;
    }

    public override int GetQuestCount(int _index)
    {
        return tables_[ _index ].QuestCount_;
    }

    public override int GetQuestRewardID(int _index)
    {
        return tables_[ _index ].QuestRewardID_;
    }

    public override string GetQuestIcon(int _index)
    {
        return tables_[ _index ].QuestIcon_;
    }

    public override int GetNextQuestID(int _index)
    {
        return tables_[ _index ].NextQuestID_;
    }
}

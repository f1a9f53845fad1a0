/*
 * Defines RandomNicknameTableData, one typed nickname row, and RandomNicknameTableLoader, which
 * fills a list of those rows once and serves the inherited getters from it. LoadAndCache prefers
 * RandomNicknameTable.bytes, the file that JSONRandomNicknameTableJsonLoader.save_to_binary
 * writes. It drops back to the JSON resource when that file is missing or its text is not a JSON
 * array.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using MiniJSON;
using UnityEngine;

/// <summary>
/// Field defaults match the fallbacks the JSON loader returns for a JSON null: -1 for the ID and
/// empty strings for the text columns.
/// </summary>
public class RandomNicknameTableData
{
    public int RandomNicknameStringID_ = -1;
    public string CountryCode_ = string.Empty;
    public string NickName_ = string.Empty;

    public RandomNicknameTableData()
    {
    }

    /// <summary>
    /// The fields are an int and two immutable strings, so this member-wise copy shares nothing
    /// mutable with the source.
    /// </summary>
    public RandomNicknameTableData get_clone()
    {
        RandomNicknameTableData TableData = new RandomNicknameTableData();
        TableData.RandomNicknameStringID_ = RandomNicknameStringID_;
        TableData.CountryCode_ = CountryCode_;
        TableData.NickName_ = NickName_;
        return TableData;
    }
}

public class RandomNicknameTableLoader : JSONRandomNicknameTableJsonLoader
{
    public System.Collections.Generic.List<RandomNicknameTableData> tables_ = null;
    /// <summary>
    /// Stays false until LoadAndCache runs; afterwards it is false after a load from the JSON
    /// resource and true after a load from the binary file.
    /// </summary>
    public bool is_binary_load_ = false;

    public RandomNicknameTableLoader()
        : base()
    {
    }

    object LoadBinaryData()
    {
        object result = null;
        string bin_path = string.Empty;
        bin_path = string.Format("{0}/RandomNicknameTable.bytes", Application.persistentDataPath);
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
            Debug.LogError("RandomNicknameTable.bytes Load Failed! - Auto Try Json Load!");
            base.LoadAndCache();
        }
        // rows from the cached binary, else from the Json resource
        {
            // With binary data present, its ToString text is parsed as JSON; for the string that
            // save_to_binary stored, that is the original JSON text.
            var JsonData_ = binary_data == null ? base.JsonData_ : MiniJSON.Json.Deserialize(binary_data.ToString()) as System.Collections.Generic.List<object>;
            if (JsonData_ == null)
            {
                Debug.LogError("RandomNicknameTable.bytes Load Failed! - Auto Try Json Load!");
                base.LoadAndCache();
                JsonData_ = base.JsonData_;
            }
            is_binary_load_ = JsonData_ != base.JsonData_;
            tables_ = new System.Collections.Generic.List<RandomNicknameTableData>();
            // A row that is not a JSON object makes data null, so the first lookup throws
            // NullReferenceException and the table is left part-built.
            foreach (var item in JsonData_)
            {
                var data = item as Dictionary<string, object>;
                RandomNicknameTableData TableData = new RandomNicknameTableData();
                TableData.RandomNicknameStringID_ = (int)System.Convert.ChangeType(data["RandomNicknameStringID"], typeof(int));
                TableData.CountryCode_ = (string)System.Convert.ChangeType(data["CountryCode"], typeof(string));
                // A JSON null in NickName or CountryCode becomes a null string here, not the
                // empty-string default.
                TableData.NickName_ = (string)System.Convert.ChangeType(data["NickName"], typeof(string));
                tables_.Add(TableData);
            }
        }
    }

    public RandomNicknameTableData Get(int _index)
    {
        return tables_[ _index ];
    }

    public RandomNicknameTableData GetClone(int _index)
    {
        return tables_[ _index ].get_clone();
    }

    public override int GetRandomNicknameStringID(int _index)
    {
        // Throws NullReferenceException before LoadAndCache has run, because tables_ starts null.
        return tables_[ _index ].RandomNicknameStringID_;
    }

    public override string GetCountryCode(int _index)
    {
        return tables_[ _index ].CountryCode_;
    }

    public override string GetNickName(int _index)
    {
        return tables_[ _index ].NickName_;
    }
}

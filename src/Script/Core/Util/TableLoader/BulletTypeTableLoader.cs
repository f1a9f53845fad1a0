/*
 * Builds the bullet type table as a list of typed BulletTypeTableData rows. It prefers the JSON
 * text cached in BulletTypeTable.bytes under the persistent data path, which the base class's
 * save_to_binary writes. When that text is absent, empty or not a JSON array, it falls back to
 * base.LoadAndCache, which parses the bundled resource into JsonData_. The overridden getters then
 * serve values from tables_, so LoadAndCache has to be called first.
 */
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using System.IO;

public class BulletTypeTableLoader : JSONBulletTypeTableJsonLoader
{
    /// <summary>
    /// Rows in the order they appear in the JSON array; null until LoadAndCache runs.
    /// </summary>
    public List<BulletTypeTableData> tables_;

    /// <summary>
    /// True only when the last LoadAndCache used the cache file; false when it fell back to the
    /// bundled resource.
    /// </summary>
    public bool is_binary_load_ = false;
    public BulletTypeTableLoader()
    {
    }

    /// <summary>
    /// Null means no usable cache: either the file does not exist or the decoded string is empty.
    /// </summary>
    private object LoadBinaryData()
    {
        object loaded_data = null;
        string binary_data_file_path = string.Empty;
        binary_data_file_path = string.Format("{0}/BulletTypeTable.bytes", Application.persistentDataPath);
        if (!string.IsNullOrEmpty(binary_data_file_path) && File.Exists(binary_data_file_path))
        {
            using FileStream file = File.OpenRead(binary_data_file_path);
            byte[] file_buffer = new byte[file.Length];
            file.Read(file_buffer, 0, (int)file.Length);

            MemoryStream memory_stream = new MemoryStream(file_buffer);
            BinaryReader reader = new BinaryReader(memory_stream);
            // Decodes the length-prefixed string written by BinaryWriter.Write; a file in another
            // layout can throw EndOfStreamException here instead of returning null.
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
            Debug.LogError("BulletTypeTable.bytes Load Failed! - Auto Try Json Load!");
            // Loads JsonData_ from resources so the conditional below can use it directly.
            base.LoadAndCache();
        }
        // If the cached text is not a JSON array, the as cast yields null, which sends control
        // into the second fallback.
        List<object> json_data = null == data_json ? JsonData_ : Json.Deserialize(data_json.ToString()) as List<object>;
        if (null == json_data)
        {
            Debug.LogError("BulletTypeTable.bytes Load Failed! - Auto Try Json Load!");
            base.LoadAndCache();
            json_data = JsonData_;
        }
        // True only when json_data is the freshly deserialized cache list; both fallbacks assign
        // JsonData_ itself, which makes this false.
        is_binary_load_ = json_data != JsonData_;

        tables_ = new List<BulletTypeTableData>();
        // Each row must contain every key below or the indexer throws KeyNotFoundException. For
        // the bool fields, ChangeType maps a numeric JSON value to true when it is nonzero, so 0
        // gives false and 1 gives true, and a JSON true or false passes through. The float fields
        // narrow MiniJSON's double or long to float. A null value throws for the bool, int and
        // float fields, whereas the base getters return false or -1.
        foreach (object data in json_data)
        {
            Dictionary<string, object> _data = data as Dictionary<string, object>;
            BulletTypeTableData newData = new BulletTypeTableData();
            newData.BulletID_ = (string)System.Convert.ChangeType(_data["BulletID"], typeof(string));
            newData.BulletType_ = (int)System.Convert.ChangeType(_data["BulletType"], typeof(int));
            newData.IsObstacleDestroy_ = (bool)System.Convert.ChangeType(_data["IsObstacleDestroy"], typeof(bool));
            newData.AttackTerm_ = (float)System.Convert.ChangeType(_data["AttackTerm"], typeof(float));
            newData.AttackDuration_ = (float)System.Convert.ChangeType(_data["AttackDuration"], typeof(float));
            newData.BulletDamage_ = (int)System.Convert.ChangeType(_data["BulletDamage"], typeof(int));
            newData.BulletCure_ = (int)System.Convert.ChangeType(_data["BulletCure"], typeof(int));
            newData.BulletRange_ = (float)System.Convert.ChangeType(_data["BulletRange"], typeof(float));
            newData.IsRestrict_ = (bool)System.Convert.ChangeType(_data["IsRestrict"], typeof(bool));
            newData.RestrictTime_ = (float)System.Convert.ChangeType(_data["RestrictTime"], typeof(float));
            newData.IsSpeedChange_ = (bool)System.Convert.ChangeType(_data["IsSpeedChange"], typeof(bool));
            newData.SpeedChangeRate_ = (float)System.Convert.ChangeType(_data["SpeedChangeRate"], typeof(float));
            newData.SpeedChangeTime_ = (float)System.Convert.ChangeType(_data["SpeedChangeTime"], typeof(float));
            newData.IsSummon_ = (bool)System.Convert.ChangeType(_data["IsSummon"], typeof(bool));
            newData.MaxSummon_ = (int)System.Convert.ChangeType(_data["MaxSummon"], typeof(int));
            newData.TurretID_ = (string)System.Convert.ChangeType(_data["TurretID"], typeof(string));
            tables_.Add(newData);
        }
    }

    /// <summary>
    /// Index must lie in 0 to tables_.Count - 1, or List throws ArgumentOutOfRangeException.
    /// </summary>
    public BulletTypeTableData Get(int _index)
    {
        return tables_[_index];
    }

    /// <summary>
    /// Same range rule as Get; returns whatever the row's get_clone produces.
    /// </summary>
    public BulletTypeTableData GetClone(int _index)
    {
        return tables_[_index].get_clone();
    }

    /// <summary>
    /// Overrides return the values converted at load time from tables_; they never consult
    /// JsonData_, which stays null when the cache load succeeds.
    /// </summary>
    public override string GetBulletID(int _index)
    {
        return tables_[_index].BulletID_;
    }

    public override int GetBulletType(int _index)
    {
        return tables_[_index].BulletType_;
    }

    public override bool GetIsObstacleDestroy(int _index)
    {
        return tables_[_index].IsObstacleDestroy_;
    }

    public override float GetAttackTerm(int _index)
    {
        return tables_[_index].AttackTerm_;
    }

    public override float GetAttackDuration(int _index)
    {
        return tables_[_index].AttackDuration_;
    }

    public override int GetBulletDamage(int _index)
    {
        return tables_[_index].BulletDamage_;
    }

    public override int GetBulletCure(int _index)
    {
        return tables_[_index].BulletCure_;
    }

    public override float GetBulletRange(int _index)
    {
        return tables_[_index].BulletRange_;
    }

    public override bool GetIsRestrict(int _index)
    {
        return tables_[_index].IsRestrict_;
    }

    public override float GetRestrictTime(int _index)
    {
        return tables_[_index].RestrictTime_;
    }

    public override bool GetIsSpeedChange(int _index)
    {
        return tables_[_index].IsSpeedChange_;
    }

    public override float GetSpeedChangeRate(int _index)
    {
        return tables_[_index].SpeedChangeRate_;
    }

    public override float GetSpeedChangeTime(int _index)
    {
        return tables_[_index].SpeedChangeTime_;
    }

    public override bool GetIsSummon(int _index)
    {
        return tables_[_index].IsSummon_;
    }

    public override int GetMaxSummon(int _index)
    {
        return tables_[_index].MaxSummon_;
    }

    public override string GetTurretID(int _index)
    {
        return tables_[_index].TurretID_;
    }
}

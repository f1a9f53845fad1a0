/*
 * Reads the bundled bullet type JSON array from resources into JsonData_, one dictionary per row.
 * The virtual getters pick a field from a row by position and convert it to string, int, float or
 * bool. When the stored value is null they return a sentinel: string.Empty, -1 or false.
 * save_to_binary writes the same JSON text, length-prefixed, to BulletTypeTable.bytes in the
 * persistent data path, which is the file the derived loader tries before falling back here. Call
 * LoadAndCache before these getters, because JsonData_ is null until then.
 */
using System.Collections.Generic;
using System.IO;
using MiniJSON;
using UnityEngine;

public class JSONBulletTypeTableJsonLoader
{
	/// <summary>
	/// One Dictionary&lt;string, object&gt; per row after LoadAndCache; becomes null if the
	/// resource text is not a JSON array.
	/// </summary>
	public List<object> JsonData_;


	/// <summary>
	/// Resources.Load returns null for an unknown path, so a missing resource fails here with
	/// NullReferenceException rather than returning null.
	/// </summary>
	private string LoadJsonText()
	{
		TextAsset mytxtData = (TextAsset)Resources.Load("JsonRes/JSONBulletTypeTable");
		return mytxtData.text;
	}

	public virtual void LoadAndCache()
	{
		JsonData_ = Json.Deserialize(LoadJsonText()) as List<object>;
	}

	/// <summary>
	/// _Index is a row position and must be in range. An absent key throws KeyNotFoundException;
	/// only a present JSON null yields the sentinel.
	/// </summary>
	public virtual string GetBulletID(int _Index)
	{
		object objectValue = null;
		objectValue = (JsonData_[_Index] as Dictionary<string, object>)["BulletID"];
		if (null == objectValue)
			return string.Empty;
		return (string)System.Convert.ChangeType(objectValue, typeof(string));
	}

	public virtual int GetBulletType(int _Index)
	{
		object objectValue = null;
		objectValue = (JsonData_[_Index] as Dictionary<string, object>)["BulletType"];
		if (null == objectValue)
			return -1;
		return (int)System.Convert.ChangeType(objectValue, typeof(int));
	}

	/// <summary>
	/// Bool getters convert numbers as nonzero means true, so 0 gives false and 2 gives true; null
	/// gives false.
	/// </summary>
	public virtual bool GetIsObstacleDestroy(int _Index)
	{
		object objectValue = null;
		objectValue = (JsonData_[_Index] as Dictionary<string, object>)["IsObstacleDestroy"];
		if (null == objectValue)
			return false;
		return (bool)System.Convert.ChangeType(objectValue, typeof(bool));
	}

	/// <summary>
	/// Float getters return -1 for null even though -1 could also be a real stored value;
	/// ChangeType narrows MiniJSON's double or long to float.
	/// </summary>
	public virtual float GetAttackTerm(int _Index)
	{
		object objectValue = null;
		objectValue = (JsonData_[_Index] as Dictionary<string, object>)["AttackTerm"];
		if (null == objectValue)
			return -1;
		return (float)System.Convert.ChangeType(objectValue, typeof(float));
	}

	public virtual float GetAttackDuration(int _Index)
	{
		object objectValue = null;
		objectValue = (JsonData_[_Index] as Dictionary<string, object>)["AttackDuration"];
		if (null == objectValue)
			return -1;
		return (float)System.Convert.ChangeType(objectValue, typeof(float));
	}

	public virtual int GetBulletDamage(int _Index)
	{
		object objectValue = null;
		objectValue = (JsonData_[_Index] as Dictionary<string, object>)["BulletDamage"];
		if (null == objectValue)
			return -1;
		return (int)System.Convert.ChangeType(objectValue, typeof(int));
	}

	public virtual int GetBulletCure(int _Index)
	{
		object objectValue = null;
		objectValue = (JsonData_[_Index] as Dictionary<string, object>)["BulletCure"];
		if (null == objectValue)
			return -1;
		return (int)System.Convert.ChangeType(objectValue, typeof(int));
	}

	public virtual float GetBulletRange(int _Index)
	{
		object objectValue = null;
		objectValue = (JsonData_[_Index] as Dictionary<string, object>)["BulletRange"];
		if (null == objectValue)
			return -1;
		return (float)System.Convert.ChangeType(objectValue, typeof(float));
	}

	public virtual bool GetIsRestrict(int _Index)
	{
		object objectValue = null;
		objectValue = (JsonData_[_Index] as Dictionary<string, object>)["IsRestrict"];
		if (null == objectValue)
			return false;
		return (bool)System.Convert.ChangeType(objectValue, typeof(bool));
	}

	public virtual float GetRestrictTime(int _Index)
	{
		object objectValue = null;
		objectValue = (JsonData_[_Index] as Dictionary<string, object>)["RestrictTime"];
		if (null == objectValue)
			return -1;
		return (float)System.Convert.ChangeType(objectValue, typeof(float));
	}

	public virtual bool GetIsSpeedChange(int _Index)
	{
		object objectValue = null;
		objectValue = (JsonData_[_Index] as Dictionary<string, object>)["IsSpeedChange"];
		if (null == objectValue)
			return false;
		return (bool)System.Convert.ChangeType(objectValue, typeof(bool));
	}

	public virtual float GetSpeedChangeRate(int _Index)
	{
		object objectValue = null;
		objectValue = (JsonData_[_Index] as Dictionary<string, object>)["SpeedChangeRate"];
		if (null == objectValue)
			return -1;
		return (float)System.Convert.ChangeType(objectValue, typeof(float));
	}

	public virtual float GetSpeedChangeTime(int _Index)
	{
		object objectValue = null;
		objectValue = (JsonData_[_Index] as Dictionary<string, object>)["SpeedChangeTime"];
		if (null == objectValue)
			return -1;
		return (float)System.Convert.ChangeType(objectValue, typeof(float));
	}

	public virtual bool GetIsSummon(int _Index)
	{
		object objectValue = null;
		objectValue = (JsonData_[_Index] as Dictionary<string, object>)["IsSummon"];
		if (null == objectValue)
			return false;
		return (bool)System.Convert.ChangeType(objectValue, typeof(bool));
	}

	public virtual int GetMaxSummon(int _Index)
	{
		object objectValue = null;
		objectValue = (JsonData_[_Index] as Dictionary<string, object>)["MaxSummon"];
		if (null == objectValue)
			return -1;
		return (int)System.Convert.ChangeType(objectValue, typeof(int));
	}

	public virtual string GetTurretID(int _Index)
	{
		object objectValue = null;
		objectValue = (JsonData_[_Index] as Dictionary<string, object>)["TurretID"];
		if (null == objectValue)
			return string.Empty;
		return (string)System.Convert.ChangeType(objectValue, typeof(string));
	}

    /// <summary>
    /// Overwrites any existing file. The length-prefixed UTF-8 form written here is what
    /// BinaryReader.ReadString in the derived loader expects. Null input is written as an empty
    /// string, which that loader reads as no cache.
    /// </summary>
    public void save_to_binary(string _data_string)
    {
        string binary_data_file_path = string.Empty;

        binary_data_file_path = string.Format("{0}/BulletTypeTable.bytes", Application.persistentDataPath);

        using FileStream file = File.Create(binary_data_file_path);
        BinaryWriter writer = new BinaryWriter(file);
        writer.Write(_data_string ?? string.Empty);
        writer.Flush();
        file.Close();
    }

    /// <summary>
    /// Copies the bundled resource text into the cache file; when that text is empty it logs an
    /// error and writes nothing, so an older cache file stays as it was.
    /// </summary>
    public void save_to_binary()
    {
        string json_data = LoadJsonText();
        if (string.IsNullOrEmpty(json_data))
        {
            Debug.LogError("BulletTypeTable Save To Binary Failed!");
            return;
        }
        save_to_binary(json_data);
    }
}

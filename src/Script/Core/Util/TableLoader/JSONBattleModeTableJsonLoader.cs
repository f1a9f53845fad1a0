/*
 * Loads the bundled battle mode JSON array from the JsonRes resource path into JsonData_, a list
 * of per-row dictionaries. Each virtual getter reads one field of one row by position and converts
 * it, returning -1 or an empty string when the stored value is null. save_to_binary copies the
 * same resource text into BattleModeTable.bytes under the persistent data path, where the derived
 * loader's LoadBinaryData reads it back. LoadAndCache must run before the getters here, since they
 * index JsonData_.
 */
using System.Collections.Generic;
using System.IO;
using MiniJSON;
using UnityEngine;

public class JSONBattleModeTableJsonLoader
{
	/// <summary>
	/// Deserialized rows, or null if the text is not a JSON array; the getters index it directly.
	/// </summary>
	public List<object> JsonData_;


	/// <summary>
	/// If no such resource exists, Resources.Load returns null, the cast passes the null through,
	/// and reading text throws NullReferenceException.
	/// </summary>
	private string LoadJsonText()
	{
		TextAsset mytxtData = (TextAsset)Resources.Load("JsonRes/JSONBattleModeTable");
		return mytxtData.text;
	}

	public virtual void LoadAndCache()
	{
		JsonData_ = Json.Deserialize(LoadJsonText()) as List<object>;
	}

	/// <summary>
	/// Rows are read by position, so _Index must be within JsonData_'s range. A missing key throws
	/// KeyNotFoundException, while a JSON null returns the sentinel. Every getter follows this
	/// pattern; the int ones round double values half to even, so 7.5 becomes 8.
	/// </summary>
	public virtual int GetModeID(int _Index)
	{
		object objectValue = null;
		objectValue = (JsonData_[_Index] as Dictionary<string, object>)["ModeID"];
		if (null == objectValue)
			return -1;
		return (int)System.Convert.ChangeType(objectValue, typeof(int));
	}

	/// <summary>
	/// The string getters return string.Empty rather than -1 when the value is null.
	/// </summary>
	public virtual string GetNameNotUse(int _Index)
	{
		object objectValue = null;
		objectValue = (JsonData_[_Index] as Dictionary<string, object>)["NameNotUse"];
		if (null == objectValue)
			return string.Empty;
		return (string)System.Convert.ChangeType(objectValue, typeof(string));
	}

	public virtual int GetModeName(int _Index)
	{
		object objectValue = null;
		objectValue = (JsonData_[_Index] as Dictionary<string, object>)["ModeName"];
		if (null == objectValue)
			return -1;
		return (int)System.Convert.ChangeType(objectValue, typeof(int));
	}

	public virtual int GetModeDescription(int _Index)
	{
		object objectValue = null;
		objectValue = (JsonData_[_Index] as Dictionary<string, object>)["ModeDescription"];
		if (null == objectValue)
			return -1;
		return (int)System.Convert.ChangeType(objectValue, typeof(int));
	}

	public virtual int GetBonusGold(int _Index)
	{
		object objectValue = null;
		objectValue = (JsonData_[_Index] as Dictionary<string, object>)["BonusGold"];
		if (null == objectValue)
			return -1;
		return (int)System.Convert.ChangeType(objectValue, typeof(int));
	}

	public virtual string GetCriteriaTime(int _Index)
	{
		object objectValue = null;
		objectValue = (JsonData_[_Index] as Dictionary<string, object>)["CriteriaTime"];
		if (null == objectValue)
			return string.Empty;
		return (string)System.Convert.ChangeType(objectValue, typeof(string));
	}

	public virtual int GetBonusGoldResetTerm(int _Index)
	{
		object objectValue = null;
		objectValue = (JsonData_[_Index] as Dictionary<string, object>)["BonusGoldResetTerm"];
		if (null == objectValue)
			return -1;
		return (int)System.Convert.ChangeType(objectValue, typeof(int));
	}

	public virtual int GetEntryFeeType(int _Index)
	{
		object objectValue = null;
		objectValue = (JsonData_[_Index] as Dictionary<string, object>)["EntryFeeType"];
		if (null == objectValue)
			return -1;
		return (int)System.Convert.ChangeType(objectValue, typeof(int));
	}

	public virtual int GetEntryFee(int _Index)
	{
		object objectValue = null;
		objectValue = (JsonData_[_Index] as Dictionary<string, object>)["EntryFee"];
		if (null == objectValue)
			return -1;
		return (int)System.Convert.ChangeType(objectValue, typeof(int));
	}

	public virtual int GetEntryMemberCount(int _Index)
	{
		object objectValue = null;
		objectValue = (JsonData_[_Index] as Dictionary<string, object>)["EntryMemberCount"];
		if (null == objectValue)
			return -1;
		return (int)System.Convert.ChangeType(objectValue, typeof(int));
	}

	public virtual int GetPlayTimeType(int _Index)
	{
		object objectValue = null;
		objectValue = (JsonData_[_Index] as Dictionary<string, object>)["PlayTimeType"];
		if (null == objectValue)
			return -1;
		return (int)System.Convert.ChangeType(objectValue, typeof(int));
	}

	public virtual int GetPlayTime(int _Index)
	{
		object objectValue = null;
		objectValue = (JsonData_[_Index] as Dictionary<string, object>)["PlayTime"];
		if (null == objectValue)
			return -1;
		return (int)System.Convert.ChangeType(objectValue, typeof(int));
	}

	public virtual string GetModeImage(int _Index)
	{
		object objectValue = null;
		objectValue = (JsonData_[_Index] as Dictionary<string, object>)["ModeImage"];
		if (null == objectValue)
			return string.Empty;
		return (string)System.Convert.ChangeType(objectValue, typeof(string));
	}

    /// <summary>
    /// File.Create replaces any existing cache file. BinaryWriter.Write(string) stores the text as
    /// UTF-8 with a length prefix, which BinaryReader.ReadString in the derived loader expects. A
    /// null argument is written as an empty string, which that reader then treats as no cache.
    /// </summary>
    public void save_to_binary(string _data_string)
    {
        string binary_data_file_path = string.Empty;

        binary_data_file_path = string.Format("{0}/BattleModeTable.bytes", Application.persistentDataPath);

        using FileStream file = File.Create(binary_data_file_path);
        BinaryWriter writer = new BinaryWriter(file);
        writer.Write(_data_string ?? string.Empty);
        writer.Flush();
        file.Close();
    }

    /// <summary>
    /// Refreshes the cache from the bundled resource text; an empty resource logs an error and
    /// leaves any existing file untouched.
    /// </summary>
    public void save_to_binary()
    {
        string json_data = LoadJsonText();
        if (string.IsNullOrEmpty(json_data))
        {
            Debug.LogError("BattleModeTable Save To Binary Failed!");
            return;
        }
        save_to_binary(json_data);
    }
}

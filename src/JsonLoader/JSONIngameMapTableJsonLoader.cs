/*
 * Reads the bundled in-game map table JSON from Resources and answers field queries by row index
 * straight from the parsed list of dictionaries. LoadAndCache must run before any getter.
 * save_to_binary copies the same JSON text verbatim to IngameMapTable.bytes in the persistent data
 * folder, which is the file IngameMapTableLoader prefers on later loads.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using MiniJSON;

public class JSONIngameMapTableJsonLoader
{
	///== 원본 데이터 ==///
	public List<object> JsonData_;

	/// <summary>
	/// Resources.Load takes a path under a Resources folder without an extension. A missing asset
	/// gives null, and .text then throws.
	/// </summary>
	private string LoadJsonText()
	{
		var asset = Resources.Load("JsonRes/JSONIngameMapTable") as TextAsset;
		return asset.text;
	}		

	public virtual void LoadAndCache()
	{
		JsonData_ = (MiniJSON.Json.Deserialize(LoadJsonText()) as List<object>);
	}


	virtual public int GetModeID(int _Index)
	{
		object ret = null;
		// The key must exist, or the dictionary indexer throws; only a JSON null maps to -1.
		ret = (JsonData_[_Index] as Dictionary<string, object>)["ModeID"];
		if(null == ret)
			return -1; 
		return (int)Convert.ChangeType(ret, typeof(int));
	}

	virtual public int GetMapID(int _Index)
	{
		object ret = null;
		ret = (JsonData_[_Index] as Dictionary<string, object>)["MapID"];
		if(null == ret)
			return -1; 
		return (int)Convert.ChangeType(ret, typeof(int));
	}

	virtual public bool GetIsActive(int _Index)
	{
		object ret = null;
		ret = (JsonData_[_Index] as Dictionary<string, object>)["IsActive"];
		if(null == ret)
			return false; 
		return (bool)Convert.ChangeType(ret, typeof(bool));
	}

	virtual public string GetPrefabID(int _Index)
	{
		object ret = null;
		ret = (JsonData_[_Index] as Dictionary<string, object>)["PrefabID"];
		if(null == ret)
			return string.Empty; 
		return (string)Convert.ChangeType(ret, typeof(string));
	}


	/////////////////////////////////////////////////////////////////////////////////////////////////////
	public void save_to_binary(string _data_string)
	{
		// Despite the .bytes name, the file holds plain text, which IngameMapTableLoader reads
		// back with File.ReadAllText.
		string path = string.Format("{0}/IngameMapTable.bytes", Application.persistentDataPath);
		File.WriteAllText(path, _data_string);
	}

	/// <summary>
	/// Empty asset text is logged and nothing is written, so any existing file is left unchanged.
	/// </summary>
	public void save_to_binary()
	{
		var data_str = LoadJsonText();
		if(string.IsNullOrEmpty(data_str))
		{
			Debug.LogError("IngameMapTable Save To Binary Failed!");
			return;
		}

		save_to_binary(data_str);

	}
}

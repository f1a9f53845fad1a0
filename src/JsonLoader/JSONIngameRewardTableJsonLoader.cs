/*
 * Reads the bundled in-game reward table JSON from Resources and serves each column by row index
 * from the parsed list of dictionaries, converting the value on every call.
 * IngameRewardTableLoader derives from this class and overrides every getter, using these only
 * when its own file was not loaded. save_to_binary writes the bundled text to
 * IngameRewardTable.bytes under the persistent data path so that later loads can use the file
 * instead.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using MiniJSON;

public class JSONIngameRewardTableJsonLoader
{
	///== 원본 데이터 ==///
	public List<object> JsonData_;

	/// <summary>
	/// The path is relative to a Resources folder with no extension. If the asset is missing, asset
	/// is null and reading .text throws.
	/// </summary>
	private string LoadJsonText()
	{
		var asset = Resources.Load("JsonRes/JSONIngameRewardTable") as TextAsset;
		return asset.text;
	}		

	/// <summary>
	/// Replaces JsonData_ on each call. If the text is not a top-level JSON array, the as cast
	/// leaves JsonData_ null and every getter then throws.
	/// </summary>
	public virtual void LoadAndCache()
	{
		JsonData_ = (MiniJSON.Json.Deserialize(LoadJsonText()) as List<object>);
	}


	/// <summary>
	/// Every getter here follows one pattern: index into JsonData_, cast the row to a dictionary,
	/// look up one key, return -1 for a JSON null, and convert anything else to int.
	/// </summary>
	virtual public int GetIngameRewardID(int _Index)
	{
		object ret = null;
		ret = (JsonData_[_Index] as Dictionary<string, object>)["IngameRewardID"];
		if(null == ret)
			return -1; 
		// A JSON 12 arrives from MiniJSON as long 12 and converts to int 12. A string "12" also
		// converts, but "abc" throws FormatException.
		return (int)Convert.ChangeType(ret, typeof(int));
	}

	virtual public int GetIngameModeID(int _Index)
	{
		object ret = null;
		ret = (JsonData_[_Index] as Dictionary<string, object>)["IngameModeID"];
		if(null == ret)
			return -1; 
		return (int)Convert.ChangeType(ret, typeof(int));
	}

	virtual public int GetIngameModeType(int _Index)
	{
		object ret = null;
		ret = (JsonData_[_Index] as Dictionary<string, object>)["IngameModeType"];
		if(null == ret)
			return -1; 
		return (int)Convert.ChangeType(ret, typeof(int));
	}

	virtual public int GetIngameResult(int _Index)
	{
		object ret = null;
		ret = (JsonData_[_Index] as Dictionary<string, object>)["IngameResult"];
		if(null == ret)
			return -1; 
		return (int)Convert.ChangeType(ret, typeof(int));
	}

	virtual public int GetGetExp(int _Index)
	{
		object ret = null;
		ret = (JsonData_[_Index] as Dictionary<string, object>)["GetExp"];
		if(null == ret)
			return -1; 
		return (int)Convert.ChangeType(ret, typeof(int));
	}

	virtual public int GetGetTrophy(int _Index)
	{
		object ret = null;
		ret = (JsonData_[_Index] as Dictionary<string, object>)["GetTrophy"];
		if(null == ret)
			return -1; 
		return (int)Convert.ChangeType(ret, typeof(int));
	}

	virtual public int GetGetBonusGold(int _Index)
	{
		object ret = null;
		ret = (JsonData_[_Index] as Dictionary<string, object>)["GetBonusGold"];
		if(null == ret)
			return -1; 
		return (int)Convert.ChangeType(ret, typeof(int));
	}

	virtual public int GetGetMvpGold(int _Index)
	{
		object ret = null;
		ret = (JsonData_[_Index] as Dictionary<string, object>)["GetMvpGold"];
		if(null == ret)
			return -1; 
		return (int)Convert.ChangeType(ret, typeof(int));
	}

	virtual public int GetGetEntryFee(int _Index)
	{
		object ret = null;
		ret = (JsonData_[_Index] as Dictionary<string, object>)["GetEntryFee"];
		if(null == ret)
			return -1; 
		return (int)Convert.ChangeType(ret, typeof(int));
	}

	virtual public int GetGetChestID_1(int _Index)
	{
		object ret = null;
		ret = (JsonData_[_Index] as Dictionary<string, object>)["GetChestID_1"];
		if(null == ret)
			return -1; 
		return (int)Convert.ChangeType(ret, typeof(int));
	}

	virtual public int GetGetChestRate_1(int _Index)
	{
		object ret = null;
		ret = (JsonData_[_Index] as Dictionary<string, object>)["GetChestRate_1"];
		if(null == ret)
			return -1; 
		return (int)Convert.ChangeType(ret, typeof(int));
	}

	virtual public int GetGetChestID_2(int _Index)
	{
		object ret = null;
		ret = (JsonData_[_Index] as Dictionary<string, object>)["GetChestID_2"];
		if(null == ret)
			return -1; 
		return (int)Convert.ChangeType(ret, typeof(int));
	}

	virtual public int GetGetChestRate_2(int _Index)
	{
		object ret = null;
		ret = (JsonData_[_Index] as Dictionary<string, object>)["GetChestRate_2"];
		if(null == ret)
			return -1; 
		return (int)Convert.ChangeType(ret, typeof(int));
	}

	virtual public int GetGetChestID_3(int _Index)
	{
		object ret = null;
		ret = (JsonData_[_Index] as Dictionary<string, object>)["GetChestID_3"];
		if(null == ret)
			return -1; 
		return (int)Convert.ChangeType(ret, typeof(int));
	}

	virtual public int GetGetChestRate_3(int _Index)
	{
		object ret = null;
		ret = (JsonData_[_Index] as Dictionary<string, object>)["GetChestRate_3"];
		if(null == ret)
			return -1; 
		return (int)Convert.ChangeType(ret, typeof(int));
	}


	/////////////////////////////////////////////////////////////////////////////////////////////////////
	public void save_to_binary(string _data_string)
	{
		// Overwrites any earlier file in full; the text is written as-is, with no validation.
		string path = string.Format("{0}/IngameRewardTable.bytes", Application.persistentDataPath);
		File.WriteAllText(path, _data_string);
	}

	public void save_to_binary()
	{
		var data_str = LoadJsonText();
		// Empty asset text is logged and nothing is written, so an existing file stays as it was.
		if(string.IsNullOrEmpty(data_str))
		{
			Debug.LogError("IngameRewardTable Save To Binary Failed!");
			return;
		}

		save_to_binary(data_str);

	}
}

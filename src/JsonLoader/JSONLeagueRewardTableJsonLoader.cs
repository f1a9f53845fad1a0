/*
 * Holds the bundled league reward table JSON, loaded from Resources, and returns its
 * LeagueRewardID, LeagueID, MinRank, MaxRank and RewardChestID columns as ints by row index. Call
 * LoadAndCache before any getter. save_to_binary copies the raw JSON text to
 * LeagueRewardTable.bytes under the persistent data path, where LeagueRewardTableLoader looks
 * first.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using MiniJSON;

public class JSONLeagueRewardTableJsonLoader
{
	///== 원본 데이터 ==///
	public List<object> JsonData_;

	/// <summary>
	/// A missing asset makes asset null, and .text then throws.
	/// </summary>
	private string LoadJsonText()
	{
		var asset = Resources.Load("JsonRes/JSONLeagueRewardTable") as TextAsset;
		return asset.text;
	}		

	public virtual void LoadAndCache()
	{
		JsonData_ = (MiniJSON.Json.Deserialize(LoadJsonText()) as List<object>);
	}


	virtual public int GetLeagueRewardID(int _Index)
	{
		object ret = null;
		// A JSON null yields -1, the same value an unset LeagueRewardTableData field holds; a
		// missing key throws instead.
		ret = (JsonData_[_Index] as Dictionary<string, object>)["LeagueRewardID"];
		if(null == ret)
			return -1; 
		return (int)Convert.ChangeType(ret, typeof(int));
	}

	virtual public int GetLeagueID(int _Index)
	{
		object ret = null;
		ret = (JsonData_[_Index] as Dictionary<string, object>)["LeagueID"];
		if(null == ret)
			return -1; 
		return (int)Convert.ChangeType(ret, typeof(int));
	}

	/// <summary>
	/// MinRank and MaxRank are read independently, and nothing here checks their order against each
	/// other.
	/// </summary>
	virtual public int GetMinRank(int _Index)
	{
		object ret = null;
		ret = (JsonData_[_Index] as Dictionary<string, object>)["MinRank"];
		if(null == ret)
			return -1; 
		return (int)Convert.ChangeType(ret, typeof(int));
	}

	virtual public int GetMaxRank(int _Index)
	{
		object ret = null;
		ret = (JsonData_[_Index] as Dictionary<string, object>)["MaxRank"];
		if(null == ret)
			return -1; 
		return (int)Convert.ChangeType(ret, typeof(int));
	}

	virtual public int GetRewardChestID(int _Index)
	{
		object ret = null;
		ret = (JsonData_[_Index] as Dictionary<string, object>)["RewardChestID"];
		if(null == ret)
			return -1; 
		return (int)Convert.ChangeType(ret, typeof(int));
	}


	/////////////////////////////////////////////////////////////////////////////////////////////////////
	public void save_to_binary(string _data_string)
	{
		// Writes plain text, matching the File.ReadAllText call in LeagueRewardTableLoader.
		string path = string.Format("{0}/LeagueRewardTable.bytes", Application.persistentDataPath);
		File.WriteAllText(path, _data_string);
	}

	public void save_to_binary()
	{
		// Empty text is logged and nothing is written.
		var data_str = LoadJsonText();
		if(string.IsNullOrEmpty(data_str))
		{
			Debug.LogError("LeagueRewardTable Save To Binary Failed!");
			return;
		}

		save_to_binary(data_str);

	}
}

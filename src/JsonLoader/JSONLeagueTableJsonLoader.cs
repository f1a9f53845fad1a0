/*
 * Holds the bundled league table JSON loaded from Resources and returns each column for a row
 * index. Int columns default to -1 and LeagueIcon to an empty string when the JSON value is null.
 * LoadAndCache must run first so that JsonData_ is set. save_to_binary writes LeagueTable.bytes to
 * the persistent data path, but unlike the map, reward and league reward loaders, it stores the
 * text through BinaryFormatter rather than as raw text.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using MiniJSON;

public class JSONLeagueTableJsonLoader
{
	///== 원본 데이터 ==///
	public List<object> JsonData_;

	private string LoadJsonText()
	{
		var asset = Resources.Load("JsonRes/JSONLeagueTable") as TextAsset;
		return asset.text;
	}		

	public virtual void LoadAndCache()
	{
		JsonData_ = (MiniJSON.Json.Deserialize(LoadJsonText()) as List<object>);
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
	/// LeagueName is converted to int like the ID columns, so the JSON must hold a number or a
	/// numeric string there; other text throws FormatException.
	/// </summary>
	virtual public int GetLeagueName(int _Index)
	{
		object ret = null;
		ret = (JsonData_[_Index] as Dictionary<string, object>)["LeagueName"];
		if(null == ret)
			return -1; 
		return (int)Convert.ChangeType(ret, typeof(int));
	}

	virtual public int GetLeagueOrder(int _Index)
	{
		object ret = null;
		ret = (JsonData_[_Index] as Dictionary<string, object>)["LeagueOrder"];
		if(null == ret)
			return -1; 
		return (int)Convert.ChangeType(ret, typeof(int));
	}

	virtual public int GetPromoteRank(int _Index)
	{
		object ret = null;
		ret = (JsonData_[_Index] as Dictionary<string, object>)["PromoteRank"];
		if(null == ret)
			return -1; 
		return (int)Convert.ChangeType(ret, typeof(int));
	}

	virtual public int GetDemoteRank(int _Index)
	{
		object ret = null;
		ret = (JsonData_[_Index] as Dictionary<string, object>)["DemoteRank"];
		if(null == ret)
			return -1; 
		return (int)Convert.ChangeType(ret, typeof(int));
	}

	virtual public int GetPromoteLeagueID(int _Index)
	{
		object ret = null;
		ret = (JsonData_[_Index] as Dictionary<string, object>)["PromoteLeagueID"];
		if(null == ret)
			return -1; 
		return (int)Convert.ChangeType(ret, typeof(int));
	}

	virtual public int GetDemoteLeagueID(int _Index)
	{
		object ret = null;
		ret = (JsonData_[_Index] as Dictionary<string, object>)["DemoteLeagueID"];
		if(null == ret)
			return -1; 
		return (int)Convert.ChangeType(ret, typeof(int));
	}

	/// <summary>
	/// ChangeType to string turns a non-string JSON value into its text; for example, long 7
	/// becomes "7".
	/// </summary>
	virtual public string GetLeagueIcon(int _Index)
	{
		object ret = null;
		ret = (JsonData_[_Index] as Dictionary<string, object>)["LeagueIcon"];
		if(null == ret)
			return string.Empty; 
		return (string)Convert.ChangeType(ret, typeof(string));
	}


	/////////////////////////////////////////////////////////////////////////////////////////////////////
	public void save_to_binary(string _data_string)
	{
		// File.Create truncates any existing file, and the using block closes the stream even if
		// serialization throws.
		string path = string.Format("{0}/LeagueTable.bytes", Application.persistentDataPath);
		// BinaryFormatter wraps the string in its own serialized form, so reading it back needs
		// BinaryFormatter.Deserialize rather than a plain text read.
		using (FileStream file = File.Create(path))
			new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(file, _data_string);
	}

	public void save_to_binary()
	{
		var data_str = LoadJsonText();
		if(string.IsNullOrEmpty(data_str))
		{
			Debug.LogError("LeagueTable Save To Binary Failed!");
			return;
		}

		save_to_binary(data_str);

	}
}

/*
 * Loads the in-game map table into IngameMapTableData rows. It prefers a JSON text file in the
 * app's persistent data folder and falls back to the bundled JSON that the base loader reads from
 * Resources. LoadAndCache must run before any getter: it fills tables_ from whichever source
 * worked and sets is_binary_load_. The overridden getters read tables_ only for file data and
 * otherwise defer to the base, which reads JsonData_ directly.
 */
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;
using MiniJSON;

public class IngameMapTableData
{
	public bool IsActive_ = false; 
	public int ModeID_ = -1; 
	public int MapID_ = -1; 
	public string PrefabID_ = string.Empty; 

	public IngameMapTableData()
	{
	}
	public IngameMapTableData get_clone()
	{
		IngameMapTableData res = new IngameMapTableData();
		res.ModeID_ = ModeID_; 
		res.MapID_ = MapID_; 
		res.IsActive_ = IsActive_; 
		res.PrefabID_ = PrefabID_; 
		return res;
	}
}


public class IngameMapTableLoader : JSONIngameMapTableJsonLoader
{
	//! 캐쉬
	public List<IngameMapTableData> tables_;

	/// <summary>
	/// True only when the rows came from the persistent file. In that case the base's JsonData_ is
	/// never loaded, so the overridden getters must not fall through to the base.
	/// </summary>
	public bool is_binary_load_; 

	public IngameMapTableLoader()
	{
	}

	/// <summary>
	/// Returns the file's whole text, or null when the file does not exist; null is what triggers
	/// the fallback to bundled JSON.
	/// </summary>
	private object LoadBinaryData()
	{
		object ret = null; 

		string path = string.Empty;
		path = string.Format("{0}/IngameMapTable.bytes", Application.persistentDataPath);

		if(false == string.IsNullOrEmpty(path)
			&& File.Exists(path))
		{
			ret = File.ReadAllText(path);
		}

		return ret; 
	}

	public override void LoadAndCache()
	{
		var loaded_data = LoadBinaryData();

		//! 바이너리 데이터 로드 실패 시 jsonLoader 기능으로 load한다.
		if(null == loaded_data)
		{
			Debug.LogError("IngameMapTable.bytes Load Failed! - Auto Try Json Load!");
			base.LoadAndCache();
		}

		var data_set = null == loaded_data ? JsonData_ : MiniJSON.Json.Deserialize(loaded_data.ToString()) as List<object>;
		if(null == data_set)
		{
			Debug.LogError("IngameMapTable.bytes Load Failed! - Auto Try Json Load!");
			base.LoadAndCache();
			data_set = JsonData_;
		}
		// This is a reference comparison: after either fallback, data_set is the very list held in
		// JsonData_, so only a successfully parsed file gives true.
		is_binary_load_ = data_set != JsonData_; 

		tables_ = new List<IngameMapTableData>(); 
		foreach(object it in data_set)
		{
			var tmp_dict = it as Dictionary<string, object>;

			IngameMapTableData data = new IngameMapTableData();
			data.ModeID_ = (int)Convert.ChangeType(tmp_dict["ModeID"], typeof(int));
			data.MapID_ = (int)Convert.ChangeType(tmp_dict["MapID"], typeof(int));
			data.IsActive_ = (bool)Convert.ChangeType(tmp_dict["IsActive"], typeof(bool));
			// A numeric PrefabID is accepted, because ChangeType turns a long 1001 into the string
			// "1001".
			data.PrefabID_ = (string)Convert.ChangeType(tmp_dict["PrefabID"], typeof(string));

			tables_.Add(data);
		}

	}


	//! GET METHODS
	public IngameMapTableData Get(int _index)
	{
		return tables_[_index];
	}


	public IngameMapTableData GetClone(int _index)
	{
		return tables_[_index].get_clone();
	}


	 
	public override int GetModeID(int _index)
	{
		if(true == is_binary_load_)
		{
			return tables_[_index].ModeID_;
		}
		else
		{
			return base.GetModeID(_index);
		}
	}

	public override int GetMapID(int _index)
	{
		if(true == is_binary_load_)
		{
			return tables_[_index].MapID_;
		}
		else
		{
			return base.GetMapID(_index);
		}
	}

	public override bool GetIsActive(int _index)
	{
		if(true == is_binary_load_)
		{
			return tables_[_index].IsActive_;
		}
		else
		{
			return base.GetIsActive(_index);
		}
	}

	public override string GetPrefabID(int _index)
	{
		if(true == is_binary_load_)
		{
			return tables_[_index].PrefabID_;
		}
		else
		{
			return base.GetPrefabID(_index);
		}
	}
}

/*
 * Caches the league reward table as LeagueRewardTableData rows. It reads LeagueRewardTable.bytes
 * from the persistent data path when that file exists and parses as a JSON array, and otherwise
 * uses the bundled JSON through the base class. LoadAndCache sets tables_ and is_binary_load_. The
 * overridden getters use tables_ for file data and the base's JsonData_ for bundled data, while
 * Get and GetClone read tables_ in both cases.
 */
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;
using MiniJSON;

public class LeagueRewardTableData
{
	public int LeagueRewardID_ = -1; 
	public int LeagueID_ = -1; 
	public int MinRank_ = -1; 
	public int MaxRank_ = -1; 
	public int RewardChestID_ = -1; 

	public LeagueRewardTableData()
	{
	}
	public LeagueRewardTableData get_clone()
	{
		LeagueRewardTableData res = new LeagueRewardTableData();
		res.LeagueRewardID_ = LeagueRewardID_; 
		res.LeagueID_ = LeagueID_; 
		res.MinRank_ = MinRank_; 
		res.MaxRank_ = MaxRank_; 
		res.RewardChestID_ = RewardChestID_; 
		return res;
	}
}


public class LeagueRewardTableLoader : JSONLeagueRewardTableJsonLoader
{
	//! 캐쉬
	public List<LeagueRewardTableData> tables_;

	/// <summary>
	/// True only for file data, and in that case JsonData_ was never loaded, so the getters must
	/// not call the base.
	/// </summary>
	public bool is_binary_load_; 

	public LeagueRewardTableLoader()
	{
	}

	/// <summary>
	/// Returns the file text, or null when no file exists; null selects the bundled JSON.
	/// </summary>
	private object LoadBinaryData()
	{
		object ret = null; 

		string path = string.Empty;
		path = string.Format("{0}/LeagueRewardTable.bytes", Application.persistentDataPath);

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
			Debug.LogError("LeagueRewardTable.bytes Load Failed! - Auto Try Json Load!");
			base.LoadAndCache();
		}

		// With no file present, loaded_data is null and data_set reuses the JsonData_ the base
		// just filled. With a file whose text is "{}", Deserialize gives a dictionary, the as cast
		// gives null, and the second fallback runs.
		var data_set = null == loaded_data ? JsonData_ : MiniJSON.Json.Deserialize(loaded_data.ToString()) as List<object>;
		if(null == data_set)
		{
			Debug.LogError("LeagueRewardTable.bytes Load Failed! - Auto Try Json Load!");
			base.LoadAndCache();
			data_set = JsonData_;
		}
		// Compares references, so this is true only for a list parsed from the file.
		is_binary_load_ = data_set != JsonData_; 

		tables_ = new List<LeagueRewardTableData>(); 
		foreach(object it in data_set)
		{
			var tmp_dict = it as Dictionary<string, object>;

			LeagueRewardTableData data = new LeagueRewardTableData();
			data.LeagueRewardID_ = (int)Convert.ChangeType(tmp_dict["LeagueRewardID"], typeof(int));
			data.LeagueID_ = (int)Convert.ChangeType(tmp_dict["LeagueID"], typeof(int));
			// Each row must carry all five keys with non-null values. One bad row stops the load
			// with an exception and leaves tables_ partly filled.
			data.MinRank_ = (int)Convert.ChangeType(tmp_dict["MinRank"], typeof(int));
			data.MaxRank_ = (int)Convert.ChangeType(tmp_dict["MaxRank"], typeof(int));
			data.RewardChestID_ = (int)Convert.ChangeType(tmp_dict["RewardChestID"], typeof(int));

			tables_.Add(data);
		}

	}


	//! GET METHODS
	public LeagueRewardTableData Get(int _index)
	{
		// Returns the shared cached row; edits to it affect later Get and getter calls.
		return tables_[_index];
	}


	public LeagueRewardTableData GetClone(int _index)
	{
		// The copy shares nothing mutable with the cache, because all five fields are ints.
		return tables_[_index].get_clone();
	}


	 
	public override int GetLeagueRewardID(int _index)
	{
		if(true == is_binary_load_)
		{
			return tables_[_index].LeagueRewardID_;
		}
		else
		{
			return base.GetLeagueRewardID(_index);
		}
	}

	public override int GetLeagueID(int _index)
	{
		if(true == is_binary_load_)
		{
			return tables_[_index].LeagueID_;
		}
		else
		{
			return base.GetLeagueID(_index);
		}
	}

	/// <summary>
	/// tables_ and JsonData_ share one index space, since both keep the source order.
	/// </summary>
	public override int GetMinRank(int _index)
	{
		if(true == is_binary_load_)
		{
			return tables_[_index].MinRank_;
		}
		else
		{
			return base.GetMinRank(_index);
		}
	}

	public override int GetMaxRank(int _index)
	{
		if(true == is_binary_load_)
		{
			return tables_[_index].MaxRank_;
		}
		else
		{
			return base.GetMaxRank(_index);
		}
	}

	public override int GetRewardChestID(int _index)
	{
		if(true == is_binary_load_)
		{
			return tables_[_index].RewardChestID_;
		}
		else
		{
			return base.GetRewardChestID(_index);
		}
	}
}

/*
 * Loads the in-game reward table into IngameRewardTableData rows, one per JSON object. It tries a
 * text file under the app's persistent data path first and the bundled JSON asset from the base
 * loader second. LoadAndCache parses whichever source works into tables_ and records in
 * is_binary_load_ which one it was. Each overridden getter reads the cached row when the file was
 * used and otherwise calls the base getter, which reads the raw dictionaries in JsonData_. Get and
 * GetClone read tables_ in both cases, so every accessor needs LoadAndCache to have run.
 */
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;
using MiniJSON;

public class IngameRewardTableData
{
	/// <summary>
	/// Every field defaults to -1 until LoadAndCache sets all fifteen from a row.
	/// </summary>
	public int IngameRewardID_ = -1; 
	public int IngameModeID_ = -1; 
	public int IngameModeType_ = -1; 
	public int IngameResult_ = -1; 
	public int GetExp_ = -1; 
	public int GetTrophy_ = -1; 
	public int GetBonusGold_ = -1; 
	public int GetMvpGold_ = -1; 
	public int GetEntryFee_ = -1; 
	public int GetChestID_1_ = -1; 
	public int GetChestRate_1_ = -1; 
	public int GetChestID_2_ = -1; 
	public int GetChestRate_2_ = -1; 
	public int GetChestID_3_ = -1; 
	public int GetChestRate_3_ = -1; 

	public IngameRewardTableData()
	{
	}
	/// <summary>
	/// All fields are ints, so this field-by-field copy is fully independent of the cached row it
	/// came from.
	/// </summary>
	public IngameRewardTableData get_clone()
	{
		IngameRewardTableData res = new IngameRewardTableData();
		res.IngameRewardID_ = IngameRewardID_; 
		res.IngameModeID_ = IngameModeID_; 
		res.IngameModeType_ = IngameModeType_; 
		res.IngameResult_ = IngameResult_; 
		res.GetExp_ = GetExp_; 
		res.GetTrophy_ = GetTrophy_; 
		res.GetBonusGold_ = GetBonusGold_; 
		res.GetMvpGold_ = GetMvpGold_; 
		res.GetEntryFee_ = GetEntryFee_; 
		res.GetChestID_1_ = GetChestID_1_; 
		res.GetChestRate_1_ = GetChestRate_1_; 
		res.GetChestID_2_ = GetChestID_2_; 
		res.GetChestRate_2_ = GetChestRate_2_; 
		res.GetChestID_3_ = GetChestID_3_; 
		res.GetChestRate_3_ = GetChestRate_3_; 
		return res;
	}
}


public class IngameRewardTableLoader : JSONIngameRewardTableJsonLoader
{
	//! 캐쉬
	public List<IngameRewardTableData> tables_;

	/// <summary>
	/// Set by LoadAndCache. It is true only when rows came from IngameRewardTable.bytes; then
	/// JsonData_ stays unloaded, and the overrides below must read tables_.
	/// </summary>
	public bool is_binary_load_; 

	public IngameRewardTableLoader()
	{
	}

	/// <summary>
	/// Reads the file as plain text and returns null when it is absent. Its content is whatever
	/// save_to_binary wrote, which is the bundled JSON verbatim.
	/// </summary>
	private object LoadBinaryData()
	{
		object ret = null; 

		string path = string.Empty;
		path = string.Format("{0}/IngameRewardTable.bytes", Application.persistentDataPath);

		if(false == string.IsNullOrEmpty(path)
			&& File.Exists(path))
		{
			ret = File.ReadAllText(path);
		}

		return ret; 
	}

	/// <summary>
	/// Two cases fall back to the bundled asset: a missing file, or file text that does not parse
	/// to a top-level JSON array. Either way, the base fills JsonData_ and that list becomes the
	/// data source.
	/// </summary>
	public override void LoadAndCache()
	{
		var loaded_data = LoadBinaryData();

		//! 바이너리 데이터 로드 실패 시 jsonLoader 기능으로 load한다.
		if(null == loaded_data)
		{
			// A missing file is logged as an error even though loading then proceeds normally from
			// the bundled JSON.
			Debug.LogError("IngameRewardTable.bytes Load Failed! - Auto Try Json Load!");
			base.LoadAndCache();
		}

		// When the file was missing, this reuses the JsonData_ the base just filled. Otherwise the
		// file text is parsed, and anything other than a top-level array becomes null through the
		// as cast.
		var data_set = null == loaded_data ? JsonData_ : MiniJSON.Json.Deserialize(loaded_data.ToString()) as List<object>;
		if(null == data_set)
		{
			Debug.LogError("IngameRewardTable.bytes Load Failed! - Auto Try Json Load!");
			base.LoadAndCache();
			data_set = JsonData_;
		}
		// Reference comparison: only a list parsed from the file differs from JsonData_, so both
		// fallbacks leave this false.
		is_binary_load_ = data_set != JsonData_; 

		// tables_ is replaced before the loop, so a row that throws leaves it holding only the
		// rows converted so far.
		tables_ = new List<IngameRewardTableData>(); 
		// Rows keep source order, so index i in tables_ matches index i in JsonData_ when the
		// bundled JSON is the source.
		foreach(object it in data_set)
		{
			// Each element must be a JSON object; anything else makes tmp_dict null, and the first
			// lookup throws.
			var tmp_dict = it as Dictionary<string, object>;

			IngameRewardTableData data = new IngameRewardTableData();
			// MiniJSON returns JSON integers as long, and ChangeType narrows them to int, throwing
			// OverflowException outside int range. A fractional value such as 2.5 is rounded to
			// even, giving 2. A missing key or a null value throws here.
			data.IngameRewardID_ = (int)Convert.ChangeType(tmp_dict["IngameRewardID"], typeof(int));
			data.IngameModeID_ = (int)Convert.ChangeType(tmp_dict["IngameModeID"], typeof(int));
			data.IngameModeType_ = (int)Convert.ChangeType(tmp_dict["IngameModeType"], typeof(int));
			data.IngameResult_ = (int)Convert.ChangeType(tmp_dict["IngameResult"], typeof(int));
			data.GetExp_ = (int)Convert.ChangeType(tmp_dict["GetExp"], typeof(int));
			data.GetTrophy_ = (int)Convert.ChangeType(tmp_dict["GetTrophy"], typeof(int));
			data.GetBonusGold_ = (int)Convert.ChangeType(tmp_dict["GetBonusGold"], typeof(int));
			data.GetMvpGold_ = (int)Convert.ChangeType(tmp_dict["GetMvpGold"], typeof(int));
			data.GetEntryFee_ = (int)Convert.ChangeType(tmp_dict["GetEntryFee"], typeof(int));
			data.GetChestID_1_ = (int)Convert.ChangeType(tmp_dict["GetChestID_1"], typeof(int));
			data.GetChestRate_1_ = (int)Convert.ChangeType(tmp_dict["GetChestRate_1"], typeof(int));
			data.GetChestID_2_ = (int)Convert.ChangeType(tmp_dict["GetChestID_2"], typeof(int));
			data.GetChestRate_2_ = (int)Convert.ChangeType(tmp_dict["GetChestRate_2"], typeof(int));
			data.GetChestID_3_ = (int)Convert.ChangeType(tmp_dict["GetChestID_3"], typeof(int));
			data.GetChestRate_3_ = (int)Convert.ChangeType(tmp_dict["GetChestRate_3"], typeof(int));

			tables_.Add(data);
		}

	}


	//! GET METHODS
	public IngameRewardTableData Get(int _index)
	{
		// Returns the cached instance itself, so any change to it is seen by every later caller;
		// GetClone gives a private copy.
		return tables_[_index];
	}


	public IngameRewardTableData GetClone(int _index)
	{
		// Throws if _index is outside 0 to tables_.Count - 1, and with a null reference if
		// LoadAndCache has not run.
		return tables_[_index].get_clone();
	}


	 
	/// <summary>
	/// All fifteen overrides use the same switch: the cached field for file data, otherwise the
	/// base getter at the same row index in JsonData_.
	/// </summary>
	public override int GetIngameRewardID(int _index)
	{
		if(true == is_binary_load_)
		{
			return tables_[_index].IngameRewardID_;
		}
		else
		{
			return base.GetIngameRewardID(_index);
		}
	}

	public override int GetIngameModeID(int _index)
	{
		if(true == is_binary_load_)
		{
			return tables_[_index].IngameModeID_;
		}
		else
		{
			return base.GetIngameModeID(_index);
		}
	}

	public override int GetIngameModeType(int _index)
	{
		if(true == is_binary_load_)
		{
			return tables_[_index].IngameModeType_;
		}
		else
		{
			return base.GetIngameModeType(_index);
		}
	}

	public override int GetIngameResult(int _index)
	{
		if(true == is_binary_load_)
		{
			return tables_[_index].IngameResult_;
		}
		else
		{
			return base.GetIngameResult(_index);
		}
	}

	public override int GetGetExp(int _index)
	{
		if(true == is_binary_load_)
		{
			return tables_[_index].GetExp_;
		}
		else
		{
			return base.GetGetExp(_index);
		}
	}

	public override int GetGetTrophy(int _index)
	{
		if(true == is_binary_load_)
		{
			return tables_[_index].GetTrophy_;
		}
		else
		{
			return base.GetGetTrophy(_index);
		}
	}

	public override int GetGetBonusGold(int _index)
	{
		if(true == is_binary_load_)
		{
			return tables_[_index].GetBonusGold_;
		}
		else
		{
			return base.GetGetBonusGold(_index);
		}
	}

	public override int GetGetMvpGold(int _index)
	{
		if(true == is_binary_load_)
		{
			return tables_[_index].GetMvpGold_;
		}
		else
		{
			return base.GetGetMvpGold(_index);
		}
	}

	public override int GetGetEntryFee(int _index)
	{
		if(true == is_binary_load_)
		{
			return tables_[_index].GetEntryFee_;
		}
		else
		{
			return base.GetGetEntryFee(_index);
		}
	}

	public override int GetGetChestID_1(int _index)
	{
		if(true == is_binary_load_)
		{
			return tables_[_index].GetChestID_1_;
		}
		else
		{
			return base.GetGetChestID_1(_index);
		}
	}

	public override int GetGetChestRate_1(int _index)
	{
		if(true == is_binary_load_)
		{
			return tables_[_index].GetChestRate_1_;
		}
		else
		{
			return base.GetGetChestRate_1(_index);
		}
	}

	public override int GetGetChestID_2(int _index)
	{
		if(true == is_binary_load_)
		{
			return tables_[_index].GetChestID_2_;
		}
		else
		{
			return base.GetGetChestID_2(_index);
		}
	}

	public override int GetGetChestRate_2(int _index)
	{
		if(true == is_binary_load_)
		{
			return tables_[_index].GetChestRate_2_;
		}
		else
		{
			return base.GetGetChestRate_2(_index);
		}
	}

	public override int GetGetChestID_3(int _index)
	{
		if(true == is_binary_load_)
		{
			return tables_[_index].GetChestID_3_;
		}
		else
		{
			return base.GetGetChestID_3(_index);
		}
	}

	public override int GetGetChestRate_3(int _index)
	{
		if(true == is_binary_load_)
		{
			return tables_[_index].GetChestRate_3_;
		}
		else
		{
			return base.GetGetChestRate_3(_index);
		}
	}
}

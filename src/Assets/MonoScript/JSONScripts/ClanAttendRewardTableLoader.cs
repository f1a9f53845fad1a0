/*
 * Loads the clan attendance reward table, which gives each row a member count and a reward type,
 * ID and count. The JSON base class reads the bundled TextAsset and converts a column on each
 * getter call; it can also copy that text into ClanAttendRewardTable.bytes.
 * ClanAttendRewardTableLoader prefers that cached file, falls back to the bundled JSON, and parses
 * rows once into ClanAttendRewardTableData. Its getter overrides read the parsed rows, so callers
 * get the same interface whichever source was used.
 */
using System.Collections.Generic;


using System;
using System.IO;
using UnityEngine;




//==================================================
// 클랜 출석 보상 테이블		
//==================================================
public class JSONClanAttendRewardTableJsonLoader 
{
    /// <summary>
    /// Null until LoadAndCache runs, and left null by the derived loader when the cache supplies
    /// the rows.
    /// </summary>
    public List<object> JsonData_;
    
    public JSONClanAttendRewardTableJsonLoader()
    {        
    }

    // 선언된 TextAsset에 저장된 문구를 읽어 텍스트를 반환
    private string LoadJsonText()
    {
        // Requires the asset to exist, because a missing one makes file null and reading text
        // throws.
        var file = Resources.Load("JsonRes/JSONClanAttendRewardTable") as TextAsset;
        return file.text;
    }
    // 로드 후 캐시 
    public virtual void LoadAndCache()
    {       
		JsonData_ = MiniJSON.Json.Deserialize(LoadJsonText()) as List<object>;
    }

    

    // 출석 인원 수
    public virtual int GetAttendMember(int _Index)
	{
		object res = null;
		
		// A bad index, a non-object row or a missing key throws. Only an explicit JSON null
		// reaches the -1 return.
		res = (((JsonData_[_Index] as Dictionary<string, object>)["AttendMember"]));
        if (null == res)
        {
            return -1;
        }
        
		// MiniJSON numbers arrive as long or double, and ChangeType narrows them to int.
		return (int)Convert.ChangeType((res), typeof(int));
	}



    // 리워드 종류
    public virtual int GetRewardItemType(int _Index)
	{
		object res = null;
		
		res = (((JsonData_[_Index] as Dictionary<string, object>)["RewardItemType"]));
        if (null == res)
        {
            return -1;
        }
        
		return (int)Convert.ChangeType((res), typeof(int));
	}



    // 리워드 아이템 ID
    public virtual int GetRewardItemID(int _Index)
	{
		object res = null;
		
		res = (((JsonData_[_Index] as Dictionary<string, object>)["RewardItemID"]));
        if (null == res)
        {
            return -1;
        }
        
		return (int)Convert.ChangeType((res), typeof(int));
	}



    // 리워드 아이템 갯수
    public virtual int GetRewardItemCount(int _Index)
	{
		object res = null;
		
		res = (((JsonData_[_Index] as Dictionary<string, object>)["RewardItemCount"]));
        if (null == res)
        {
            return -1;
        }
        
		return (int)Convert.ChangeType((res), typeof(int));
	}

    public void save_to_binary(string _data_string)
    {
        string file_path = string.Empty;
        file_path = $"{Application.persistentDataPath}/ClanAttendRewardTable.bytes";

        using FileStream      writer    = File.Create(file_path);
        BinaryWriter    formatter = new BinaryWriter(writer);

        // Writes a length-prefixed UTF-8 string that LoadBinaryData reads back with ReadString.
        // Null becomes an empty string, which the loader treats as no cache.
        formatter.Write(_data_string ?? string.Empty);
        formatter.Flush();
        writer.Close();
    }

    public void save_to_binary()
    {
        // Copies the bundled JSON text unchanged. Empty text is logged and leaves any existing
        // cache file as it was.
        string text = LoadJsonText();
        if (true == string.IsNullOrEmpty(text))
        {
            Debug.LogError("ClanAttendRewardTable Save To Binary Failed!");
            return;
        }

        save_to_binary(text);
    }

}

// 테이블 데이터 저장
public class ClanAttendRewardTableData 
{
    /// <summary>
    /// All four fields start at -1, and parsing overwrites each of them.
    /// </summary>
    public int AttendMember_ = -1;
    public int RewardItemType_ = -1;
    public int RewardItemID_ = -1;
    public int RewardItemCount_ = -1;


    public ClanAttendRewardTableData() { }


	// 복제용
    public ClanAttendRewardTableData get_clone() 
	{
        // Any field added to this class must also be copied here. Ints only, so the copy shares no
        // state.
        ClanAttendRewardTableData clone = new ClanAttendRewardTableData();

        // value copy
        clone.AttendMember_ = AttendMember_;
        clone.RewardItemType_ = RewardItemType_;
        clone.RewardItemID_ = RewardItemID_;
        clone.RewardItemCount_ = RewardItemCount_;

        return clone;
    }
}


public class ClanAttendRewardTableLoader : JSONClanAttendRewardTableJsonLoader
{
    /// <summary>
    /// Null until LoadAndCache runs, and every getter below indexes it.
    /// </summary>
    public List<ClanAttendRewardTableData> tables_;
    public bool is_binary_load_;

    public ClanAttendRewardTableLoader()
    {
        
    }

    private object LoadBinaryData()
    {
        object data = null;

        string file_path = string.Empty;
        file_path = $"{Application.persistentDataPath}/ClanAttendRewardTable.bytes";

        // A missing file leaves data null, and LoadAndCache then uses the bundled JSON.
        if (false == string.IsNullOrEmpty(file_path) && true == File.Exists(file_path))
        {
            using FileStream reader = File.OpenRead(file_path);

            byte[] serialized_data = new byte[reader.Length];
            reader.Read(serialized_data, 0, (int)reader.Length);

            MemoryStream ms = new MemoryStream(serialized_data);
            BinaryReader deserializer = new BinaryReader(ms);
            try
            {
                string text = deserializer.ReadString();
                if (false == string.IsNullOrEmpty(text))
                {
                    data = text;
                }
            }
            catch (EndOfStreamException)
            {
                // A zero-byte or truncated cache file ends here.
                data = null;
            }

            reader.Close();
        }
        return data;
    }

    public override void LoadAndCache()
    {
        object data = LoadBinaryData(); // 바이너리 데이터 로드
        if (null == data)
        {
            Debug.LogError("ClanAttendRewardTable.bytes Load Failed! - Auto Try Json Load!");
            base.LoadAndCache();    // Json 데이터 로드
        }
        // rows from the cached binary, else from the Json resource
        {
            // Reuses the JSON rows when there was no cache, and otherwise parses the cached text.
            // A non-array result becomes null and triggers the second fallback.
            List<object> JsonData = null == data ? JsonData_ : MiniJSON.Json.Deserialize(data.ToString()) as List<object>;
            if (null == JsonData)
            {
                Debug.LogError("ClanAttendRewardTable.bytes Load Failed! - Auto Try Json Load!");
                base.LoadAndCache();    // Json 데이터 로드
                JsonData = JsonData_;
            }
            // True only for cache-parsed rows, since the fallbacks assign JsonData_ itself.
            is_binary_load_ = JsonData != JsonData_;
            tables_ = new List<ClanAttendRewardTableData>();

            foreach (object obj in JsonData)
            {
                Dictionary<string, object> dic = obj as Dictionary<string, object>;
                ClanAttendRewardTableData loader = new ClanAttendRewardTableData();
                // All four keys must be present in every row, or the load throws partway through
                // with earlier rows kept.
                loader.AttendMember_ = (int)Convert.ChangeType((dic["AttendMember"]), typeof(int));
                loader.RewardItemType_ = (int)Convert.ChangeType((dic["RewardItemType"]), typeof(int));
                loader.RewardItemID_ = (int)Convert.ChangeType((dic["RewardItemID"]), typeof(int));
                loader.RewardItemCount_ = (int)Convert.ChangeType((dic["RewardItemCount"]), typeof(int));
                tables_.Add(loader);
            }
        }
    }

    // 인덱스로 검색
    public ClanAttendRewardTableData Get(int _index)
    {
        // Returns the shared row, while GetClone returns a detached copy.
        return tables_[_index];
    }

    /// 
    /// 복제본
    /// 
    public ClanAttendRewardTableData GetClone(int _index)
    {
        return tables_[_index].get_clone();
    }

    // 출석 인원 수
    public override int GetAttendMember(int _index)
	{ 
		// Reads the parsed row, so it works even when JsonData_ was never loaded.
		return tables_[_index].AttendMember_;
	}



    // 리워드 종류
    public override int GetRewardItemType(int _index)
	{ 
		return tables_[_index].RewardItemType_;
	}



    // 리워드 아이템 ID
    public override int GetRewardItemID(int _index)
	{ 
		return tables_[_index].RewardItemID_;
	}



    // 리워드 아이템 갯수
    public override int GetRewardItemCount(int _index)
	{ 
		// Returns -1 only if the table stored -1, since parsing assigns every field.
		return tables_[_index].RewardItemCount_;
	}
}

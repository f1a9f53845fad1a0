/*
 * Loads the chest table, whose rows each hold 22 integer columns covering card rates, card count
 * ranges and gold and jewel amounts. JSONChestTableJsonLoader reads the bundled JSON TextAsset
 * into raw rows, converts a column on each getter call, and can copy the text into
 * ChestTable.bytes. ChestTableLoader first tries that cached file, then falls back to the bundled
 * JSON, and parses every row once into ChestTableData objects held in tables_. Its overridden
 * getters read those objects, so callers get the same interface whichever source was used.
 */
using System.Collections.Generic;


using System;
using System.IO;
using UnityEngine;




//==================================================
// 상자 정보 테이블		
//==================================================
public class JSONChestTableJsonLoader 
{
    /// <summary>
    /// Each element is expected to be a Dictionary&lt;string, object&gt; row. It stays null until
    /// LoadAndCache runs, and stays null in ChestTableLoader when the cached binary is used.
    /// </summary>
    public List<object> JsonData_;
    
    public JSONChestTableJsonLoader()
    {        
    }

    // 선언된 TextAsset에 저장된 문구를 읽어 텍스트를 반환
    private string LoadJsonText()
    {
        // Requires a TextAsset at this Resources path, because a missing asset leaves file null
        // and reading text then throws.
        var file = Resources.Load("JsonRes/JSONChestTable") as TextAsset;
        return file.text;
    }

    // 로드 후 캐시 
    public virtual void LoadAndCache()
    {       
		// A top-level value that is not a JSON array leaves JsonData_ null, and every getter below
		// then throws.
		JsonData_ = MiniJSON.Json.Deserialize(LoadJsonText()) as List<object>;
    }

    

    // 상자
    public virtual int GetChestID(int _Index)
	{
		object res = null;
		
		// An out-of-range index throws from the list. A row that is not an object turns into null
		// through the cast, so the key lookup throws, as does a missing key.
		res = (((JsonData_[_Index] as Dictionary<string, object>)["ChestID"]));
        // An explicit JSON null maps to -1, the same value ChestTableData uses as its unset
        // default.
        if (null == res)
        {
            return -1;
        }
        
		// MiniJSON yields long or double, and ChangeType narrows it to int. A double such as 2.5
		// rounds to even, giving 2.
		return (int)Convert.ChangeType((res), typeof(int));
	}



    // 상자종류
    public virtual int GetChestType(int _Index)
	{
		object res = null;
		
		// Every getter repeats this lookup and converts again on each call, so no parsed value is
		// kept between calls.
		res = (((JsonData_[_Index] as Dictionary<string, object>)["ChestType"]));
        if (null == res)
        {
            return -1;
        }
        
		return (int)Convert.ChangeType((res), typeof(int));
	}



    // 상자등급
    public virtual int GetChestGrade(int _Index)
	{
		object res = null;
		
		res = (((JsonData_[_Index] as Dictionary<string, object>)["ChestGrade"]));
        if (null == res)
        {
            return -1;
        }
        
		return (int)Convert.ChangeType((res), typeof(int));
	}



    // 오픈시간(초)
    public virtual int GetOpenTime(int _Index)
	{
		object res = null;
		
		// The stored number is returned as is, with no conversion of units.
		res = (((JsonData_[_Index] as Dictionary<string, object>)["OpenTime"]));
        if (null == res)
        {
            return -1;
        }
        
		return (int)Convert.ChangeType((res), typeof(int));
	}



    // 일반카드확률
    public virtual int GetCommonCard_Rate(int _Index)
	{
		object res = null;
		
		res = (((JsonData_[_Index] as Dictionary<string, object>)["CommonCard_Rate"]));
        if (null == res)
        {
            return -1;
        }
        
		return (int)Convert.ChangeType((res), typeof(int));
	}



    // 일반카드최소개수
    public virtual int GetCommonCard_Min(int _Index)
	{
		object res = null;
		
		// The Min and Max columns are read independently, and nothing here checks that Min is at
		// most Max.
		res = (((JsonData_[_Index] as Dictionary<string, object>)["CommonCard_Min"]));
        if (null == res)
        {
            return -1;
        }
        
		return (int)Convert.ChangeType((res), typeof(int));
	}



    // 일반카드최대개수
    public virtual int GetCommonCard_Max(int _Index)
	{
		object res = null;
		
		res = (((JsonData_[_Index] as Dictionary<string, object>)["CommonCard_Max"]));
        if (null == res)
        {
            return -1;
        }
        
		return (int)Convert.ChangeType((res), typeof(int));
	}



    // 희귀카드확률
    public virtual int GetRareCard_Rate(int _Index)
	{
		object res = null;
		
		// The four card rate columns are returned as stored, and nothing here scales them or
		// checks their sum.
		res = (((JsonData_[_Index] as Dictionary<string, object>)["RareCard_Rate"]));
        if (null == res)
        {
            return -1;
        }
        
		return (int)Convert.ChangeType((res), typeof(int));
	}



    // 희귀카드최소개수
    public virtual int GetRareCard_Min(int _Index)
	{
		object res = null;
		
		res = (((JsonData_[_Index] as Dictionary<string, object>)["RareCard_Min"]));
        if (null == res)
        {
            return -1;
        }
        
		return (int)Convert.ChangeType((res), typeof(int));
	}



    // 희귀카드최대개수
    public virtual int GetRareCard_Max(int _Index)
	{
		object res = null;
		
		res = (((JsonData_[_Index] as Dictionary<string, object>)["RareCard_Max"]));
        if (null == res)
        {
            return -1;
        }
        
		return (int)Convert.ChangeType((res), typeof(int));
	}



    // 에픽카드확률
    public virtual int GetEpicCard_Rate(int _Index)
	{
		object res = null;
		
		res = (((JsonData_[_Index] as Dictionary<string, object>)["EpicCard_Rate"]));
        if (null == res)
        {
            return -1;
        }
        
		return (int)Convert.ChangeType((res), typeof(int));
	}



    // 에픽카드최소개수
    public virtual int GetEpicCard_Min(int _Index)
	{
		object res = null;
		
		res = (((JsonData_[_Index] as Dictionary<string, object>)["EpicCard_Min"]));
        if (null == res)
        {
            return -1;
        }
        
		return (int)Convert.ChangeType((res), typeof(int));
	}



    // 에픽카드최대개수
    public virtual int GetEpicCard_Max(int _Index)
	{
		object res = null;
		
		res = (((JsonData_[_Index] as Dictionary<string, object>)["EpicCard_Max"]));
        if (null == res)
        {
            return -1;
        }
        
		return (int)Convert.ChangeType((res), typeof(int));
	}



    // 전설카드확률
    public virtual int GetLegendCard_Rate(int _Index)
	{
		object res = null;
		
		res = (((JsonData_[_Index] as Dictionary<string, object>)["LegendCard_Rate"]));
        if (null == res)
        {
            return -1;
        }
        
		return (int)Convert.ChangeType((res), typeof(int));
	}



    // 전설카드최소개수
    public virtual int GetLegendCard_Min(int _Index)
	{
		object res = null;
		
		res = (((JsonData_[_Index] as Dictionary<string, object>)["LegendCard_Min"]));
        if (null == res)
        {
            return -1;
        }
        
		return (int)Convert.ChangeType((res), typeof(int));
	}



    // 전설카드최대개수
    public virtual int GetLegendCard_Max(int _Index)
	{
		object res = null;
		
		res = (((JsonData_[_Index] as Dictionary<string, object>)["LegendCard_Max"]));
        if (null == res)
        {
            return -1;
        }
        
		return (int)Convert.ChangeType((res), typeof(int));
	}



    // 골드획득량최소
    public virtual int GetGold_Min(int _Index)
	{
		object res = null;
		
		// Gold and jewel amounts follow the same pattern as the card columns: a Min, a Max and a
		// separate rate column.
		res = (((JsonData_[_Index] as Dictionary<string, object>)["Gold_Min"]));
        if (null == res)
        {
            return -1;
        }
        
		return (int)Convert.ChangeType((res), typeof(int));
	}



    // 골드획득량최대
    public virtual int GetGold_Max(int _Index)
	{
		object res = null;
		
		res = (((JsonData_[_Index] as Dictionary<string, object>)["Gold_Max"]));
        if (null == res)
        {
            return -1;
        }
        
		return (int)Convert.ChangeType((res), typeof(int));
	}



    // 골드획득확률
    public virtual int GetGetGoldRate(int _Index)
	{
		object res = null;
		
		res = (((JsonData_[_Index] as Dictionary<string, object>)["GetGoldRate"]));
        if (null == res)
        {
            return -1;
        }
        
		return (int)Convert.ChangeType((res), typeof(int));
	}



    // 보석획득량최소
    public virtual int GetJewel_Min(int _Index)
	{
		object res = null;
		
		res = (((JsonData_[_Index] as Dictionary<string, object>)["Jewel_Min"]));
        if (null == res)
        {
            return -1;
        }
        
		return (int)Convert.ChangeType((res), typeof(int));
	}



    // 보석획득량최대
    public virtual int GetJewel_Max(int _Index)
	{
		object res = null;
		
		res = (((JsonData_[_Index] as Dictionary<string, object>)["Jewel_Max"]));
        if (null == res)
        {
            return -1;
        }
        
		return (int)Convert.ChangeType((res), typeof(int));
	}



    // 보석획득확률
    public virtual int GetGetJewelRate(int _Index)
	{
		object res = null;
		
		// This is the last column read from the raw rows and, like the others, gives -1 only when
		// the stored value is null.
		res = (((JsonData_[_Index] as Dictionary<string, object>)["GetJewelRate"]));
        if (null == res)
        {
            return -1;
        }
        
		return (int)Convert.ChangeType((res), typeof(int));
	}

    /// <summary>
    /// File.Create truncates any existing cache. Write then emits a 7-bit encoded length followed
    /// by UTF-8 bytes, the layout that ChestTableLoader.LoadBinaryData reads back with ReadString.
    /// </summary>
    public void save_to_binary(string _data_string)
    {
        string file_path = string.Empty;
        file_path = $"{Application.persistentDataPath}/ChestTable.bytes";

        using FileStream      writer    = File.Create(file_path);
        BinaryWriter    formatter = new BinaryWriter(writer);

        // A null argument is stored as an empty string, which the loader treats like a missing
        // cache and answers by falling back to JSON.
        formatter.Write(_data_string ?? string.Empty);
        formatter.Flush();
        writer.Close();
    }

    public void save_to_binary()
    {
        // Copies the bundled JSON text unchanged, so a later ChestTableLoader.LoadAndCache parses
        // the same rows from persistent storage.
        string text = LoadJsonText();
        if (true == string.IsNullOrEmpty(text))
        {
            // Empty source text is logged and skipped, which leaves any existing cache file as it
            // was.
            Debug.LogError("ChestTable Save To Binary Failed!");
            return;
        }

        save_to_binary(text);
    }

}

// 테이블 데이터 저장
public class ChestTableData 
{
    /// <summary>
    /// All 22 fields start at -1, matching the raw getters' result for null.
    /// ChestTableLoader.LoadAndCache overwrites every one of them.
    /// </summary>
    public int ChestID_ = -1;
    public int ChestType_ = -1;
    public int ChestGrade_ = -1;
    public int OpenTime_ = -1;
    public int CommonCard_Rate_ = -1;
    public int CommonCard_Min_ = -1;
    public int CommonCard_Max_ = -1;
    public int RareCard_Rate_ = -1;
    public int RareCard_Min_ = -1;
    public int RareCard_Max_ = -1;
    public int EpicCard_Rate_ = -1;
    public int EpicCard_Min_ = -1;
    public int EpicCard_Max_ = -1;
    public int LegendCard_Rate_ = -1;
    public int LegendCard_Min_ = -1;
    public int LegendCard_Max_ = -1;
    public int Gold_Min_ = -1;
    public int Gold_Max_ = -1;
    public int GetGoldRate_ = -1;
    public int Jewel_Min_ = -1;
    public int Jewel_Max_ = -1;
    public int GetJewelRate_ = -1;


    public ChestTableData() { }


	// 복제용
    public ChestTableData get_clone() 
	{
        // Any field added to this class must also be copied here, or clones keep -1 for it. All
        // fields are ints, so the clone shares no state with the source.
        ChestTableData clone = new ChestTableData();

        // value copy
        clone.ChestID_ = ChestID_;
        clone.ChestType_ = ChestType_;
        clone.ChestGrade_ = ChestGrade_;
        clone.OpenTime_ = OpenTime_;
        clone.CommonCard_Rate_ = CommonCard_Rate_;
        clone.CommonCard_Min_ = CommonCard_Min_;
        clone.CommonCard_Max_ = CommonCard_Max_;
        clone.RareCard_Rate_ = RareCard_Rate_;
        clone.RareCard_Min_ = RareCard_Min_;
        clone.RareCard_Max_ = RareCard_Max_;
        clone.EpicCard_Rate_ = EpicCard_Rate_;
        clone.EpicCard_Min_ = EpicCard_Min_;
        clone.EpicCard_Max_ = EpicCard_Max_;
        clone.LegendCard_Rate_ = LegendCard_Rate_;
        clone.LegendCard_Min_ = LegendCard_Min_;
        clone.LegendCard_Max_ = LegendCard_Max_;
        clone.Gold_Min_ = Gold_Min_;
        clone.Gold_Max_ = Gold_Max_;
        clone.GetGoldRate_ = GetGoldRate_;
        clone.Jewel_Min_ = Jewel_Min_;
        clone.Jewel_Max_ = Jewel_Max_;
        clone.GetJewelRate_ = GetJewelRate_;

        return clone;
    }
}


/// <summary>
/// Adds a parsed, typed row list on top of the JSON loader so that columns are converted once at
/// load time rather than on every getter call.
/// </summary>
public class ChestTableLoader : JSONChestTableJsonLoader
{
    /// <summary>
    /// Set only by LoadAndCache, so it is null before the first call.
    /// </summary>
    public List<ChestTableData> tables_;
    /// <summary>
    /// True when rows came from ChestTable.bytes and false after any fallback to the bundled JSON.
    /// </summary>
    public bool is_binary_load_;

    public ChestTableLoader()
    {
        
    }

    /// <summary>
    /// Returns the cached text, or null when the file is missing, truncated or holds an empty
    /// string.
    /// </summary>
    private object LoadBinaryData()
    {
        object data = null;

        string file_path = string.Empty;
        file_path = $"{Application.persistentDataPath}/ChestTable.bytes";

        if (false == string.IsNullOrEmpty(file_path) && true == File.Exists(file_path))
        {
            using FileStream reader = File.OpenRead(file_path);

            // The whole file is read into memory so that the BinaryReader can parse from a
            // MemoryStream.
            byte[] serialized_data = new byte[reader.Length];
            reader.Read(serialized_data, 0, (int)reader.Length);

            MemoryStream ms = new MemoryStream(serialized_data);
            BinaryReader deserializer = new BinaryReader(ms);
            try
            {
                // ReadString first decodes the length prefix written by save_to_binary, then reads
                // that many bytes as UTF-8.
                string text = deserializer.ReadString();
                if (false == string.IsNullOrEmpty(text))
                {
                    data = text;
                }
            }
            catch (EndOfStreamException)
            {
                // A zero-byte file lands here, because it has no length prefix to read.
                data = null;
            }

            reader.Close();
        }
        return data;
    }

    public override void LoadAndCache()
    {
        object data = LoadBinaryData(); // 바이너리 데이터 로드
        // With no usable cache, the bundled JSON is loaded so that JsonData_ is ready for the
        // block below.
        if (null == data)
        {
            Debug.LogError("ChestTable.bytes Load Failed! - Auto Try Json Load!");
            base.LoadAndCache();    // Json 데이터 로드
        }
        // rows from the cached binary, else from the Json resource
        {
            List<object> JsonData = null == data ? JsonData_ : MiniJSON.Json.Deserialize(data.ToString()) as List<object>;
            // Cached text that parses to something other than an array, e.g. an object or
            // malformed text, falls back to the bundled JSON here.
            if (null == JsonData)
            {
                Debug.LogError("ChestTable.bytes Load Failed! - Auto Try Json Load!");
                base.LoadAndCache();    // Json 데이터 로드
                JsonData = JsonData_;
            }
            // A reference comparison: the fallback paths assign JsonData_ itself, so only
            // cache-parsed rows give true.
            is_binary_load_ = JsonData != JsonData_;
            // A new list on each call means that reloading replaces earlier rows rather than
            // adding to them.
            tables_ = new List<ChestTableData>();

            foreach (object obj in JsonData)
            {
                // Each element must be an object carrying all 22 keys. A missing key or null value
                // throws partway through, and the rows added before it stay in tables_.
                Dictionary<string, object> dic = obj as Dictionary<string, object>;
                ChestTableData loader = new ChestTableData();
                // A stored 3 arrives from MiniJSON as 3L, and ChangeType turns it into the int 3.
                loader.ChestID_ = (int)Convert.ChangeType((dic["ChestID"]), typeof(int));
                loader.ChestType_ = (int)Convert.ChangeType((dic["ChestType"]), typeof(int));
                loader.ChestGrade_ = (int)Convert.ChangeType((dic["ChestGrade"]), typeof(int));
                loader.OpenTime_ = (int)Convert.ChangeType((dic["OpenTime"]), typeof(int));
                loader.CommonCard_Rate_ = (int)Convert.ChangeType((dic["CommonCard_Rate"]), typeof(int));
                loader.CommonCard_Min_ = (int)Convert.ChangeType((dic["CommonCard_Min"]), typeof(int));
                loader.CommonCard_Max_ = (int)Convert.ChangeType((dic["CommonCard_Max"]), typeof(int));
                loader.RareCard_Rate_ = (int)Convert.ChangeType((dic["RareCard_Rate"]), typeof(int));
                loader.RareCard_Min_ = (int)Convert.ChangeType((dic["RareCard_Min"]), typeof(int));
                loader.RareCard_Max_ = (int)Convert.ChangeType((dic["RareCard_Max"]), typeof(int));
                loader.EpicCard_Rate_ = (int)Convert.ChangeType((dic["EpicCard_Rate"]), typeof(int));
                loader.EpicCard_Min_ = (int)Convert.ChangeType((dic["EpicCard_Min"]), typeof(int));
                loader.EpicCard_Max_ = (int)Convert.ChangeType((dic["EpicCard_Max"]), typeof(int));
                loader.LegendCard_Rate_ = (int)Convert.ChangeType((dic["LegendCard_Rate"]), typeof(int));
                loader.LegendCard_Min_ = (int)Convert.ChangeType((dic["LegendCard_Min"]), typeof(int));
                loader.LegendCard_Max_ = (int)Convert.ChangeType((dic["LegendCard_Max"]), typeof(int));
                loader.Gold_Min_ = (int)Convert.ChangeType((dic["Gold_Min"]), typeof(int));
                loader.Gold_Max_ = (int)Convert.ChangeType((dic["Gold_Max"]), typeof(int));
                loader.GetGoldRate_ = (int)Convert.ChangeType((dic["GetGoldRate"]), typeof(int));
                loader.Jewel_Min_ = (int)Convert.ChangeType((dic["Jewel_Min"]), typeof(int));
                loader.Jewel_Max_ = (int)Convert.ChangeType((dic["Jewel_Max"]), typeof(int));
                loader.GetJewelRate_ = (int)Convert.ChangeType((dic["GetJewelRate"]), typeof(int));
                tables_.Add(loader);
            }
        }
    }

    // 인덱스로 검색
    public ChestTableData Get(int _index)
    {
        // Returns the shared instance, so edits to it change what every getter below returns.
        return tables_[_index];
    }

    /// 
    /// 복제본
    /// 
    public ChestTableData GetClone(int _index)
    {
        // Gives an independent copy through get_clone, so callers can modify it without touching
        // tables_.
        return tables_[_index].get_clone();
    }

    // 상자
    public override int GetChestID(int _index)
	{ 
		// Reads the parsed row rather than JsonData_, so it still works after a binary load, when
		// JsonData_ was never filled.
		return tables_[_index].ChestID_;
	}



    // 상자종류
    public override int GetChestType(int _index)
	{ 
		return tables_[_index].ChestType_;
	}



    // 상자등급
    public override int GetChestGrade(int _index)
	{ 
		return tables_[_index].ChestGrade_;
	}



    // 오픈시간(초)
    public override int GetOpenTime(int _index)
	{ 
		return tables_[_index].OpenTime_;
	}



    // 일반카드확률
    public override int GetCommonCard_Rate(int _index)
	{ 
		// Every field was assigned during parsing, so -1 here means the table itself stored -1.
		return tables_[_index].CommonCard_Rate_;
	}



    // 일반카드최소개수
    public override int GetCommonCard_Min(int _index)
	{ 
		return tables_[_index].CommonCard_Min_;
	}



    // 일반카드최대개수
    public override int GetCommonCard_Max(int _index)
	{ 
		return tables_[_index].CommonCard_Max_;
	}



    // 희귀카드확률
    public override int GetRareCard_Rate(int _index)
	{ 
		return tables_[_index].RareCard_Rate_;
	}



    // 희귀카드최소개수
    public override int GetRareCard_Min(int _index)
	{ 
		return tables_[_index].RareCard_Min_;
	}



    // 희귀카드최대개수
    public override int GetRareCard_Max(int _index)
	{ 
		return tables_[_index].RareCard_Max_;
	}



    // 에픽카드확률
    public override int GetEpicCard_Rate(int _index)
	{ 
		return tables_[_index].EpicCard_Rate_;
	}



    // 에픽카드최소개수
    public override int GetEpicCard_Min(int _index)
	{ 
		return tables_[_index].EpicCard_Min_;
	}



    // 에픽카드최대개수
    public override int GetEpicCard_Max(int _index)
	{ 
		return tables_[_index].EpicCard_Max_;
	}



    // 전설카드확률
    public override int GetLegendCard_Rate(int _index)
	{ 
		return tables_[_index].LegendCard_Rate_;
	}



    // 전설카드최소개수
    public override int GetLegendCard_Min(int _index)
	{ 
		return tables_[_index].LegendCard_Min_;
	}



    // 전설카드최대개수
    public override int GetLegendCard_Max(int _index)
	{ 
		return tables_[_index].LegendCard_Max_;
	}



    // 골드획득량최소
    public override int GetGold_Min(int _index)
	{ 
		// Overrides like this one keep the base signature, so code holding a
		// JSONChestTableJsonLoader reference gets parsed values.
		return tables_[_index].Gold_Min_;
	}



    // 골드획득량최대
    public override int GetGold_Max(int _index)
	{ 
		return tables_[_index].Gold_Max_;
	}



    // 골드획득확률
    public override int GetGetGoldRate(int _index)
	{ 
		return tables_[_index].GetGoldRate_;
	}



    // 보석획득량최소
    public override int GetJewel_Min(int _index)
	{ 
		return tables_[_index].Jewel_Min_;
	}



    // 보석획득량최대
    public override int GetJewel_Max(int _index)
	{ 
		return tables_[_index].Jewel_Max_;
	}



    // 보석획득확률
    public override int GetGetJewelRate(int _index)
	{ 
		// An index of tables_.Count or higher throws, exactly as with the raw list.
		return tables_[_index].GetJewelRate_;
	}
}

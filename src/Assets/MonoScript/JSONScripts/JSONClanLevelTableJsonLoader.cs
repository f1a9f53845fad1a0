/*
 * Reads the clan level table from a bundled JSON TextAsset into a raw row list. Its getters
 * convert one column per call and give -1 for a JSON null. save_to_binary copies the same text
 * into ClanLevelTable.bytes under persistentDataPath, and ClanLevelTableData holds one row with a
 * field-wise clone. LoadAndCache must run before any getter.
 */
using System.Collections.Generic;


using System;
using System.IO;
using UnityEngine;




//==================================================
// 클랜 레벨 테이블		
//==================================================
public class JSONClanLevelTableJsonLoader 
{
    public List<object> JsonData_;
    
    public JSONClanLevelTableJsonLoader()
    {        
    }

    // 선언된 TextAsset에 저장된 문구를 읽어 텍스트를 반환
    private string LoadJsonText()
    {
        // A missing asset makes file null, so reading text throws.
        var file = Resources.Load("JsonRes/JSONClanLevelTable") as TextAsset;
        return file.text;
    }

    // 로드 후 캐시 
    public virtual void LoadAndCache()
    {       
		// Only a top-level JSON array is kept; anything else leaves JsonData_ null.
		JsonData_ = MiniJSON.Json.Deserialize(LoadJsonText()) as List<object>;
    }

    

    // 레벨
    public virtual int GetClanLevel(int _Index)
	{
		object res = null;
		
		// A bad index, a non-object row or a missing key throws. MiniJSON's long or double is
		// narrowed to int by ChangeType, e.g. 2.5 rounds to 2.
		res = (((JsonData_[_Index] as Dictionary<string, object>)["ClanLevel"]));
        if (null == res)
        {
            return -1;
        }
        
		return (int)Convert.ChangeType((res), typeof(int));
	}



    // 최대 멤버 수
    public virtual int GetMaxMember(int _Index)
	{
		object res = null;
		
		res = (((JsonData_[_Index] as Dictionary<string, object>)["MaxMember"]));
        if (null == res)
        {
            return -1;
        }
        
		return (int)Convert.ChangeType((res), typeof(int));
	}



    // 도네이션 제한
    public virtual int GetDonationCondition(int _Index)
	{
		object res = null;
		
		res = (((JsonData_[_Index] as Dictionary<string, object>)["DonationCondition"]));
        if (null == res)
        {
            return -1;
        }
        
		return (int)Convert.ChangeType((res), typeof(int));
	}



    // 클랜상자 일일 오픈 수
    public virtual int GetClanChestOpen(int _Index)
	{
		object res = null;
		
		res = (((JsonData_[_Index] as Dictionary<string, object>)["ClanChestOpen"]));
        if (null == res)
        {
            return -1;
        }
        
		return (int)Convert.ChangeType((res), typeof(int));
	}



    // 클랜상자 ID
    public virtual int GetClanChestID(int _Index)
	{
		object res = null;
		
		res = (((JsonData_[_Index] as Dictionary<string, object>)["ClanChestID"]));
        if (null == res)
        {
            return -1;
        }
        
		return (int)Convert.ChangeType((res), typeof(int));
	}

    public void save_to_binary(string _data_string)
    {
        string file_path = string.Empty;
        file_path = $"{Application.persistentDataPath}/ClanLevelTable.bytes";

        using FileStream      writer    = File.Create(file_path);
        BinaryWriter    formatter = new BinaryWriter(writer);

        // Writes a length prefix followed by UTF-8 bytes, after File.Create has truncated any
        // earlier cache. Null is stored as an empty string.
        formatter.Write(_data_string ?? string.Empty);
        formatter.Flush();
        writer.Close();
    }

    public void save_to_binary()
    {
        // Empty source text is logged and nothing is written.
        string text = LoadJsonText();
        if (true == string.IsNullOrEmpty(text))
        {
            Debug.LogError("ClanLevelTable Save To Binary Failed!");
            return;
        }

        save_to_binary(text);
    }

}

// 테이블 데이터 저장
public class ClanLevelTableData 
{
    /// <summary>
    /// All five fields start at -1, the same value the raw getters give for null.
    /// </summary>
    public int ClanLevel_ = -1;
    public int MaxMember_ = -1;
    public int DonationCondition_ = -1;
    public int ClanChestOpen_ = -1;
    public int ClanChestID_ = -1;


    public ClanLevelTableData() { }


	// 복제용
    public ClanLevelTableData get_clone() 
	{
        // Any field added to this class must also be copied here, or clones keep -1 for it.
        ClanLevelTableData clone = new ClanLevelTableData();

        // value copy
        clone.ClanLevel_ = ClanLevel_;
        clone.MaxMember_ = MaxMember_;
        clone.DonationCondition_ = DonationCondition_;
        clone.ClanChestOpen_ = ClanChestOpen_;
        clone.ClanChestID_ = ClanChestID_;

        return clone;
    }
}

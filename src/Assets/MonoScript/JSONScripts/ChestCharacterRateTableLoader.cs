/*
 * Builds a list of chest-character rate rows. It prefers a string cached under
 * Application.persistentDataPath and falls back to the base class JSON load when that file is
 * absent, empty or not a JSON array. LoadAndCache must run before any getter, because every getter
 * indexes tables_, and is_binary_load_ records which source filled that list.
 */
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;




// 데이터 테이블
public class ChestCharacterRateTableLoader : JSONChestCharacterRateTableJsonLoader
{
    // 데이터 리스트
    public List<ChestCharacterRateTableData> tables_;

    // 바이너리 로드 판별 변수
    public bool is_binary_load_;

    public ChestCharacterRateTableLoader()
    {
        
    }

    // 바이너리 데이터 로드
    private object LoadBinaryData()
    {
        object data = null;

        string file_path = string.Empty;
        file_path = $"{Application.persistentDataPath}/ChestCharacterRateTable.bytes";

        // The cache holds one length-prefixed string, as written by BinaryWriter.Write. A missing
        // file leaves data null, so LoadAndCache takes the JSON path.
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
                // A zero-byte or truncated file makes ReadString throw here. Both that case and a
                // stored empty string return null.
                data = null;
            }

            reader.Close();
        }
        return data;
    }

    // Json 로드
    public override void LoadAndCache()
    {
        object data = LoadBinaryData(); // 바이너리 데이터 로드
        if (null == data)
        {
            Debug.LogError("ChestCharacterRateTable.bytes Load Failed! - Auto Try Json Load!");
            base.LoadAndCache();    // Json 데이터 로드
        }
        // rows from the cached binary, else from the Json resource
        {
            // With no cached text the base list is reused. Otherwise the cached text is parsed,
            // and a result that is not a JSON array becomes null.
            List<object> JsonData = null == data ? JsonData_ : MiniJSON.Json.Deserialize(data.ToString()) as List<object>;
            if (null == JsonData)
            {
                Debug.LogError("ChestCharacterRateTable.bytes Load Failed! - Auto Try Json Load!");
                base.LoadAndCache();    // Json 데이터 로드
                JsonData = JsonData_;
            }
            // This is true only when the rows came from the cached text, because both fallback
            // paths assign the very list held in JsonData_.
            is_binary_load_ = JsonData != JsonData_;
            tables_ = new List<ChestCharacterRateTableData>();

            foreach (object obj in JsonData)
            {
                Dictionary<string, object> dic = obj as Dictionary<string, object>;
                ChestCharacterRateTableData loader = new ChestCharacterRateTableData();
                // Every row needs all five keys, and a missing one throws and stops the load.
                // MiniJSON hands whole numbers back as long, so ChangeType narrows, e.g., 12L to
                // 12.
                loader.Seq_ = (int)Convert.ChangeType((dic["Seq"]), typeof(int));
                loader.ChestID_ = (int)Convert.ChangeType((dic["ChestID"]), typeof(int));
                loader.ChestGrade_ = (int)Convert.ChangeType((dic["ChestGrade"]), typeof(int));
                loader.CharacterID_ = (int)Convert.ChangeType((dic["CharacterID"]), typeof(int));
                loader.DropRate_ = (int)Convert.ChangeType((dic["DropRate"]), typeof(int));
                tables_.Add(loader);
            }
        }
    }

    // 인덱스로 검색
    public ChestCharacterRateTableData Get(int _index)
    {
        // Returns the shared row, so any change to it shows in later getters; GetClone gives a
        // private copy.
        return tables_[_index];
    }

    public ChestCharacterRateTableData GetClone(int _index)
    {
        return tables_[_index].get_clone();
    }


    // 번호
    public override int GetSeq(int _index)
	{ 
		return tables_[_index].Seq_;
	}


    // 상자ID
    public override int GetChestID(int _index)
	{ 
		return tables_[_index].ChestID_;
	}


    // 상자등급
    public override int GetChestGrade(int _index)
	{ 
		return tables_[_index].ChestGrade_;
	}


    // 지급 해당 영웅 ID
    public override int GetCharacterID(int _index)
	{ 
		return tables_[_index].CharacterID_;
	}


    // 획득 확률
    public override int GetDropRate(int _index)
	{ 
		return tables_[_index].DropRate_;
	}
}

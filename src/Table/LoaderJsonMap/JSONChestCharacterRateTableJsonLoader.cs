/*
 * Reads the bundled chest rate table JSON from Resources into JsonData_ and answers five integer
 * column queries on the raw rows, converting each value on every call. LoadAndCache must run
 * before any getter. A JSON null returns -1, while a missing key or a bad index throws.
 * save_to_binary stores the resource text in the persistent-data cache, but in BinaryWriter's
 * format rather than as plain text.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;


// json loader
public class JSONChestCharacterRateTableJsonLoader
{
	public List<object> JsonData_;
	string LoadJsonText()
	{
		TextAsset data = Resources.Load ("JsonRes/JSONChestCharacterRateTable") as TextAsset;
		return data.text;
	}
	public virtual void LoadAndCache()
	{
		JsonData_ = (Json.Deserialize(LoadJsonText()) as List<object>);
	}

// Parse Json Field Data
    public virtual int GetSeq(int _Index)
    {
        object fieldData = null;
        // The row must be a JSON object containing the key. Only an explicit null value takes the
        // -1 branch.
        fieldData = (JsonData_[ _Index ] as Dictionary<string, object>)["Seq"];
        if (fieldData == null)
        {
            return -1;
        }
        return ( int)Convert.ChangeType(fieldData, typeof(int));
    }
    public virtual int GetChestID(int _Index)
    {
        object fieldData = null;
        fieldData = (JsonData_[ _Index ] as Dictionary<string, object>)["ChestID"];
        if (fieldData == null)
        {
            return -1;
        }
        return ( int)Convert.ChangeType(fieldData, typeof(int));
    }
    public virtual int GetChestGrade(int _Index)
    {
        object fieldData = null;
        fieldData = (JsonData_[ _Index ] as Dictionary<string, object>)["ChestGrade"];
        if (fieldData == null)
        {
            return -1;
        }
        return ( int)Convert.ChangeType(fieldData, typeof(int));
    }
    public virtual int GetCharacterID(int _Index)
    {
        object fieldData = null;
        fieldData = (JsonData_[ _Index ] as Dictionary<string, object>)["CharacterID"];
        if (fieldData == null)
        {
            return -1;
        }
        return ( int)Convert.ChangeType(fieldData, typeof(int));
    }
    public virtual int GetDropRate(int _Index)
    {
        object fieldData = null;
        fieldData = (JsonData_[ _Index ] as Dictionary<string, object>)["DropRate"];
        if (fieldData == null)
        {
            return -1;
        }
        return ( int)Convert.ChangeType(fieldData, typeof(int));
    }

// Cache Save
    public void save_to_binary(string _data_string)
    {
        string path = string.Empty;
        path = string.Format("{0}/ChestCharacterRateTable.bytes", Application.persistentDataPath);
        
        // BinaryWriter.Write(string) puts a 7-bit encoded byte-length prefix before the UTF-8
        // bytes, so the file is not plain JSON. Reading it back needs BinaryReader.ReadString;
        // File.ReadAllText would return the prefix bytes as extra leading characters. File.Create
        // truncates any existing file, and disposing the writer closes the stream.
        using (BinaryWriter writer = new BinaryWriter(File.Create(path))) writer.Write(_data_string);
    }
    public void save_to_binary() 
    {
        // Empty asset text is logged and nothing is written.
        string data_string = this.LoadJsonText();
        if( string.IsNullOrEmpty(data_string) )
        {
            Debug.LogError("ChestCharacterRateTable Save To Binary Failed!");
            return;
        }
        this.save_to_binary(data_string);
    }
}

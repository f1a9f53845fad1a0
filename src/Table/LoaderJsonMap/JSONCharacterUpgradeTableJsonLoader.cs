/*
 * Reads the bundled upgrade table JSON from Resources into JsonData_ and answers per-column
 * queries on the raw rows, converting each value on every call. LoadAndCache must run first, since
 * every getter indexes JsonData_ directly. A JSON null value returns -1 or -1f, while a missing
 * key or an out-of-range index throws. save_to_binary copies the resource text to the cache file
 * that CharacterUpgradeTableLoader reads back as plain text.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;


// json loader
public class JSONCharacterUpgradeTableJsonLoader
{
	public List<object> JsonData_;
	string LoadJsonText()
	{
		// A missing or non-text asset gives null here and throws NullReferenceException on the
		// next line.
		TextAsset data = Resources.Load ("JsonRes/JSONCharacterUpgradeTable") as TextAsset;
		return data.text;
	}
	public virtual void LoadAndCache()
	{
		JsonData_ = (Json.Deserialize(LoadJsonText()) as List<object>);
	}

// Parse Json Field Data
    public virtual int GetTier(int _Index)
    {
        object fieldData = null;
        fieldData = (JsonData_[ _Index ] as Dictionary<string, object>)["Tier"];
        if (fieldData == null)
        {
            return -1;
        }
        // Converts MiniJSON's long or double to int: 2.5 rounds to 2, and a value beyond int range
        // throws OverflowException.
        return ( int)Convert.ChangeType(fieldData, typeof(int));
    }
    public virtual int GetLevel(int _Index)
    {
        object fieldData = null;
        fieldData = (JsonData_[ _Index ] as Dictionary<string, object>)["Level"];
        if (fieldData == null)
        {
            return -1;
        }
        return ( int)Convert.ChangeType(fieldData, typeof(int));
    }
    public virtual int GetUpgrade_Gold(int _Index)
    {
        object fieldData = null;
        fieldData = (JsonData_[ _Index ] as Dictionary<string, object>)["Upgrade_Gold"];
        if (fieldData == null)
        {
            return -1;
        }
        return ( int)Convert.ChangeType(fieldData, typeof(int));
    }
    public virtual int GetUpgrade_HeroStone(int _Index)
    {
        object fieldData = null;
        fieldData = (JsonData_[ _Index ] as Dictionary<string, object>)["Upgrade_HeroStone"];
        if (fieldData == null)
        {
            return -1;
        }
        return ( int)Convert.ChangeType(fieldData, typeof(int));
    }
    public virtual float GetUpgrade_HP(int _Index)
    {
        object fieldData = null;
        fieldData = (JsonData_[ _Index ] as Dictionary<string, object>)["Upgrade_HP"];
        if (fieldData == null)
        {
            return -1f;
        }
        return ( float)Convert.ChangeType(fieldData, typeof(float));
    }

// Cache Save
    public void save_to_binary(string _data_string)
    {
        string path = string.Empty;
        path = string.Format("{0}/CharacterUpgradeTable.bytes", Application.persistentDataPath);
        
        File.WriteAllText(path, _data_string);
    }
    public void save_to_binary() 
    {
        // When the asset text is empty, this logs and writes nothing, leaving any earlier cache in
        // place.
        string data_string = this.LoadJsonText();
        if( string.IsNullOrEmpty(data_string) )
        {
            Debug.LogError("CharacterUpgradeTable Save To Binary Failed!");
            return;
        }
        this.save_to_binary(data_string);
    }
}

/*
 * Reads the bundled character table JSON from Resources and answers per-column queries against the
 * raw parsed rows; it can also copy that JSON text into the persistent-data cache file.
 * LoadAndCache must run before any getter, because each getter indexes JsonData_ directly. Each
 * getter fetches row _Index as a dictionary and returns a sentinel (-1, -1f, an empty string or
 * null) when the value is a JSON null. Otherwise it converts the value with Convert.ChangeType on
 * every call, with no caching. CharacterTableLoader overrides every getter to read its typed rows
 * instead of these raw ones.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;


// json loader
public class JSONCharacterTableJsonLoader
{
	/// <summary>
	/// The top-level JSON array, with one Dictionary&lt;string, object&gt; per row. Null before
	/// LoadAndCache, or when the resource text is not a JSON array.
	/// </summary>
	public List<object> JsonData_;
	/// <summary>
	/// Resources.Load returns null for a missing asset, and the as-cast gives null for an asset
	/// that is not text. Either case throws NullReferenceException on data.text.
	/// </summary>
	string LoadJsonText()
	{
		TextAsset data = Resources.Load ("JsonRes/JSONCharacterTable") as TextAsset;
		return data.text;
	}
	public virtual void LoadAndCache()
	{
		// Replaces any earlier data. MiniJSON gives numbers as long or double and strings as
		// string, and the getters convert them.
		JsonData_ = (Json.Deserialize(LoadJsonText()) as List<object>);
	}

// Parse Json Field Data
    public virtual int GetCharacterID(int _Index)
    {
        object fieldData = null;
        // An index outside the list throws ArgumentOutOfRangeException, a missing key throws
        // KeyNotFoundException, and a row that is not an object throws NullReferenceException.
        // Only a key that is present with a JSON null value reaches the -1 return.
        fieldData = (JsonData_[ _Index ] as Dictionary<string, object>)["CharacterID"];
        if (fieldData == null)
        {
            return -1;
        }
        // ChangeType converts long to int and throws OverflowException outside int range. It
        // rounds a double to the nearest even integer (3.5 to 4, 2.5 to 2) and parses a numeric
        // string such as "7" using the current culture.
        return ( int)Convert.ChangeType(fieldData, typeof(int));
    }
    public virtual string GetPrefabID(int _Index)
    {
        object fieldData = null;
        fieldData = (JsonData_[ _Index ] as Dictionary<string, object>)["PrefabID"];
        if (fieldData == null)
        {
            return string.Empty;
        }
        // A number here is converted to its text form, so 12 becomes "12".
        return ( string)Convert.ChangeType(fieldData, typeof(string));
    }
    public virtual int GetViewType(int _Index)
    {
        object fieldData = null;
        fieldData = (JsonData_[ _Index ] as Dictionary<string, object>)["ViewType"];
        if (fieldData == null)
        {
            return -1;
        }
        return ( int)Convert.ChangeType(fieldData, typeof(int));
    }
    public virtual int GetLabel(int _Index)
    {
        object fieldData = null;
        fieldData = (JsonData_[ _Index ] as Dictionary<string, object>)["Label"];
        if (fieldData == null)
        {
            return -1;
        }
        return ( int)Convert.ChangeType(fieldData, typeof(int));
    }
    public virtual int GetType(int _Index)
    {
        object fieldData = null;
        fieldData = (JsonData_[ _Index ] as Dictionary<string, object>)["Type"];
        if (fieldData == null)
        {
            return -1;
        }
        return ( int)Convert.ChangeType(fieldData, typeof(int));
    }
    public virtual int GetCharacterName(int _Index)
    {
        object fieldData = null;
        fieldData = (JsonData_[ _Index ] as Dictionary<string, object>)["CharacterName"];
        if (fieldData == null)
        {
            return -1;
        }
        return ( int)Convert.ChangeType(fieldData, typeof(int));
    }
    public virtual int GetCharacterDescription(int _Index)
    {
        object fieldData = null;
        fieldData = (JsonData_[ _Index ] as Dictionary<string, object>)["CharacterDescription"];
        if (fieldData == null)
        {
            return -1;
        }
        return ( int)Convert.ChangeType(fieldData, typeof(int));
    }
    public virtual int GetTier(int _Index)
    {
        object fieldData = null;
        fieldData = (JsonData_[ _Index ] as Dictionary<string, object>)["Tier"];
        if (fieldData == null)
        {
            return -1;
        }
        return ( int)Convert.ChangeType(fieldData, typeof(int));
    }
    public virtual int GetHp(int _Index)
    {
        object fieldData = null;
        fieldData = (JsonData_[ _Index ] as Dictionary<string, object>)["Hp"];
        if (fieldData == null)
        {
            return -1;
        }
        return ( int)Convert.ChangeType(fieldData, typeof(int));
    }
    public virtual float GetSpeed(int _Index)
    {
        object fieldData = null;
        fieldData = (JsonData_[ _Index ] as Dictionary<string, object>)["Speed"];
        if (fieldData == null)
        {
            return -1f;
        }
        return ( float)Convert.ChangeType(fieldData, typeof(float));
    }
    public virtual int GetPrimary_Name(int _Index)
    {
        object fieldData = null;
        fieldData = (JsonData_[ _Index ] as Dictionary<string, object>)["Primary_Name"];
        if (fieldData == null)
        {
            return -1;
        }
        return ( int)Convert.ChangeType(fieldData, typeof(int));
    }
    public virtual int GetPrimary_Description(int _Index)
    {
        object fieldData = null;
        fieldData = (JsonData_[ _Index ] as Dictionary<string, object>)["Primary_Description"];
        if (fieldData == null)
        {
            return -1;
        }
        return ( int)Convert.ChangeType(fieldData, typeof(int));
    }
    public virtual string GetPrimary_ShotID(int _Index)
    {
        object fieldData = null;
        fieldData = (JsonData_[ _Index ] as Dictionary<string, object>)["Primary_ShotID"];
        if (fieldData == null)
        {
            return string.Empty;
        }
        return ( string)Convert.ChangeType(fieldData, typeof(string));
    }
    public virtual string GetPrimary_BulletID(int _Index)
    {
        object fieldData = null;
        fieldData = (JsonData_[ _Index ] as Dictionary<string, object>)["Primary_BulletID"];
        if (fieldData == null)
        {
            return string.Empty;
        }
        return ( string)Convert.ChangeType(fieldData, typeof(string));
    }
    public virtual float GetPrimary_ReloadTime(int _Index)
    {
        object fieldData = null;
        fieldData = (JsonData_[ _Index ] as Dictionary<string, object>)["Primary_ReloadTime"];
        if (fieldData == null)
        {
            return -1f;
        }
        return ( float)Convert.ChangeType(fieldData, typeof(float));
    }
    public virtual List<float> GetPrimary_Upgrade(int _Index)
    {
        object fieldData = null;
        // The cell is expected to be a string holding a JSON array, not an array itself. ToString
        // on the value supplies the text to parse.
        fieldData = (JsonData_[ _Index ] as Dictionary<string, object>)["Primary_Upgrade"];
        if (fieldData == null)
        {
            return null;
        }
        var JsonList = ( Json.Deserialize(fieldData.ToString()) as List<object>);
        // Text that is not an array also gives null here, the same result as a JSON null cell.
        if (JsonList == null)
        {
            return null;
        }
        
        // A new list is built on every call, so a caller can edit it without affecting later
        // calls.
        List<float> ParsedData = new List<float>();
        
        foreach (var Data in JsonList)
        {
            // Each element is converted through its text form, so "[1, 1.25]" yields 1f and 1.25f.
            ParsedData.Add(( float)Convert.ChangeType(Data.ToString(), typeof(float)));
        }
        return ParsedData;
    }
    public virtual int GetSuper_Name(int _Index)
    {
        object fieldData = null;
        fieldData = (JsonData_[ _Index ] as Dictionary<string, object>)["Super_Name"];
        if (fieldData == null)
        {
            return -1;
        }
        return ( int)Convert.ChangeType(fieldData, typeof(int));
    }
    public virtual int GetSuper_Description(int _Index)
    {
        object fieldData = null;
        fieldData = (JsonData_[ _Index ] as Dictionary<string, object>)["Super_Description"];
        if (fieldData == null)
        {
            return -1;
        }
        return ( int)Convert.ChangeType(fieldData, typeof(int));
    }
    public virtual string GetSuper_ShotID(int _Index)
    {
        object fieldData = null;
        fieldData = (JsonData_[ _Index ] as Dictionary<string, object>)["Super_ShotID"];
        if (fieldData == null)
        {
            return string.Empty;
        }
        return ( string)Convert.ChangeType(fieldData, typeof(string));
    }
    public virtual string GetSuper_BulletID(int _Index)
    {
        object fieldData = null;
        fieldData = (JsonData_[ _Index ] as Dictionary<string, object>)["Super_BulletID"];
        if (fieldData == null)
        {
            return string.Empty;
        }
        return ( string)Convert.ChangeType(fieldData, typeof(string));
    }
    public virtual float GetSuper_ReloadTime(int _Index)
    {
        object fieldData = null;
        fieldData = (JsonData_[ _Index ] as Dictionary<string, object>)["Super_ReloadTime"];
        if (fieldData == null)
        {
            return -1f;
        }
        return ( float)Convert.ChangeType(fieldData, typeof(float));
    }
    public virtual List<float> GetSuper_Upgrade(int _Index)
    {
        object fieldData = null;
        fieldData = (JsonData_[ _Index ] as Dictionary<string, object>)["Super_Upgrade"];
        if (fieldData == null)
        {
            return null;
        }
        // Parsed the same way as GetPrimary_Upgrade: an array encoded as text, with null for a
        // null cell or for text that is not an array.
        var JsonList = ( Json.Deserialize(fieldData.ToString()) as List<object>);
        if (JsonList == null)
        {
            return null;
        }
        
        List<float> ParsedData = new List<float>();
        
        foreach (var Data in JsonList)
        {
            ParsedData.Add(( float)Convert.ChangeType(Data.ToString(), typeof(float)));
        }
        return ParsedData;
    }
    public virtual string GetIconName(int _Index)
    {
        object fieldData = null;
        fieldData = (JsonData_[ _Index ] as Dictionary<string, object>)["IconName"];
        if (fieldData == null)
        {
            return string.Empty;
        }
        return ( string)Convert.ChangeType(fieldData, typeof(string));
    }
    public virtual int GetUI_SkillSubTitle(int _Index)
    {
        object fieldData = null;
        fieldData = (JsonData_[ _Index ] as Dictionary<string, object>)["UI_SkillSubTitle"];
        if (fieldData == null)
        {
            return -1;
        }
        return ( int)Convert.ChangeType(fieldData, typeof(int));
    }
    public virtual string GetUI_SkillBulletType(int _Index)
    {
        object fieldData = null;
        fieldData = (JsonData_[ _Index ] as Dictionary<string, object>)["UI_SkillBulletType"];
        if (fieldData == null)
        {
            return string.Empty;
        }
        return ( string)Convert.ChangeType(fieldData, typeof(string));
    }
    public virtual int GetUI_BasicRange(int _Index)
    {
        object fieldData = null;
        fieldData = (JsonData_[ _Index ] as Dictionary<string, object>)["UI_BasicRange"];
        if (fieldData == null)
        {
            return -1;
        }
        return ( int)Convert.ChangeType(fieldData, typeof(int));
    }
    public virtual int GetUI_SkillRange(int _Index)
    {
        object fieldData = null;
        fieldData = (JsonData_[ _Index ] as Dictionary<string, object>)["UI_SkillRange"];
        if (fieldData == null)
        {
            return -1;
        }
        return ( int)Convert.ChangeType(fieldData, typeof(int));
    }

// Cache Save
    public void save_to_binary(string _data_string)
    {
        // Writes the text unchanged and overwrites any earlier file. This is the path
        // CharacterTableLoader reads back with File.ReadAllText, so the cache holds plain JSON
        // text.
        string path = string.Empty;
        path = string.Format("{0}/CharacterTable.bytes", Application.persistentDataPath);
        
        File.WriteAllText(path, _data_string);
    }
    public void save_to_binary() 
    {
        // Copies the bundled resource text into the cache, so a later LoadAndCache on the derived
        // loader takes the cache path. An empty asset is logged and leaves any existing cache
        // untouched. A missing asset throws inside LoadJsonText before this check is reached.
        string data_string = this.LoadJsonText();
        if( string.IsNullOrEmpty(data_string) )
        {
            Debug.LogError("CharacterTable Save To Binary Failed!");
            return;
        }
        this.save_to_binary(data_string);
    }
}

/*
 * Builds the character table as a list of typed rows. It prefers a JSON text cache in the app's
 * persistent data folder and falls back to the bundled JSON resource through the base class.
 * LoadAndCache must run before any getter: it picks the source, converts each JSON object into a
 * CharacterTableData, fills tables_, and records in is_binary_load_ which source was used. Every
 * getter then reads tables_ by list position. That is why the getters also work on the cache path,
 * where the base class's JsonData_ is never filled. The cache file read here is the one the base
 * class's save_to_binary writes.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;


public class CharacterTableLoader : JSONCharacterTableJsonLoader
{
    /// <summary>
    /// Null until LoadAndCache runs, so any getter called before that throws
    /// NullReferenceException. Row order follows the order of the JSON array.
    /// </summary>
    public List<CharacterTableData> tables_ = null;
    /// <summary>
    /// True only when the rows came from a cache file that parsed as a JSON array.
    /// </summary>
    public bool is_binary_load_ = false;

	/// <summary>
	/// Returns the cache file's whole text, or null when no file exists at that path. The text is
	/// expected to be the plain JSON array that save_to_binary writes.
	/// </summary>
	object LoadBinaryData()
	{
        object data = null;
        
		string string_path = string.Empty;
		string_path = string.Format("{0}/CharacterTable.bytes", Application.persistentDataPath);
		
		if( !string.IsNullOrEmpty(string_path) && 
            File.Exists(string_path) )
		{
            data = File.ReadAllText(string_path);
		}
        return data;
	}
    public override void LoadAndCache()
    {
        var binary_data = this.LoadBinaryData();
        // No cache file: log it, then fill JsonData_ from the bundled resource so the block below
        // can use it.
        if (binary_data == null)
        {
            Debug.LogError("CharacterTable.bytes Load Failed! - Auto Try Json Load!");
            base.LoadAndCache();
        }
        // rows from the cached binary, else from the Json resource
        {
            // This block runs on both paths, not only after a cache hit. With no cache, the rows
            // come from JsonData_. Otherwise the cache text is parsed, and the as-cast gives null
            // if its top level is not an array.
            var json_list = binary_data == null ? this.JsonData_ : (Json.Deserialize(binary_data.ToString()) as List<object>);
            // A cache that exists but is not a JSON array falls back to the resource. If the
            // resource is not an array either, json_list stays null and the foreach below throws.
            if (json_list == null)
            {
                Debug.LogError("CharacterTable.bytes Load Failed! - Auto Try Json Load!");
                base.LoadAndCache();
                json_list = this.JsonData_;
            }
            
            // Reference comparison: true only when json_list is the newly parsed cache list rather
            // than the base class's JsonData_ object.
            this.is_binary_load_ = json_list != this.JsonData_;
            // A new list replaces the old one instead of being appended to, so calling
            // LoadAndCache again rebuilds the table from scratch.
            this.tables_ = new List<CharacterTableData>();
            
            foreach (var data in json_list)
            {
                // A row that is not a JSON object makes json_dic null, and a missing key throws
                // KeyNotFoundException. Either case ends the load with an exception, and tables_
                // then holds only the rows before it.
                var json_dic = data as Dictionary<string, object>;

                CharacterTableData new_data = new CharacterTableData();
                // Unlike the base getters, there is no null check here. A JSON null in an int or
                // float column throws InvalidCastException, while a null in a string column
                // becomes null. MiniJSON yields long or double for numbers, and ChangeType narrows
                // them: 2.5 rounds to 2, 3.5 rounds to 4, and a value beyond int range throws
                // OverflowException.
                new_data.CharacterID_ = (int)Convert.ChangeType(json_dic["CharacterID"],typeof(int));
                new_data.PrefabID_ = (string)Convert.ChangeType(json_dic["PrefabID"],typeof(string));
                new_data.ViewType_ = (int)Convert.ChangeType(json_dic["ViewType"],typeof(int));
                new_data.Label_ = (int)Convert.ChangeType(json_dic["Label"],typeof(int));
                new_data.Type_ = (int)Convert.ChangeType(json_dic["Type"],typeof(int));
                new_data.CharacterName_ = (int)Convert.ChangeType(json_dic["CharacterName"],typeof(int));
                new_data.CharacterDescription_ = (int)Convert.ChangeType(json_dic["CharacterDescription"],typeof(int));
                new_data.Tier_ = (int)Convert.ChangeType(json_dic["Tier"],typeof(int));
                new_data.Hp_ = (int)Convert.ChangeType(json_dic["Hp"],typeof(int));
                new_data.Speed_ = (float)Convert.ChangeType(json_dic["Speed"],typeof(float));
                new_data.Primary_Name_ = (int)Convert.ChangeType(json_dic["Primary_Name"],typeof(int));
                new_data.Primary_Description_ = (int)Convert.ChangeType(json_dic["Primary_Description"],typeof(int));
                new_data.Primary_ShotID_ = (string)Convert.ChangeType(json_dic["Primary_ShotID"],typeof(string));
                new_data.Primary_BulletID_ = (string)Convert.ChangeType(json_dic["Primary_BulletID"],typeof(string));
                new_data.Primary_ReloadTime_ = (float)Convert.ChangeType(json_dic["Primary_ReloadTime"],typeof(float));
                
                new_data.Primary_Upgrade_ = new List<float>();
                // The cell holds the array as JSON text, so it is parsed a second time; "[1, 1.1,
                // 1.25]" yields three floats. If that text is not an array, the list is null and
                // the foreach throws.
                var primary_upgrade_list = (Json.Deserialize(json_dic["Primary_Upgrade"].ToString()) as List<object>);
                foreach (var json_data in primary_upgrade_list)
                {
                    new_data.Primary_Upgrade_.Add((float)Convert.ChangeType(json_data,typeof(float)));
                }
                new_data.Super_Name_ = (int)Convert.ChangeType(json_dic["Super_Name"],typeof(int));
                new_data.Super_Description_ = (int)Convert.ChangeType(json_dic["Super_Description"],typeof(int));
                new_data.Super_ShotID_ = (string)Convert.ChangeType(json_dic["Super_ShotID"],typeof(string));
                new_data.Super_BulletID_ = (string)Convert.ChangeType(json_dic["Super_BulletID"],typeof(string));
                new_data.Super_ReloadTime_ = (float)Convert.ChangeType(json_dic["Super_ReloadTime"],typeof(float));
                
				new_data.Super_Upgrade_= new List<float>();
                // Same two-step parse as the primary list.
                var Super_upgrade_list = ( Json.Deserialize(json_dic["Super_Upgrade"].ToString()) as List<object>);
                foreach (var json_data in Super_upgrade_list)
                {
                    new_data.Super_Upgrade_.Add((float)Convert.ChangeType(json_data,typeof(float)));
                }
                new_data.IconName_ = (string)Convert.ChangeType(json_dic["IconName"],typeof(string));
                new_data.UI_SkillSubTitle_ = (int)Convert.ChangeType(json_dic["UI_SkillSubTitle"],typeof(int));
                new_data.UI_SkillBulletType_ = (string)Convert.ChangeType(json_dic["UI_SkillBulletType"],typeof(string));
                new_data.UI_BasicRange_ = (int)Convert.ChangeType(json_dic["UI_BasicRange"],typeof(int));
                new_data.UI_SkillRange_ = (int)Convert.ChangeType(json_dic["UI_SkillRange"],typeof(int));

				this.tables_.Add(new_data);
            }
        }
    }
    
	/// <summary>
	/// Returns the cached row itself, so any change to it is seen by every later caller. An index
	/// outside 0..Count-1 throws ArgumentOutOfRangeException.
	/// </summary>
	public CharacterTableData Get(int _index)
    {
        return this.tables_[_index];
    }
    
	/// <summary>
	/// Returns a copy made by get_clone. Its scalar fields are independent, but the two upgrade
	/// lists are still shared with the cached row.
	/// </summary>
	public CharacterTableData GetClone(int _index)
    {
        return this.tables_[_index].get_clone();
    }
	// From JsonFile Data
	public override int GetCharacterID(int _index)
    {
		return this.tables_[_index].CharacterID_;
    }
	public override string GetPrefabID(int _index)
    {
		return this.tables_[_index].PrefabID_;
    }
	public override int GetViewType(int _index)
    {
		return this.tables_[_index].ViewType_;
    }
	public override int GetLabel(int _index)
    {
		return this.tables_[_index].Label_;
    }
	/// <summary>
	/// Takes an index, so it is an overload next to object.GetType() and does not replace it.
	/// </summary>
	public override int GetType(int _index)
    {
		return this.tables_[_index].Type_;
    }
	public override int GetCharacterName(int _index)
    {
		return this.tables_[_index].CharacterName_;
    }
	public override int GetCharacterDescription(int _index)
    {
		return this.tables_[_index].CharacterDescription_;
    }
	public override int GetTier(int _index)
    {
		return this.tables_[_index].Tier_;
    }
	public override int GetHp(int _index)
    {
		return this.tables_[_index].Hp_;
    }
	public override float GetSpeed(int _index)
    {
		return this.tables_[_index].Speed_;
    }
	public override int GetPrimary_Name(int _index)
    {
		return this.tables_[_index].Primary_Name_;
    }
	public override int GetPrimary_Description(int _index)
    {
		return this.tables_[_index].Primary_Description_;
    }
	public override string GetPrimary_ShotID(int _index)
    {
		return this.tables_[_index].Primary_ShotID_;
    }
	public override string GetPrimary_BulletID(int _index)
    {
		return this.tables_[_index].Primary_BulletID_;
    }
	public override float GetPrimary_ReloadTime(int _index)
    {
		return this.tables_[_index].Primary_ReloadTime_;
    }
	/// <summary>
	/// Returns the stored list itself, whereas the base version builds a new list on every call.
	/// </summary>
	public override List<float> GetPrimary_Upgrade(int _index)
    {
		return this.tables_[_index].Primary_Upgrade_;
    }
	public override int GetSuper_Name(int _index)
    {
		return this.tables_[_index].Super_Name_;
    }
	public override int GetSuper_Description(int _index)
    {
		return this.tables_[_index].Super_Description_;
    }
	public override string GetSuper_ShotID(int _index)
    {
		return this.tables_[_index].Super_ShotID_;
    }
	public override string GetSuper_BulletID(int _index)
    {
		return this.tables_[_index].Super_BulletID_;
    }
	public override float GetSuper_ReloadTime(int _index)
    {
		return this.tables_[_index].Super_ReloadTime_;
    }
	public override List<float> GetSuper_Upgrade(int _index)
    {
		return this.tables_[_index].Super_Upgrade_;
    }
	public override string GetIconName(int _index)
    {
		return this.tables_[_index].IconName_;
    }
	public override int GetUI_SkillSubTitle(int _index)
    {
		return this.tables_[_index].UI_SkillSubTitle_;
    }
	public override string GetUI_SkillBulletType(int _index)
    {
		return this.tables_[_index].UI_SkillBulletType_;
    }
	public override int GetUI_BasicRange(int _index)
    {
		return this.tables_[_index].UI_BasicRange_;
    }
	public override int GetUI_SkillRange(int _index)
    {
		return this.tables_[_index].UI_SkillRange_;
    }
}

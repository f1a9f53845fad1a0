/*
 * Builds the upgrade table as a list of typed rows. It reads the JSON text cache written by the
 * base class's save_to_binary when that file exists, and otherwise the bundled resource the base
 * class loads. LoadAndCache must run first. The getters then read tables_ by position and never
 * touch JsonData_, which stays null on the cache path. The control flow matches the character
 * loader, with five columns.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;


public class CharacterUpgradeTableLoader : JSONCharacterUpgradeTableJsonLoader
{
    public List<CharacterUpgradeTableData> tables_ = null;
    /// <summary>
    /// True only when the rows came from a cache file that parsed as a JSON array.
    /// </summary>
    public bool is_binary_load_ = false;

	object LoadBinaryData()
	{
        object data = null;
        
		string string_path = string.Empty;
		string_path = string.Format("{0}/CharacterUpgradeTable.bytes", Application.persistentDataPath);
		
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
        if (binary_data == null)
        {
            Debug.LogError("CharacterUpgradeTable.bytes Load Failed! - Auto Try Json Load!");
            base.LoadAndCache();
        }
        // rows from the cached binary, else from the Json resource
        {
            var json_list = binary_data == null ? this.JsonData_ : (Json.Deserialize(binary_data.ToString()) as List<object>);
            // A cache that cannot be parsed as an array falls back to the resource. If the
            // resource is not an array either, json_list stays null and the foreach throws.
            if (json_list == null)
            {
                Debug.LogError("CharacterUpgradeTable.bytes Load Failed! - Auto Try Json Load!");
                base.LoadAndCache();
                json_list = this.JsonData_;
            }
            
            this.is_binary_load_ = json_list != this.JsonData_;
            this.tables_ = new List<CharacterUpgradeTableData>();
            
            foreach (var data in json_list)
            {
                var json_dic = data as Dictionary<string, object>;

                CharacterUpgradeTableData new_data = new CharacterUpgradeTableData();
                // No null check here: a JSON null in any column throws InvalidCastException,
                // whereas the base getters return -1. A double such as 2.5 rounds to 2.
                new_data.Tier_ = (int)Convert.ChangeType(json_dic["Tier"],typeof(int));
                new_data.Level_ = (int)Convert.ChangeType(json_dic["Level"],typeof(int));
                new_data.Upgrade_Gold_ = (int)Convert.ChangeType(json_dic["Upgrade_Gold"],typeof(int));
                new_data.Upgrade_HeroStone_ = (int)Convert.ChangeType(json_dic["Upgrade_HeroStone"],typeof(int));
                new_data.Upgrade_HP_ = (float)Convert.ChangeType(json_dic["Upgrade_HP"],typeof(float));

				this.tables_.Add(new_data);
            }
        }
    }
    
	/// <summary>
	/// Returns the shared cached row. GetClone instead returns a fully independent copy, since
	/// every field is a value type.
	/// </summary>
	public CharacterUpgradeTableData Get(int _index)
    {
        return this.tables_[_index];
    }
    
	public CharacterUpgradeTableData GetClone(int _index)
    {
        return this.tables_[_index].get_clone();
    }
	// From JsonFile Data
	public override int GetTier(int _index)
    {
		return this.tables_[_index].Tier_;
    }
	public override int GetLevel(int _index)
    {
		return this.tables_[_index].Level_;
    }
	public override int GetUpgrade_Gold(int _index)
    {
		return this.tables_[_index].Upgrade_Gold_;
    }
	public override int GetUpgrade_HeroStone(int _index)
    {
		return this.tables_[_index].Upgrade_HeroStone_;
    }
	public override float GetUpgrade_HP(int _index)
    {
		return this.tables_[_index].Upgrade_HP_;
    }
}

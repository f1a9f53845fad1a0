/*
 * Loads game data tables shipped as JSON text assets under Resources/JsonRes and turns each row
 * into a typed data object. Each JSON...JsonLoader base class parses the table's array with
 * MiniJSON and answers per-column getters straight from the raw row dictionaries, and can copy its
 * JSON text into a .bytes file under Application.persistentDataPath. The derived ...TableLoader
 * prefers that .bytes file, falls back to the Resources JSON, caches typed rows in tables_ and
 * overrides the getters to read from them. JsonTableMgr is a static singleton that owns one loader
 * per table, loads them in sequence, builds a localized-string lookup keyed by string ID, and
 * offers search and stat helpers over the cached rows. create_instnace and then load_json_data
 * must run before any lookup or static helper is used.
 */
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using System;
using System.IO;
using MiniJSON;

#region JsonTable Loader Class
#region /* * JSONShotTypeTable * */
/// <summary>
/// Base loader for the shot type table: LoadAndCache fills JsonData_ with a list whose elements are
/// row dictionaries keyed by column name, and each getter indexes that list by row position.
/// </summary>
public class JSONShotTypeTableJsonLoader
{
	/// <summary>
	/// Parsed JSON array; null until LoadAndCache runs, and null afterwards too if the asset's
	/// top-level value is not an array, because the as-cast yields null.
	/// </summary>
	public List<object> JsonData_;

	/// <summary>
	/// The Resources.Load path is relative to a Resources folder and has no file extension.
	/// </summary>
	private string LoadJsonText()
	{
		TextAsset txtAsset = Resources.Load("JsonRes/JSONShotTypeTable") as TextAsset;
		
		return txtAsset.text;
	}

	public virtual void LoadAndCache()
	{
		JsonData_ = Json.Deserialize(LoadJsonText()) as List<object>;
	}

	/// <summary>
	/// Getter pattern shared by every column getter in the base loaders: row _Index is read as a
	/// dictionary and the named column looked up. The dictionary indexer throws when the column key
	/// is absent, so the null check only catches a column present with a JSON null value, which
	/// maps to a default (empty string here, -1 or -1.0f for numbers).
	/// </summary>
	public virtual string GetShotID(int _Index)
	{
		object lResult = null;

		lResult = (JsonData_[_Index] as Dictionary<string, object>)["ShotID"];
		if(lResult == null)
		{
			return string.Empty;
		}
		
		return (string)Convert.ChangeType(lResult, typeof(string));
	}

	public virtual int GetShotShape(int _Index)
	{
		object lResult = null;

		lResult = (JsonData_[_Index] as Dictionary<string, object>)["ShotShape"];
		if(lResult == null)
		{
			return -1;
		}
		
		// MiniJSON gives numbers back as long or double, so Convert.ChangeType converts instead of
		// a direct unboxing cast: a long 3 becomes int 3, a double 1.5 becomes float 1.5f.
		return (int)Convert.ChangeType(lResult, typeof(int));
	}

	public virtual float GetShotRange(int _Index)
	{
		object lResult = null;

		lResult = (JsonData_[_Index] as Dictionary<string, object>)["ShotRange"];
		if(lResult == null)
		{
			return -1.0f;
		}
		
		return (float)Convert.ChangeType(lResult, typeof(float));
	}

	public virtual float GetShotAngle(int _Index)
	{
		object lResult = null;

		lResult = (JsonData_[_Index] as Dictionary<string, object>)["ShotAngle"];
		if(lResult == null)
		{
			return -1.0f;
		}
		
		return (float)Convert.ChangeType(lResult, typeof(float));
	}

	public virtual float GetShotDelay(int _Index)
	{
		object lResult = null;

		lResult = (JsonData_[_Index] as Dictionary<string, object>)["ShotDelay"];
		if(lResult == null)
		{
			return -1.0f;
		}
		
		return (float)Convert.ChangeType(lResult, typeof(float));
	}

	public virtual float GetShotSpeed(int _Index)
	{
		object lResult = null;

		lResult = (JsonData_[_Index] as Dictionary<string, object>)["ShotSpeed"];
		if(lResult == null)
		{
			return -1.0f;
		}
		
		return (float)Convert.ChangeType(lResult, typeof(float));
	}

	public virtual int GetShotType(int _Index)
	{
		object lResult = null;

		lResult = (JsonData_[_Index] as Dictionary<string, object>)["ShotType"];
		if(lResult == null)
		{
			return -1;
		}
		
		return (int)Convert.ChangeType(lResult, typeof(int));
	}

	public virtual float GetShotInterval(int _Index)
	{
		object lResult = null;

		lResult = (JsonData_[_Index] as Dictionary<string, object>)["ShotInterval"];
		if(lResult == null)
		{
			return -1.0f;
		}
		
		return (float)Convert.ChangeType(lResult, typeof(float));
	}

	public virtual int GetProjectileCount(int _Index)
	{
		object lResult = null;

		lResult = (JsonData_[_Index] as Dictionary<string, object>)["ProjectileCount"];
		if(lResult == null)
		{
			return -1;
		}
		
		return (int)Convert.ChangeType(lResult, typeof(int));
	}

	/// <summary>
	/// Serializes the given string with BinaryFormatter into ShotTypeTable.bytes in the persistent
	/// data folder; File.Create replaces any earlier file. This is the path
	/// ShotTypeTableLoader.LoadBinaryData reads, so writing it switches later loads onto the binary
	/// path.
	/// </summary>
	public void save_to_binary(string _data_string)
	{
		string lstrPath = string.Empty;

		lstrPath = string.Format("{0}/ShotTypeTable.bytes", Application.persistentDataPath);
		BinaryFormatter formatter = new BinaryFormatter();
		using FileStream file = File.Create(lstrPath);
		formatter.Serialize(file, _data_string);
		file.Close();
	}

	/// <summary>
	/// Copies the bundled JSON text into the .bytes file; a null or empty text logs an error and
	/// writes nothing.
	/// </summary>
	public void save_to_binary()
	{
		string lJsonString = LoadJsonText();
		if(string.IsNullOrEmpty(lJsonString))
		{
			Debug.LogError("ShotTypeTable Save To Binary Failed!");
			return;
		}

		save_to_binary(lJsonString);
	}
}
#endregion /* * JSONShotTypeTable * */

#region /* * JSONStringTable * */
/// <summary>
/// Base loader for the string table, following the same pattern as the shot type loader, with an
/// integer StringID column and one text column per language.
/// </summary>
public class JSONStringTableJsonLoader
{
	public List<object> JsonData_;

	private string LoadJsonText()
	{
		TextAsset txtAsset = Resources.Load("JsonRes/JSONStringTable") as TextAsset;
		
		return txtAsset.text;
	}

	public virtual void LoadAndCache()
	{
		JsonData_ = Json.Deserialize(LoadJsonText()) as List<object>;
	}

	/// <summary>
	/// Returns -1 when the StringID column holds JSON null; the language getters below return an
	/// empty string instead.
	/// </summary>
	public virtual int GetStringID(int _Index)
	{
		object lResult = null;

		lResult = (JsonData_[_Index] as Dictionary<string, object>)["StringID"];
		if(lResult == null)
		{
			return -1;
		}
		
		return (int)Convert.ChangeType(lResult, typeof(int));
	}

	public virtual string GetKR(int _Index)
	{
		object lResult = null;

		lResult = (JsonData_[_Index] as Dictionary<string, object>)["KR"];
		if(lResult == null)
		{
			return string.Empty;
		}
		
		return (string)Convert.ChangeType(lResult, typeof(string));
	}

	public virtual string GetEN(int _Index)
	{
		object lResult = null;

		lResult = (JsonData_[_Index] as Dictionary<string, object>)["EN"];
		if(lResult == null)
		{
			return string.Empty;
		}
		
		return (string)Convert.ChangeType(lResult, typeof(string));
	}

	public virtual string GetJP(int _Index)
	{
		object lResult = null;

		lResult = (JsonData_[_Index] as Dictionary<string, object>)["JP"];
		if(lResult == null)
		{
			return string.Empty;
		}
		
		return (string)Convert.ChangeType(lResult, typeof(string));
	}

	public virtual string GetCN(int _Index)
	{
		object lResult = null;

		lResult = (JsonData_[_Index] as Dictionary<string, object>)["CN"];
		if(lResult == null)
		{
			return string.Empty;
		}
		
		return (string)Convert.ChangeType(lResult, typeof(string));
	}

	public virtual string GetTW(int _Index)
	{
		object lResult = null;

		lResult = (JsonData_[_Index] as Dictionary<string, object>)["TW"];
		if(lResult == null)
		{
			return string.Empty;
		}
		
		return (string)Convert.ChangeType(lResult, typeof(string));
	}

	public virtual string GetRU(int _Index)
	{
		object lResult = null;

		lResult = (JsonData_[_Index] as Dictionary<string, object>)["RU"];
		if(lResult == null)
		{
			return string.Empty;
		}
		
		return (string)Convert.ChangeType(lResult, typeof(string));
	}

	/// <summary>
	/// Writes StringTable.bytes, the same path StringTableLoader.LoadBinaryData reads back.
	/// </summary>
	public void save_to_binary(string _data_string)
	{
		string lstrPath = string.Empty;

		lstrPath = string.Format("{0}/StringTable.bytes", Application.persistentDataPath);
		BinaryFormatter formatter = new BinaryFormatter();
		using FileStream file = File.Create(lstrPath);
		formatter.Serialize(file, _data_string);
		file.Close();
	}

	public void save_to_binary()
	{
		string lJsonString = LoadJsonText();
		if(string.IsNullOrEmpty(lJsonString))
		{
			Debug.LogError("StringTable Save To Binary Failed!");
			return;
		}

		save_to_binary(lJsonString);
	}
}
#endregion /* * JSONStringTable * */
#endregion JsonTable Loader Class

#region JsonTable Data Class
#region /* * JSONShotTypeTable * */
/// <summary>
/// Typed row of the shot type table; the field defaults of -1, -1.0f and empty match what the base
/// getters return for a JSON null.
/// </summary>
public class ShotTypeTableData
{
	public string ShotID_ = string.Empty;
	public int ShotShape_ = -1;
	public float ShotRange_ = -1.0f;
	public float ShotAngle_ = -1.0f;
	public float ShotDelay_ = -1.0f;
	public float ShotSpeed_ = -1.0f;
	public int ShotType_ = -1;
	public float ShotInterval_ = -1.0f;
	public int ProjectileCount_ = -1;

	/// <summary>
	/// Field-by-field copy; every field is a string or a value type, so the copy and the source can
	/// be changed independently.
	/// </summary>
	public ShotTypeTableData get_clone()
	{
		ShotTypeTableData lClone = new ShotTypeTableData();

		lClone.ShotID_ = this.ShotID_;
		lClone.ShotShape_ = this.ShotShape_;
		lClone.ShotRange_ = this.ShotRange_;
		lClone.ShotAngle_ = this.ShotAngle_;
		lClone.ShotDelay_ = this.ShotDelay_;
		lClone.ShotSpeed_ = this.ShotSpeed_;
		lClone.ShotType_ = this.ShotType_;
		lClone.ShotInterval_ = this.ShotInterval_;
		lClone.ProjectileCount_ = this.ProjectileCount_;

		return lClone;
	}
}
#endregion /* * JSONShotTypeTable * */

#region /* * JSONStringTable * */
/// <summary>
/// Typed row of the string table: StringID_ is the key used by JsonTableMgr.localize_dic_, and the
/// other fields hold one text per language column.
/// </summary>
public class StringTableData
{
	public int StringID_ = -1;
	public string KR_ = string.Empty;
	public string EN_ = string.Empty;
	public string JP_ = string.Empty;
	public string CN_ = string.Empty;
	public string TW_ = string.Empty;
	public string RU_ = string.Empty;

	public StringTableData get_clone()
	{
		StringTableData lClone = new StringTableData();

		lClone.StringID_ = this.StringID_;
		lClone.KR_ = this.KR_;
		lClone.EN_ = this.EN_;
		lClone.JP_ = this.JP_;
		lClone.CN_ = this.CN_;
		lClone.TW_ = this.TW_;
		lClone.RU_ = this.RU_;

		return lClone;
	}
}
#endregion /* * JSONStringTable * */
#endregion JsonTable Data Class

#region JsonTable Json Loader
#region /* * JSONShotTypeTable * */
/// <summary>
/// Loader that fills tables_ with typed rows, reading the .bytes file when it exists and the
/// Resources JSON otherwise; its getter overrides read tables_, so LoadAndCache must run before any
/// getter.
/// </summary>
public class ShotTypeTableLoader : JSONShotTypeTableJsonLoader
{
	#region Public Vars
	/// <summary>
	/// One entry per JSON array element, in file order; the index passed to Get, GetClone and the
	/// getters is a position in this list.
	/// </summary>
	public List<ShotTypeTableData> tables_ = null;

	/// <summary>
	/// True when the rows came from the .bytes file, false when they came from the Resources JSON.
	/// </summary>
	public bool is_binary_load_ = false;

	#endregion Public Vars

	public ShotTypeTableLoader() { }
	

	/// <summary>
	/// Returns the object stored by save_to_binary, which is the JSON text, or null when the file
	/// does not exist.
	/// </summary>
	private object LoadBinaryData()
	{
		object result = null;
		
		string lstrPath = string.Empty;

		lstrPath = string.Format("{0}/ShotTypeTable.bytes", Application.persistentDataPath);
		
		if(!string.IsNullOrEmpty(lstrPath) && File.Exists(lstrPath))
		{
			using FileStream lBinaryStream = File.OpenRead(lstrPath);
			// The whole file is read into memory first, then deserialized from a MemoryStream over
			// those bytes.
			byte[] lData = new byte[lBinaryStream.Length];
			lBinaryStream.Read(lData, 0, (int)lBinaryStream.Length);
			
			MemoryStream lMemoryStream = new MemoryStream(lData);
			
			BinaryFormatter lBinaryFormatter = new BinaryFormatter();
			// The binder governs which types the formatter may resolve while reading the stream;
			// it is set before Deserialize so it covers the whole read.
			lBinaryFormatter.Binder = new StringOnlyBinder();
			result = lBinaryFormatter.Deserialize(lMemoryStream);
			lBinaryStream.Close();
		}

		return result;
	}

	/// <summary>
	/// Order of attempts: the binary file first; if it is missing, the Resources JSON is parsed
	/// into JsonData_.
	/// </summary>
	public override void LoadAndCache()
	{
		object lBinaryData = LoadBinaryData();
		if(null == lBinaryData)
		{
			Debug.LogError("ShotTypeTable.bytes Load Failed! - Auto Try Json Load!");
			base.LoadAndCache();
		}

		// With binary data, its ToString gives back the stored JSON text, which is parsed into a
		// fresh list; without it, the list is the JsonData_ just loaded.
		List<object> lLoadData = null == lBinaryData ? JsonData_ : Json.Deserialize(lBinaryData.ToString()) as List<object>;
		// A binary file whose text does not parse to a JSON array also falls back to the Resources
		// JSON.
		if(null == lLoadData)
		{
			Debug.LogError("ShotTypeTable.bytes Load Failed! - Auto Try Json Load!");
			base.LoadAndCache();
			lLoadData = JsonData_;
		}

		// Reference comparison: a list parsed from the binary text is a new object, never the
		// JsonData_ instance, so this is true only on the binary path.
		is_binary_load_ = lLoadData != JsonData_;
		
		tables_ = new List<ShotTypeTableData>();
		// Every row must carry all nine columns, since the dictionary indexer throws on a missing
		// key.
		foreach (object row in lLoadData)
		{
			Dictionary<string, object> col = row as Dictionary<string, object>;
		
			ShotTypeTableData lNewData = new ShotTypeTableData();
			lNewData.ShotID_ = (string)Convert.ChangeType(col["ShotID"], typeof(string));
			lNewData.ShotShape_ = (int)Convert.ChangeType(col["ShotShape"], typeof(int));
			lNewData.ShotRange_ = (float)Convert.ChangeType(col["ShotRange"], typeof(float));
			lNewData.ShotAngle_ = (float)Convert.ChangeType(col["ShotAngle"], typeof(float));
			lNewData.ShotDelay_ = (float)Convert.ChangeType(col["ShotDelay"], typeof(float));
			lNewData.ShotSpeed_ = (float)Convert.ChangeType(col["ShotSpeed"], typeof(float));
			lNewData.ShotType_ = (int)Convert.ChangeType(col["ShotType"], typeof(int));
			lNewData.ShotInterval_ = (float)Convert.ChangeType(col["ShotInterval"], typeof(float));
			lNewData.ProjectileCount_ = (int)Convert.ChangeType(col["ProjectileCount"], typeof(int));
		
			tables_.Add(lNewData);
		}
	}

	/// <summary>
	/// Returns the cached row itself, so a caller's changes are seen by every later reader;
	/// GetClone returns an independent copy.
	/// </summary>
	public ShotTypeTableData Get(int _index)
	{
		return tables_[_index];
	}

	public ShotTypeTableData GetClone(int _index)
	{
		return tables_[_index].get_clone();
	}

	/// <summary>
	/// The overrides read the cached typed rows rather than JsonData_, which is not filled when the
	/// binary path was taken.
	/// </summary>
	public override string GetShotID(int _index)
	{
		return tables_[_index].ShotID_;
	}

	public override int GetShotShape(int _index)
	{
		return tables_[_index].ShotShape_;
	}

	public override float GetShotRange(int _index)
	{
		return tables_[_index].ShotRange_;
	}

	public override float GetShotAngle(int _index)
	{
		return tables_[_index].ShotAngle_;
	}

	public override float GetShotDelay(int _index)
	{
		return tables_[_index].ShotDelay_;
	}

	public override float GetShotSpeed(int _index)
	{
		return tables_[_index].ShotSpeed_;
	}

	public override int GetShotType(int _index)
	{
		return tables_[_index].ShotType_;
	}

	public override float GetShotInterval(int _index)
	{
		return tables_[_index].ShotInterval_;
	}

	public override int GetProjectileCount(int _index)
	{
		return tables_[_index].ProjectileCount_;
	}

}
#endregion /* * JSONShotTypeTable * */

#region /* * JSONStringTable * */
/// <summary>
/// String table counterpart of ShotTypeTableLoader, with the same binary-first load order, fallback
/// and is_binary_load_ rule.
/// </summary>
public class StringTableLoader : JSONStringTableJsonLoader
{
	#region Public Vars
	public List<StringTableData> tables_ = null;

	public bool is_binary_load_ = false;

	#endregion Public Vars

	public StringTableLoader() { }
	

	private object LoadBinaryData()
	{
		object result = null;
		
		string lstrPath = string.Empty;

		lstrPath = string.Format("{0}/StringTable.bytes", Application.persistentDataPath);
		
		if(!string.IsNullOrEmpty(lstrPath) && File.Exists(lstrPath))
		{
			using FileStream lBinaryStream = File.OpenRead(lstrPath);
			byte[] lData = new byte[lBinaryStream.Length];
			lBinaryStream.Read(lData, 0, (int)lBinaryStream.Length);
			
			MemoryStream lMemoryStream = new MemoryStream(lData);
			
			BinaryFormatter lBinaryFormatter = new BinaryFormatter();
			lBinaryFormatter.Binder = new StringOnlyBinder();
			result = lBinaryFormatter.Deserialize(lMemoryStream);
			lBinaryStream.Close();
		}

		return result;
	}

	public override void LoadAndCache()
	{
		object lBinaryData = LoadBinaryData();
		if(null == lBinaryData)
		{
			Debug.LogError("StringTable.bytes Load Failed! - Auto Try Json Load!");
			base.LoadAndCache();
		}

		// Same choice as the shot type loader: re-parse the stored JSON text on the binary path,
		// otherwise reuse JsonData_.
		List<object> lLoadData = null == lBinaryData ? JsonData_ : Json.Deserialize(lBinaryData.ToString()) as List<object>;
		if(null == lLoadData)
		{
			Debug.LogError("StringTable.bytes Load Failed! - Auto Try Json Load!");
			base.LoadAndCache();
			lLoadData = JsonData_;
		}

		is_binary_load_ = lLoadData != JsonData_;
		
		tables_ = new List<StringTableData>();
		// Every row must carry StringID and all six language columns, since a missing key throws.
		foreach (object row in lLoadData)
		{
			Dictionary<string, object> col = row as Dictionary<string, object>;
		
			StringTableData lNewData = new StringTableData();
			lNewData.StringID_ = (int)Convert.ChangeType(col["StringID"], typeof(int));
			lNewData.KR_ = (string)Convert.ChangeType(col["KR"], typeof(string));
			lNewData.EN_ = (string)Convert.ChangeType(col["EN"], typeof(string));
			lNewData.JP_ = (string)Convert.ChangeType(col["JP"], typeof(string));
			lNewData.CN_ = (string)Convert.ChangeType(col["CN"], typeof(string));
			lNewData.TW_ = (string)Convert.ChangeType(col["TW"], typeof(string));
			lNewData.RU_ = (string)Convert.ChangeType(col["RU"], typeof(string));
		
			tables_.Add(lNewData);
		}
	}

	public StringTableData Get(int _index)
	{
		return tables_[_index];
	}

	public StringTableData GetClone(int _index)
	{
		return tables_[_index].get_clone();
	}

	public override int GetStringID(int _index)
	{
		return tables_[_index].StringID_;
	}

	public override string GetKR(int _index)
	{
		return tables_[_index].KR_;
	}

	public override string GetEN(int _index)
	{
		return tables_[_index].EN_;
	}

	public override string GetJP(int _index)
	{
		return tables_[_index].JP_;
	}

	public override string GetCN(int _index)
	{
		return tables_[_index].CN_;
	}

	public override string GetTW(int _index)
	{
		return tables_[_index].TW_;
	}

	public override string GetRU(int _index)
	{
		return tables_[_index].RU_;
	}

}
#endregion /* * JSONStringTable * */
#endregion JsonTable Json Loader

#region JsonTableMgr
/// <summary>
/// Singleton holding one loader per data table, plus the localization dictionary and config; the
/// static inst_ declared at the end is the shared instance the static helpers use.
/// </summary>
public class JsonTableMgr
{
	#region Public Vars
	public BattleModeTableLoader battle_mode_;
	public BulletTypeTableLoader bullet_type_;
	public ChestCharacterRateTableLoader chest_char_rate_;
	public CharacterTableLoader character_;
	public CharacterUpgradeTableLoader char_upgrade_;
	public CommonTableLoader common_;
	public ChestTableLoader chest_;
	public ClanAttendRewardTableLoader clan_attend_reward_;
	public ClanLevelTableLoader clan_level_;
	public EventRewardTableLoader event_reward_;
	public EventTableLoader event_;
	public IngameRewardTableLoader ingame_reward_;
	public LeagueRewardTableLoader league_reward_;
	public LeagueTableLoader league_;
	public PackageItemTableLoader package_item_;
	public PackageListTableLoader package_list_;
	public PostMessageTableLoader post_message_;
	public QuestTableLoader quest_;
	public QuestRewardTableLoader quest_reward_;
	public RandomNicknameTableLoader random_nick_;
	public ShopTableLoader shop_;
	public ShotTypeTableLoader shot_type_;
	public TipMessageTableLoader tip_message_;
	public UserLevelTableLoader user_level_;
	public ResetTimingTableLoader reset_timing_;
	public StringTableLoader string_local_;
	/// <summary>
	/// Built by load_json_data from string_local_.tables_; maps StringID_ to its row.
	/// </summary>
	public Dictionary<int, StringTableData> localize_dic_;
	public ConfigData config_;
	#endregion Public Vars

	/// <summary>
	/// Set only at the end of load_json_data, so it stays false if any table load throws.
	/// </summary>
	private bool is_loaded_ = false;

	#region Static Functions
	/// <summary>
	/// Creates and allocates the instance once; a repeat call while inst_ is set does nothing.
	/// allocate only constructs empty loaders, so load_json_data is still needed before any lookup.
	/// </summary>
	public static void create_instnace()
	{
		if (null == inst_)
		{
			inst_ = new JsonTableMgr();
			inst_.allocate();
		}
	}

	/// <summary>
	/// Drops every loader reference and clears inst_; the static helpers and is_loaded then need
	/// create_instnace again.
	/// </summary>
	public static void release_instance()
	{
		if (null != inst_)
		{
			inst_.release();
			inst_ = null;
		}
	}
	#endregion Static Functions

	#region Public Functions

	/// <summary>
	/// Tables load in a fixed sequence; the string table comes last, and the localization
	/// dictionary is built only after it has loaded.
	/// </summary>
	public void load_json_data()
	{
		log_table( eTables.kBattleMode );
		battle_mode_.LoadAndCache();
		log_table( eTables.kBulletType );
		bullet_type_.LoadAndCache();
		log_table( eTables.kChestCharacterRate );
		chest_char_rate_.LoadAndCache();
		log_table( eTables.kCharacter );
		character_.LoadAndCache();
		log_table( eTables.kCharacterUpgrade );
		char_upgrade_.LoadAndCache();
		log_table( eTables.kCommon );
		common_.LoadAndCache();
		log_table( eTables.kChest );
		chest_.LoadAndCache();
		log_table( eTables.kClanAttendReward );
		clan_attend_reward_.LoadAndCache();
		log_table( eTables.kClanLevel );
		clan_level_.LoadAndCache();
		log_table( eTables.kEventReward );
		event_reward_.LoadAndCache();
		log_table( eTables.kEvent );
		event_.LoadAndCache();
		log_table( eTables.kIngameReward );
		ingame_reward_.LoadAndCache();
		log_table( eTables.kLeagueReward );
		league_reward_.LoadAndCache();
		log_table( eTables.kLeague );
		league_.LoadAndCache();
		log_table( eTables.kPackageItem );
		package_item_.LoadAndCache();
		log_table( eTables.kPackageList );
		package_list_.LoadAndCache();
		log_table( eTables.kPostMessage );
		post_message_.LoadAndCache();
		log_table( eTables.kQuest );
		quest_.LoadAndCache();
		log_table( eTables.kQuestReward );
		quest_reward_.LoadAndCache();
		log_table( eTables.kRandomNickname );
		random_nick_.LoadAndCache();
		log_table( eTables.kShop );
		shop_.LoadAndCache();
		log_table( eTables.kShotType );
		shot_type_.LoadAndCache();
		log_table( eTables.kTipMessage );
		tip_message_.LoadAndCache();
		log_table( eTables.kUserLevel );
		user_level_.LoadAndCache();
		log_table( eTables.kResetTiming );
		reset_timing_.LoadAndCache();
		log_table( eTables.kStringTable );
		string_local_.LoadAndCache();
		
		// The saved language is the integer value of a SystemLanguage. With no saved value (-1)
		// the device language is used and saved, so later runs keep it even if the device language
		// changes.
		int lLang = PlayerPrefs.GetInt("Language", -1);
		if(0 <= lLang)
			s_language_ = (SystemLanguage)lLang;
		else
		{
			s_language_ = Application.systemLanguage;
			PlayerPrefs.SetInt("Language", (int)s_language_);
		}

		localize_dic_ = new Dictionary<int, StringTableData>();
		foreach(StringTableData lData in string_local_.tables_)
		{
			// Dictionary.Add throws on a duplicate StringID_, so string IDs must be unique in the
			// table.
			localize_dic_.Add(lData.StringID_, lData);
		}

		is_loaded_ = true;
	}

	/// <summary>
	/// Keys of zero or below return an empty string; any other key must exist in localize_dic_,
	/// because the indexer throws on a missing key. SystemLanguage.Unknown, the default, selects
	/// s_language_.
	/// </summary>
	public string get_localize_str(int _key_id, SystemLanguage _lang = SystemLanguage.Unknown)
	{
		if(0 >= _key_id)
			return string.Empty;

		StringTableData lData = localize_dic_[_key_id];

		SystemLanguage lApplyLang = _lang;
		if(SystemLanguage.Unknown == lApplyLang)
			lApplyLang = s_language_;

		// Korean maps to KR_, Japanese to JP_, Chinese and ChineseSimplified to CN_,
		// ChineseTraditional to TW_ and Russian to RU_; every other language, English included,
		// falls to EN_.
		switch(lApplyLang)
		{
		case SystemLanguage.Korean:
			return localize_dic_[_key_id].KR_;
		case SystemLanguage.Japanese:
			return localize_dic_[_key_id].JP_;
		case SystemLanguage.Chinese:
		case SystemLanguage.ChineseSimplified:
			return localize_dic_[_key_id].CN_;
		case SystemLanguage.ChineseTraditional:
			return localize_dic_[_key_id].TW_;
		case SystemLanguage.Russian:
			return localize_dic_[_key_id].RU_;
		default:
			return localize_dic_[_key_id].EN_;
		}
	}

	/// <summary>
	/// Forwards to ConfigData.load_config; config_ exists only after allocate.
	/// </summary>
	public void load_config()
	{
		config_.load_config();
	}

	/// <summary>
	/// Nulls every reference so the loaded tables can be collected; is_loaded_ is left unchanged.
	/// </summary>
	public void release()
	{
		battle_mode_ = null;
		bullet_type_ = null;
		chest_char_rate_ = null;
		character_ = null;
		char_upgrade_ = null;
		common_ = null;
		chest_ = null;
		clan_attend_reward_ = null;
		clan_level_ = null;
		event_reward_ = null;
		event_ = null;
		ingame_reward_ = null;
		league_reward_ = null;
		league_ = null;
		package_item_ = null;
		package_list_ = null;
		post_message_ = null;
		quest_ = null;
		quest_reward_ = null;
		random_nick_ = null;
		shop_ = null;
		shot_type_ = null;
		tip_message_ = null;
		user_level_ = null;
		reset_timing_ = null;
		string_local_ = null;
		localize_dic_ = null;
		config_ = null;
	}
	#endregion Public Functions

	#region Private Functions
	/// <summary>
	/// Builds empty loaders; none of them holds data until load_json_data runs.
	/// </summary>
	private void allocate()
	{
		battle_mode_ = new BattleModeTableLoader();
		bullet_type_ = new BulletTypeTableLoader();
		chest_char_rate_ = new ChestCharacterRateTableLoader();
		character_ = new CharacterTableLoader();
		char_upgrade_ = new CharacterUpgradeTableLoader();
		common_ = new CommonTableLoader();
		chest_ = new ChestTableLoader();
		clan_attend_reward_ = new ClanAttendRewardTableLoader();
		clan_level_ = new ClanLevelTableLoader();
		event_reward_ = new EventRewardTableLoader();
		event_ = new EventTableLoader();
		ingame_reward_ = new IngameRewardTableLoader();
		league_reward_ = new LeagueRewardTableLoader();
		league_ = new LeagueTableLoader();
		package_item_ = new PackageItemTableLoader();
		package_list_ = new PackageListTableLoader();
		post_message_ = new PostMessageTableLoader();
		quest_ = new QuestTableLoader();
		quest_reward_ = new QuestRewardTableLoader();
		random_nick_ = new RandomNicknameTableLoader();
		shop_ = new ShopTableLoader();
		shot_type_ = new ShotTypeTableLoader();
		tip_message_ = new TipMessageTableLoader();
		user_level_ = new UserLevelTableLoader();
		reset_timing_ = new ResetTimingTableLoader();
		string_local_ = new StringTableLoader();
		config_ = new ConfigData();
	}

	private void log_table(eTables _tbl)
	{
	}
	#endregion Private Functions

	#region Public Properties
	/// <summary>
	/// Reads the instance flag through inst_, so create_instnace must have run first.
	/// </summary>
	public static bool is_loaded
	{
		get { return inst_.is_loaded_; }
	}

	/// <summary>
	/// Language used by get_localize_str when none is passed; load_json_data sets it from
	/// PlayerPrefs or from the device.
	/// </summary>
	public static SystemLanguage s_language_ = SystemLanguage.Unknown;
	#endregion Public Properties

	//////////////////////////////////////////////////find data/////////////////////////////////////////////

	public CharacterTableData FindCharacterByID(int _iID)
	{
		// Linear scan in table order; returns the first row with that ID, or null.
		foreach(CharacterTableData lData in character_.tables_)
		{
			if(lData.CharacterID_ == _iID)
				return lData;
		}

		return null;
	}

	public int GetTotalUseAbleCharacterCount()
	{
		int lCount = 0;
		foreach(CharacterTableData lData in character_.tables_)
		{
			// Counts rows with ViewType_ 1 whose Tier_ - 1 is below 4, which means Tier_ up to 4:
			// Tier_ 4 gives 3 and counts, Tier_ 5 gives 4 and does not.
			// GetActiveCharacterTotalCount checks ViewType_ alone.
			if(1 == lData.ViewType_ && 4 > (lData.Tier_ - 1))
				lCount++;
		}
		return lCount;
	}

	public LeagueTableData FindLeagueByID(int _iID)
	{
		foreach(LeagueTableData lData in league_.tables_)
		{
			if(lData.LeagueID_ == _iID)
				return lData;
		}

		return null;
	}

	/// <summary>
	/// Collects every reward row for the league in table order, the order FindLeagueRewardByRank
	/// searches in.
	/// </summary>
	public List<LeagueRewardTableData> FindLeagueRewardsByID(int _iLeagueID)
	{
		List<LeagueRewardTableData> lDataList = new List<LeagueRewardTableData>();
		foreach(LeagueRewardTableData lData in league_reward_.tables_)
		{
			if(lData.LeagueID_ == _iLeagueID)
				lDataList.Add(lData);
		}

		return lDataList;
	}

	/// <summary>
	/// Checks rows in table order and returns the first match. A row with MaxRank_ zero or below
	/// matches any rank and ends the search, so rows after it are never reached. With rows 1..10
	/// then 11..0, rank 5 returns the first row and rank 15 the second.
	/// </summary>
	public LeagueRewardTableData FindLeagueRewardByRank(int _iLeagueID, int _LeagueRank)
	{
		List<LeagueRewardTableData> lDataList = FindLeagueRewardsByID(_iLeagueID);
		foreach(LeagueRewardTableData lRewardData in lDataList)
		{
			if(0 >= lRewardData.MaxRank_)
				return lRewardData;

			if(lRewardData.MinRank_ <= _LeagueRank && lRewardData.MaxRank_ >= _LeagueRank)
				return lRewardData;
		}

		return null;
	}

	public ChestTableData FindChestByID(int _iID)
	{
		foreach(ChestTableData lData in chest_.tables_)
		{
			if(lData.ChestID_ == _iID)
				return lData;
		}
		return null;
	}

	/// <summary>
	/// Upgrade rows are keyed by tier and level together.
	/// </summary>
	public CharacterUpgradeTableData FindCharacterUpgradeData(int _Tier, int _Lv)
	{
		foreach(CharacterUpgradeTableData lData in char_upgrade_.tables_)
		{
			if(lData.Tier_ == _Tier && lData.Level_ == _Lv)
				return lData;
		}
		return null;
	}

	public ShotTypeTableData FindShotTypeByShotID(string _strID)
	{
		foreach (ShotTypeTableData lData in shot_type_.tables_)
		{
			if(lData.ShotID_ == _strID)
				return lData;
		}
		return null;
	}

	public BulletTypeTableData FindBulletType(string _strID)
	{
		foreach (BulletTypeTableData lData in bullet_type_.tables_)
		{
			if(lData.BulletID_ == _strID)
				return lData;
		}
	
		return null;
	}

	/// <summary>
	/// Returns only active rows whose Category_ equals the enum value and whose StoreType_ equals
	/// _os_ty (0 when omitted); the list is empty when none match.
	/// </summary>
	public List<ShopTableData> FindShopDataByCategory(eShopCategory _category, int _os_ty = 0)
	{
		List<ShopTableData> shops = new List<ShopTableData>();
		foreach (ShopTableData lData in shop_.tables_)
		{
			if((int)_category == lData.Category_ && _os_ty == lData.StoreType_ && lData.IsActive_)
				shops.Add(lData);
		}
		return shops;
	}

	public ShopTableData FindShopDataByID(int _iID)
	{
		foreach (ShopTableData lData in shop_.tables_)
		{
			if(lData.ProductID_ == _iID)
				return lData;
		}

		return null;
	}

	/// <summary>
	/// A null or empty ID returns null without scanning.
	/// </summary>
	public ShopTableData FindShopDataByProductStrID(string _ProductID)
	{
		if(string.IsNullOrEmpty(_ProductID))
			return null;

		foreach(ShopTableData lData in shop_.tables_)
		{
			if(lData.ShopProductID_ == _ProductID)
				return lData;
		}

		return null;
	}

	public ShopTableData FindShopByPackageItemID(int _iPackageID)
	{
		foreach (ShopTableData lData in shop_.tables_)
		{
			// Matches only rows with StoreType_ 1 in the package category whose ItemID_ equals the
			// package ID.
			if(lData.StoreType_ == 1 && (int)eShopCategory.kPackage == lData.Category_ && lData.ItemID_ == _iPackageID)
			{
				return lData;
			}
		}
		
		return null;
	}

	public PackageListTableData FindPackageByID(int _iID)
	{
		foreach (PackageListTableData lData in package_list_.tables_)
		{
			if(lData.PackageID_ == _iID)
				return lData;
		}

		return null;
	}

	public BattleModeTableData FindBattleModeByID(int _iID)
	{
		foreach(BattleModeTableData lData in battle_mode_.tables_)
		{
			if(lData.ModeID_ == _iID)
				return lData;
		}

		return null;
	}

	/// <summary>
	/// With _Step at -1, the default, the first row with the quest ID is returned whatever its
	/// step; otherwise both ID and step must match.
	/// </summary>
	public QuestTableData FindQuestByID(int _iID, int _Step = -1)
	{
		foreach(QuestTableData lData in quest_.tables_)
		{
			if(lData.QuestID_ == _iID)
			{
				if(-1 == _Step)
					return lData;
				else
				{
					if(lData.QuestStep_ == _Step)
						return lData;
				}
			}
		}

		return null;
	}

	public List<QuestRewardTableData> FindQuestRewardListByID(int _iID)
	{
		List<QuestRewardTableData> lList = new List<QuestRewardTableData>();

		foreach(QuestRewardTableData lData in quest_reward_.tables_)
		{
			if(lData.QuestRewardID_ == _iID)
				lList.Add(lData);
		}

		return lList;
	}

	public PostMessageTableData FindPostMessageByID(int _iID)
	{
		foreach(PostMessageTableData lData in post_message_.tables_)
		{
			if(lData.PostID_ == _iID)
				return lData;
		}

		return null;
	}

	/// <summary>
	/// Upgrade_HP_ is a percentage of the base Hp_: Hp_ 1000 with Upgrade_HP_ 120 gives 1000 * 120
	/// / 100 = 1200. A level of zero or below returns the base Hp_ unscaled, and a tier and level
	/// with no upgrade row returns 0. Reads through inst_, so the manager must be created and
	/// loaded.
	/// </summary>
	public static float GetMaxHp(CharacterTableData _tblChar, int _HealthLv)
	{
		if(0 >= _HealthLv)
			return _tblChar.Hp_;

		CharacterUpgradeTableData lHealthData = inst_.FindCharacterUpgradeData(_tblChar.Tier_, _HealthLv);
		if(null == lHealthData)
			return 0;

		return (_tblChar.Hp_ * lHealthData.Upgrade_HP_)/100.0f;
	}

	/// <summary>
	/// Looks the character up by ID and passes that row to the overload above.
	/// </summary>
	public static float GetMaxHp(int _CharID, int _HealthLv)
	{
		CharacterTableData lCharData = inst_.FindCharacterByID(_CharID);
		return GetMaxHp(lCharData, _HealthLv);
	}

	/// <summary>
	/// _PrimaryLv indexes Primary_Upgrade_ directly, so a level at or past the list's count returns
	/// 0. The entry is a percentage of the primary bullet's damage: BulletDamage_ 50 with an entry
	/// of 110 gives 50 * 110 / 100 = 55.
	/// </summary>
	public static float GetPrimaryDmage(CharacterTableData _tblChar, int _PrimaryLv)
	{
		if(_tblChar.Primary_Upgrade_.Count <= _PrimaryLv)
			return 0;

		BulletTypeTableData lBullet = inst_.FindBulletType(_tblChar.Primary_BulletID_);
		return (lBullet.BulletDamage_ * (float)_tblChar.Primary_Upgrade_[_PrimaryLv])/100.0f;
	}

	public static float GetPrimaryDmage(int _CharID, int _PrimaryLv)
	{
		CharacterTableData lCharData = inst_.FindCharacterByID(_CharID);
		return GetPrimaryDmage(lCharData, _PrimaryLv);
	}

	public static float GetSuperDmageForUI(CharacterTableData _tblChar, int _SuperLv)
	{
		if(_tblChar.Super_Upgrade_.Count <= _SuperLv)
			return 0;
		
		// Uses the bullet named by UI_SkillBulletType_, not the primary bullet.
		BulletTypeTableData lBullet = inst_.FindBulletType(_tblChar.UI_SkillBulletType_);

		float lValue = 0;
		// A positive BulletCure_ takes priority over BulletDamage_, so a healing bullet shows its
		// heal amount.
		if(0 < lBullet.BulletCure_)
			lValue = lBullet.BulletCure_;
		else
			lValue = lBullet.BulletDamage_;

		lValue = lValue * (_tblChar.Super_Upgrade_[_SuperLv]/100.0f);

		// A positive AttackDuration_ turns the value into an amount per unit of duration: damage
		// 200 at an entry of 150 gives 300, and a duration of 2 turns that into 150. A duration of
		// zero or below leaves the value unchanged.
		if(0 < lBullet.AttackDuration_)
			lValue = lValue * (1/lBullet.AttackDuration_);

		return lValue;
	}

	public static float GetSuperDmageForUI(int _CharID, int _SuperLv)
	{
		CharacterTableData lCharData = inst_.FindCharacterByID(_CharID);
		return GetSuperDmageForUI(lCharData, _SuperLv);
	}

	/// <summary>
	/// Finds the first reset row whose Seq_ equals _iID and returns its StartTime_ as a time of
	/// day; with no match it returns TimeSpan.Zero.
	/// </summary>
	public static System.TimeSpan GetResetTimeingStartTime(int _iID)
	{
		ResetTimingTableData lStartSeqData = null;
		foreach (ResetTimingTableData lResetData in inst_.reset_timing_.tables_)
		{
			if(lResetData.Seq_ == _iID)
			{
				lStartSeqData = lResetData;
				break;
			}
		}

		if(null == lStartSeqData)
			return System.TimeSpan.Zero;

		// StartTime_ must be six digits in 24-hour HHmmss form, so "093000" gives 09:30:00;
		// ParseExact throws on any other shape.
		return System.DateTime.ParseExact(lStartSeqData.StartTime_, "HHmmss", AppUtil.KR_Format).TimeOfDay;
	}

	/// <summary>
	/// Counts every row with ViewType_ 1, whatever its tier.
	/// </summary>
	public static int GetActiveCharacterTotalCount()
	{
		int lCount = 0;

		foreach(CharacterTableData lCharData in inst_.character_.tables_)
		{
			if(lCharData.ViewType_ == 0x01)
				lCount++;
		}

		return lCount;
	}

	/// <summary>
	/// Set by create_instnace and cleared by release_instance; every static helper above reads
	/// through it.
	/// </summary>
	public static JsonTableMgr inst_ = null;
}
#endregion JsonTableMgr

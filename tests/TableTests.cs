/*
 * These tests check table loading in JsonTableMgr. Every table loader is found by reflection,
 * loaded from JSON, written to a binary cache, and reloaded from that cache. Each table must fall
 * back to its JSON rows when the cache is missing or holds an object instead of a list. Localized
 * strings must follow the saved "Language" pref, else the UI culture. ConfigData must compare
 * per-table numbers to name the tables to refresh. Private loader state such as is_binary_load_,
 * JsonData_ and tables_ is read through member.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using Xunit;

public class TableTests : TestEnv
{
    /// <summary>
    /// Any public field whose type declares LoadAndCache counts as a loader, so a new table field
    /// is covered without listing it here.
    /// </summary>
    static IEnumerable<object> loaders(JsonTableMgr _mgr)
    {
        foreach (FieldInfo field in typeof(JsonTableMgr).GetFields())
            if (field.FieldType.GetMethod("LoadAndCache") != null)
                yield return field.GetValue(_mgr);
    }

    static object member(object _obj, string _name)
    {
        // Uses the default public-instance lookup; a missing or non-public name gives null from
        // GetField, and the call then throws.
        return _obj.GetType().GetField(_name).GetValue(_obj);
    }

    [Fact]
    public void every_table_loads_from_json_then_from_the_cached_binary()
    {
        JsonTableMgr.create_instnace();
        int count = 0;
        foreach (object loader in loaders(JsonTableMgr.inst_))
        {
            loader.GetType().GetMethod("LoadAndCache").Invoke(loader, null);
            // After LoadAndCache the rows came from JSON, so the binary flag is false and raw rows
            // are present.
            Assert.False((bool)member(loader, "is_binary_load_"));
            Assert.NotEmpty((List<object>)member(loader, "JsonData_"));
            // The empty type array picks the overload without arguments, not the string overload
            // used in the next test.
            loader.GetType().GetMethod("save_to_binary", new System.Type[0]).Invoke(loader, null);
            ++count;
        }
        // The loader count must equal kMaxEnumState, so every eTables entry has a loader field.
        Assert.Equal((int)eTables.kMaxEnumState, count);

        JsonTableMgr.release_instance();
        JsonTableMgr.create_instnace();
        // A fresh instance finds the .bytes files just written and must report each table as
        // loaded from binary.
        JsonTableMgr.inst_.load_json_data();

        Assert.True(JsonTableMgr.is_loaded);
        foreach (object loader in loaders(JsonTableMgr.inst_))
        {
            Assert.True((bool)member(loader, "is_binary_load_"));
            Assert.NotEmpty((System.Collections.ICollection)member(loader, "tables_"));
        }
        CharacterTableData hero = JsonTableMgr.inst_.FindCharacterByID(201001);
        Assert.Equal("C_001", hero.PrefabID_);
        Assert.NotNull(JsonTableMgr.inst_.FindShotTypeByShotID(hero.Primary_ShotID_));
        Assert.NotNull(JsonTableMgr.inst_.FindBulletType(hero.Primary_BulletID_));
        Assert.Equal(11, hero.Primary_Upgrade_.Count);
        Assert.NotEmpty(JsonTableMgr.inst_.FindShopDataByCategory(eShopCategory.kGold));
    }

    [Fact]
    public void without_a_cached_table_or_with_one_that_is_no_list_each_table_reads_its_json_rows()
    {
        JsonTableMgr.create_instnace();
        foreach (object loader in loaders(JsonTableMgr.inst_))
            loader.GetType().GetMethod("save_to_binary", new System.Type[] { typeof(string) }).Invoke(loader, new object[] { "{}" });
        for (int run = 0; run < 2; ++run)
        {
            // The second pass deletes every .bytes file in the data folder, covering the case with
            // no cache at all.
            if (1 == run)
                foreach (string file in System.IO.Directory.GetFiles(data_path_, "*.bytes"))
                    System.IO.File.Delete(file);
            JsonTableMgr.release_instance();
            JsonTableMgr.create_instnace();
            JsonTableMgr.inst_.load_json_data();
            foreach (object loader in loaders(JsonTableMgr.inst_))
            {
                Assert.False((bool)member(loader, "is_binary_load_"));
                // One table entry per JSON row shows every row was parsed.
                Assert.Equal(((List<object>)member(loader, "JsonData_")).Count, ((System.Collections.ICollection)member(loader, "tables_")).Count);
            }
            Assert.Equal("C_001", JsonTableMgr.inst_.FindCharacterByID(201001).PrefabID_);
            Assert.Equal("Network error. The game will restart.", JsonTableMgr.inst_.get_localize_str(2000004, SystemLanguage.English));
        }
    }

    [Fact]
    public void localized_strings_follow_the_saved_language_else_the_system_language()
    {
        JsonTableMgr.create_instnace();
        foreach (object loader in loaders(JsonTableMgr.inst_))
            loader.GetType().GetMethod("save_to_binary", new System.Type[0]).Invoke(loader, null);

        // The UI culture is restored in finally so later tests on this thread do not inherit
        // Japanese.
        CultureInfo culture = CultureInfo.CurrentUICulture;
        try
        {
            CultureInfo.CurrentUICulture = new CultureInfo("ja-JP");
            // With no "Language" pref set, loading picks Japanese from the UI culture and writes
            // it to the pref.
            JsonTableMgr.inst_.load_json_data();
            Assert.Equal("ネットワークエラーです。ゲームを再起動します。", JsonTableMgr.inst_.get_localize_str(2000004));
            Assert.Equal((int)SystemLanguage.Japanese, PlayerPrefs.GetInt("Language", -1));
            Assert.Equal("Network error. The game will restart.", JsonTableMgr.inst_.get_localize_str(2000004, SystemLanguage.English));
            Assert.Equal(string.Empty, JsonTableMgr.inst_.get_localize_str(0));

            // A saved pref wins over the culture on the next load.
            PlayerPrefs.SetInt("Language", (int)SystemLanguage.Korean);
            JsonTableMgr.inst_.load_json_data();
            Assert.Equal("네트워크 오류입니다. 게임을 다시 시작합니다.", JsonTableMgr.inst_.get_localize_str(2000004));
        }
        finally
        {
            CultureInfo.CurrentUICulture = culture;
        }
    }

    /// <summary>
    /// Every config value is a string; tabledata is JSON inside a string, mapping table names to
    /// their numbers.
    /// </summary>
    const string CONFIG = "{\"moregame_turn\":\"3\",\"interad_turn\":\"2\",\"version\":\"1.0.0\",\"coupon\":\"1\",\"tabledata\":\"{\\\"BattleModeTable\\\":2,\\\"StringTable\\\":7}\"}";

    [Fact]
    public void config_names_the_tables_whose_numbers_changed()
    {
        ConfigData saved = new ConfigData();
        saved.load_config(CONFIG);
        Assert.Equal(3, saved.more_game_turn_);
        Assert.Equal("1.0.0", saved.version_);
        Assert.Equal(7, saved.table_num_list_[(int)eTables.kStringTable]);
        // Saving loaded_string_ under CONFIG_FILE_NAME is what load_config with no argument reads
        // back as the cached config.
        AppUtil.SaveBinaryFile(saved.loaded_string_, ConfigData.CONFIG_FILE_NAME);

        ConfigData cached = new ConfigData();
        cached.load_config();
        ConfigData fresh = new ConfigData();
        // Only StringTable moves from 7 to 8, so kStringTable must be the only table reported.
        fresh.load_config(CONFIG.Replace("\\\"StringTable\\\":7", "\\\"StringTable\\\":8"));

        List<eTables> changed = new List<eTables>();
        cached.get_update_require_tables(changed, fresh);
        Assert.Equal(new List<eTables> { eTables.kStringTable }, changed);

        // With LASTDEVLOGIN set, even a config compared with itself reports every table; the list
        // still held kStringTable, so the exact count also shows entries did not pile up.
        PlayerPrefs.SetInt("LASTDEVLOGIN", 1);
        cached.get_update_require_tables(changed, cached);
        Assert.Equal((int)eTables.kMaxEnumState, changed.Count);
    }
}

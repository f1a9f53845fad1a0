/*
 * Turns the JSON tables loaded by JsonTableMgr into lookup dictionaries and per-character records
 * that persist across scenes. Start runs as a coroutine: it waits for JsonTableMgr, fills the shot
 * and bullet maps, and then builds the character maps from them. Callers should wait for
 * isLoadComplete before reading the dictionaries or calling GetChrInfo_By_ID_LV.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TableDataMgr : MonoBehaviour {
    static TableDataMgr _instance;
    /// <summary>
    /// If no instance exists yet, this loads the "TableDataMgr" prefab from Resources and
    /// instantiates it, so the first access can come from any scene.
    /// </summary>
    public static TableDataMgr Instance {
        get {
            if (_instance == null) {
                var go = Instantiate(Resources.Load("TableDataMgr")) as GameObject;
                go.name		= "TableDataMgr";
                _instance	= go.GetComponent<TableDataMgr>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Set only at the very end of Start; while it is false, the dictionaries may be empty or
    /// partly filled.
    /// </summary>
    public bool isLoadComplete;
    public Dictionary<string, AppDefine.UserChrInfo>	    Dic_UserChrInfo		    = new Dictionary<string, AppDefine.UserChrInfo>();

    /// <summary>
    /// The same character rows are indexed twice: by CharacterID_ here and by PrefabID_ in
    /// TD_CharacterInfo.
    /// </summary>
    public Dictionary<int, CharacterTableData>              TD_CharacterInfoSvID    = new Dictionary<int, CharacterTableData>();
    public Dictionary<string, CharacterTableData>           TD_CharacterInfo        = new Dictionary<string, CharacterTableData>();
    public Dictionary<string, ShotTypeTableData>            TD_ShotInfo             = new Dictionary<string, ShotTypeTableData>();
    public Dictionary<string, BulletTypeTableData>          TD_BulletInfo           = new Dictionary<string, BulletTypeTableData>();

    void Awake() {
	    _instance = this;
	    // Keeps the loaded tables alive through scene changes.
	    DontDestroyOnLoad(this.gameObject);
    }

    IEnumerator Start () {
        Debug.Log("TableDataMgr : Start!");
		// Polls once per frame, and creates JsonTableMgr and starts its load only when no instance
		// exists yet.
		while ((JsonTableMgr.inst_ == null) || (!JsonTableMgr.is_loaded)) {
			if (JsonTableMgr.inst_ == null) {
				JsonTableMgr.create_instnace();
				JsonTableMgr.inst_.load_json_data();
			}
			yield return null;
		}
        Debug.Log("TableDataMgr : JsonTableMgr Check Complete!");

        // Shots and bullets must be indexed before characters, because each character looks up its
        // shot and bullet IDs. Dictionary.Add throws on a duplicate ID.
        for (int i = 0; i < JsonTableMgr.inst_.shot_type_.tables_.Count; i++) {
            TD_ShotInfo.Add(JsonTableMgr.inst_.shot_type_.tables_[i].ShotID_, JsonTableMgr.inst_.shot_type_.tables_[i]);
        }

        for (int i = 0; i < JsonTableMgr.inst_.bullet_type_.tables_.Count; i++) {
            TD_BulletInfo.Add(JsonTableMgr.inst_.bullet_type_.tables_[i].BulletID_, JsonTableMgr.inst_.bullet_type_.tables_[i]);
        }

        for (int i = 0; i < JsonTableMgr.inst_.character_.tables_.Count; i++) {
            TD_CharacterInfo.Add(JsonTableMgr.inst_.character_.tables_[i].PrefabID_, JsonTableMgr.inst_.character_.tables_[i]);
            TD_CharacterInfoSvID.Add(JsonTableMgr.inst_.character_.tables_[i].CharacterID_, JsonTableMgr.inst_.character_.tables_[i]);
            // The default record starts with every level at 0.
            AppDefine.UserChrInfo newChr = new AppDefine.UserChrInfo();
            newChr.chrInfo = JsonTableMgr.inst_.character_.tables_[i];
            newChr.shotInfo = TD_ShotInfo[JsonTableMgr.inst_.character_.tables_[i].Primary_ShotID_];
            newChr.bulletInfo = TD_BulletInfo[JsonTableMgr.inst_.character_.tables_[i].Primary_BulletID_];
            newChr.skill_shotInfo = TD_ShotInfo[JsonTableMgr.inst_.character_.tables_[i].Super_ShotID_];
            newChr.skill_bulletInfo = TD_BulletInfo[JsonTableMgr.inst_.character_.tables_[i].Super_BulletID_];
            newChr.lv_hp    = 0;
            newChr.lv_shot  = 0;
            newChr.lv_skill = 0;
            Dic_UserChrInfo.Add(JsonTableMgr.inst_.character_.tables_[i].PrefabID_, newChr);
        }

        isLoadComplete = true;
    }
    
    public AppDefine.UserChrInfo GetChrInfo_By_ID_LV(string _chrID, int _hpLv, int _prLv, int _skLv) {
        // The lookup is by PrefabID_, not CharacterID_. It returns null for an unknown ID and also
        // before loading finishes.
        if (TD_CharacterInfo.ContainsKey(_chrID)) {
            AppDefine.UserChrInfo newChr = new AppDefine.UserChrInfo();
            newChr.chrInfo = TD_CharacterInfo[_chrID];
            newChr.shotInfo = TD_ShotInfo[TD_CharacterInfo[_chrID].Primary_ShotID_];
            newChr.bulletInfo = TD_BulletInfo[TD_CharacterInfo[_chrID].Primary_BulletID_];
            newChr.skill_shotInfo = TD_ShotInfo[TD_CharacterInfo[_chrID].Super_ShotID_];
            newChr.skill_bulletInfo = TD_BulletInfo[TD_CharacterInfo[_chrID].Super_BulletID_];
            newChr.lv_hp = _hpLv;
            newChr.lv_shot = _prLv;
            newChr.lv_skill = _skLv;
            return newChr;
        }
        else {
            return null;
        }
    }
}

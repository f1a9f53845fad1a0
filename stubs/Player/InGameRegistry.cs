// The Player's registry, in-game part: the battle scenes (their managers, three maps with walls,
// grass and chests, spawn points, pools) and the prefabs they load (each hero's character with its
// bullet templates, its result figure), as the project's scene and prefab files would hold them.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static partial class GameRegistry
{
    const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    const float WORLD = 10f;        // the maps span -10..10 (InGameMgr.worldLeftBottom / worldRightTop)

    static void RegisterInGame()
    {
        Engine.RegisterScene("InGameScene_TJB", () => BuildInGame<InGameMgr_TJB>(6, mgr =>
        {
            mgr.NowGameMode = InGameMgr.GameMode.TJB;
            Transform pool = (Transform)get(mgr, "Pool_Jam");
            for (int i = 0; i < 30; ++i)
                Chest("jam", Ctr_Chest.ChestType.jam_only, pool, Vector2.zero);
        }));
        Engine.RegisterScene("InGameScene_TDB", () => BuildInGame<InGameMgr_TDB>(6, TeamDefence));
        Engine.RegisterScene("InGameScene_BR", () => BuildInGame<InGameMgr_BR>(10, PoisonWaves, false));
        // the tutorial: one map in the scene, the marked spot below the grass, the nickname popup hidden
        Engine.RegisterScene("InGameScene_TUTO", () => BuildInGame<InGameMgr_TUTO>(2, mgr =>
        {
            List<GameObject> maps = (List<GameObject>)get(mgr, "List_MapRootObj");
            maps[0].transform.SetParent(mgr.Trans_NodeWorld, false);
            maps.RemoveRange(1, maps.Count - 1);
            foreach (Transform spawn in (List<Transform>)get(mgr, "List_SpawnPoint"))
            {
                spawn.GetChild(0).position = new Vector3(0f, -5f, 0f);
                spawn.GetChild(1).position = new Vector3(0f, 5f, 0f);
            }
            BoxCollider2D spot = (BoxCollider2D)get(mgr, "collider_moveDest");
            spot.transform.position = new Vector3(0f, -2f, 0f);
            spot.size = new Vector2(1.5f, 1.5f);
            mgr.Trans_MovePoint.position = spot.transform.position;
            foreach (Ctr_Grass grass in maps[0].GetComponentsInChildren<Ctr_Grass>(true))
                grass.transform.position = new Vector3(0f, 1.6f, 0f);
            GameObject nick = (GameObject)get(mgr, "Pan_NickChange");
            PopupNickNameChange popup = nick.AddComponent<PopupNickNameChange>();
            Engine.Wire(popup);
            set(popup, "LockBackClose", true);
            nick.SetActive(false);
        }, false));
        // the map tool: the map being edited stands in the scene itself (one map, not instantiated)
        Engine.RegisterScene("InGameScene_MapTool", () => BuildInGame<InGameMgr_MapTool>(6, mgr =>
        {
            mgr.gameObject.AddComponent<MapToolMgr>();
            List<GameObject> maps = (List<GameObject>)get(mgr, "List_MapRootObj");
            maps[0].transform.SetParent(mgr.Trans_NodeWorld, false);
            maps.RemoveRange(1, maps.Count - 1);
        }));
        foreach (CharacterTableData hero in JsonHeroes())
        {
            string id = hero.PrefabID_;
            Engine.RegisterPrefab("prefab/chr/" + id, () => Character(hero).gameObject);
            Engine.RegisterPrefab("prefab/chr/result_ui/UI_" + id, () => new GameObject("UI_" + id));
        }
    }

    /// <summary>
    /// Team defence: a tower a side (Ctr_Chest in the world, alliance at the bottom) and two turrets a
    /// side (T_001, in the team lists), with their spawn points on each map.
    /// </summary>
    static void TeamDefence(InGameMgr_TDB mgr)
    {
        mgr.NowGameMode = InGameMgr.GameMode.TDB;
        Transform world = mgr.Trans_NodeWorld;
        List<Transform> towers = new List<Transform>(), tower_spawns = new List<Transform>();
        List<Transform> turrets = new List<Transform>(), turret_spawns = new List<Transform>();
        mgr.TowerAlliance = Chest("TowerAlliance", Ctr_Chest.ChestType.alliance, world, new Vector2(0f, -9f));
        mgr.TowerEnemy = Chest("TowerEnemy", Ctr_Chest.ChestType.enemy, world, new Vector2(0f, 9f));
        towers.Add(mgr.TowerAlliance.transform);
        towers.Add(mgr.TowerEnemy.transform);
        for (int i = 0; i < 4; ++i)
        {
            Ctr_Chr turret = Build<Ctr_Chr>("Turret_" + i, mgr.Trans_NodeChr);
            turret.ChrID = "T_001";
            turret.NowChrType = Ctr_Chr.ChrType.Turret;
            turret.Idx_Turret = i;
            Arm(turret);
            (i % 2 == 0 ? mgr.List_Alliance : mgr.List_Enemy).Add(turret);
            turrets.Add(turret.transform);
        }
        for (int m = 0; m < 3; ++m)
        {
            Transform tower_root = new GameObject("TowerSpawn_" + m).transform, turret_root = new GameObject("TurretSpawn_" + m).transform;
            tower_root.SetParent(mgr.transform, false);
            turret_root.SetParent(mgr.transform, false);
            foreach (float y in new[] { -9f, 9f })
            {
                Transform point = new GameObject("tower").transform;
                point.SetParent(tower_root, false);
                point.position = new Vector3(0f, y, 0f);
            }
            for (int i = 0; i < 4; ++i)
            {
                Transform point = new GameObject("turret_" + i).transform;
                point.SetParent(turret_root, false);
                point.position = new Vector3((i / 2 == 0 ? -4f : 4f) + m, i % 2 == 0 ? -5f : 5f, 0f);
            }
            tower_spawns.Add(tower_root);
            turret_spawns.Add(turret_root);
        }
        set(mgr, "List_TowerTrans", towers);
        set(mgr, "List_TowerSpawnPoint", tower_spawns);
        set(mgr, "List_TurretTrans", turrets);
        set(mgr, "List_TurretSpawnPoint", turret_spawns);
    }

    /// <summary>Battle royale's poison: strips along the edges, each deeper than the last, that the game turns on one by one.</summary>
    static void PoisonWaves(InGameMgr_BR mgr)
    {
        mgr.NowGameMode = InGameMgr.GameMode.BR;
        Hide(mgr, "Obj_ptc_Win");
        List<GameObject> waves = new List<GameObject>();
        for (int k = 0; k < 8; ++k)
        {
            float depth = 3f * (1 + k / 4);
            GameObject wave = new GameObject("Poison_" + k);
            wave.transform.SetParent(mgr.Trans_NodeWorld, false);
            bool vertical = k % 2 == 0;
            float side = (k % 4) < 2 ? -1f : 1f;
            wave.transform.position = vertical ? new Vector3(side * (WORLD - depth / 2f), 0f, 0f) : new Vector3(0f, side * (WORLD - depth / 2f), 0f);
            wave.AddComponent<BoxCollider2D>().size = vertical ? new Vector2(depth, 2f * WORLD) : new Vector2(2f * WORLD, depth);
            wave.AddComponent<Ctr_WaveBR>();
            wave.SetActive(false);
            waves.Add(wave);
        }
        set(mgr, "List_Poison", waves);
    }

    /// <summary>The heroes of CharacterTable, read from the table file as the project's prefab list is made from it.</summary>
    static List<CharacterTableData> JsonHeroes()
    {
        List<CharacterTableData> list = new List<CharacterTableData>();
        TextAsset text = Resources.Load<TextAsset>("JsonRes/JSONCharacterTable");
        foreach (System.Text.Json.JsonElement row in System.Text.Json.JsonDocument.Parse(text.text).RootElement.EnumerateArray())
            list.Add(new CharacterTableData { CharacterID_ = row.GetProperty("CharacterID").GetInt32(), PrefabID_ = row.GetProperty("PrefabID").GetString() });
        return list;
    }

    static object get(object owner, string field) { return find_field(owner.GetType(), field).GetValue(owner); }
    static void set(object owner, string field, object value) { find_field(owner.GetType(), field).SetValue(owner, value); }
    static FieldInfo find_field(Type type, string field)
    {
        for (Type t = type; t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, FIELDS | BindingFlags.DeclaredOnly);
            if (f != null)
                return f;
        }
        throw new MissingFieldException(type.Name, field);
    }

    /// <summary>
    /// A battle scene: camera, event system, the mode's manager wired, three maps (templates the
    /// manager instantiates), a spawn root per map with the spawn points each mode reads, pools.
    /// </summary>
    static T BuildInGame<T>(int spawn_count, Action<T> setup, bool team_result = true) where T : InGameMgr
    {
        GameObject cam = new GameObject("Main Camera");
        cam.AddComponent<Camera>().orthographicSize = 6.4f;
        cam.AddComponent<FollowCamera>();
        cam.transform.position = new Vector3(0f, 0f, -10f);
        Build<UnityEngine.EventSystems.EventSystem>("EventSystem");
        Build<UISoundList>("UISoundList");
        Build<IconSprList>("IconSprList");
        GameObject canvas = Canvas();
        T mgr = Build<T>(typeof(T).Name, canvas.transform);

        // map templates and spawn roots
        GameObject templates = new GameObject("MapTemplates");
        templates.SetActive(false);
        List<GameObject> maps = new List<GameObject>();
        List<Transform> spawns = new List<Transform>();
        for (int m = 0; m < 3; ++m)
        {
            maps.Add(Map(string.Format("map_{0}", m), m, templates.transform));
            Transform spawn = new GameObject("SpawnPoint_" + m).transform;
            spawn.SetParent(mgr.transform, false);
            for (int i = 0; i < spawn_count; ++i)
            {
                // team A (even) at the bottom, team B (odd) at the top
                Transform point = new GameObject("spawn_" + i).transform;
                point.SetParent(spawn, false);
                point.position = new Vector3(((i / 2) - 1) * 3f, i % 2 == 0 ? -7f : 7f, 0f) + new Vector3(0f, (i / 6) * 4f * (i % 2 == 0 ? 1f : -1f), 0f);
            }
            spawns.Add(spawn);
        }
        set(mgr, "List_MapRootObj", maps);
        set(mgr, "List_SpawnPoint", spawns);

        // the potion that a death drops, the animator of the result, the reward figures
        GameObject potion = Chest("potion", Ctr_Chest.ChestType.posion_only, templates.transform, Vector2.zero).gameObject;
        set(mgr, "prf_dropPosion", potion);
        Animator result = (Animator)get(mgr, "Ani_Result");
        result.gameObject.SetActive(false);
        if (team_result)
        {
            // the team result that the result animation shows: three figures a side
            Ctr_ResultTeam teams = Build<Ctr_ResultTeam>("ResultTeam", result.transform);
            foreach (string list in new[] { "List_AllienceChrRoot", "List_EnemyChrRoot", "List_AllienceNick", "List_EnemyNick",
                "List_AllienceFlag", "List_EnemyFlag", "List_AllienceJam", "List_EnemyJam" })
                Fill(teams, list, 3, teams.transform);
            Hide(teams, "Pan_TextWin", "Pan_TextLose", "Pan_TextDraw", "Obj_ptc_Win", "Trans_MVP");
        }
        Ctr_Reward reward = (Ctr_Reward)get(mgr, "CtrReward");
        reward.gameObject.SetActive(false);
        Hide(reward, "Obj_LvUpText", "Pan_NoMoreReward");
        Hide(mgr, "Obj_PanDisconnected", "Obj_PanRespawn", "Pan_Reload", "Pan_ComboNoti");
        Fill(reward, "Sprites_Chest", 4, reward.transform);
        Transform figures = (Transform)get(reward, "Pool_Chr");
        foreach (CharacterTableData hero in JsonHeroes())
            new GameObject("UI_" + hero.PrefabID_).transform.SetParent(figures, false);
        if (setup != null)
            setup(mgr);
        return mgr;
    }

    /// <summary>A map: boundary and inner walls (BoxCollider2D named Wall…), grass, a neutral chest.</summary>
    static GameObject Map(string name, int index, Transform parent)
    {
        GameObject map = new GameObject(name);
        map.transform.SetParent(parent, false);
        Wall("Wall_Bottom", new Vector2(0f, -WORLD - 0.5f), new Vector2(2f * WORLD + 2f, 1f), map.transform);
        Wall("Wall_Top", new Vector2(0f, WORLD + 0.5f), new Vector2(2f * WORLD + 2f, 1f), map.transform);
        Wall("Wall_Left", new Vector2(-WORLD - 0.5f, 0f), new Vector2(1f, 2f * WORLD), map.transform);
        Wall("Wall_Right", new Vector2(WORLD + 0.5f, 0f), new Vector2(1f, 2f * WORLD), map.transform);
        Wall("Wall_Block", new Vector2(-5f + index * 2f, 3f), new Vector2(2f, 1f), map.transform);
        GameObject grass = new GameObject("Grass");
        grass.transform.SetParent(map.transform, false);
        grass.transform.position = new Vector3(5f - index * 2f, -3f, 0f);
        grass.AddComponent<SpriteRenderer>();
        grass.AddComponent<BoxCollider2D>().size = new Vector2(3f, 2f);
        Engine.Wire(grass.AddComponent<Ctr_Grass>());
        Chest("chest", Ctr_Chest.ChestType.neutral, map.transform, new Vector2(-6f, 0f));
        return map;
    }

    static void Wall(string name, Vector2 pos, Vector2 size, Transform parent)
    {
        GameObject wall = new GameObject(name);
        wall.transform.SetParent(parent, false);
        wall.transform.position = pos;
        wall.AddComponent<BoxCollider2D>().size = size;
        wall.AddComponent<SpriteRenderer>();
        Engine.Wire(wall.AddComponent<Ctr_Wall>());
    }

    /// <summary>A chest (neutral, potion, gem or tower): collider, animator, its texts' pools.</summary>
    static Ctr_Chest Chest(string name, Ctr_Chest.ChestType type, Transform parent, Vector2 pos)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.position = pos;
        go.AddComponent<BoxCollider2D>().size = new Vector2(1f, 1f);
        go.AddComponent<Animator>();
        Ctr_Chest chest = go.AddComponent<Ctr_Chest>();
        chest.NowChestType = type;
        Engine.Wire(chest);
        foreach (string pool in new[] { "Trans_PoolDamageText", "Trans_PoolCureText" })
            for (int i = 0; i < 3; ++i)
            {
                Custom_TextMesh text = new GameObject("text_" + i).AddComponent<Custom_TextMesh>();
                text.transform.SetParent((Transform)get(chest, pool), false);
                set(text, "auto_hide_", true);
            }
        return chest;
    }

    /// <summary>A hero's character: body collider on layer Player, renderers, animator, bullet templates.</summary>
    static Ctr_Chr Character(CharacterTableData hero)
    {
        Ctr_Chr chr = Build<Ctr_Chr>(hero.PrefabID_);
        chr.ChrID = hero.PrefabID_;
        Arm(chr);
        return chr;
    }

    /// <summary>A fighter's parts (a hero's or a map turret's): the body, the bullet templates, the pool that spent bullets wait in out of play.</summary>
    static void Arm(Ctr_Chr chr)
    {
        chr.Collider_Body = Body(chr);
        foreach (string field in new[] { "Prf_Bullet", "Prf_SkillBullet" })
            Bullet((Ctr_Bullet)get(chr, field));
        ((Transform)get(chr, "Trans_BulletPool")).gameObject.SetActive(false);
    }

    /// <summary>The body: a direct child with its collider, on layer Player.</summary>
    static Collider2D Body(Ctr_Chr chr)
    {
        GameObject body = new GameObject("Body");
        body.transform.SetParent(chr.transform, false);
        body.layer = LayerMask.NameToLayer("Player");
        BoxCollider2D collider = body.AddComponent<BoxCollider2D>();
        collider.size = new Vector2(0.8f, 0.8f);
        return collider;
    }

    /// <summary>A bullet template's parts: the flying part with its collider, the hit effect with its area.</summary>
    static void Bullet(Ctr_Bullet bullet)
    {
        GameObject fly = (GameObject)get(bullet, "Obj_Bullet");
        BoxCollider2D fly_collider = fly.AddComponent<BoxCollider2D>();
        fly_collider.size = new Vector2(0.4f, 0.4f);
        set(bullet, "Collider_Bullet", fly_collider);
        GameObject hit = (GameObject)get(bullet, "Obj_EffHit");
        hit.SetActive(false);
        CircleCollider2D area = hit.AddComponent<CircleCollider2D>();
        area.radius = 1.5f;
        set(bullet, "Collider_AreaBoom", area);
        ((GameObject)get(bullet, "Obj_TriggerBullet")).SetActive(false);
        bullet.gameObject.SetActive(false);     // a template: fire() instantiates it
    }
}

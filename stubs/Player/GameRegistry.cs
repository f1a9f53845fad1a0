// The Player's registry: a builder for each scene that the game loads and for each prefab path
// that it loads with Resources.Load (the stand-in for the project's scene and prefab files).
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

public static partial class GameRegistry
{
    public static void RegisterAll()
    {
        // set by the game's code before use, or optional (tested for null): the scenes leave them unassigned
        Engine.LeaveUnassigned("Ctr_Chr.OwnerChr", "InGameMgr.Chr_Player", "InGameMgr.Chr_MVP",
            "Ctr_Bullet.Obj_Bullet_E", "Ctr_Bullet.Obj_EffHit_E", "Ctr_Bullet.Obj_TriggerBullet_E", "Ctr_Bullet.Render_Bullet_E",
            "Ctr_Bullet.snd_shot", "Ctr_Bullet.snd_area_boom", "Ctr_Bullet.snd_fly", "Ctr_Bullet.Owner_Chr", "Ctr_Bullet.Trans_BulletPool",
            // set by the scene's builder: the towers stand in the world
            "InGameMgr_TDB.TowerAlliance", "InGameMgr_TDB.TowerEnemy");
        RegisterInGame();
        Engine.RegisterScene("IntroScene", BuildIntroScene);
        Engine.RegisterPrefab("prefab/out_ui/system_msg", () => Build<SystemMsg>("system_msg").gameObject);
        Engine.RegisterPrefab("TableDataMgr", () => Build<TableDataMgr>("TableDataMgr").gameObject);

        Engine.RegisterScene("QuitScene", () => Build<QuitMgr>("QuitMgr"));
        Engine.RegisterScene("OutGameTemp", BuildOutGameScene);
        Panel<UIProfile>("prefab/out_ui/ui_profile", ui =>
        {
            Tabs(ui, "tab_profile_", "tab_post_");
            // the post detail's items, each with its marks, icon and count inside the grade frame that clear() hides
            PostDetail detail = Find<PostDetail>(ui);
            Fill(detail, "post_items_", 4, detail.transform);
            foreach (PostDetail.PostItem item in (IList)get(detail, "post_items_"))
                foreach (Component part in new Component[] { item.mask_color_, item.mask2_color_, item.item_icon_, item.txt_count_ })
                    part.transform.SetParent(item.grade_frame_.transform, false);
        });
        Panel<UILeague>("prefab/out_ui/ui_league", ui =>
        {
            Tabs(ui, "tab_my_league_", "tab_total_league_");
            Give<DefaultLeagueGradeCard, UnityEngine.UI.Image>(ui, "conqured_");
        });
        Panel<UISetting>("prefab/out_ui/ui_setting", ui =>
        {
            PopupLanguage language = Find<PopupLanguage>(ui);
            Fill(language, "lang_items_", 6, ui.transform);
            Fill(language, "select_bar_spr_", 2, ui.transform);
            // the check mark's colours, unselected and selected
            set(language, "check_bg_color_", new System.Collections.Generic.List<Color> { Color.white, Color.green });
            // the credits' coupon: a code that the server's config holds
            ((UnityEngine.UI.Text)get(Find<PopupCredit>(ui), "txt_coupon_")).text = "WELCOME";
        });
        Panel<UICharacter>("prefab/out_ui/ui_character", ui => Hide(get(ui, "default_hero_item_"), "max_level_"));
        Panel<UIShop>("prefab/out_ui/ui_shop", ui =>
        {
            Fill(Find<ShopTodayGroup>(ui), "shop_datas_", 4, ui.transform);
            Fill(Find<ShopGoldGroup>(ui), "item_list_", 4, ui.transform);
            Fill(Find<ShopJewelGroup>(ui), "item_list_", 3, ui.transform);
            Fill(Find<ShopChestGroup>(ui), "chest_list_", 3, ui.transform);
        });
        Panel<UISocial>("prefab/out_ui/ui_social", ui =>
        {
            ClanDetail info = Find<ClanDetail>(ui);
            Fill(info, "auth_group_list_", 2, info.transform);
            Fill(info, "auth_tgl_list_", 2, info.transform);
        });
        Panel<UIRanking>("prefab/out_ui/ui_ranking", ui => Tabs(ui, "tab_week_", "tab_total_"));
        Panel<UIBattleModes>("prefab/out_ui/ui_battle_modes", ui =>
        {
            Fill(ui, "battle_mode_info_", 3, ui.transform);
            BattleModeChestGroup chests = Find<BattleModeChestGroup>(ui);
            Fill(chests, "chest_uis_", 4, chests.transform);
        });
        Panel<PopupChestCostOpen>("prefab/out_ui/popup/pop_chest_cost_open", ui => Fill(ui, "cards_items_", 4, ui.transform), true);
        Panel<PopupChestOpenResult>("prefab/out_ui/popup/pop_chest_open_result", ui =>
        {
            Fill(ui, "reward_list_", 4, ui.transform);
            Give<PopupChestOpenResult, UnityEngine.UI.Button>(ui, "btn_ad_view_");
        }, true);
        Panel<PopupChestOpenSequence>("prefab/out_ui/popup/pop_chest_open_sequence", ui =>
        {
            // the chest's and the card's animators carry ChestAniEvent, which passes their clips' events on
            foreach (Animator animator in ui.GetComponentsInChildren<Animator>(true))
                Engine.Wire(animator.gameObject.AddComponent<ChestAniEvent>());
        }, true);
        Engine.RegisterClip("start", 0.5f, "on_chest_start_complete");
        Engine.RegisterClip("chest_touch", 0.5f, "on_chest_open_touch_complete");
        Engine.RegisterClip("open_touch", 0.3f, "on_chest_open_touch_complete");
        Engine.RegisterClip("run", 0.3f, "on_card_ani_complete");
        Panel<PopupReview>("prefab/out_ui/popup/popup_review");
        Panel<PopupNewsMoreGame>("prefab/out_ui/popup/pop_news_more", ui => Tabs(ui, "tab_news_", "tab_more_game_"));
        Panel<PopupQuestAchieve>("prefab/out_ui/popup/pop_quest_achieve", ui => Tabs(ui, "tab_quest_", "tab_achieve_"));
        Panel<PopupModeBattleRoyale>("prefab/out_ui/popup/pop_mode_battle_royale");
        Panel<PopupModeSmashGrap>("prefab/out_ui/popup/pop_mode_smash_grap");
        Panel<PopupModeDefence>("prefab/out_ui/popup/pop_mode_team_defense");
        Panel<PopupBattleModeHeroSelect>("prefab/out_ui/popup/pop_battle_hero_select");
        Panel<PopupHeroDetail>("prefab/out_ui/popup/pop_hero_detail");
        Panel<PopupHeroUpgrade>("prefab/out_ui/popup/pop_hero_upgrade", ui =>
        {
            Fill(ui, "level_contetns_", 3, ui.transform);
            // each stat's level marks: one a level of CharacterUpgradeTable (levels 1 to 10)
            foreach (PopupHeroUpgrade.UpgradeContents contents in (IList)get(ui, "level_contetns_"))
            {
                Fill(contents, "level_list_", 10, ui.transform);
                Fill(contents, "level_effect_list_", 10, ui.transform);
            }
        });
        Panel<ChestUITutorial>("prefab/out_ui/chest_tutorial", ui => Fill(ui, "pop_cards_items_", 4, ui.transform));
        foreach (string package in new[] { "package_starter", "package_hero" })
            Engine.RegisterPrefab("prefab/out_ui/package/" + package, () =>
            {
                // a package offer: its buy button calls ShopPackageGroup.on_btn_package_click, which passes it to UIShop
                ShopPackageGroup offer = Build<ShopPackageGroup>(package);
                new GameObject("btn_buy", typeof(UnityEngine.UI.Button)).transform.SetParent(offer.transform, false);
                return offer.gameObject;
            });
    }

    /// <summary>
    /// A UI prefab whose root, with the component, starts hidden until the game opens it; one whose
    /// Awake hides it is saved active (Awake runs at Instantiate and hides it).
    /// </summary>
    static void Panel<T>(string path, Action<T> setup = null, bool saved_active = false) where T : Component
    {
        Engine.RegisterPrefab(path, () =>
        {
            T ui = Build<T>(System.IO.Path.GetFileName(path));
            if (setup != null)
                setup(ui);
            ui.gameObject.SetActive(saved_active);
            return ui.gameObject;
        });
    }

    /// <summary>Objects that the game's code only ever switches on: saved inactive.</summary>
    static void Hide(object owner, params string[] fields)
    {
        foreach (string field in fields)
        {
            object value = get(owner, field);
            (value as GameObject ?? ((Component)value).gameObject).SetActive(false);
        }
    }

    /// <summary>The component of that type under the object (the one wiring made for a field).</summary>
    static T Find<T>(Component root) where T : Component
    {
        return root.GetComponentInChildren<T>(true);
    }

    /// <summary>
    /// Fills a serialized list or array field with count entries, as a scene's inspector would: a child
    /// object each (named field[i]) for components and GameObjects, a blank asset for art, a new
    /// instance with its objects wired for a [Serializable] class.
    /// </summary>
    public static void Fill(object owner, string field, int count, Transform parent)
    {
        FieldInfo f = find_field(owner.GetType(), field);
        Type item = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.GetGenericArguments()[0];
        IList list = f.FieldType.IsArray ? (IList)Array.CreateInstance(item, count) : (IList)Activator.CreateInstance(f.FieldType);
        for (int i = 0; i < count; ++i)
        {
            object value = entry(item, string.Format("{0}[{1}]", field, i), parent);
            if (f.FieldType.IsArray) list[i] = value; else list.Add(value);
        }
        f.SetValue(owner, list);
    }

    static object entry(Type item, string name, Transform parent)
    {
        if (item == typeof(GameObject) || typeof(Component).IsAssignableFrom(item))
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            if (item == typeof(GameObject))
                return go;
            Component c = go.AddComponent(item);
            Engine.Wire(c);
            return c;
        }
        if (typeof(UnityEngine.Object).IsAssignableFrom(item))
        {
            UnityEngine.Object asset = (UnityEngine.Object)Activator.CreateInstance(item);
            asset.name = name;
            return asset;
        }
        object obj = Activator.CreateInstance(item, true);
        GameObject holder = new GameObject(name);
        holder.transform.SetParent(parent, false);
        foreach (FieldInfo f in item.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), true);
            if (serialized && typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType) && f.GetValue(obj) == null)
                f.SetValue(obj, entry(f.FieldType, f.Name, holder.transform));
        }
        return obj;
    }

    /// <summary>The component that the code takes from the object in each T's field (a wired child is a plain object).</summary>
    static void Give<T, C>(Component root, string field) where T : Component where C : Component
    {
        FieldInfo f = find_field(typeof(T), field);
        foreach (T owner in root.GetComponentsInChildren<T>(true))
        {
            GameObject go = (GameObject)f.GetValue(owner);
            if (go.GetComponent<C>() == null)
                go.AddComponent<C>();
        }
    }

    /// <summary>Tab buttons: each tab a pair of objects, [0] shown when on, [1] when off.</summary>
    static void Tabs(Component ui, params string[] fields)
    {
        foreach (string field in fields)
            Fill(ui, field, 2, ui.transform);
    }

    static void BuildOutGameScene()
    {
        GameObject canvas = Canvas();
        Build<UnityEngine.EventSystems.EventSystem>("EventSystem");
        Build<UISoundList>("UISoundList");
        Build<IconSprList>("IconSprList");
        OutGameMgr_Temp mgr = Build<OutGameMgr_Temp>("OutGameMgr_Temp", canvas.transform);
        mgr.Ctr_BattleMatch.gameObject.SetActive(false);
        foreach (string field in new[] { "List_modeSprite", "List_flagSprite", "List_iconSprite" })
            Fill(mgr.Ctr_BattleMatch, field, 3, mgr.Ctr_BattleMatch.transform);
        Give<DefaultLeagueGradeCard, UnityEngine.UI.Image>(mgr, "conqured_");
    }

    /// <summary>An object with the component, its serialized fields wired.</summary>
    public static T Build<T>(string name, Transform parent = null) where T : Component
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent, false);
        T component = go.AddComponent<T>();
        Engine.Wire(component);
        return component;
    }

    static GameObject Canvas()
    {
        GameObject canvas = new GameObject("Canvas");
        canvas.AddComponent<Canvas>();
        return canvas;
    }

    static void BuildIntroScene()
    {
        GameObject canvas = Canvas();
        LogoMgr logo = Build<LogoMgr>("LogoMgr", canvas.transform);
        logo.transform.Find("Pan_Intro").gameObject.SetActive(false);
        logo.transform.Find("Pan_AgreeGlobal").gameObject.SetActive(false);
        logo.transform.Find("Obj_ClearGsn").gameObject.SetActive(false);
    }
}

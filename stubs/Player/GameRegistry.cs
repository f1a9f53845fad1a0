// The Player's registry: a builder for each scene that the game loads and for each prefab path
// that it loads with Resources.Load (the stand-in for the project's scene and prefab files).
using UnityEngine;

public static class GameRegistry
{
    public static void RegisterAll()
    {
        Engine.RegisterScene("IntroScene", BuildIntroScene);
        Engine.RegisterPrefab("prefab/out_ui/system_msg", () => Build<SystemMsg>("system_msg").gameObject);
        Engine.RegisterPrefab("TableDataMgr", () => Build<TableDataMgr>("TableDataMgr").gameObject);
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

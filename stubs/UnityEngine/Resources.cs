// Stand-in for UnityEngine.Resources: text assets from the Resources folder beside the program
// (.json, .txt, .bytes), prefabs from the registry (Engine.RegisterPrefab), and a blank placeholder
// named after its path for art that is missing (Sprite, AudioClip, Texture2D, Material).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] TEXT_EXTENSIONS = { ".json", ".txt", ".bytes" };

        public static Object Load(string path)
        {
            foreach (string ext in TEXT_EXTENSIONS)
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                if (File.Exists(file))
                    return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }
            return Engine.Prefab(path);
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type type)
        {
            Object found = Load(path);
            if (type.IsInstanceOfType(found))
                return found;
            if (found is GameObject && typeof(Component).IsAssignableFrom(type))
                return ((GameObject)found).GetComponent(type);
            if (typeof(Sprite) == type || typeof(AudioClip) == type || typeof(Texture2D) == type || typeof(Material) == type)
            {
                Object placeholder = (Object)Activator.CreateInstance(type);
                placeholder.name = path;
                return placeholder;
            }
            return null;
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
    }
}

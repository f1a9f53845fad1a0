// Stand-in for UnityEngine.Resources: text assets from the Resources folder beside the program
// (.json, .txt, .bytes).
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
            return null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }
    }
}

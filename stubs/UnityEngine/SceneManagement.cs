// Stand-in for UnityEngine.SceneManagement: LoadScene swaps to a scene registered with
// Engine.RegisterScene at the end of the frame.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.LoadScene(sceneName); }
        public static Scene GetActiveScene() { return new Scene { name = Engine.ActiveScene }; }
    }
}

// `using UnityEngine.Networking;` names this namespace; nothing in it is used.
namespace UnityEngine.Networking { internal static class NamespaceMarker { } }

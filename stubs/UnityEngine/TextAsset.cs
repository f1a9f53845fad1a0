// Stand-in for UnityEngine.TextAsset: a text file found by Resources.Load.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; private set; }
    }
}

// Stand-in for UnityEngine.UI.Text: holds its text.
namespace UnityEngine.UI
{
    public class Text : Object
    {
        public string text { get; set; }
    }
}

// Stand-ins for UnityEngine's small utilities: JsonUtility (public fields, System.Text.Json),
// GUIUtility's clipboard, RectTransformUtility, Color32.
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        // as Unity's: public fields only, no properties (Vector3.normalized would recurse)
        static readonly JsonSerializerOptions options_ = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new System.Text.Json.Serialization.Metadata.DefaultJsonTypeInfoResolver
            {
                Modifiers = { ti => { for (int i = ti.Properties.Count - 1; i >= 0; --i) if (!(ti.Properties[i].AttributeProvider is System.Reflection.FieldInfo)) ti.Properties.RemoveAt(i); } }
            },
        };
        /// <summary>
        /// Private fields marked SerializeField are left out here, unlike Unity's JsonUtility,
        /// which writes them.
        /// </summary>
        public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), options_); }
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options_); }
    }

    /// <summary>
    /// The copy buffer here is only an in-memory string starting empty, unlike Unity, which reads
    /// and writes the system clipboard.
    /// </summary>
    public static class GUIUtility
    {
        /// <summary>The clipboard (the player's own).</summary>
        public static string systemCopyBuffer { get; set; } = string.Empty;
    }

    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            Vector3 local = rect.InverseTransformPoint(screenPoint);
            return rect.rect.Contains(local);
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
        }
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
    }
}

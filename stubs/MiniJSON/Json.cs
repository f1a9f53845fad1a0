// Stand-in for the MiniJSON plugin: hands its work to System.Text.Json and answers
// with the same shapes MiniJSON gives (Dictionary<string, object>, List<object>, string,
// long, double, bool, null).
using System.Collections.Generic;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null)
                return null;
            try
            {
                // Nesting over 64 levels gives null here; MiniJSON sets no depth limit.
                using (JsonDocument doc = JsonDocument.Parse(json))
                    return convert(doc.RootElement);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> dic = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject())
                        dic[p.Name] = convert(p.Value);
                    return dic;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray())
                        list.Add(convert(item));
                    return list;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    long l;
                    if (e.TryGetInt64(out l))
                        return l;
                    return e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}

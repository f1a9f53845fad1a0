// Stand-in for the JSONObject plugin, written from the game's calls: a JSON tree with
// str / n / f / i / b / list / keys, GetField, AddField, indexers, ToDictionary and ToString.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

public class JSONObject
{
    /// <summary>
    /// This lacks the BAKED kind of the JSONObject library, which holds text already in JSON form
    /// and writes it out unchanged.
    /// </summary>
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    public Type type = Type.NULL;
    public List<JSONObject> list;
    public List<string> keys;
    public string str;
    public double n;
    public bool b;

    public float f { get { return (float)n; } }
    public bool IsArray { get { return type == Type.ARRAY; } }
    public int Count { get { return list == null ? 0 : list.Count; } }

    public JSONObject() { }

    public static JSONObject Create(string val)
    {
        if (string.IsNullOrEmpty(val))
            return new JSONObject();
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(val))
                return from_element(doc.RootElement);
        }
        catch (JsonException)
        {
            return CreateStringObject(val);
        }
    }
    public static JSONObject CreateStringObject(string val) { return new JSONObject { type = Type.STRING, str = val }; }

    static JSONObject from_element(JsonElement e)
    {
        JSONObject obj = new JSONObject();
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                obj.type = Type.OBJECT;
                obj.list = new List<JSONObject>();
                obj.keys = new List<string>();
                foreach (JsonProperty p in e.EnumerateObject())
                {
                    obj.keys.Add(p.Name);
                    obj.list.Add(from_element(p.Value));
                }
                break;
            case JsonValueKind.Array:
                obj.type = Type.ARRAY;
                obj.list = new List<JSONObject>();
                foreach (JsonElement item in e.EnumerateArray())
                    obj.list.Add(from_element(item));
                break;
            case JsonValueKind.String:
                obj.type = Type.STRING;
                obj.str = e.GetString();
                break;
            case JsonValueKind.Number:
                obj.type = Type.NUMBER;
                obj.n = e.GetDouble();
                obj.str = e.GetRawText();
                break;
            case JsonValueKind.True:
            case JsonValueKind.False:
                obj.type = Type.BOOL;
                obj.b = e.ValueKind == JsonValueKind.True;
                break;
        }
        return obj;
    }

    public JSONObject this[string key] { get { return GetField(key); } }
    public JSONObject this[int index] { get { return list[index]; } }

    public bool HasField(string name) { return keys != null && keys.Contains(name); }

    public JSONObject GetField(string name)
    {
        if (keys == null)
            return null;
        int idx = keys.IndexOf(name);
        return idx < 0 ? null : list[idx];
    }

    public void AddField(string name, JSONObject obj)
    {
        if (type != Type.OBJECT)
        {
            type = Type.OBJECT;
            list = new List<JSONObject>();
            keys = new List<string>();
        }
        keys.Add(name);
        list.Add(obj ?? new JSONObject());
    }
    public void AddField(string name, string val) { AddField(name, CreateStringObject(val)); }
    public void AddField(string name, bool val) { AddField(name, new JSONObject { type = Type.BOOL, b = val }); }
    public void AddField(string name, int val) { AddField(name, number(val)); }
    public void AddField(string name, long val) { AddField(name, number(val)); }
    public void AddField(string name, float val) { AddField(name, number(val)); }
    public void AddField(string name, double val) { AddField(name, number(val)); }

    public void Add(string val) { Add(CreateStringObject(val)); }

    public void Add(JSONObject obj)
    {
        if (type != Type.ARRAY)
        {
            type = Type.ARRAY;
            list = new List<JSONObject>();
        }
        list.Add(obj);
    }

    static JSONObject number(double v)
    {
        return new JSONObject { type = Type.NUMBER, n = v, str = v.ToString(CultureInfo.InvariantCulture) };
    }

    /// <summary>The fields whose values are strings, numbers or bools, as strings.</summary>
    public Dictionary<string, string> ToDictionary()
    {
        if (type != Type.OBJECT)
            return null;
        Dictionary<string, string> result = new Dictionary<string, string>();
        for (int idx = 0; idx < list.Count; ++idx)
        {
            JSONObject val = list[idx];
            switch (val.type)
            {
                case Type.STRING: result[keys[idx]] = val.str; break;
                case Type.NUMBER: result[keys[idx]] = val.n.ToString(CultureInfo.InvariantCulture); break;
                case Type.BOOL: result[keys[idx]] = val.b ? "true" : "false"; break;
            }
        }
        return result;
    }

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        write(sb);
        return sb.ToString();
    }

    void write(StringBuilder sb)
    {
        switch (type)
        {
            case Type.STRING: sb.Append(JsonSerializer.Serialize(str)); break;
            case Type.NUMBER: sb.Append(n.ToString(CultureInfo.InvariantCulture)); break;
            case Type.BOOL: sb.Append(b ? "true" : "false"); break;
            case Type.NULL: sb.Append("null"); break;
            case Type.ARRAY:
                sb.Append('[');
                for (int idx = 0; idx < list.Count; ++idx)
                {
                    if (idx > 0) sb.Append(',');
                    list[idx].write(sb);
                }
                sb.Append(']');
                break;
            case Type.OBJECT:
                sb.Append('{');
                for (int idx = 0; idx < list.Count; ++idx)
                {
                    if (idx > 0) sb.Append(',');
                    sb.Append(JsonSerializer.Serialize(keys[idx])).Append(':');
                    list[idx].write(sb);
                }
                sb.Append('}');
                break;
        }
    }
}

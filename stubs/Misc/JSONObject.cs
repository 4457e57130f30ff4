// Working replacement for the JSONObject library (JSONObject): a JSON tree; parsing is handed to System.Text.Json, printing is compact JSON.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;

/// <summary>A JSON value; an object keeps its keys and values side by side, in order.</summary>
public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    public Type type;
    public List<string> keys;
    public string str;
    public float n;
    readonly List<JSONObject> list = new List<JSONObject>();
    bool b;

    public JSONObject() { }

    public JSONObject(Type type)
    {
        this.type = type;
        if (type == Type.OBJECT) keys = new List<string>();
    }

    /// <summary>Parses JSON text (comments and trailing commas allowed unless strict); text that is not JSON gives a null value.</summary>
    public JSONObject(string text, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
    {
        // maxDepth and storeExcessLevels are ignored here, while the JSONObject library uses them
        // to limit how deep parsing goes.
        if (string.IsNullOrWhiteSpace(text)) return;
        var options = new JsonDocumentOptions { AllowTrailingCommas = !strict, CommentHandling = strict ? JsonCommentHandling.Disallow : JsonCommentHandling.Skip };
        try
        {
            using (JsonDocument document = JsonDocument.Parse(text, options)) Load(document.RootElement);
        }
        catch (JsonException) { }
    }

    void Load(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                type = Type.OBJECT;
                keys = new List<string>();
                foreach (JsonProperty p in e.EnumerateObject()) { keys.Add(p.Name); list.Add(From(p.Value)); }
                break;
            case JsonValueKind.Array:
                type = Type.ARRAY;
                foreach (JsonElement item in e.EnumerateArray()) list.Add(From(item));
                break;
            case JsonValueKind.String: type = Type.STRING; str = e.GetString(); break;
            case JsonValueKind.Number: type = Type.NUMBER; n = (float)e.GetDouble(); break;
            case JsonValueKind.True:
            case JsonValueKind.False: type = Type.BOOL; b = e.GetBoolean(); break;
        }
    }

    static JSONObject From(JsonElement e)
    {
        JSONObject j = new JSONObject();
        j.Load(e);
        return j;
    }

    public int Count { get { return list.Count; } }

    public JSONObject this[int index] { get { return list[index]; } }

    /// <summary>The first field with this name, or null.</summary>
    public JSONObject this[string name]
    {
        get
        {
            int i = keys == null ? -1 : keys.IndexOf(name);
            return i < 0 ? null : list[i];
        }
    }

    public bool HasField(string name) { return this[name] != null; }

    /// <summary>Adds a field; a null value becomes an object first.</summary>
    public void AddField(string name, JSONObject value)
    {
        if (keys == null) { type = Type.OBJECT; keys = new List<string>(); }
        keys.Add(name);
        list.Add(value);
    }

    public void AddField(string name, string value) { AddField(name, new JSONObject { type = Type.STRING, str = value }); }

    /// <summary>
    /// SetField always appends here, so a name already present is added a second time, while the
    /// JSONObject library's SetField first removes the existing field.
    /// </summary>
    public void SetField(string name, int value) { AddField(name, new JSONObject { type = Type.NUMBER, n = value }); }

    public void Add(JSONObject value) { list.Add(value); }

    public void Add(string value) { Add(new JSONObject { type = Type.STRING, str = value }); }

    /// <summary>Compact JSON text.</summary>
    public override string ToString()
    {
        switch (type)
        {
            case Type.OBJECT: return "{" + string.Join(",", keys.Select((k, i) => Quote(k) + ":" + list[i])) + "}";
            case Type.ARRAY: return "[" + string.Join(",", list) + "]";
            case Type.STRING: return Quote(str);
            case Type.NUMBER: return n.ToString(CultureInfo.InvariantCulture);
            case Type.BOOL: return b ? "true" : "false";
            default: return "null";
        }
    }

    static string Quote(string s)
    {
        return s == null ? "null" : "\"" + JsonEncodedText.Encode(s, JavaScriptEncoder.UnsafeRelaxedJsonEscaping) + "\"";
    }
}

// Working replacement for the JSONObject library (JSONObject): a JSON tree; parsing is handed to System.Text.Json, printing is compact JSON.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

/// <summary>A JSON value: an object (keys and list side by side, in order), an array, a string,
/// a number, a bool or null.</summary>
public class JSONObject
{
    public enum Type
    {
        NULL,
        STRING,
        NUMBER,
        OBJECT,
        ARRAY,
        BOOL
    }

    public Type type = Type.NULL;
    /// <summary>Field names of an object, in the same order as its values.</summary>
    public List<string> keys;
    /// <summary>The string value (null when not a string).</summary>
    public string str;
    /// <summary>The number value (0 when not a number).</summary>
    public float n;

    private List<JSONObject> list;
    private long integer;
    private bool isInteger;
    private bool b;

    /// <summary>A null value; it becomes an object at the first AddField.</summary>
    public JSONObject()
    {
    }

    public JSONObject(Type type)
    {
        this.type = type;
        if (type == Type.OBJECT)
        {
            keys = new List<string>();
            list = new List<JSONObject>();
        }
        else if (type == Type.ARRAY)
        {
            list = new List<JSONObject>();
        }
    }

    /// <summary>Parses JSON text. Text that is not JSON gives a null value. maxDepth (-2: no
    /// limit) and storeExcessLevels are not used; strict disallows comments and trailing commas.</summary>
    public JSONObject(string str, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
    {
        if (string.IsNullOrWhiteSpace(str))
        {
            return;
        }
        JsonDocumentOptions options = new JsonDocumentOptions();
        if (!strict)
        {
            options.AllowTrailingCommas = true;
            options.CommentHandling = JsonCommentHandling.Skip;
        }
        try
        {
            using (JsonDocument document = JsonDocument.Parse(str, options))
            {
                Load(document.RootElement);
            }
        }
        catch (JsonException)
        {
            type = Type.NULL;
            keys = null;
            list = null;
        }
    }

    private static JSONObject FromString(string value)
    {
        return new JSONObject { type = Type.STRING, str = value };
    }

    private static JSONObject FromInt(long value)
    {
        return new JSONObject { type = Type.NUMBER, n = value, integer = value, isInteger = true };
    }

    private void Load(JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                type = Type.OBJECT;
                keys = new List<string>();
                list = new List<JSONObject>();
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    JSONObject child = new JSONObject();
                    child.Load(property.Value);
                    keys.Add(property.Name);
                    list.Add(child);
                }
                break;
            case JsonValueKind.Array:
                type = Type.ARRAY;
                list = new List<JSONObject>();
                foreach (JsonElement item in element.EnumerateArray())
                {
                    JSONObject child = new JSONObject();
                    child.Load(item);
                    list.Add(child);
                }
                break;
            case JsonValueKind.String:
                type = Type.STRING;
                str = element.GetString();
                break;
            case JsonValueKind.Number:
                type = Type.NUMBER;
                long whole;
                if (element.TryGetInt64(out whole))
                {
                    integer = whole;
                    isInteger = true;
                    n = whole;
                }
                else
                {
                    n = (float)element.GetDouble();
                }
                break;
            case JsonValueKind.True:
            case JsonValueKind.False:
                type = Type.BOOL;
                b = element.GetBoolean();
                break;
            default:
                type = Type.NULL;
                break;
        }
    }

    /// <summary>The number of values in an object or array (0 otherwise).</summary>
    public int Count
    {
        get { return list != null ? list.Count : 0; }
    }

    /// <summary>The value at index in an array or object (in field order).</summary>
    public JSONObject this[int index]
    {
        get { return list != null && index >= 0 && index < list.Count ? list[index] : null; }
    }

    /// <summary>The first field with this name, or null.</summary>
    public JSONObject this[string name]
    {
        get
        {
            int index = IndexOf(name);
            return index >= 0 ? list[index] : null;
        }
    }

    public bool HasField(string name)
    {
        return IndexOf(name) >= 0;
    }

    private int IndexOf(string name)
    {
        if (type != Type.OBJECT || keys == null)
        {
            return -1;
        }
        return keys.IndexOf(name);
    }

    /// <summary>Adds a field. A value that is not an object becomes one first (array items keep
    /// their places under the keys "0", "1", ...).</summary>
    public void AddField(string name, JSONObject value)
    {
        if (type != Type.OBJECT)
        {
            List<JSONObject> old = type == Type.ARRAY ? list : null;
            type = Type.OBJECT;
            keys = new List<string>();
            list = new List<JSONObject>();
            if (old != null)
            {
                for (int i = 0; i < old.Count; i++)
                {
                    keys.Add(i.ToString(CultureInfo.InvariantCulture));
                    list.Add(old[i]);
                }
            }
            str = null;
            n = 0f;
        }
        keys.Add(name);
        list.Add(value ?? new JSONObject());
    }

    public void AddField(string name, string value)
    {
        AddField(name, FromString(value));
    }

    /// <summary>Replaces the field's value, or adds the field when missing.</summary>
    public void SetField(string name, int value)
    {
        int index = IndexOf(name);
        if (index >= 0)
        {
            list[index] = FromInt(value);
        }
        else
        {
            AddField(name, FromInt(value));
        }
    }

    /// <summary>Appends to an array (to an object, under the key of its index). Any other value
    /// becomes an empty array first.</summary>
    public void Add(JSONObject value)
    {
        if (type != Type.ARRAY && type != Type.OBJECT)
        {
            type = Type.ARRAY;
            list = new List<JSONObject>();
            str = null;
            n = 0f;
        }
        if (type == Type.OBJECT)
        {
            keys.Add(list.Count.ToString(CultureInfo.InvariantCulture));
        }
        list.Add(value ?? new JSONObject());
    }

    public void Add(string value)
    {
        Add(FromString(value));
    }

    /// <summary>Compact JSON text.</summary>
    public override string ToString()
    {
        StringBuilder builder = new StringBuilder();
        Print(builder);
        return builder.ToString();
    }

    private void Print(StringBuilder builder)
    {
        switch (type)
        {
            case Type.OBJECT:
                builder.Append('{');
                for (int i = 0; i < list.Count; i++)
                {
                    if (i > 0)
                    {
                        builder.Append(',');
                    }
                    PrintString(builder, keys[i]);
                    builder.Append(':');
                    list[i].Print(builder);
                }
                builder.Append('}');
                break;
            case Type.ARRAY:
                builder.Append('[');
                for (int i = 0; i < list.Count; i++)
                {
                    if (i > 0)
                    {
                        builder.Append(',');
                    }
                    list[i].Print(builder);
                }
                builder.Append(']');
                break;
            case Type.STRING:
                PrintString(builder, str);
                break;
            case Type.NUMBER:
                if (isInteger)
                {
                    builder.Append(integer.ToString(CultureInfo.InvariantCulture));
                }
                else if (float.IsNaN(n) || float.IsInfinity(n))
                {
                    builder.Append("null");
                }
                else
                {
                    builder.Append(n.ToString("R", CultureInfo.InvariantCulture));
                }
                break;
            case Type.BOOL:
                builder.Append(b ? "true" : "false");
                break;
            default:
                builder.Append("null");
                break;
        }
    }

    private static void PrintString(StringBuilder builder, string value)
    {
        if (value == null)
        {
            builder.Append("null");
            return;
        }
        builder.Append('"');
        foreach (char c in value)
        {
            switch (c)
            {
                case '"': builder.Append("\\\""); break;
                case '\\': builder.Append("\\\\"); break;
                case '\n': builder.Append("\\n"); break;
                case '\r': builder.Append("\\r"); break;
                case '\t': builder.Append("\\t"); break;
                case '\b': builder.Append("\\b"); break;
                case '\f': builder.Append("\\f"); break;
                default:
                    if (c < ' ')
                    {
                        builder.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        builder.Append(c);
                    }
                    break;
            }
        }
        builder.Append('"');
    }
}

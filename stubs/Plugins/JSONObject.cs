// Working replacement for the JSONObject script library, written from what the scripts call.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

public class JSONObject
{
    private enum Kind
    {
        NULL,
        STRING,
        NUMBER,
        BOOL,
        ARRAY,
        OBJECT
    }

    private Kind kind;
    private string raw;
    public List<JSONObject> list;
    public List<string> keys;
    public string str;
    public float n;
    public bool b;

    public JSONObject()
    {
    }

    public JSONObject(string text)
    {
        try
        {
            using (var doc = JsonDocument.Parse(text))
            {
                Read(doc.RootElement);
            }
        }
        catch (JsonException)
        {
        }
    }

    private JSONObject(JsonElement e)
    {
        Read(e);
    }

    private void Read(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                Become(Kind.OBJECT);
                foreach (var p in e.EnumerateObject())
                {
                    keys.Add(p.Name);
                    list.Add(new JSONObject(p.Value));
                }
                break;
            case JsonValueKind.Array:
                Become(Kind.ARRAY);
                foreach (var item in e.EnumerateArray())
                {
                    list.Add(new JSONObject(item));
                }
                break;
            case JsonValueKind.String:
                kind = Kind.STRING;
                str = e.GetRawText();
                str = str.Substring(1, str.Length - 2);
                break;
            case JsonValueKind.Number:
                kind = Kind.NUMBER;
                raw = e.GetRawText();
                n = (float)e.GetDouble();
                break;
            case JsonValueKind.True:
            case JsonValueKind.False:
                kind = Kind.BOOL;
                b = e.ValueKind == JsonValueKind.True;
                break;
        }
    }

    private void Become(Kind k)
    {
        kind = k;
        list = list ?? new List<JSONObject>();
        if (k == Kind.OBJECT)
        {
            keys = keys ?? new List<string>();
        }
    }

    public int Count
    {
        get { return list == null ? 0 : list.Count; }
    }

    public JSONObject this[int index]
    {
        get { return list[index]; }
    }

    public bool HasField(string name)
    {
        return keys != null && keys.Contains(name);
    }

    public JSONObject GetField(string name)
    {
        int i = keys == null ? -1 : keys.IndexOf(name);
        return i < 0 ? null : list[i];
    }

    public void AddField(string name, JSONObject obj)
    {
        Become(Kind.OBJECT);
        keys.Add(name);
        list.Add(obj);
    }

    public void AddField(string name, string val)
    {
        AddField(name, new JSONObject { kind = Kind.STRING, str = val });
    }

    public void AddField(string name, int val)
    {
        AddField(name, new JSONObject { kind = Kind.NUMBER, n = val, raw = val.ToString(CultureInfo.InvariantCulture) });
    }

    public void AddField(string name, bool val)
    {
        AddField(name, new JSONObject { kind = Kind.BOOL, b = val });
    }

    public void SetField(string name, JSONObject obj)
    {
        int i = keys == null ? -1 : keys.IndexOf(name);
        if (i < 0)
        {
            AddField(name, obj);
        }
        else
        {
            list[i] = obj;
        }
    }

    public JSONObject Copy()
    {
        return new JSONObject(ToString());
    }

    public override string ToString()
    {
        var sb = new StringBuilder();
        Write(sb);
        return sb.ToString();
    }

    private void Write(StringBuilder sb)
    {
        switch (kind)
        {
            case Kind.STRING:
                sb.Append('"').Append(str).Append('"');
                break;
            case Kind.NUMBER:
                sb.Append(raw != null && (float)double.Parse(raw, CultureInfo.InvariantCulture) == n ? raw : n.ToString(CultureInfo.InvariantCulture));
                break;
            case Kind.BOOL:
                sb.Append(b ? "true" : "false");
                break;
            case Kind.ARRAY:
            case Kind.OBJECT:
                sb.Append(kind == Kind.ARRAY ? '[' : '{');
                for (int i = 0; i < list.Count; i++)
                {
                    if (i > 0)
                    {
                        sb.Append(',');
                    }
                    if (kind == Kind.OBJECT)
                    {
                        sb.Append('"').Append(keys[i]).Append("\":");
                    }
                    if (list[i] == null)
                    {
                        sb.Append("null");
                    }
                    else
                    {
                        list[i].Write(sb);
                    }
                }
                sb.Append(kind == Kind.ARRAY ? ']' : '}');
                break;
            default:
                sb.Append("null");
                break;
        }
    }
}

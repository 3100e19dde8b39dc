// Stand-in for MiniJSON's MiniJsonExtensions (a small JSON parser for Unity): hands on to System.Text.Json and
// gives the ArrayList / Hashtable values the callers cast to (strings, doubles, bools, null, ArrayList, Hashtable).
using System.Collections;
using System.Text.Json;

public static class MiniJsonExtensions
{
    /// <summary>The JSON array in json, or null when json is not a JSON array.</summary>
    public static ArrayList arrayListFromJson(this string json)
    {
        return Parse(json) as ArrayList;
    }

    /// <summary>The JSON object in json, or null when json is not a JSON object.</summary>
    public static Hashtable hashtableFromJson(this string json)
    {
        return Parse(json) as Hashtable;
    }

    static object Parse(string json)
    {
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                return Convert(doc.RootElement);
            }
        }
        catch (JsonException)
        {
            return null;
        }
    }

    static object Convert(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                Hashtable table = new Hashtable();
                foreach (JsonProperty p in e.EnumerateObject()) table[p.Name] = Convert(p.Value);
                return table;
            case JsonValueKind.Array:
                ArrayList list = new ArrayList();
                foreach (JsonElement item in e.EnumerateArray()) list.Add(Convert(item));
                return list;
            case JsonValueKind.String: return e.GetString();
            case JsonValueKind.Number: return e.GetDouble();
            case JsonValueKind.True: return true;
            case JsonValueKind.False: return false;
            default: return null;
        }
    }
}

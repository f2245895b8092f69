// Stand-in for the JSON value tree that JSONObjectSerializer builds and reads: only the members it
// calls, with no parser and no printer.
using System.Collections.Generic;
using System.Globalization;

public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    public Type type;
    /// <summary>
    /// A string's text, or a number's text.</summary>
    public string str;
    public double n;
    public long ni;
    public bool b;
    /// <summary>
    /// An array's items, or an object's values in the order of keys.</summary>
    public List<JSONObject> list = new List<JSONObject>();
    public List<string> keys = new List<string>();

    public static JSONObject nullJO { get { return new JSONObject(); } }

    public static JSONObject CreateJSONObject() { return new JSONObject { type = Type.OBJECT }; }
    public static JSONObject CreateJSONArray() { return new JSONObject { type = Type.ARRAY }; }
    public static JSONObject CreateJSONString(string value) { return new JSONObject { type = Type.STRING, str = value }; }
    public static JSONObject CreateJSONBool(bool value) { return new JSONObject { type = Type.BOOL, b = value }; }

    public static JSONObject CreateJSONNumber(double value, string text = null)
    {
        return new JSONObject { type = Type.NUMBER, n = value, ni = (long)value, str = text ?? value.ToString(CultureInfo.InvariantCulture) };
    }

    public void Add(JSONObject value) { list.Add(value); }

    public void AddField(string name, JSONObject value)
    {
        keys.Add(name);
        list.Add(value);
    }

    /// <summary>
    /// Null when absent.</summary>
    public JSONObject GetField(string name)
    {
        int index = keys.IndexOf(name);
        return index < 0 ? null : list[index];
    }

    public JSONObject this[int index] { get { return list[index]; } }
}

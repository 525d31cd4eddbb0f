/*
 * Wraps the plain dictionaries and lists produced by MiniJSON so callers can read and write typed
 * values by key or index. JSONObject holds a string-keyed dictionary, JSONArray holds a list of
 * objects, and JSONType holds one untyped value and casts it to either wrapper, returning null
 * when the shape does not match. Nested wrappers are stored by their underlying root collection,
 * so Json.Serialize sees only plain dictionaries, lists and scalars. Classes deriving from
 * JSONSupport convert themselves through toJSON and fromJSON, which the generic read and set
 * helpers call for single objects and lists.
 */
using System;
using System.Collections.Generic;
using Facebook.MiniJSON;
using UnityEngine;

[Serializable]
public class JSONSupport
{
    /// <summary>
    /// The base version yields an empty object; subclasses override it to fill in their fields.
    /// </summary>
    public virtual JSONObject toJSON()
    {
        var obj = new JSONObject();
        return obj;
    }

    public virtual void fromJSON(JSONObject obj)
    {
    }
}

public class JSONType
{
    private readonly object _root;
    public JSONType(object obj)
    {
        _root = obj;
    }

    public JSONObject toObject()
    {
        return toObject(_root);
    }

    public JSONArray toArray()
    {
        return toArray(_root);
    }

    public static JSONObject toObject(object obj)
    {
        // Any other value, such as a list, string or number, gives null rather than an exception.
        if (obj is Dictionary<string, System.Object>) return new JSONObject((Dictionary<string, System.Object>)obj);
        else return null;
    }

    public static JSONArray toArray(object obj)
    {
        if (obj is List<object>) return new JSONArray(obj as List<object>);
        else return null;
    }

    public static JSONType createEmptyObject()
    {
        // Wraps the empty dictionary itself, not a JSONObject, so toObject() later succeeds on it.
        return new JSONType(new JSONObject().root);
    }
}

public class JSONObject
{
    private readonly IDictionary<string, object> _root;
    public JSONObject()
    {
        _root = new Dictionary<string, object>();
    }

    public JSONObject(IDictionary<string, object> obj)
    {
        _root = obj;
    }

    public JSONObject(string json)
    {
        try
        {
            // Valid JSON whose top level is not an object, such as "[1,2]", fails the cast and
            // leaves _root null, which the check below turns into an empty object; a parse
            // exception is logged instead of thrown.
            _root = Json.Deserialize(json) as Dictionary<string, object>;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        if (_root == null)
        {
            _root = new Dictionary<string, object>();
        }
    }

    public bool hasKey(string key)
    {
        return _root.ContainsKey(key);
    }

    public ICollection<string> Keys
    {
        get { return _root.Keys; }
    }

    public JSONType get(string key)
    {
        // Returns null only for an absent key; a key stored with a null value still yields a
        // JSONType.
        if (_root.ContainsKey(key)) return new JSONType(_root[key]);
        else return null;
    }

    public JSONObject getObject(string key)
    {
        object obj;
        if (_root.TryGetValue(key, out obj))
        {
            return JSONType.toObject(obj);
        }

        return null;
    }

    public void set(string key, JSONObject obj)
    {
        // Stores the child's dictionary reference, so later changes made through the child wrapper
        // also appear in this object.
        _root[key] = obj.root;
    }

    public string getString(string key)
    {
        if (hasKey(key))
        {
            // A value that is not a string, for example a number, comes back as null.
            return _root[key] as string;
        }

        return null;
    }

    public void set(string key, string val)
    {
        _root[key] = val;
    }

    public int getInt(string key)
    {
        try
        {
            if (hasKey(key))
            {
                // Convert rounds fractional values to the nearest even integer, so 2.5 gives 2; a
                // value too large for int, such as 3000000000, throws OverflowException and ends
                // as 0.
                return Convert.ToInt32(_root[key]);
            }
        }
        catch (Exception) {}

        // An absent key and a stored 0 both return 0.
        return 0;
    }

    public float getFloat (string key)
    {
        if (hasKey(key))
        {
            // Unlike getInt, a value Convert cannot handle raises its exception to the caller.
            return Convert.ToSingle(_root[key]);
        }

        return 0;
    }

    public void set(string key, int val)
    {
        _root[key] = val;
    }

    public long getLong(string key)
    {
        if (hasKey(key))
        {
            return Convert.ToInt64(_root[key]);
        }

        return 0L;
    }

    public void set(string key, long val)
    {
        _root[key] = val;
    }

    public bool getBool(string key)
    {
        if (hasKey(key))
        {
            return Convert.ToBoolean(_root[key]);
        }

        return false;
    }

    public void set(string key, bool val)
    {
        _root[key] = val;
    }

    public JSONArray getArray(string key)
    {
        object obj;
        if (_root.TryGetValue(key, out obj))
        {
            return JSONType.toArray(obj);
        }

        return null;
    }

    public void set(string key, JSONArray obj)
    {
        _root[key] = obj.root;
    }

    public void set (string key, float val)
    {
        _root [key] = val;
    }

    public void set<T>(string key, List<T> obj) where T: JSONSupport
    {
        // Each element is serialized through its own toJSON before the array is stored.
        set (key, JSONArray.toArray (obj));
    }

    public override string ToString()
    {
        return Json.Serialize(_root);
    }

    public static JSONObject createEmpty()
    {
        return new JSONObject();
    }

    public static JSONObject createFromString(string json)
    {
        return new JSONObject(json);
    }

    public IDictionary<string, object> root
    {
        get { return _root; }
    }

    public static T read<T>(JSONObject obj) where T: JSONSupport, new()
    {
        // Requires a parameterless constructor; fields absent from obj keep whatever values that
        // constructor sets.
        var new_obj = new T();
        new_obj.fromJSON(obj);
        return new_obj;
    }
}

public class JSONArray
{
    private readonly List<object> _root;

    public JSONArray()
    {
        _root = new List<object>();
    }

    public JSONArray(List<object> arr)
    {
        // A null list becomes an empty array, so Count and the read helpers work on it.
        _root = arr ?? new List<object>();
    }

    public JSONArray(string json)
    {
        try
        {
            _root = Json.Deserialize(json) as List<object>;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        if (_root == null)
        {
            _root = new List<object>();
        }
    }

    public List<object> root
    {
        get { return _root; }
    }

    public int Count
    {
        get { return _root.Count; }
    }

    public void Add(JSONObject obj)
    {
        _root.Add(obj.root);
    }

    public JSONObject getObject(int i)
    {
        // An index outside 0..Count-1 throws ArgumentOutOfRangeException; an element that is not
        // an object gives null.
        return JSONType.toObject(_root[i]);
    }

    public JSONArray getArray(int i)
    {
        return JSONType.toArray(_root[i]);
    }

    public int getInt(int i)
    {
        return Convert.ToInt32(_root[i]);
    }

    public long getLong(int i)
    {
        return Convert.ToInt64(_root[i]);
    }

    public float getFloat(int i)
    {
        return Convert.ToSingle(_root[i]);
    }

    public string getString(int i)
    {
        return _root[i] as string;
    }

    public override string ToString()
    {
        return Json.Serialize(_root);
    }

    public static JSONArray toArray<T>(List<T> list) where T: JSONSupport
    {
        var arr = new JSONArray();
        if (list != null)
        {
            foreach (var item in list) arr.Add(item.toJSON());
        }
        return arr;
    }

    public static JSONArray toArray(List<int> list)
    {
        // Each int is boxed into an object so the list matches the List<object> root; a null list
        // gives an empty array.
        return list == null ? new JSONArray() : new JSONArray(list.ConvertAll(x => (object)x));
    }

    public static JSONArray toArray(List<long> list)
    {
        return list == null ? new JSONArray() : new JSONArray(list.ConvertAll(x => (object)x));
    }

    public static JSONArray toArray(List<string> list)
    {
        return list == null ? new JSONArray() : new JSONArray(list.ConvertAll(x => (object)x));
    }

    public static List<T> read<T>(JSONArray arr) where T: JSONSupport, new()
    {
        var result = new List<T>();
        if (arr == null) return result;
        for (int i = 0; i < arr.Count; i++)
        {
            var obj = arr.getObject(i);
            // Elements that are not objects are skipped, so [{...}, 5, {...}] yields two items and
            // indexes no longer line up.
            if (obj != null) result.Add(JSONObject.read<T>(obj));
        }
        return result;
    }

    public static List<int> readInt(JSONArray arr)
    {
        var result = new List<int>();
        if (arr != null) for (int i = 0; i < arr.Count; i++) result.Add(arr.getInt(i));
        return result;
    }

    public static List<long> readLong(JSONArray arr)
    {
        var result = new List<long>();
        if (arr != null) for (int i = 0; i < arr.Count; i++) result.Add(arr.getLong(i));
        return result;
    }

    public static List<string> readString(JSONArray arr)
    {
        var result = new List<string>();
        // Non-string elements are added as null entries rather than skipped, keeping the result
        // the same length as the array.
        if (arr != null) for (int i = 0; i < arr.Count; i++) result.Add(arr.getString(i));
        return result;
    }
}

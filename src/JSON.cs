using System;
using System.Collections.Generic;
using Facebook.MiniJSON;
using UnityEngine;

[Serializable]
public class JSONSupport
{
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
        _root[key] = obj.root;
    }

    public string getString(string key)
    {
        if (hasKey(key))
        {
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
                return Convert.ToInt32(_root[key]);
            }
        }
        catch (Exception) {}

        return 0;
    }

    public float getFloat (string key)
    {
        if (hasKey(key))
        {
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
        var new_obj = new T();
        new_obj.fromJSON(obj);
        return new_obj;
    }
}

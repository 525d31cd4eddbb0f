/*
 * Thin layer over Unity PlayerPrefs that puts a shared prefix in front of every key and saves
 * preferences whenever the EachSecond pause signal fires. Longs are stored as decimal strings,
 * since PlayerPrefs has no long type, and bools as the ints 1 and 0.
 */
using UnityEngine;
using UnityEngine.Events;
 
public class KeyValue
{
    private static string _prefix = string.Empty;
    
    private static bool _init_done;
 
    public static void setPrefix(string val)
    {
        // With prefix "p1" the key "coins" becomes "p1.coins"; values written under an earlier
        // prefix are no longer found.
        _prefix = val + ".";
        init();
    }
    
    public static void init()
    {
        if (!_init_done)
        {
            _init_done = true;
            EachSecond.Instance.signalOnPause.AddListener(flush);
        }
    }
 
    public static void flush()
    {
        PlayerPrefs.Save();
    }
 
    public static int readInt(string key, int default_value = 0)
    {
        return PlayerPrefs.GetInt(_prefix + key, default_value);
    }
    
    public static long readLong(string key, long default_value = 0)
    {
        string res = PlayerPrefs.GetString(_prefix + key, string.Empty);
        long time;
        // A missing or unparsable entry returns default_value.
        if (long.TryParse(res, out time))
            return time;
 
        return default_value;
    }
    
    public static string readString(string key, string default_value = "")
    {
        return PlayerPrefs.GetString(_prefix + key, default_value);
    }
 
    public static bool readBool(string key)
    {
        // Any nonzero int counts as true.
        return readInt(key) != 0;
    }
 
    public static void writeBool(string key, bool value)
    {
        writeInt(key, value ? 1 : 0);
    }
    
    public static void writeInt(string key, int value)
    {
        PlayerPrefs.SetInt(_prefix + key, value);
    }
 
    public static void writeString(string key, string value)
    {
        PlayerPrefs.SetString(_prefix + key, value);
    }
    
    public static void writeLong(string key, long value)
    {
        PlayerPrefs.SetString(_prefix + key, value.ToString());
    }
}

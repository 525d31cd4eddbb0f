/*
 * Stores encrypted values either in PlayerPrefs through KeyValue or as files in a storage folder
 * that PersistantPath has proved writable. Each logical key is turned into two strings, both
 * mixing in the storage key from SecuredKeyValue.init or an override key. One is a hashed storage
 * name, cached in KeyCache, under which the text is kept; the other is a data key that Crypto uses
 * to encode and decode it. Objects and lists go through JSON first. File operations fall back to
 * PlayerPrefs when no writable folder was found.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
 
/// <summary>
/// Probes candidate folders in order on the first read of persistantFolder and keeps the first one
/// where a written file reads back identically. The result can stay null, and it is never
/// recomputed.
/// </summary>
public class PersistantPath : MonoBehaviour
{
    static private bool _persistantChecked = false;
    static string _persistantFolder;
    public static bool isAllowedEqualSign;
    /// <summary>
    /// Records whether a file name containing '=' can be created in the chosen folder; a probe file
    /// that is already present counts as proof. If an exception is thrown, the flag keeps its
    /// previous value, false by default, so getFilePath then replaces '='.
    /// </summary>
    static private void checkEqualSign(string path)
    {
        try
        {
            string targetFile = Path.Combine(path, "MireRa=");
            if (File.Exists(targetFile))
            {
                isAllowedEqualSign = true;
                return;
            }
            File.WriteAllText(targetFile, "1");
            if (File.Exists(targetFile))
                isAllowedEqualSign = true;
            else
                isAllowedEqualSign = false;
        }
        catch { }
    }
    /// <summary>
    /// Passes only if the folder exists and freshly written random text reads back equal. The probe
    /// file is deleted first so stale content from an earlier run cannot pass the check. Any
    /// exception means the folder is not writable.
    /// </summary>
    static private bool IsDirectoryWritable(string path)
    {
        try
        {
            Debug.Log("[Persistant Path] check directory: " + path);
            if (!Directory.Exists(path))
                return false;
            var targetFile = Path.Combine(path, "MireRa.u");
            if (File.Exists(targetFile))
                File.Delete(targetFile);
            var fakeValue = "test" + UnityEngine.Random.value;
            File.WriteAllText(targetFile, fakeValue);
            if (File.Exists(targetFile))
            {
                var value = File.ReadAllText(targetFile);
                if (value == fakeValue)
                {
                    Debug.Log("[Persistant Path] directory writable: " + path);
                    return true;
                }
                return false;
            }
            return false;
        }
        catch { return false; }
    }
 
    public static string persistantFolder
    {
        get
        {
            if (!_persistantChecked)
            {
                findPersistantFolder();
                Debug.Log("Persistant folder=" + _persistantFolder);
                Debug.Log("Default folder=" + Application.persistentDataPath);
                _persistantChecked = true;
            }
            return _persistantFolder;
        }
    }
    /// <summary>
    /// The order sets priority: Unity's own persistentDataPath comes first, then fixed Android
    /// locations. Once a folder has been chosen, each later call returns at once.
    /// </summary>
    static void findPersistantFolder()
    {
        checkFolder(Application.persistentDataPath);
        GetPersistentDataPath("storage", "emulated", "0", "Android", "data", Application.identifier, "files");
        GetPersistentDataPath("data", "data", Application.identifier, "files");
        GetPersistentDataPath("storage", "sdcard0", "Android", "data", Application.identifier, "files");
        GetPersistentDataPath("storage", "sdcard1", "Android", "data", Application.identifier, "files");
        GetPersistentDataPath("mnt", "sdcard", "Android", "data", Application.identifier, "files");
    }
    static private void checkFolder(string str)
    {
        if (_persistantFolder != null)
        {
            return;
        }
        if (IsDirectoryWritable(str))
        {
            _persistantFolder = str;
            checkEqualSign(_persistantFolder);
        }
    }
    static private void GetPersistentDataPath(params string[] components)
    {
        if (_persistantFolder != null)
        {
            return;
        }
        try
        {
            // Builds an absolute path: the components data, data, an app id and files give
            // /data/data/<id>/files on a system that uses '/'.
            var path = Path.DirectorySeparatorChar + string.Join("" + Path.DirectorySeparatorChar, components);
            // Only the last folder may be created; if its parent is missing, the candidate is
            // skipped.
            if (!Directory.GetParent(path).Exists)
                return;
            if (!Directory.Exists(path))
            {
                Debug.Log("creating directory: " + path);
                Directory.CreateDirectory(path);
            }
            Debug.Log("Check folder= " + path);
            checkFolder(path);
        }
        catch (Exception)
        {
            // A failure, such as lacking permission to create the folder, only skips this
            // candidate; later ones are still tried.
            Debug.Log("Persistent check failed");
        }
    }
}
 
public static class SecuredKeyValue
{
    /// <summary>
    /// isInitialized is set even when the key is unchanged. A new key clears KeyCache, because
    /// cached storage names without an override were hashed with the old key.
    /// </summary>
    public static void init(string key)
    {
        isInitialized = true;
        if (key != _storage_key)
        {
            _storage_key = key;
            KeyCache.Clear();
        }
    }
 
    public static bool isInitialized { get; private set; }
 
    public static void flush()
    {
        KeyValue.flush();
    }
 
    #region data methods
    /// <summary>
    /// Encodes with the data key and saves under the hashed storage name through KeyValue, so the
    /// KeyValue prefix also applies.
    /// </summary>
    private static void write(string key, string value, string override_key)
    {
        string value_coded = Crypto.encode(value, getDataKey(key, override_key));
        KeyValue.writeString(getStorageKey(key, override_key), value_coded);
    }
    private static void writeToFile(string key, string value, string override_key)
    {
 
        string value_coded = Crypto.encode(value, getDataKey(key, override_key)) ;
 
        saveFile(getStorageKey(key, override_key), value_coded);
    }
    /// <summary>
    /// Empty stored text, which also results from writing a null object, reads as absent and
    /// returns default_value without decoding.
    /// </summary>
    private static string read(string key, string default_value, string override_key)
    {
        string value_coded = KeyValue.readString(getStorageKey(key, override_key), string.Empty);
        if (value_coded.Length == 0)
            return default_value;
 
        string value = Crypto.decode(value_coded, getDataKey(key, override_key));
        return value;
    }  
    /// <summary>
    /// Takes a storage name that is already hashed. Without a writable folder it reads the
    /// PlayerPrefs entry that saveFile wrote in that case; with one, a missing file gives null.
    /// </summary>
    private static string readFile(string name)
    {
        var folder = getFilePath(name);
        if (folder == null)
            return KeyValue.readString(name, null);
        if (File.Exists(folder))
        {
            return File.ReadAllText(folder);
        }
        return null;
    }
    /// <summary>
    /// Makes the storage name usable as a file name: for example "ab/c+d=" becomes "ab__c_p_d=", or
    /// "ab__c_p_dEQL" where '=' was refused. Returns null when no folder was found, which readFile
    /// and saveFile take as the signal to use PlayerPrefs.
    /// </summary>
    private static string getFilePath(string name)
    {
        string path;
        path = PersistantPath.persistantFolder;
        if (path == null)
            return null;
        name = name.Replace("/", "__");
        name = name.Replace("+", "_p_");
        if (!PersistantPath.isAllowedEqualSign)
            name = name.Replace("=", "EQL");
        var path_to_file = path + "/" + name;
        return path_to_file;
    }
    /// <summary>
    /// Overwrites any existing file, and exceptions from File.WriteAllText reach the caller.
    /// </summary>
    private static void saveFile(string name,string content)
    {
        var path = getFilePath(name);
        if (path == null)
        {
            KeyValue.writeString(name, content);
            return;
        }
        File.WriteAllText(path, content);
    }
    private static string readFromFile(string key, string default_value, string override_key)
    {
        var value = readFile( getStorageKey(key, override_key));
        if (value == null || value.Length == 0)
            return default_value;
        string value_decoded = Crypto.decode(value, getDataKey(key, override_key));
        return value_decoded;
    }  
    #endregion
 
    #region storage key generation
 
    /// <summary>
    /// With the default storage key "_" and key "coins", the data key is "coins_data". An override
    /// key replaces the storage key here rather than being added to it.
    /// </summary>
    private static string getDataKey(string key, string override_key)
    {
        string storagyKey = _storage_key;
        if (override_key != null)
            storagyKey = override_key;
        return key + storagyKey + "data";
    }
 
    /// <summary>
    /// The cache key joins key and override with '|', so "coins" with override "x" is cached as
    /// "coins|x", apart from plain "coins". The hash input is the key, then the storage or override
    /// key, then the text "unity".
    /// </summary>
    private static string getStorageKey(string key, string override_key)
    {
        string tmpKey = key;
        if (override_key != null)
            tmpKey = tmpKey + '|' + override_key;
        if (!KeyCache.ContainsKey(tmpKey))
        {
            string storagyKey = _storage_key;
            if (override_key != null)
                storagyKey = override_key;
            KeyCache[tmpKey] = Crypto.hash64(key + storagyKey + (string)"unity");
        }
        return KeyCache[tmpKey];
    }
 
    #endregion
 
    #region serialize and deserialize methods
 
    public static void writeString(string key, string value, string override_key = null)
    {
        write(key, value, override_key);
    }
 
    /// <summary>
    /// A null object stores empty text, which later reads treat as absent, so writing null works as
    /// clearing the entry.
    /// </summary>
    public static void write<T>(string key, T obj, string override_key = null) where T : JSONSupport
    {
        if (obj == null)
            write(key, string.Empty, override_key);
        else
            write(key, obj.toJSON().ToString(), override_key);
    }
 
    public static void writeToFile<T>(string key, T obj, string override_key = null) where T : JSONSupport
    {
        if (obj == null)
            writeToFile(key, string.Empty, override_key);
        else
            writeToFile(key, obj.toJSON().ToString(), override_key);
    }
 
    public static void writeArray<T>(string key, List<T> arr, string override_key = null) where T : JSONSupport
    {
        if (arr == null)
            write(key, string.Empty, override_key);
        else
            write(key, JSONArray.toArray(arr).ToString(), override_key);
    }
 
    public static void writeArrayToFile<T>(string key, List<T> arr, string override_key = null) where T : JSONSupport
    {
        if (arr == null)
            writeToFile(key, string.Empty, override_key);
        else
            writeToFile(key, JSONArray.toArray(arr).ToString(), override_key);
    }
 
    /// <summary>
    /// A stored empty string cannot be told apart from no entry, so it also yields default_value.
    /// </summary>
    public static string readString(string key, string default_value, string override_key = null)
    {
        string json = read(key, string.Empty, override_key);
        if (string.IsNullOrEmpty(json))
            return default_value;
        return json;
    }
 
    public static T read<T>(string key, T default_value, string override_key = null) where T : JSONSupport, new()
    {
        string json = read(key, string.Empty, override_key);
        if (json == null || json.Length == 0)
            return default_value;
        JSONObject json_obj = new JSONObject(json);
        return JSONObject.read<T>(json_obj);
    }
 
    public static T readFromFile<T>(string key , T default_value, string override_key = null) where T : JSONSupport, new()
    {
        string json = readFromFile(key, string.Empty, override_key);
        if (json == null || json.Length == 0)
            return default_value;
        JSONObject json_obj = new JSONObject(json);
        return JSONObject.read<T>(json_obj);
    }
    /// <summary>
    /// Reads the file copy first. Preferences are tried only when that gives null, which means the
    /// file is missing or empty and default_value is null. A value found there is copied into the
    /// file. The preference entry is then overwritten with default(T), which for a class type is
    /// null and stores empty text, so the next call reads from the file.
    /// </summary>
    public static T readFromFileMigrating<T>(string key, T default_value, string override_key = null) where T : JSONSupport, new()
    {
        T val = readFromFile<T>(key, default_value, override_key);
        if (val != null)
            return val;
        Debug.LogWarning("No saved data for key=" + key);
        val = read<T>(key, default_value, override_key);
        if(val != null)
        {
            Debug.LogWarning("Migrate date from player prefs=" + key);
            writeToFile<T>(key, val, override_key);
            write<T>(key, default(T), override_key);
        }
        return val;
    }
 
    /// <summary>
    /// Never returns null: when nothing is stored, a new empty list comes back.
    /// </summary>
    public static List<T> readArray<T>(string key, string override_key = null) where T : JSONSupport, new()
    {
        string json = read(key, string.Empty, override_key);
        if (json == null || json.Length == 0)
            return new List<T>();
        JSONArray json_arr = new JSONArray(json);
        return JSONArray.read<T>(json_arr);
    }
    public static List<T> readArrayFromFile<T>(string key, string override_key = null) where T : JSONSupport, new()
    {
        string json =readFromFile(key, string.Empty, override_key);
        if (json == null || json.Length == 0)
            return new List<T>();
        JSONArray json_arr = new JSONArray(json);
        return JSONArray.read<T>(json_arr);
    }
    #endregion
    /// <summary>
    /// Used until init is called; it takes part in both the data key and the hashed storage name.
    /// </summary>
    private static string _storage_key = "_";
    private static readonly Dictionary<string, string> KeyCache = new Dictionary<string, string>();
 
}

// Stand-in for NGUI's NGUITools, NGUIMath and Localization, written for this project's callers:
// child creation and destruction, hierarchy look-ups, rect moves and overlays, and the localization
// dictionary read from Resources ("<language>" as key = value lines, else the "Localization" CSV).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class NGUITools
{
    static AudioSource mSoundSource;

    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = parent != null ? Object.Instantiate(prefab, parent.transform) : Object.Instantiate(prefab);
        go.name = prefab.name;
        Transform t = go.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        if (parent != null) go.layer = parent.layer;
        return go;
    }

    public static T AddMissingComponent<T>(this GameObject go) where T : Component
    {
        T c = go.GetComponent<T>();
        return c != null ? c : go.AddComponent<T>();
    }

    // Detached first, so the hierarchy no longer holds it while the destruction waits for the frame's end.
    public static void Destroy(Object obj)
    {
        if (obj == null) return;
        if (obj is Transform) obj = ((Transform)obj).gameObject;
        if (obj is GameObject) ((GameObject)obj).transform.parent = null;
        // Outside play mode NGUI destroys the object at once, but this stub always leaves the
        // destruction to the end of the frame.
        Object.Destroy(obj);
    }

    public static void DestroyChildren(this Transform t)
    {
        while (t.childCount > 0)
        {
            Transform child = t.GetChild(0);
            child.parent = null;
            Object.Destroy(child.gameObject);
        }
    }

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        return go != null ? FindInParents<T>(go.transform) : null;
    }

    public static T FindInParents<T>(Transform t) where T : Component
    {
        for (; t != null; t = t.parent)
        {
            T c = t.GetComponent<T>();
            if (c != null) return c;
        }
        return null;
    }

    public static Camera FindCameraForLayer(int layer)
    {
        int mask = 1 << layer;
        foreach (Camera cam in Object.FindObjectsOfType<Camera>())
        {
            if ((cam.cullingMask & mask) != 0) return cam;
        }
        return Camera.main;
    }

    public static GameObject GetRoot(GameObject go)
    {
        Transform t = go.transform;
        while (t.parent != null) t = t.parent;
        return t.gameObject;
    }

    // Widgets under go look for their panel again.
    public static void MarkParentAsChanged(GameObject go)
    {
        foreach (UIRect r in go.GetComponentsInChildren<UIRect>()) r.ParentHasChanged();
    }

    public static AudioSource PlaySound(AudioClip clip, float volume = 1f)
    {
        if (clip == null || volume <= 0.01f) return null;
        if (mSoundSource == null)
        {
            var go = new GameObject("NGUI Sound");
            Object.DontDestroyOnLoad(go);
            mSoundSource = go.AddComponent<AudioSource>();
        }
        // NGUI plays through the scene's AudioListener object and scales the volume by its global
        // sound volume, but this stub plays the given volume on an object of its own.
        mSoundSource.PlayOneShot(clip, volume);
        return mSoundSource;
    }
}

public static class NGUIMath
{
    // (0,1) top-left ... (1,0) bottom-right.
    internal static Vector2 GetPivotOffset(UIWidget.Pivot pivot)
    {
        int i = (int)pivot;
        return new Vector2((i % 3) * 0.5f, 1f - (i / 3) * 0.5f);
    }

    // Moves the rect by whole pixels; anchored sides move their anchors with it.
    public static void MoveRect(UIRect rect, float x, float y)
    {
        int ix = Mathf.FloorToInt(x + 0.5f), iy = Mathf.FloorToInt(y + 0.5f);
        rect.cachedTransform.localPosition += new Vector3(ix, iy, 0f);
        if (rect.leftAnchor.target != null) rect.leftAnchor.absolute += ix;
        if (rect.rightAnchor.target != null) rect.rightAnchor.absolute += ix;
        if (rect.bottomAnchor.target != null) rect.bottomAnchor.absolute += iy;
        if (rect.topAnchor.target != null) rect.topAnchor.absolute += iy;
        rect.UpdateAnchors();
    }

    // Places trans over target as the cameras of their layers see them.
    public static void OverlayPosition(this Transform trans, Transform target)
    {
        Camera mine = NGUITools.FindCameraForLayer(trans.gameObject.layer);
        Camera theirs = NGUITools.FindCameraForLayer(target.gameObject.layer);
        if (mine == null || theirs == null || mine == theirs)
        {
            trans.position = target.position;
            return;
        }
        Vector3 p = mine.ScreenToWorldPoint(theirs.WorldToScreenPoint(target.position));
        p.z = trans.position.z;
        trans.position = p;
    }

    internal static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
    {
        bool any = false;
        Bounds b = new Bounds(relativeTo.InverseTransformPoint(content.position), Vector3.zero);
        foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>())
        {
            if (!w.enabled) continue;
            foreach (Vector3 c in w.worldCorners)
            {
                Vector3 p = relativeTo.InverseTransformPoint(c);
                if (any) b.Encapsulate(p);
                else b = new Bounds(p, Vector3.zero);
                any = true;
            }
        }
        return b;
    }

    // Children (active ones only when hideInactive); sorting 1: by name, 2: left to right, 3: top to bottom.
    internal static List<Transform> ChildList(Transform t, bool hideInactive, int sorting)
    {
        var list = new List<Transform>();
        for (int i = 0; i < t.childCount; i++)
        {
            Transform c = t.GetChild(i);
            if (!hideInactive || c.gameObject.activeSelf) list.Add(c);
        }
        if (sorting == 1) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        else if (sorting == 2) list.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
        else if (sorting == 3) list.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
        return list;
    }
}

public static class Localization
{
    static string mLanguage;
    static Dictionary<string, string> mDictionary = new Dictionary<string, string>();

    public static string language
    {
        get { return mLanguage; }
        set
        {
            // Unlike NGUI, this stub neither saves a new language to PlayerPrefs nor sends
            // OnLocalize to the UI.
            if (mLanguage == value) return;
            mLanguage = value;
            mDictionary = Load(value);
        }
    }

    // The missing key comes back as itself.
    public static string Get(string key, bool warnIfMissing = true)
    {
        string value;
        // This stub ignores warnIfMissing, unlike NGUI, which logs a warning for a key it cannot
        // find.
        return key != null && mDictionary.TryGetValue(key, out value) ? value : key;
    }

    static Dictionary<string, string> Load(string lang)
    {
        var d = new Dictionary<string, string>();
        if (string.IsNullOrEmpty(lang)) return d;
        TextAsset own = Resources.Load<TextAsset>(lang);
        if (own != null && !string.IsNullOrEmpty(own.text))
        {
            foreach (string line in own.text.Split('\n'))
            {
                int eq = line.IndexOf('=');
                if (eq > 0) d[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
            }
            return d;
        }
        TextAsset csv = Resources.Load<TextAsset>("Localization");
        if (csv == null || string.IsNullOrEmpty(csv.text)) return d;
        List<List<string>> rows = ReadCsv(csv.text);
        int col = rows.Count > 0 ? rows[0].IndexOf(lang) : -1;
        if (col < 1) return d;
        for (int i = 1; i < rows.Count; i++)
        {
            if (rows[i].Count > col && rows[i][0].Length > 0) d[rows[i][0]] = rows[i][col].Replace("\\n", "\n");
        }
        return d;
    }

    static List<List<string>> ReadCsv(string text)
    {
        var rows = new List<List<string>>();
        var row = new List<string>();
        var cell = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < text.Length; i++)
        {
            char ch = text[i];
            if (quoted)
            {
                if (ch != '"') cell.Append(ch);
                else if (i + 1 < text.Length && text[i + 1] == '"') cell.Append(text[++i]);
                else quoted = false;
            }
            else if (ch == '"') quoted = true;
            else if (ch == ',')
            {
                row.Add(cell.ToString());
                cell.Clear();
            }
            else if (ch == '\n' || ch == '\r')
            {
                if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                row.Add(cell.ToString());
                cell.Clear();
                rows.Add(row);
                row = new List<string>();
            }
            else cell.Append(ch);
        }
        if (cell.Length > 0 || row.Count > 0)
        {
            row.Add(cell.ToString());
            rows.Add(row);
        }
        return rows;
    }
}

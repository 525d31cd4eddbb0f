// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour),
// written for this project's callers: lifecycle messages by reflection, Instantiate by field copy, Destroy at frame end.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        internal int id = ++lastId;
        internal bool destroyed, dying;
        string _name;

        public string name
        {
            get { return this is Component c && !(c.go is null) ? c.go._name : _name; }
            set { if (this is Component c && !(c.go is null)) c.go._name = value; else _name = value; }
        }
        public int GetInstanceID() => id;
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object o) => o is Object b ? this == b : o == null && destroyed;
        public override int GetHashCode() => id;
        static bool Dead(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            Clone(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Clone(original, null, false, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            Clone(original, parent, false, position, rotation);

        static T Clone<T>(T original, Transform parent, bool stays, Vector3? pos, Quaternion? rot) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src is null)
            {
                // A Unity object that is neither a GameObject nor a Component, such as a
                // ScriptableObject, is copied here with MemberwiseClone. That makes a shallow
                // copy, so the clone shares the original's arrays, lists and serializable class
                // instances. Unity's Instantiate instead builds new copies of the serialized
                // fields.
                Object copy = (Object)original.MemberwiseClone();
                copy.id = ++lastId;
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject root;
            Engine.suspend++;
            try
            {
                root = CloneTree(src, map);
                foreach (KeyValuePair<Object, Object> p in map.ToList())
                    if (p.Key is Component c && !(c is Transform)) SerializedFields.CopyFields(c, p.Value, map);
            }
            finally { Engine.suspend--; }
            root.name = src.name + "(Clone)";
            Transform t = root.transform;
            if (parent != null) t.SetParent(parent, stays);
            if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
            else if (parent is null) { t.position = src.transform.position; t.rotation = src.transform.rotation; }
            GameObject.Refresh(root, true);
            return original is GameObject ? (T)(Object)root : (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { layer = src.layer, tag = src.tag, placeholder = src.placeholder, depth = src.depth };
            go.activeSelf = src.activeSelf;
            map[src] = go;
            map[src.transform] = go.transform;
            Transform st = src.transform, t = go.transform;
            t.lp = st.lp; t.lr = st.lr; t.ls = st.ls;
            foreach (Component c in src.comps)
                if (!(c is Transform) && !c.destroyed)
                {
                    Component n = go.AddComponent(c.GetType());
                    if (c is Behaviour b) ((Behaviour)n).on = b.on;
                    map[c] = n;
                }
            foreach (Transform child in st.children) CloneTree(child.gameObject, map).transform.SetParent(t, false);
            return go;
        }

        public static void Destroy(Object obj) { if (!(obj is null) && !obj.destroyed) Engine.QueueDestroy(obj, 0); }
        public static void Destroy(Object obj, float t) { if (!(obj is null) && !obj.destroyed) Engine.QueueDestroy(obj, t); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.sceneHandle = SceneManager.DontDestroyHandle;
        }
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type)
        {
            var r = new List<Object>();
            foreach (GameObject g in Engine.objects)
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) r.Add(g);
                foreach (Component c in g.comps)
                    if (type.IsInstanceOfType(c) && !c.destroyed) r.Add(c);
            }
            return r.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool placeholder, asset;
        internal int depth, sceneHandle;
        internal static bool creatingAsset;
        readonly Transform tr;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            asset = creatingAsset;
            tr = new Transform();
            tr.go = this;
            comps.Add(tr);
            sceneHandle = asset ? 0 : SceneManager.ActiveHandle;
            if (!asset) Engine.objects.Add(this);
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        public int layer { get; set; }
        /// <summary>
        /// The setter takes any string. Unity's tag setter throws a UnityException for a tag that
        /// is not defined in the project's Tag Manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && !destroyed && (tr.parent is null || tr.parent.gameObject.activeInHierarchy);
        public Scene scene => new Scene(tr.root.gameObject.sceneHandle);
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            Refresh(this, true);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return tr;
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (t != null && !comps.Any(t.IsInstanceOfType)) AddComponent(t);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            comps.Add(c);
            if (c is MonoBehaviour mb && !asset) Engine.behaviours.Add(mb);
            Refresh(this, false);
            return c;
        }

        // Runs Awake/OnEnable/OnDisable for the behaviours whose state follows from the hierarchy.
        internal static void Refresh(GameObject go, bool deep)
        {
            if (Engine.suspend > 0 || go.asset) return;
            bool act = go.activeInHierarchy;
            foreach (Component c in go.comps.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                if (act && !mb.awoken)
                {
                    mb.awoken = true;
                    Engine.Send(mb, "Awake");
                    act = go.activeInHierarchy;
                }
                bool want = act && mb.awoken && mb.on && !mb.destroyed;
                if (want == mb.enabledSent) continue;
                mb.enabledSent = want;
                if (!want && !act) mb.StopAllCoroutines();
                Engine.Send(mb, want ? "OnEnable" : "OnDisable");
            }
            if (deep) foreach (Transform ch in go.tr.children.ToArray()) Refresh(ch.gameObject, true);
        }

        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            foreach (Transform ch in tr.children.ToArray())
                foreach (GameObject g in ch.gameObject.Tree()) yield return g;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (Component c in comps) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            // On a placeholder object, a miss is passed to Placeholders.AddMissing. A plain object
            // still gives null, as Unity does for any object.
            return placeholder ? Placeholders.AddMissing(this, type) : null;
        }
        public T[] GetComponents<T>() => comps.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => comps.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            Component r = Found(type, includeInactive).FirstOrDefault();
            return r ?? (placeholder ? Placeholders.AddMissing(this, type) : null);
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Found(typeof(T), includeInactive).Cast<T>().ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => Found(type, includeInactive).ToArray();
        IEnumerable<Component> Found(Type type, bool inactive)
        {
            if (!inactive && !activeInHierarchy) yield break;
            foreach (Component c in comps) if (type.IsInstanceOfType(c) && !c.destroyed) yield return c;
            foreach (Transform ch in tr.children.ToArray())
                foreach (Component c in ch.gameObject.Found(type, inactive)) yield return c;
        }
        public T GetComponentInParent<T>(bool includeInactive = false) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var r = new List<T>();
            for (Transform t = tr; !(t is null); t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) r.AddRange(t.gameObject.GetComponents<T>());
            return r.ToArray();
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null);
        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in comps.ToArray())
                if (c is MonoBehaviour mb && !c.destroyed) Engine.Send(mb, methodName, value, true);
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public bool CompareTag(string t) => go.tag == t;
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => go.GetComponentInChildren(type, includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => go.GetComponentInParent<T>(includeInactive);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => go.GetComponentsInParent<T>(includeInactive);
        public void SendMessage(string methodName) => go.SendMessage(methodName, null);
        public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        internal bool on = true;
        public bool enabled
        {
            get { return on; }
            set { if (on == value) return; on = value; if (go != null) GameObject.Refresh(go, false); }
        }
        public bool isActiveAndEnabled => on && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, enabledSent, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy || destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine);
        }
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value) =>
            StartCoroutine((IEnumerator)Engine.Send(this, methodName, value, false));
        public void StopCoroutine(Coroutine routine) { routine?.Stop(); }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in Engine.coroutines.ToArray()) if (c.owner == this && c.stack.Count > 0 && c.stack.Last() == routine) c.Stop();
        }
        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Engine.coroutines.ToArray()) if (c.owner == this) c.Stop();
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        /// <summary>
        /// This only constructs the object. Unity's CreateInstance also calls the new
        /// ScriptableObject's Awake and OnEnable, and this stub never sends them.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    // The serialized-field rules shared by Instantiate and the blank placeholders.
    internal static class SerializedFields
    {
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] Fields(Type type)
        {
            if (cache.TryGetValue(type, out FieldInfo[] r)) return r;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                        && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        list.Add(f);
            return cache[type] = list.ToArray();
        }

        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        internal static bool IsPlainSerializable(Type t) =>
            t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t) && t != typeof(string)
            && !t.IsArray && !IsList(t) && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null;

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
        {
            (from as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            // A value of a class that is not serialized (signals, dictionaries...) is not copied: the copy keeps its own.
            foreach (FieldInfo f in Fields(from.GetType()))
            {
                object v = f.GetValue(from);
                // The runtime class of the value decides how it is copied, so a subclass instance
                // in a field declared as a serializable base class keeps its subclass and its
                // extra fields. Unity's serializer, without SerializeReference, uses the field's
                // declared type and drops them.
                Type t = v?.GetType() ?? f.FieldType;
                if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsArray || IsList(t) || IsPlainSerializable(t))
                    f.SetValue(to, CopyValue(v, map, depth));
            }
            if (to is ISerializationCallbackReceiver r) r.OnAfterDeserialize();
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object n) ? n : o;
            Type t = v.GetType();
            if (depth > 10) return t.IsValueType || t == typeof(string) ? v : null;
            if (v is Array a)
            {
                Array r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return r;
            }
            if (IsList(t))
            {
                var r = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) r.Add(CopyValue(e, map, depth + 1));
                return r;
            }
            if (IsPlainSerializable(t))
            {
                object r = Activator.CreateInstance(t);
                CopyFields(v, r, map, depth + 1);
                return r;
            }
            return v;
        }
    }
}

// Stand-in for Unity's scene management (UnityEngine.SceneManagement) and for the missing scene/prefab assets
// (blank placeholders), written for this project's callers. Scenes are built from SceneTable.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene : IEquatable<Scene>
    {
        readonly int h;
        internal Scene(int handle) { h = handle; }
        SceneManager.Data D => SceneManager.Get(h);
        public int handle => h;
        public string name => D?.name;
        public bool isLoaded => D?.loaded ?? false;
        /// <summary>
        /// Here buildIndex is the position of the name in a list of every name ever added, in order
        /// of first load (after a fresh start "Main" gets 0). Unity takes it from the build
        /// settings instead.
        /// </summary>
        public int buildIndex => D?.buildIndex ?? -1;
        public bool IsValid() => D != null;
        public GameObject[] GetRootGameObjects()
        {
            int x = h;
            return Engine.objects.Where(g => !g.destroyed && g.transform.parent is null && g.sceneHandle == x).ToArray();
        }
        public static bool operator ==(Scene a, Scene b) => a.h == b.h;
        public static bool operator !=(Scene a, Scene b) => a.h != b.h;
        public bool Equals(Scene o) => h == o.h;
        public override bool Equals(object o) => o is Scene s && s.h == h;
        public override int GetHashCode() => h;
    }

    public static class SceneManager
    {
        internal class Data { public string name; public int handle, buildIndex; public bool loaded; }
        internal const int DontDestroyHandle = -1;
        static readonly List<Data> scenes = new List<Data>();
        static readonly List<string> built = new List<string>();
        static int lastHandle;
        internal static int ActiveHandle;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        static SceneManager() { Reset(); }
        internal static void Reset()
        {
            scenes.Clear();
            scenes.Add(new Data { name = "DontDestroyOnLoad", handle = DontDestroyHandle, buildIndex = -1, loaded = true });
            ActiveHandle = Add("Main").handle;
            sceneLoaded = null;
            sceneUnloaded = null;
        }
        static Data Add(string name)
        {
            if (!built.Contains(name)) built.Add(name);
            var d = new Data { name = name, handle = ++lastHandle, buildIndex = built.IndexOf(name), loaded = true };
            scenes.Add(d);
            return d;
        }
        internal static Data Get(int h) => scenes.FirstOrDefault(d => d.handle == h);
        static IEnumerable<Data> Loaded => scenes.Where(d => d.handle != DontDestroyHandle);

        public static Scene GetSceneByName(string name) => new Scene(Loaded.FirstOrDefault(d => d.name == name)?.handle ?? 0);

        /// <summary>
        /// Any name loads here, as a blank placeholder scene built from SceneTable. Unity loads
        /// only scenes that were added to the build settings.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) =>
            new SceneLoad { name = sceneName, mode = mode };

        class SceneLoad : AsyncOperation
        {
            public string name;
            public LoadSceneMode mode;
            int ticks;
            /// <summary>
            /// Each call stands for one frame. Progress takes fixed steps: 0.5 on the first call
            /// and 0.9 after that. From the second call on, if allowSceneActivation is set, the
            /// scene is built and the operation is completed.
            /// </summary>
            internal override void Tick()
            {
                ticks++;
                progress = ticks == 1 ? 0.5f : 0.9f;
                if (ticks < 2 || !allowSceneActivation) return;
                Build(name, mode);
                Complete();
            }
        }

        static void Build(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (Data d in Loaded.ToArray()) Unload(d);
            Data data = Add(name);
            if (mode == LoadSceneMode.Single || Get(ActiveHandle) == null) ActiveHandle = data.handle;
            if (!SceneTable.Scenes.TryGetValue(name, out string cls)) cls = name;
            GameObject root = Placeholders.Build(name, new[] { cls }, false);
            root.sceneHandle = data.handle;
            GameObject.Refresh(root, true);
            sceneLoaded?.Invoke(new Scene(data.handle), mode);
        }

        static void Unload(Data d)
        {
            foreach (GameObject g in new Scene(d.handle).GetRootGameObjects()) Object.Destroy(g);
            d.loaded = false;
            scenes.Remove(d);
            if (ActiveHandle == d.handle) ActiveHandle = Loaded.FirstOrDefault()?.handle ?? 0;
            sceneUnloaded?.Invoke(new Scene(d.handle));
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        /// <summary>
        /// The scene's root objects are destroyed and sceneUnloaded is raised at once, inside this
        /// call, while Unity unloads over later frames. A scene that is not found, or the
        /// DontDestroyOnLoad scene, gives null.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            Data d = Get(scene.handle);
            if (d == null || d.handle == DontDestroyHandle) return null;
            Unload(d);
            return new AsyncOperation();
        }
    }
}

namespace UnityEngine
{
    // Blank stand-ins for the inspector-filled fields of components that a scene or a missing prefab would hold.
    internal static class Placeholders
    {
        const int MaxDepth = 8;

        internal static GameObject Build(string name, IEnumerable<string> classes, bool asset, string path = null)
        {
            Engine.suspend++;
            bool was = GameObject.creatingAsset;
            GameObject.creatingAsset = asset;
            int mark = shared.Count;
            try
            {
                var g = new GameObject(name) { placeholder = true };
                foreach (string cls in classes) Add(g, cls, 0, path);
                return g;
            }
            finally { GameObject.creatingAsset = was; Engine.suspend--; shared.RemoveRange(mark, shared.Count - mark); }
        }

        // Adds and fills the component that a table entry names ("Class field.field=value ..."), then sets the values given.
        static void Add(GameObject g, string entry, int depth, string path)
        {
            string[] w = entry.Split(' ');
            Type t = SceneTable.FindType(w[0]);
            if (t == null) { Debug.LogWarning("[stand-in] no component class " + w[0] + " for " + g.name); return; }
            Component c = g.AddComponent(t);
            Fill(c, g, depth, path);
            foreach (string[] a in w.Skip(1).Select(x => x.Split('=')))
            {
                object o = c;
                string[] p = a[0].Split('.');
                for (int i = 0; i < p.Length - 1; i++) o = SerializedFields.Fields(o.GetType()).First(f => f.Name == p[i]).GetValue(o);
                var field = SerializedFields.Fields(o.GetType()).First(f => f.Name == p[p.Length - 1]);
                field.SetValue(o, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, a[1]) : Convert.ChangeType(a[1], field.FieldType));
            }
        }

        internal static Component AddMissing(GameObject go, Type type)
        {
            if (type.IsAbstract && SceneTable.Concrete.TryGetValue(type.Name, out string concrete)) type = SceneTable.FindType(concrete) ?? type;
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || go.destroyed) return null;
            Component c;
            Engine.suspend++;
            bool was = GameObject.creatingAsset;
            GameObject.creatingAsset = go.asset;
            int mark = shared.Count;
            try { c = go.AddComponent(type); Fill(c, go, go.depth); }
            finally { GameObject.creatingAsset = was; Engine.suspend--; shared.RemoveRange(mark, shared.Count - mark); }
            GameObject.Refresh(go, true);
            return c;
        }

        // The classes being filled: a field of one of them gets no placeholder further down (no endless loops).
        static readonly List<Type> filling = new List<Type>();
        // What a field further down points at, as in a prefab: the components being filled, and the components of a class that
        // a scene holds once (SceneTable.Single), for the rest of the scene or prefab being built.
        static readonly List<Component> shared = new List<Component>();

        internal static void Fill(object target, GameObject owner, int depth, string path = null)
        {
            filling.Add(target.GetType());
            int mark = shared.Count;
            if (target is Component self) shared.Add(self);
            try { FillFields(target, owner, depth, path ?? target.GetType().Name); }
            finally
            {
                filling.RemoveAt(filling.Count - 1);
                for (int i = shared.Count - 1; i >= mark; i--) if (!SceneTable.Single.Contains(shared[i].GetType().Name)) shared.RemoveAt(i);
            }
            foreach (var e in SceneTable.PrefabFields.Where(e => e.Key.StartsWith(target.GetType().Name + ".")))
            {
                string[] p = e.Key.Split('.');
                object o = target;
                for (int i = 1; i < p.Length - 1 && o != null; i++) o = o.GetType().GetField(p[i])?.GetValue(o);
                o?.GetType().GetField(p[p.Length - 1])?.SetValue(o, Build(p[p.Length - 1], e.Value, true, e.Key));
            }
            if (target is Component t && SceneTable.Children.TryGetValue(t.GetType().Name, out var children))
                foreach (string child in children())
                {
                    var g = new GameObject(child.Split(' ')[0]) { placeholder = true, depth = depth + 1, layer = owner.layer };
                    g.transform.SetParent(owner.transform, false);
                    Add(g, child, depth + 1, null);
                }
            (target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        static void FillFields(object target, GameObject owner, int depth, string path)
        {
            var early = new List<Component>();
            foreach (var f in SerializedFields.Fields(target.GetType()))
                if (SceneTable.Single.Contains(f.FieldType.Name) && f.GetValue(target) is null && Shared(f.FieldType) == null
                    && Blank(f.FieldType, owner, depth, f.Name, null, false) is Component c)
                {
                    f.SetValue(target, c);
                    shared.Add(c);
                    early.Add(c);
                }
            foreach (Component e in early) Fill(e, e.gameObject, depth + 1);
            foreach (var f in SerializedFields.Fields(target.GetType()))
            {
                object v = f.GetValue(target);
                if (v is Component e && early.Contains(e)) continue;
                if (SceneTable.Values.TryGetValue(target.GetType().Name + "." + f.Name, out object value))
                {
                    f.SetValue(target, value);
                    continue;
                }
                if (SceneTable.Lists.TryGetValue(path + "." + f.Name, out var names) && (v == null || ((IList)v).Count == 0))
                {
                    f.SetValue(target, Entries(f.FieldType, names(), owner, depth));
                    continue;
                }
                if (v != null && !filling.Contains(v.GetType()) && SerializedFields.IsPlainSerializable(v.GetType())) Fill(v, owner, depth + 1, path + "." + f.Name);
                if (v is Object o ? !(o is null) : v != null) continue;
                // A pointer to a component that the object itself already holds points at it, as in a prefab.
                object b = typeof(Component).IsAssignableFrom(f.FieldType) && !(owner is null)
                    ? owner.comps.FirstOrDefault(c => c != target && !(c is Transform) && f.FieldType.IsInstanceOfType(c)) ?? Shared(f.FieldType) : null;
                b = b ?? Blank(f.FieldType, owner, depth, f.Name, path + "." + f.Name);
                if (b != null) f.SetValue(target, b);
            }
        }

        // A list as the inspector filled it: one entry per name, its string field the name, its GameObject field that prefab
        // (a string or GameObject entry likewise).
        static IList Entries(Type listType, IEnumerable<string> names, GameObject owner, int depth)
        {
            Type e = listType.IsArray ? listType.GetElementType() : listType.GetGenericArguments()[0];
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(e));
            foreach (string n in names)
            {
                if (e == typeof(string) || e == typeof(GameObject) && SceneTable.Prefabs.ContainsKey(n))
                {
                    list.Add(e == typeof(string) ? n : Build(n, SceneTable.Prefabs[n], true));
                    continue;
                }
                if (typeof(Object).IsAssignableFrom(e))
                {
                    list.Add(Blank(e, owner, depth, n, null));
                    continue;
                }
                object entry = Activator.CreateInstance(e, true);
                foreach (var f in SerializedFields.Fields(e))
                    if (f.FieldType == typeof(string)) f.SetValue(entry, n);
                    else if (f.FieldType == typeof(int)) f.SetValue(entry, list.Count);
                    else if (f.FieldType.IsEnum && Enum.IsDefined(f.FieldType, n)) f.SetValue(entry, Enum.Parse(f.FieldType, n));
                    else if (f.FieldType == typeof(GameObject))
                        f.SetValue(entry, Build(n, SceneTable.Prefabs.TryGetValue(n, out string[] c) ? c : new string[0], true));
                Fill(entry, owner, depth + 1);
                list.Add(entry);
            }
            if (!listType.IsArray) return list;
            Array a = Array.CreateInstance(e, list.Count);
            list.CopyTo(a, 0);
            return a;
        }

        static Component Shared(Type t) =>
            t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) ? null : shared.LastOrDefault(t.IsInstanceOfType);

        static object Blank(Type t, GameObject owner, int depth, string name, string path, bool fill = true)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (SerializedFields.IsList(t)) return Activator.CreateInstance(t);
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                if (owner is null || depth >= MaxDepth || t.IsAbstract || filling.Contains(t)) return null;
                var g = new GameObject(name) { placeholder = true, depth = depth + 1, layer = owner.layer };
                g.transform.SetParent(owner.transform, false);
                if (t == typeof(GameObject)) return g;
                if (t == typeof(Transform)) return g.transform;
                Component c = g.AddComponent(t);
                if (fill) Fill(c, g, depth + 1);
                return c;
            }
            if (typeof(Object).IsAssignableFrom(t)) return t.IsAbstract ? null : Asset(t, name);
            if (SerializedFields.IsPlainSerializable(t) && !filling.Contains(t))
            {
                object o = Activator.CreateInstance(t, true);
                Fill(o, owner, depth + 1, path);
                return o;
            }
            return null;
        }

        internal static Object Asset(Type t, string name)
        {
            Object o;
            if (t == typeof(Sprite)) o = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f));
            else if (t == typeof(Texture) || t == typeof(Texture2D)) o = new Texture2D(2, 2);
            else if (t == typeof(TextAsset)) o = new TextAsset("");
            else if (t == typeof(Material)) o = new Material(Shader.Find("Standard"));
            else if (typeof(ScriptableObject).IsAssignableFrom(t)) { o = ScriptableObject.CreateInstance(t); Fill(o, null, 1); }
            else if (t.GetConstructor(Type.EmptyTypes) != null) o = (Object)Activator.CreateInstance(t);
            else return null;
            o.name = name;
            return o;
        }
    }
}

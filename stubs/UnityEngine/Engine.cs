// Stand-in for Unity's player loop (UnityEngine): the non-Unity frame loop `Engine`, Time, coroutines and yield
// instructions, AsyncOperation, written for this project's callers and tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static int suspend;

        // Runs one frame: Start, Update, coroutines, LateUpdate, end-of-frame coroutines, then destroys.
        public static void Step()
        {
            Time.Advance();
            foreach (AsyncOperation op in operations.ToArray()) op.Tick();
            operations.RemoveAll(o => o.isDone);
            for (int i = 0; i < behaviours.Count; i++)
            {
                MonoBehaviour b = behaviours[i];
                if (b.started || !b.awoken || b.destroyed || !b.isActiveAndEnabled) continue;
                b.started = true;
                if (Send(b, "Start") is IEnumerator e && b.isActiveAndEnabled) StartCoroutine(b, e);
            }
            // No FixedUpdate phase runs; Unity calls FixedUpdate on its fixed timestep before
            // Update.
            Phase("Update");
            foreach (Coroutine c in coroutines.ToArray()) c.Resume(false);
            Phase("LateUpdate");
            foreach (Coroutine c in coroutines.ToArray()) c.Resume(true);
            coroutines.RemoveAll(c => c.done);
            for (int i = 0; i < doomed.Count; i++)
                if (doomed[i].Value <= Time.time) { Object o = doomed[i].Key; doomed.RemoveAt(i--); DestroyNow(o); }
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            PlayerPrefs.Flush();
        }

        static void Phase(string message)
        {
            for (int i = 0, n = behaviours.Count; i < n; i++)
            {
                MonoBehaviour b = behaviours[i];
                if (b.started && !b.destroyed && b.isActiveAndEnabled) Send(b, message);
            }
        }

        public static void Run(int frames) { for (int i = 0; i < frames; i++) Step(); }

        // Steps frames until the condition holds (checked before each frame); false if maxFrames ran out first.
        public static bool RunUntil(Func<bool> condition, int maxFrames = 6000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Step();
            }
            return condition();
        }

        // For tests: destroys every object, clears scenes, resets time and reloads PlayerPrefs.
        public static void Reset()
        {
            // Objects made while the old ones are destroyed (an OnDisable reaching for a singleton) go too.
            while (objects.Any(g => !g.destroyed))
                foreach (GameObject g in objects.ToArray()) if (!g.destroyed && g.transform.parent is null) DestroyNow(g);
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); operations.Clear(); doomed.Clear();
            suspend = 0;
            SceneManager.Reset();
            Resources.Reset();
            Time.Reset();
            PlayerPrefs.Flush();
            PlayerPrefs.Reload();
        }

        internal static void QueueDestroy(Object o, float delay)
        {
            if (o.dying) return;
            if (delay <= 0) o.dying = true;
            doomed.Add(new KeyValuePair<Object, float>(o, delay <= 0 ? float.MinValue : Time.time + delay));
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
            if (o is GameObject g)
            {
                List<GameObject> tree = g.Tree().ToList();
                var all = tree.SelectMany(x => x.comps).OfType<MonoBehaviour>().ToList();
                foreach (MonoBehaviour mb in all) Disable(mb);
                foreach (MonoBehaviour mb in all) if (mb.awoken && !mb.destroyed) { mb.StopAllCoroutines(); Send(mb, "OnDestroy"); }
                foreach (GameObject x in tree) { x.destroyed = true; foreach (Component c in x.comps) c.destroyed = true; }
                g.transform.parent?.children.Remove(g.transform);
            }
            else if (o is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    Disable(mb);
                    mb.StopAllCoroutines();
                    if (mb.awoken) Send(mb, "OnDestroy");
                }
                c.destroyed = true;
                c.gameObject.comps.Remove(c);
            }
            else o.destroyed = true;
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.enabledSent) return;
            mb.enabledSent = false;
            Send(mb, "OnDisable");
        }

        // Calls a message method (any access, declared on the type or a base type); logs its exceptions.
        internal static object Send(MonoBehaviour target, string name, object arg = null, bool withArg = false)
        {
            Type type = target.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                methods[(type, name)] = m;
            }
            if (m == null) return null;
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            c.Resume(false);
            return c;
        }

        // Applies a paused/focus/quit message to every live behaviour.
        public static void SendToAll(string message, object arg = null)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.awoken && !b.destroyed) Send(b, message, arg, arg != null);
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1;
        internal static void Advance()
        {
            frameCount++;
            // Every frame lasts exactly FrameTime of unscaled time, whereas in Unity deltaTime
            // follows the real time between frames; for example, after 60 Steps at timeScale 0.5,
            // unscaledTime is 1 and time is 0.5.
            unscaledDeltaTime = Engine.FrameTime;
            unscaledTime += unscaledDeltaTime;
            deltaTime = unscaledDeltaTime * timeScale;
            time += deltaTime;
        }
        internal static void Reset() { time = deltaTime = unscaledTime = unscaledDeltaTime = 0; frameCount = 0; timeScale = 1; }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> p;
        public WaitUntil(Func<bool> predicate) { p = predicate; }
        public override bool keepWaiting => !p();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> p;
        public WaitWhile(Func<bool> predicate) { p = predicate; }
        public override bool keepWaiting => p();
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        static readonly object NextFrame = new object();
        object wait;
        int waitFrame;
        float until;

        internal void Stop() { done = true; stack.Clear(); }

        bool Ready(bool endOfFrame)
        {
            if (wait is WaitForEndOfFrame) return endOfFrame;
            if (Time.frameCount <= waitFrame) return false;
            switch (wait)
            {
                case WaitForSeconds _: return Time.time >= until;
                case WaitForSecondsRealtime _: return Time.unscaledTime >= until;
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        internal void Resume(bool endOfFrame)
        {
            while (!done)
            {
                if (owner == null || !owner.gameObject.activeInHierarchy) { Stop(); return; }
                if (wait != null || waitFrame > 0)
                {
                    if (!Ready(endOfFrame)) return;
                    wait = null; waitFrame = 0;
                }
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator e2) { stack.Push(e2); continue; }
                wait = y ?? NextFrame;
                waitFrame = Time.frameCount;
                if (y is WaitForSeconds w) until = Time.time + w.seconds;
                if (y is WaitForSecondsRealtime r) until = Time.unscaledTime + r.seconds;
                return;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> done;
        public bool isDone { get; private set; }
        public float progress { get; protected set; }
        public int priority { get; set; }
        /// <summary>
        /// The base Tick reads neither this nor priority; a Unity scene load stops short of done
        /// while allowSceneActivation is false.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else done += value; }
            remove { done -= value; }
        }
        internal AsyncOperation() { Engine.operations.Add(this); }
        // Called once a frame until done; the default completes on the first frame after creation.
        internal virtual void Tick() => Complete();
        internal void Complete()
        {
            if (isDone) return;
            // Progress goes straight from 0 to 1; Unity operations report partial progress on the
            // way.
            progress = 1;
            isDone = true;
            done?.Invoke(this);
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object result;
        public Object asset => result;
    }
}

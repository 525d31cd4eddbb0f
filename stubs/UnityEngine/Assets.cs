// Stand-in for Unity's assets and built-in components (UnityEngine: TextAsset, Texture2D, Sprite, AudioClip,
// AudioSource, Material, Shader, renderers, Camera, Animator, colliders, WWW), written for this project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF');
        public byte[] bytes => (byte[])data.Clone();
        public override string ToString() => text;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        // Size from a PNG or JPEG header; other data gives Unity's 8x8 error texture.
        internal static Texture2D FromImage(byte[] b)
        {
            int Be(int i, int n) { int v = 0; for (int k = 0; k < n; k++) v = v << 8 | b[i + k]; return v; }
            if (b.Length > 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G') return new Texture2D(Be(16, 4), Be(20, 4));
            for (int i = 2; b.Length > 3 && b[0] == 0xFF && b[1] == 0xD8 && i + 9 < b.Length;)
            {
                if (b[i] != 0xFF) break;
                int m = b[i + 1];
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC) return new Texture2D(Be(i + 7, 2), Be(i + 5, 2));
                i += 2 + Be(i + 2, 2);
            }
            return new Texture2D(8, 8);
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100;
        public Bounds bounds => new Bounds(
            new Vector3((rect.width / 2 - pivot.x) / pixelsPerUnit, (rect.height / 2 - pivot.y) / pixelsPerUnit, 0),
            new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0.2f));
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100) => new Sprite
        {
            texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
            pixelsPerUnit = pixelsPerUnit, name = texture?.name
        };
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool mute, loop;
        bool playing;
        float start, pausedAt = -1;
        public bool isPlaying => playing && pausedAt < 0 && clip != null && (loop && clip.length > 0 || Time.time - start < clip.length);
        public void Play()
        {
            if (pausedAt >= 0 && playing) start += Time.time - pausedAt; else start = Time.time;
            playing = true; pausedAt = -1;
        }
        public void Stop() { playing = false; pausedAt = -1; }
        public void Pause() { if (playing && pausedAt < 0) pausedAt = Time.time; }
        /// <summary>
        /// PlayOneShot has an empty body here, so nothing plays and isPlaying is unaffected; Unity
        /// plays the clip on this source alongside whatever it is already playing.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        /// <summary>
        /// Any name yields a shader, made once and then cached by name; Unity's Shader.Find returns
        /// null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!found.TryGetValue(name, out Shader s)) found[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        public Shader shader;
        public Texture mainTexture;
        public Color color = Color.white;
        public Material(Shader shader) { this.shader = shader; name = shader?.name; }
        public Material(Material source) { shader = source.shader; mainTexture = source.mainTexture; color = source.color; name = source.name; }
    }

    public class Renderer : Component
    {
        Material[] mats;
        public bool enabled = true;
        public Material[] materials
        {
            // The getter first fills in one Standard material if none was set, then returns the
            // same Material objects in a fresh array; Unity's Renderer.materials hands out
            // instanced copies instead.
            get { return (mats ?? (mats = new[] { new Material(Shader.Find("Standard")) })).ToArray(); }
            set { mats = value?.ToArray(); }
        }
        public Material material { get { return materials.FirstOrDefault(); } set { materials = new[] { value }; } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
    }

    public class SkinnedMeshRenderer : Renderer { }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
    }

    // An orthographic camera looking down +z, centred on its position, over the whole screen.
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public bool orthographic = true;
        public int cullingMask = -1;
        public float depth;
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;
        /// <summary>
        /// Both conversions use the orthographic mapping even when orthographic is false; Unity
        /// switches to a perspective projection in that case.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 l = transform.InverseTransformPoint(p);
            return new Vector3((l.x / (orthographicSize * aspect) + 1) * 0.5f * pixelWidth, (l.y / orthographicSize + 1) * 0.5f * pixelHeight, l.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s) => transform.TransformPoint(new Vector3(
            (s.x / pixelWidth * 2 - 1) * orthographicSize * aspect, (s.y / pixelHeight * 2 - 1) * orthographicSize, s.z));
    }

    public struct AnimatorStateInfo
    {
        public int fullPathHash, shortNameHash;
        public float normalizedTime;
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    // Keeps the current state and the parameters; behaviours hear each state change.
    public class Animator : Behaviour
    {
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        AnimatorStateInfo state;

        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
            }
            return (int)~crc;
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            T b = behaviours.OfType<T>().FirstOrDefault();
            if (b == null && gameObject.placeholder) behaviours.Add(b = ScriptableObject.CreateInstance<T>());
            return b;
        }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => state;
        public bool IsInTransition(int layerIndex) => false;
        public void Play(string stateName, int layer = -1, float normalizedTime = 0) => Play(StringToHash(stateName), layer, normalizedTime);
        /// <summary>
        /// Exit and enter reach the behaviours at once inside this call, normalizedTime keeps the
        /// value passed in and OnStateUpdate is never called; in Unity the state plays on over
        /// later frames, advancing normalizedTime and calling OnStateUpdate each frame.
        /// </summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0)
        {
            AnimatorStateInfo old = state;
            foreach (StateMachineBehaviour b in behaviours.ToArray()) if (old.fullPathHash != 0) b.OnStateExit(this, old, 0);
            state = new AnimatorStateInfo { fullPathHash = stateNameHash, shortNameHash = stateNameHash, normalizedTime = normalizedTime };
            foreach (StateMachineBehaviour b in behaviours.ToArray()) b.OnStateEnter(this, state, 0);
        }
        /// <summary>
        /// The state changes at once with no blend, which is why IsInTransition can always answer
        /// false; Unity blends over fixedTransitionDuration and reports a transition meanwhile.
        /// </summary>
        public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration, int layer = -1) => Play(stateHashName, layer);
        public void SetFloat(string name, float value) => floats[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => floats[id] = value;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => floats.TryGetValue(id, out float v) ? v : 0;
    }

    // Real HTTP through HttpClient; the frame loop polls isDone.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task<byte[]> task;
        public readonly string url;
        public WWW(string url)
        {
            this.url = url;
            task = client.GetByteArrayAsync(url);
        }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            var content = new ByteArrayContent(postData ?? new byte[0]);
            var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = content };
            foreach (var h in headers ?? new Dictionary<string, string>())
                if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value)) content.Headers.TryAddWithoutValidation(h.Key, h.Value);
            task = client.SendAsync(request).ContinueWith(t => { t.Result.EnsureSuccessStatusCode(); return t.Result.Content.ReadAsByteArrayAsync().Result; });
        }
        // A frame that polls a pending request takes a millisecond of real time, so the frame loop waits for the network.
        public bool isDone { get { if (!task.IsCompleted) System.Threading.Thread.Sleep(1); return task.IsCompleted; } }
        public override bool keepWaiting => !isDone;
        /// <summary>
        /// Progress is only ever 0 or 1 here; Unity reports the fraction downloaded in between.
        /// </summary>
        public float progress => isDone ? 1 : 0;
        public string error => !isDone ? null : task.IsFaulted ? task.Exception.GetBaseException().Message : task.IsCanceled ? "canceled" : null;
        public byte[] bytes => isDone && error == null ? task.Result : new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
        public Texture2D texture => Texture2D.FromImage(bytes);
        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
        public void Dispose() { }
    }
}

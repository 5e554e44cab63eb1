// Stand-in for the Unity engine (not Unity's code): audio, microphone device, renderers, particles, animators, 2D colliders, cameras, screen, Android Java bridge.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>PCM samples as interleaved floats.</summary>
    public sealed class AudioClip : Object
    {
        float[] data = new float[0];
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency == 0 ? 0 : samples / (float)frequency;
        /// <summary>
        /// The stream argument is ignored here, so the clip always keeps all its samples in one
        /// array; in Unity, stream true makes a streamed clip.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
        public bool GetData(float[] data, int offsetSamples)
        {
            if (this.data.Length == 0) return false;
            for (int i = 0; i < data.Length; i++) data[i] = this.data[(offsetSamples * channels + i) % this.data.Length];
            return true;
        }
        public bool SetData(float[] data, int offsetSamples)
        {
            if (this.data.Length == 0) return false;
            for (int i = 0; i < data.Length; i++) this.data[(offsetSamples * channels + i) % this.data.Length] = data[i];
            return true;
        }

        /// <summary>Decodes a RIFF WAV (PCM 8/16/24/32 bit or 32-bit float); other data gives an empty clip.</summary>
        internal static AudioClip FromFile(string name, byte[] bytes)
        {
            try
            {
                var r = new BinaryReader(new MemoryStream(bytes));
                if (new string(r.ReadChars(4)) != "RIFF") throw new InvalidDataException("not a RIFF WAV file");
                r.ReadInt32();
                r.ReadChars(4);
                int format = 1, ch = 1, rate = 44100, bits = 16;
                while (r.BaseStream.Position + 8 <= bytes.Length)
                {
                    string id = new string(r.ReadChars(4));
                    int size = r.ReadInt32();
                    long next = r.BaseStream.Position + size + (size & 1);
                    if (id == "fmt ") { format = r.ReadInt16(); ch = r.ReadInt16(); rate = r.ReadInt32(); r.ReadInt32(); r.ReadInt16(); bits = r.ReadInt16(); }
                    else if (id == "data")
                    {
                        int bps = bits / 8, n = Math.Min(size, bytes.Length - (int)r.BaseStream.Position) / bps;
                        var clip = Create(name, n / ch, ch, rate, false);
                        for (int i = 0; i < n / ch * ch; i++)
                            clip.data[i] = format == 3 ? r.ReadSingle()
                                : bits == 8 ? (r.ReadByte() - 128) / 128f
                                : bits == 16 ? r.ReadInt16() / 32768f
                                : bits == 24 ? ((r.ReadByte() | r.ReadByte() << 8 | (sbyte)r.ReadByte() << 16)) / 8388608f
                                : r.ReadInt32() / 2147483648f;
                        return clip;
                    }
                    r.BaseStream.Position = next;
                }
                throw new InvalidDataException("no data chunk");
            }
            catch (Exception e)
            {
                Debug.LogWarning("AudioClip " + name + ": " + e.Message + "; the clip is empty");
                return Create(name, 0, 1, 44100, false);
            }
        }
    }

    /// <summary>Plays nothing; isPlaying holds for the clip's length in game time.</summary>
    public class AudioSource : Behaviour
    {
        float startTime;
        bool playing;
        public AudioClip clip { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool loop { get; set; }
        public bool isPlaying => playing && clip != null && enabled && gameObject.activeInHierarchy && (loop || Time.time - startTime < clip.length);
        public void Play() { startTime = Time.time; playing = true; }
        public void Stop() => playing = false;
        void OnEnable() { if (playOnAwake && clip != null) Play(); }
        void OnDisable() => Stop();
    }

    /// <summary>Device stand-in: records silence at the asked length and rate, in game time.</summary>
    public static class Microphone
    {
        static AudioClip clip;
        static bool looping, recording;
        static float started;
        /// <summary>
        /// deviceName is ignored here: every name records into the same static clip, and a second
        /// Start replaces it, where Unity records from the named device, with null meaning the
        /// default one.
        /// </summary>
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            looping = loop;
            recording = true;
            started = Time.time;
            return clip;
        }
        public static void End(string deviceName) => recording = false;
        public static bool IsRecording(string deviceName) => recording && (looping || Time.time - started < clip.length);
        public static int GetPosition(string deviceName)
        {
            if (clip == null || !recording) return 0;
            int pos = (int)((Time.time - started) * clip.frequency);
            return looping ? pos % Math.Max(1, clip.samples) : Math.Min(pos, clip.samples);
        }
    }

    public class Renderer : Component
    {
        public int sortingOrder { get; set; }
    }

    public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

    public sealed class ParticleSystem : Component
    {
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public bool loop { get => ps.loop; set => ps.loop = value; }
            public float duration { get => ps.duration; set => ps.duration = value; }
            public float startDelayMultiplier { get => ps.startDelay; set => ps.startDelay = value; }
        }
        bool loop = true;
        float duration = 5, startDelay;
        public MainModule main => new MainModule(this);
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        internal virtual Vector2 boxSize => Vector2.zero;
        internal Rect WorldBox
        {
            get
            {
                Vector3 s = transform.lossyScale, c = transform.TransformPoint(offset);
                Vector2 size = new Vector2(Math.Abs(boxSize.x * s.x), Math.Abs(boxSize.y * s.y));
                return new Rect(c.x - size.x / 2, c.y - size.y / 2, size.x, size.y);
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override Vector2 boxSize => size;
    }

    public static class Physics2D
    {
        /// <summary>Axis-aligned boxes; the angle is not applied.</summary>
        public static int OverlapBoxNonAlloc(Vector2 point, Vector2 size, float angle, Collider2D[] results, int layerMask = -5)
        {
            var box = new Rect(point.x - size.x / 2, point.y - size.y / 2, size.x, size.y);
            int n = 0;
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                if (n >= results.Length) break;
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Rect r = c.WorldBox;
                if (r.xMax >= box.xMin && r.xMin <= box.xMax && r.yMax >= box.yMin && r.yMin <= box.yMax) results[n++] = c;
            }
            return n;
        }
    }

    /// <summary>Screen and world points map one to one.</summary>
    public class Camera : Behaviour
    {
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
        public Vector3 WorldToScreenPoint(Vector3 position) => position;
    }

    /// <summary>Device stand-in: each call is logged and answers the type's default (an empty array for arrays, a stand-in object for Java objects).</summary>
    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; Log("new", args); }
        void Log(string method, object[] args) => Debug.Log("[Android] " + className + "." + method + "(" + string.Join(", ", (args ?? new object[0]).Select(a => a?.ToString() ?? "null")) + ")");
        // A returned Java object is named after where it came from, e.g. UnityPlayer.currentActivity.
        T Default<T>(string member)
        {
            if (typeof(T).IsArray) return (T)(object)Array.CreateInstance(typeof(T).GetElementType(), 0);
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T))) return (T)(object)new AndroidJavaObject(className + "." + member);
            return default(T);
        }
        public void Call(string methodName, params object[] args) => Log(methodName, args);
        public T Call<T>(string methodName, params object[] args) { Log(methodName, args); return Default<T>(methodName); }
        public void CallStatic(string methodName, params object[] args) => Log(methodName, args);
        public T CallStatic<T>(string methodName, params object[] args) { Log(methodName, args); return Default<T>(methodName); }
        public T GetStatic<T>(string fieldName) { Log(fieldName, null); return Default<T>(fieldName); }
        /// <summary>
        /// Dispose does nothing in this stub; in Unity it releases the reference to the Java
        /// object.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

// Stand-in for the Unity engine (not Unity's code): WWW, asset bundles (zip files), scenes, textures, sprites, text assets, PlayerPrefs, JsonUtility.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal volatile bool done;
        public bool isDone => done;
        /// <summary>
        /// Progress jumps straight from 0 to 1 here, while Unity reports fractional values as a
        /// load proceeds.
        /// </summary>
        public float progress => done ? 1 : 0;
    }

    /// <summary>file:// (or a bare path) is read from disk at once; http(s) runs on a worker thread.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        volatile bool done;
        volatile float prog;
        byte[] data;
        string err;
        HttpWebRequest request;
        AssetBundle bundle;
        public string url { get; }
        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                new Thread(() => Fetch(postData, headers)) { IsBackground = true }.Start();
            else
            {
                string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring(7) : url;
                while (path.StartsWith("//")) path = path.Substring(1);
                try { data = File.ReadAllBytes(path); }
                catch (Exception e) { err = "Couldn't open file " + path + ": " + e.Message; }
                Finish();
            }
        }

        void Fetch(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                request = (HttpWebRequest)WebRequest.Create(url);
                if (postData != null)
                {
                    request.Method = "POST";
                    foreach (var h in headers ?? new Dictionary<string, string>())
                        if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) request.ContentType = h.Value; else request.Headers[h.Key] = h.Value;
                    request.ContentLength = postData.Length;
                    using (var s = request.GetRequestStream()) s.Write(postData, 0, postData.Length);
                }
                HttpWebResponse response;
                try { response = (HttpWebResponse)request.GetResponse(); }
                catch (WebException e) when (e.Response is HttpWebResponse r) { response = r; err = (int)r.StatusCode + " " + r.StatusDescription; }
                using (response)
                using (var s = response.GetResponseStream())
                {
                    var ms = new MemoryStream();
                    var buf = new byte[16384];
                    for (int n; (n = s.Read(buf, 0, buf.Length)) > 0;)
                    {
                        ms.Write(buf, 0, n);
                        if (response.ContentLength > 0) prog = Math.Min(0.99f, ms.Length / (float)response.ContentLength);
                    }
                    data = ms.ToArray();
                }
            }
            catch (Exception e) { err = err ?? e.Message; }
            Finish();
        }

        void Finish() { prog = 1; done = true; }
        public override bool keepWaiting => !done;
        public bool isDone => done;
        public float progress => prog;
        public string error => done ? err : null;
        public byte[] bytes => done && data != null ? data : new byte[0];
        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }
        string FileName => Path.GetFileName(url.Split('?')[0]);
        public AssetBundle assetBundle => bundle ?? (done && data != null ? bundle = AssetBundle.Open(FileName, data) : null);
        /// <summary>
        /// The threeD and stream arguments are ignored in this stub, whereas Unity uses them to set
        /// the clip up for 3D sound and for streaming.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD, bool stream) => AudioClip.FromFile(Path.GetFileNameWithoutExtension(FileName), bytes);
        public void Dispose() { if (!done) request?.Abort(); }
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
        public Dictionary<string, string> headers => new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value))));
    }

    /// <summary>A bundle file is a zip archive; each entry is one asset named &lt;asset&gt;.&lt;ext&gt;.</summary>
    public sealed class AssetBundle : Object
    {
        static readonly List<AssetBundle> loaded = new List<AssetBundle>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            return Open(Path.GetFileName(path), File.ReadAllBytes(path));
        }

        internal static AssetBundle Open(string name, byte[] data)
        {
            if (loaded.Any(b => b.name == name))
            {
                Debug.LogError("The AssetBundle '" + name + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            var bundle = new AssetBundle { name = name };
            try
            {
                using (var zip = new ZipFile(new MemoryStream(data)))
                    foreach (ZipEntry entry in zip)
                        if (entry.IsFile)
                            using (var s = zip.GetInputStream(entry))
                            {
                                var ms = new MemoryStream();
                                s.CopyTo(ms);
                                bundle.entries[Path.GetFileName(entry.Name)] = ms.ToArray();
                            }
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to read data for the AssetBundle '" + name + "': " + e.Message);
                return null;
            }
            loaded.Add(bundle);
            return bundle;
        }

        string Entry(string assetName) => entries.Keys.FirstOrDefault(k => string.Equals(k, assetName, StringComparison.OrdinalIgnoreCase))
            ?? entries.Keys.FirstOrDefault(k => string.Equals(Path.GetFileNameWithoutExtension(k), assetName, StringComparison.OrdinalIgnoreCase));
        internal static bool HasScene(string scene) => loaded.Any(b => b.entries.Keys.Any(k => string.Equals(k, scene + ".unity", StringComparison.OrdinalIgnoreCase)));

        public Object LoadAsset(string name)
        {
            string key = Entry(name);
            if (key == null || key.EndsWith(".unity", StringComparison.OrdinalIgnoreCase)) return null;
            if (!assets.TryGetValue(key, out Object asset) || asset == null) assets[key] = asset = Make(key, entries[key]);
            return asset;
        }

        static Object Make(string key, byte[] data)
        {
            string name = Path.GetFileNameWithoutExtension(key);
            switch (Path.GetExtension(key).ToLowerInvariant())
            {
                case ".prefab":
                    var go = new GameObject(name, true, false);
                    foreach (string line in Encoding.UTF8.GetString(data).Split('\n').Select(l => l.Trim().TrimStart('\uFEFF')).Where(l => l.Length > 0))
                    {
                        Type t = FindType(line);
                        if (t == null) Debug.LogWarning("The referenced script (" + line + ") on prefab " + name + " is missing!");
                        else go.AddComponent(t);
                    }
                    return go;
                case ".png":
                case ".jpg":
                case ".jpeg":
                    var tex = new Texture2D(2, 2) { name = name };
                    tex.LoadImage(data);
                    return new Sprite { texture = tex, name = name };
                case ".wav":
                    return AudioClip.FromFile(name, data);
                default:
                    return new TextAsset(data) { name = name };
            }
        }

        static Type FindType(string name)
        {
            lock (types)
            {
                if (types.TryGetValue(name, out Type t)) return t;
                var all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a =>
                {
                    try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); }
                }).Where(x => typeof(Component).IsAssignableFrom(x)).ToList();
                return types[name] = all.FirstOrDefault(x => x.FullName == name) ?? all.FirstOrDefault(x => x.Name == name);
            }
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            loaded.Remove(this);
            if (unloadAllLoadedObjects) foreach (Object a in assets.Values) DestroyImmediate(a);
            assets.Clear();
            destroyed = true;
        }
        public static void UnloadAllAssetBundles(bool unloadAllObjects) { foreach (var b in loaded.ToArray()) b.Unload(unloadAllObjects); }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        internal TextAsset(byte[] data) { this.data = data; }
        public byte[] bytes => (byte[])data.Clone();
        public string text => Encoding.UTF8.GetString(data);
        public override string ToString() => text;
    }

    public enum TextureFormat { RGBA32 = 4, PVRTC_RGB4 = 32, ETC_RGB4 = 34 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public TextureFormat format { get; private set; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { this.width = width; this.height = height; this.format = format; }
        /// <summary>Reads the image's size (PNG, JPG and what System.Drawing reads); nothing is drawn.</summary>
        public bool LoadImage(byte[] data)
        {
            try
            {
                using (var bmp = new System.Drawing.Bitmap(new MemoryStream(data)))
                {
                    width = bmp.Width;
                    height = bmp.Height;
                }
                format = TextureFormat.RGBA32;
                return true;
            }
            catch (Exception) { width = height = 8; return false; }
        }
        /// <summary>
        /// An empty body: Unity compresses the texture here and changes its format, while this stub
        /// leaves format and size as they were.
        /// </summary>
        public void Compress(bool highQuality) { }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
    }

    /// <summary>Kept as JSON in PlayerPrefs.json under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static string loadedFrom;
        static Dictionary<string, object> prefs;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, object> Prefs
        {
            get
            {
                if (prefs == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    prefs = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();
                }
                return prefs;
            }
        }
        /// <summary>
        /// Every set is written to disk at once in this stub, whereas Unity keeps changes in memory
        /// until Save is called or the application quits.
        /// </summary>
        static void Set(string key, object value) { Prefs[key] = value; Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Prefs, Formatting.Indented));
        }
        public static void SetString(string key, string value) => Set(key, value);
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
    }

    /// <summary>Public and [SerializeField] fields, as Unity's serializer sees them, through Newtonsoft.Json.</summary>
    public static class JsonUtility
    {
        /// <summary>
        /// Newtonsoft still writes field types that Unity's serializer skips, such as dictionaries,
        /// so this stub's JSON can hold data that Unity's JsonUtility would leave out.
        /// </summary>
        sealed class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                var list = new List<MemberInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType)));
                return list;
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(), ObjectCreationHandling = ObjectCreationHandling.Replace, ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var sw = new StringWriter();
            using (var w = new JsonTextWriter(sw) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
                JsonSerializer.Create(settings).Serialize(w, obj);
            return sw.ToString();
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite) => JsonConvert.PopulateObject(json, objectToOverwrite, settings);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    /// <summary>Scenes are built by the host (RegisterScene) or are empty scenes named in a loaded bundle. Loads happen at the start of the next frame.</summary>
    public static class SceneManager
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<KeyValuePair<string, AsyncOperation>> pending = new List<KeyValuePair<string, AsyncOperation>>();
        static Scene active;
        public static void RegisterScene(string name, Action build) => scenes[name] = build;
        public static Scene GetActiveScene() => active;
        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName);
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!scenes.ContainsKey(sceneName) && !AssetBundle.HasScene(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation();
            pending.Add(new KeyValuePair<string, AsyncOperation>(sceneName, op));
            return op;
        }
        internal static void LoadPending()
        {
            while (pending.Count > 0)
            {
                var p = pending[0];
                pending.RemoveAt(0);
                EngineLoop.DestroyScene();
                active = new Scene { name = p.Key };
                if (scenes.TryGetValue(p.Key, out Action build))
                    try { build(); } catch (Exception e) { Debug.LogException(e); }
                p.Value.done = true;
            }
        }
        internal static void Reset() { pending.Clear(); active = default(Scene); }
    }
}

namespace UnityEngine.Networking
{
    // src imports this namespace but calls none of its members; this keeps the namespace present.
    internal static class NamespaceAnchor { }
}

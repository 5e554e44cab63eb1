// Stand-in for the Unity engine (not Unity's code): the frame loop, lifecycle messages, coroutines, cloning, Time, Debug, Application, Input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace UnityEngine
{
    /// <summary>The host's frame loop: Tick runs one frame, Reset clears the world between runs.</summary>
    public static class EngineLoop
    {
        public static Thread mainThread = Thread.CurrentThread;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
        static float fixedLeft;

        public static void Tick(float deltaTime)
        {
            mainThread = Thread.CurrentThread;
            Input.NextFrame();
            Time.Step(deltaTime);
            SceneManagement.SceneManager.LoadPending();
            foreach (var b in behaviours.ToArray())
                if (!b.started && b.awoken && !b.destroyed && b.isActiveAndEnabled)
                {
                    b.started = true;
                    if (Call(b, "Start") is IEnumerator e && b is MonoBehaviour m) StartCoroutine(m, e);
                }
            for (fixedLeft += Time.deltaTime; fixedLeft >= Time.fixedDeltaTime - 1e-5f; fixedLeft -= Time.fixedDeltaTime)
            {
                Time.inFixed = true;
                Broadcast("FixedUpdate");
                Time.inFixed = false;
            }
            Broadcast("Update");
            StepCoroutines();
            Broadcast("LateUpdate");
            // OnGUI runs once per frame here; Unity can call it several times per frame, once for
            // each GUI event such as layout and repaint.
            Broadcast("OnGUI");
            for (int i; (i = pendingDestroy.FindIndex(p => p.Value <= Time.time + 1e-4f)) >= 0;)
            {
                Object o = pendingDestroy[i].Key;
                pendingDestroy.RemoveAt(i);
                DestroyNow(o);
            }
        }

        public static void Reset()
        {
            mainThread = Thread.CurrentThread;
            for (int n = 0; n < 10 && objects.Count > 0; n++)
                foreach (GameObject g in objects.Where(g => g.transform.parentT == null).ToArray()) DestroyNow(g);
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); pendingDestroy.Clear();
            fixedLeft = 0;
            AssetBundle.UnloadAllAssetBundles(true);
            SceneManagement.SceneManager.Reset();
            Time.Reset();
            Input.Reset();
            Application.quitRequested = false;
        }

        static void Broadcast(string message)
        {
            foreach (var b in behaviours.ToArray())
                if (b.started && !b.destroyed && b.isActiveAndEnabled) Call(b, message);
        }

        internal static MethodInfo FindMethod(Type type, string name, bool withArg)
        {
            lock (methods)
            {
                if (methods.TryGetValue((type, name, withArg), out var found)) return found;
                MethodInfo zero = null, one = null;
                for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name)
                        {
                            int n = m.GetParameters().Length;
                            if (n == 0 && zero == null) zero = m;
                            if (n == 1 && one == null) one = m;
                        }
                return methods[(type, name, withArg)] = withArg ? one ?? zero : zero;
            }
        }

        static object Invoke(MethodInfo m, object target, object arg)
        {
            try { return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        internal static object Call(Component c, string name)
        {
            var m = FindMethod(c.GetType(), name, false);
            return m == null ? null : Invoke(m, c, null);
        }

        internal static void Send(GameObject g, string name, object arg, SendMessageOptions options)
        {
            bool any = false;
            foreach (GameObject x in g.Tree(false).ToList())
                foreach (var c in x.components.OfType<MonoBehaviour>().ToArray())
                {
                    var m = FindMethod(c.GetType(), name, arg != null);
                    if (m == null) continue;
                    any = true;
                    Invoke(m, c, arg);
                }
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        internal static Component AddComponent(GameObject g, Type type)
        {
            if (type == typeof(Transform)) return g.transform;
            if (type == typeof(RectTransform))
            {
                if (g.transform is RectTransform r) return r;
                Transform old = g.transform;
                var rt = new RectTransform { go = g, parentT = old.parentT, children = old.children };
                old.CopyTo(rt);
                if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
                foreach (Transform ch in rt.children) ch.parentT = rt;
                g.components[0] = rt;
                old.destroyed = true;
                return rt;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (g.GetComponent(r.m_Type0) == null) AddComponent(g, r.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = g;
            g.components.Add(c);
            if (c is Behaviour b) behaviours.Add(b);
            if (g.activeInHierarchy)
            {
                c.awoken = true;
                Call(c, "Awake");
                if (c is Behaviour be && be.enabled && !c.destroyed && g.activeInHierarchy) Call(c, "OnEnable");
            }
            return c;
        }

        internal static void Activation(GameObject g, bool on)
        {
            foreach (Component c in g.components.ToArray())
            {
                if (c.destroyed || g.activeInHierarchy != on) continue;
                if (on)
                {
                    if (!c.awoken) { c.awoken = true; Call(c, "Awake"); }
                    if (c is Behaviour b && b.enabled && !c.destroyed && g.activeInHierarchy) Call(c, "OnEnable");
                }
                else
                {
                    if (c is Behaviour b && b.enabled && c.awoken) Call(c, "OnDisable");
                    if (c is MonoBehaviour m) StopCoroutines(x => x.owner == m);
                }
            }
            foreach (Transform t in g.transform.children.ToArray())
                if (t.go.active) Activation(t.go, on);
        }

        internal static void DestroyNow(Object o)
        {
            if (o == null) return;
            if (o is GameObject g)
            {
                DestroyTree(g, g.activeInHierarchy);
                g.transform.parentT?.children.Remove(g.transform);
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (o is Component c) DestroyComponent(c, c.go.activeInHierarchy);
            else o.destroyed = true;
        }

        static void DestroyTree(GameObject g, bool active)
        {
            foreach (Component c in g.components.Skip(1).ToArray()) DestroyComponent(c, active);
            foreach (Transform t in g.transform.children.ToArray()) DestroyTree(t.go, active && t.go.active);
            g.destroyed = g.transform.destroyed = true;
            objects.Remove(g);
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c.destroyed) return;
            if (active && c.awoken && c is Behaviour b && b.enabled) Call(c, "OnDisable");
            if (c is MonoBehaviour m) StopCoroutines(x => x.owner == m);
            if (c.awoken) Call(c, "OnDestroy");
            c.destroyed = true;
            c.go.components.Remove(c);
            if (c is Behaviour be) behaviours.Remove(be);
        }

        /// <summary>Destroys every scene object not marked DontDestroyOnLoad (used by scene loading).</summary>
        internal static void DestroyScene()
        {
            foreach (GameObject g in objects.Where(g => g.transform.parentT == null && !g.dontDestroy).ToArray()) DestroyNow(g);
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            Advance(co);
            if (!co.done) coroutines.Add(co);
            return co;
        }

        internal static void StopCoroutines(Predicate<Coroutine> match)
        {
            foreach (var co in coroutines.ToArray()) if (match(co)) co.done = true;
        }

        static void Advance(Coroutine co)
        {
            co.frame = Time.frameCount;
            while (co.stack.Count > 0 && !co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); break; }
                if (co.done) return;
                if (!more) { co.stack.Pop(); continue; }
                object cur = top.Current;
                if (cur is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.wait = cur;
                return;
            }
            co.done = true;
        }

        static void StepCoroutines()
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner == null || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                // Only an unfinished AsyncOperation holds a coroutine back. Any other yielded
                // value lets it resume on the next frame. Unity instead waits out the time of a
                // WaitForSeconds, the end of the frame for WaitForEndOfFrame, and the whole run of
                // a yielded Coroutine.
                if (co.frame == Time.frameCount || co.wait is AsyncOperation a && !a.isDone) continue;
                co.wait = null;
                Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- Instantiate ----
        sealed class RefComparer : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) => ReferenceEquals(a, b);
            public int GetHashCode(object o) => RuntimeHelpers.GetHashCode(o);
        }

        internal static Object Clone(Object original, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            var map = new Dictionary<object, object>(new RefComparer());
            GameObject root = CloneObject(src, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component from) CopyFields(from, pair.Value, map, true);
            root.name = src.name + "(Clone)";
            root.active = false;
            if (parent != null) root.transform.SetParent(parent, false);
            else { root.transform.position = src.transform.position; root.transform.rotation = src.transform.rotation; }
            root.active = src.active;
            if (root.activeInHierarchy) Activation(root, true);
            return (Object)map[original];
        }

        static GameObject CloneObject(GameObject src, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name, false, src.transform is RectTransform) { active = src.active, layer = src.layer, tag = src.tag };
            map[src] = g;
            map[src.transform] = g.transform;
            foreach (Component c in src.components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.go = g;
                g.components.Add(copy);
                if (copy is Behaviour b) behaviours.Add(b);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.children)
            {
                Transform t = CloneObject(child.gameObject, map).transform;
                t.parentT = g.transform;
                g.transform.children.Add(t);
            }
            return g;
        }

        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static object MemberwiseCloneOf(object o) => memberwiseClone.Invoke(o, null);

        // Copies the fields Unity would serialize: all but [NonSerialized], delegates and plain non-serializable objects.
        static void CopyFields(object from, object to, Dictionary<object, object> map, bool top)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized) continue;
                    object v = f.GetValue(from);
                    if (top && (v is Delegate || !Copyable(v))) continue;
                    // Private fields are copied here even without [SerializeField]. Unity's
                    // Instantiate carries over only the fields it serializes, so such private
                    // fields start at their defaults there.
                    f.SetValue(to, CloneValue(v, map));
                }
        }

        static bool Copyable(object v) => v == null || v is Object || v is string || v is Array || v.GetType().IsValueType || v.GetType().IsSerializable;

        static object CloneValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v is Delegate || v.GetType().IsValueType) return v;
            if (map.TryGetValue(v, out var done)) return done;
            if (v is Object) return v;
            if (v is Array a)
            {
                var copy = (Array)a.Clone();
                map[v] = copy;
                if (!a.GetType().GetElementType().IsValueType)
                    for (int i = 0; i < a.Length; i++) copy.SetValue(CloneValue(a.GetValue(i), map), i);
                return copy;
            }
            if (!v.GetType().IsSerializable) return v;
            object c = MemberwiseCloneOf(v);
            map[v] = c;
            CopyFields(v, c, map, false);
            return c;
        }
    }

    public class YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int frame;
        internal bool done;
    }

    public static class Time
    {
        static double now;
        static float delta;
        internal static bool inFixed;
        static readonly Stopwatch clock = Stopwatch.StartNew();
        // As in the engine, game time can be read on the main thread only.
        public static float time => Thread.CurrentThread == EngineLoop.mainThread ? (float)now : throw new InvalidOperationException("get_time can only be called from the main thread.");
        public static float deltaTime => inFixed ? fixedDeltaTime : delta;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
        internal static void Step(float d) { delta = d; now += delta; frameCount++; }
        internal static void Reset() { now = 0; delta = 0; frameCount = 0; }
    }

    public static class Debug
    {
        static readonly object gate = new object();
        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Emit(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
        static void Write(LogType type, object message) => Emit(type, message == null ? "Null" : message.ToString(), new StackTrace(2, false).ToString());

        static void Emit(LogType type, string condition, string stackTrace)
        {
            lock (gate) Console.WriteLine(type == LogType.Log ? condition : type + ": " + condition + (type == LogType.Exception ? "\n" + stackTrace : ""));
            if (Thread.CurrentThread == EngineLoop.mainThread) Application.RaiseLog(condition, stackTrace, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        static bool inLog;
        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (inLog) return;
            inLog = true;
            try { logMessageReceived?.Invoke(condition, stackTrace, type); }
            catch (Exception e) { Console.WriteLine("Exception in log handler: " + e); }
            finally { inLog = false; }
        }
        /// <summary>
        /// These paths and the version are settable defaults in this stub; in Unity they are
        /// read-only and come from the running player.
        /// </summary>
        public static string dataPath { get; set; } = System.IO.Path.Combine(Environment.CurrentDirectory, "Data");
        public static string persistentDataPath { get; set; } = System.IO.Path.Combine(Environment.CurrentDirectory, "persistent");
        public static string streamingAssetsPath { get; set; } = System.IO.Path.Combine(Environment.CurrentDirectory, "Data", "StreamingAssets");
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;
        public static string version { get; set; } = "1.0";
        /// <summary>
        /// This is always false here, even when the code runs under the editor in Unity.
        /// </summary>
        public static bool isEditor => false;
        public static bool quitRequested { get; internal set; }
        /// <summary>
        /// Quitting only logs and sets quitRequested, which the host has to check; Unity's player
        /// actually exits. OpenURL likewise only logs the address instead of opening it.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); quitRequested = true; }
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL " + url);
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        static HashSet<KeyCode> keysNext = new HashSet<KeyCode>(), keys = new HashSet<KeyCode>();
        static HashSet<int> upsNext = new HashSet<int>(), ups = new HashSet<int>();
        public static Vector3 mousePosition { get; set; }
        public static void PressKey(KeyCode key) => keysNext.Add(key);
        public static void ReleaseMouseButton(int button) => upsNext.Add(button);
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        public static bool GetMouseButtonUp(int button) => ups.Contains(button);
        internal static void NextFrame()
        {
            keys = keysNext; keysNext = new HashSet<KeyCode>();
            ups = upsNext; upsNext = new HashSet<int>();
        }
        internal static void Reset() { keys.Clear(); keysNext.Clear(); ups.Clear(); upsNext.Clear(); mousePosition = Vector3.zero; GUILayout.pressed.Clear(); }
    }

    public static class GUILayout
    {
        internal static readonly List<string> pressed = new List<string>();
        public static void Press(string label) => pressed.Add(label);
        /// <summary>
        /// Each Press makes exactly one later Button call with the same label return true, whatever
        /// the frame. Nothing is drawn, unlike Unity's GUILayout.Button, which returns true only
        /// when the user clicks the button.
        /// </summary>
        public static bool Button(string text) => pressed.Remove(text);
    }
}

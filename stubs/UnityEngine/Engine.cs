// Stand-in for the Unity engine's player loop: lifecycle messages by name, coroutines, Invoke,
// delayed Destroy and scene loading through the host's scene builders. The host drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Progress jumps from 0 to 1 when the load is done, while Unity's climbs through the
        /// values in between.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal string methodName;
        internal float waitUntil;
        internal Func<bool> waitFor;
        internal bool done;
        internal bool Runs(IEnumerator e) => stack.Contains(e);
    }

    /// <summary>The host's handle on the engine stand-in: builds scenes, runs frames.</summary>
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour mb, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly List<(string scene, AsyncOperation op)> loads = new List<(string, AsyncOperation)>();
        static int building;

        /// <summary>Builds the named scene's objects; set by the host. Returns false for an unknown scene.</summary>
        public static Func<string, bool> SceneBuilder;
        /// <summary>The scenes' names in build order (their index is the level given to OnLevelWasLoaded).</summary>
        public static List<string> Scenes = new List<string>();
        /// <summary>Called once a frame after LateUpdate, for the plug-in stand-ins that tick.</summary>
        public static event Action Tick;
        public static string ActiveScene = "";
        public static int FrameCount;

        /// <summary>Back to an empty engine: no objects, time 0 (tests call it between runs).</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToArray()) go.destroyed = true;
            objects.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear(); loads.Clear();
            Tick = null; ActiveScene = ""; FrameCount = 0; building = 0;
            Time.time = Time.unscaledTime = 0; Time.deltaTime = 0;
            Input.Reset();
            Screen.width = 1080; Screen.height = 1920; SystemInfo.systemMemorySize = 2048;
            Application.systemLanguage = SystemLanguage.English; Application.microphoneAllowed = true; Application.lastOpenedURL = null;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Handheld.vibrations = 0; RenderTexture.active = null; PlayerPrefs.Reload();
            lock (Debug.lines) Debug.lines.Clear();
        }

        internal static void Register(GameObject go) => objects.Add(go);
        internal static IEnumerable<GameObject> Live() => objects.Where(o => !o.destroyed).ToArray();
        /// <summary>Every GameObject alive, active or not.</summary>
        public static GameObject[] Objects() => objects.Where(o => !o.destroyed).ToArray();
        internal static IEnumerable<MonoBehaviour> Behaviours(GameObject go) => go.components.OfType<MonoBehaviour>().Where(b => !b.destroyed).ToArray();

        /// <summary>Runs a scene's construction: lifecycle messages wait until it is all built, as a loaded scene's do.</summary>
        public static void Build(Action build)
        {
            building++;
            try { build(); }
            finally { building--; }
            if (building == 0) foreach (var go in Live()) if (go.activeInHierarchy) Awaken(go);
        }

        internal static void Added(Component c)
        {
            if (building == 0 && c is MonoBehaviour mb && c.gameObject.activeInHierarchy)
            {
                c.gameObject.awoken = true;
                Wake(mb);
                if (mb.enabled) Call(mb, "OnEnable");
            }
        }

        static void Wake(MonoBehaviour mb)
        {
            if (mb.awoken) return;
            mb.awoken = true;
            Call(mb, "Awake");
        }

        static void Awaken(GameObject go)
        {
            if (go.awoken) return;
            go.awoken = true;
            foreach (var mb in Behaviours(go))
            {
                if (go.destroyed || !go.activeInHierarchy) return;
                Wake(mb);
                if (mb.enabled && !mb.destroyed) Call(mb, "OnEnable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (building > 0) return;
            foreach (var t in Hierarchy(go.transform))
            {
                var g = t.gameObject;
                if (!g.activeSelf && g != go) continue;
                if (nowActive)
                {
                    if (!g.activeInHierarchy) continue;
                    if (!g.awoken) { Awaken(g); continue; }
                    foreach (var mb in Behaviours(g)) if (mb.enabled && g.activeInHierarchy) { Wake(mb); Call(mb, "OnEnable"); }
                }
                else
                {
                    StopCoroutines(g);
                    foreach (var mb in Behaviours(g)) if (mb.enabled && mb.awoken) Call(mb, "OnDisable");
                }
            }
        }

        internal static void EnabledChanged(MonoBehaviour mb, bool enabled)
        {
            if (building > 0) return;
            if (enabled) { Wake(mb); Call(mb, "OnEnable"); }
            else Call(mb, "OnDisable");
        }

        static IEnumerable<Transform> Hierarchy(Transform t)
        {
            yield return t;
            foreach (var c in t.children.ToArray()) foreach (var d in Hierarchy(c)) yield return d;
        }

        internal static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return methods[(type, name)] = m;
        }

        /// <summary>Calls a message by name, private or public, as Unity does; an exception is logged and the frame goes on.</summary>
        internal static bool Call(MonoBehaviour mb, string name, object arg = null, bool passArg = false)
        {
            var m = Find(mb.GetType(), name);
            if (m == null || mb.destroyed) return false;
            try
            {
                var ps = m.GetParameters();
                object[] args = ps.Length == 0 ? null : new[] { passArg || arg != null ? Convert(arg, ps[0].ParameterType) : Default(ps[0]) };
                var r = m.Invoke(mb, args);
                if (r is IEnumerator e) StartCoroutine(mb, e, null);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
            catch (Exception ex) { Debug.LogException(ex); }
            return true;
        }

        static object Default(ParameterInfo p) => p.HasDefaultValue ? p.DefaultValue : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null;
        static object Convert(object v, Type t) => v == null || t.IsInstanceOfType(v) ? v : System.Convert.ChangeType(v, t, System.Globalization.CultureInfo.InvariantCulture);

        // Coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
        {
            var c = new Coroutine { owner = mb, methodName = methodName };
            c.stack.Push(routine);
            if (!mb.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
                c.done = true;
                return c;
            }
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour mb, Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines.ToArray()) if (c.owner == (object)mb && which(c)) { c.done = true; coroutines.Remove(c); }
        }

        static void StopCoroutines(GameObject go)
        {
            foreach (var c in coroutines.ToArray()) if (c.owner.gameObject == (object)go) { c.done = true; coroutines.Remove(c); }
        }

        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0) { c.done = true; break; }
                var e = c.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); c.done = true; break; }
                if (!more) { c.stack.Pop(); continue; }
                switch (e.Current)
                {
                    case WaitForSeconds w: c.waitUntil = Time.time + w.seconds; return;
                    case AsyncOperation op: c.waitFor = () => op.isDone; return;
                    case WWW www: c.waitFor = () => www.isDone; return;
                    case Coroutine other: c.waitFor = () => other.done; return;
                    case IEnumerator nested: c.stack.Push(nested); continue;
                    default: c.waitUntil = -1; c.waitFor = null; return;
                }
            }
            coroutines.Remove(c);
        }

        static void RunCoroutines()
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || c.owner.destroyed) { coroutines.Remove(c); continue; }
                if (c.waitFor != null) { if (!c.waitFor()) continue; c.waitFor = null; }
                else if (c.waitUntil > Time.time + 1e-4f) continue; // 0.1 ms: the float clock's rounding, so 3 frames of 1/30 s make 0.1 s
                c.waitUntil = 0;
                Step(c);
            }
        }

        // Invoke and Destroy
        internal static void Invoke(MonoBehaviour mb, string method, float t) => invokes.Add((mb, method, Time.time + t));

        internal static void Destroy(Object obj, float t)
        {
            if (obj is null) return;
            // Anything that is neither a GameObject nor a Component, with no delay, is marked
            // destroyed at once, unlike Unity, which puts every Destroy off until after the
            // current Update loop.
            if (t <= 0 && !(obj is GameObject) && !(obj is Component)) { obj.destroyed = true; return; }
            destroys.Add((obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) ActiveChanged(go, false);
                foreach (var t in Hierarchy(go.transform))
                {
                    foreach (var mb in Behaviours(t.gameObject)) { if (mb.awoken) Call(mb, "OnDestroy"); mb.destroyed = true; }
                    foreach (var c in t.gameObject.components) c.destroyed = true;
                    t.gameObject.destroyed = true;
                }
                go.transform.parent?.children.Remove(go.transform);
                objects.RemoveAll(o => o.destroyed);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb && mb.enabled && c.gameObject.activeInHierarchy) Call(mb, "OnDisable");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        /// <summary>Copies a GameObject with its children and components; references inside the copy point at the copy.</summary>
        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<object, object>();
            building++;
            GameObject copy;
            try
            {
                copy = CopyTree(original, null, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component from && !(from is Transform))
                        CopyFields(from, (Component)pair.Value, map);
            }
            finally { building--; }
            copy.name = original.name + "(Clone)";
            if (building == 0) foreach (var t in Hierarchy(copy.transform)) if (t.gameObject.activeInHierarchy) Awaken(t.gameObject);
            return copy;
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes) { tag = src.tag, layer = src.layer };
            go.activeSelfValue = src.activeSelfValue;
            map[src] = go; map[src.transform] = go.transform;
            var st = src.transform; var dt = go.transform;
            dt.localPosition = st.localPosition; dt.localScale = st.localScale; dt.localRotation = st.localRotation; dt.euler = st.euler;
            if (st is RectTransform sr && dt is RectTransform dr) { dr.sizeDelta = sr.sizeDelta; dr.pivot = sr.pivot; }
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (var c in src.components)
                if (!(c is Transform)) map[c] = go.AddComponent(c.GetType());
            foreach (var ch in src.transform.children) CopyTree(ch.gameObject, go.transform, map);
            return go;
        }

        /// <summary>
        /// Each instance field declared below Component is copied as it stands, private and
        /// unserialized ones too, and a list or array ends up shared with the original, unlike
        /// Unity's Instantiate, which copies only serialized fields and gives the copy its own
        /// lists and arrays; a reference to an Object inside the cloned tree is redirected to its
        /// copy, and one outside it is kept.
        /// </summary>
        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(from);
                    if (v is Object o && map.TryGetValue(o, out var mapped)) v = mapped;
                    f.SetValue(to, v);
                }
        }

        // Scenes
        internal static AsyncOperation LoadScene(string name)
        {
            var op = new AsyncOperation();
            loads.Add((name, op));
            return op;
        }

        /// <summary>Loads a scene at once: what is not kept across loads is destroyed, then the host builds the scene.</summary>
        public static void LoadNow(string name)
        {
            foreach (var go in Live().Where(g => g.transform.parent == null && !g.keep).ToArray()) DestroyNow(go);
            ActiveScene = name;
            // A name not yet in Scenes is appended and so gets the next index, even when no
            // builder knows it, unlike Unity, where build indices come from the build settings and
            // a scene missing from them can't be loaded.
            if (!Scenes.Contains(name)) Scenes.Add(name);
            bool known = false;
            Build(() => known = SceneBuilder != null && SceneBuilder(name));
            if (!known) Debug.LogError("Scene '" + name + "' couldn't be loaded");
            else Debug.Log("Scene loaded: " + name);
            int level = Scenes.IndexOf(name);
            foreach (var go in Live()) if (go.activeInHierarchy) foreach (var mb in Behaviours(go)) if (mb.enabled) Call(mb, "OnLevelWasLoaded", level, true);
        }

        /// <summary>Runs one frame of deltaTime seconds.</summary>
        public static void Frame(float deltaTime)
        {
            // A frame gives the app's worker threads (the swap, the detector's preload) time to run,
            // as a phone's frame does; while a web request is out it takes its real time.
            System.Threading.Thread.Sleep(WWW.pending > 0 ? (int)(deltaTime * 1000) : 1);
            Time.deltaTime = Time.unscaledDeltaTime = deltaTime;
            Time.time += deltaTime; Time.unscaledTime += deltaTime;
            FrameCount++;
            foreach (var go in Live())
                foreach (var mb in Behaviours(go))
                    if (!mb.started && mb.awoken && mb.enabled && go.activeInHierarchy) { mb.started = true; Call(mb, "Start"); }
            ForEachActive("Update");
            foreach (var inv in invokes.ToArray())
                if (inv.at <= Time.time) { invokes.Remove(inv); if (!inv.mb.destroyed) Call(inv.mb, inv.method); }
            RunCoroutines();
            ForEachActive("LateUpdate");
            foreach (var go in Live())
                if (go.activeInHierarchy && go.GetComponent<Camera>() is Camera cam && cam.enabled)
                    foreach (var mb in Behaviours(go)) if (mb.enabled) Call(mb, "OnPostRender");
            try { Tick?.Invoke(); } catch (Exception ex) { Debug.LogException(ex); }
            foreach (var d in destroys.ToArray()) if (d.at <= Time.time) { destroys.Remove(d); DestroyNow(d.obj); }
            Input.EndFrame();
            foreach (var l in loads.ToArray()) { loads.Remove(l); LoadNow(l.scene); l.op.isDone = true; }
            // What a loaded scene's Awake destroys goes before its Start, as in Unity.
            foreach (var d in destroys.ToArray()) if (d.at <= Time.time) { destroys.Remove(d); DestroyNow(d.obj); }
        }

        static void ForEachActive(string message)
        {
            foreach (var go in Live())
                foreach (var mb in Behaviours(go))
                    if (mb.started && mb.enabled && go.activeInHierarchy) Call(mb, message);
        }

        /// <summary>Runs frames at 30 a second for the given time.</summary>
        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - 0.0001f; t += 1f / 30) Frame(1f / 30);
        }
    }
}

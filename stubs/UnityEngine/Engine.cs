// Stand-in for the Unity engine: the player loop (Engine, run a frame at a time by the host and the tests), Time, Debug, Random, Mathf, Profiler.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static string ResourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<Object> doomed = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // One frame: Start, OnMouseDown, Update, coroutines, LateUpdate, OnPostRender, then the destroyed objects go (OnDestroy).
        public static void Frame(float seconds)
        {
            Time.Advance(seconds);
            Input.NextFrame();
            for (bool again = true; again;)
            {
                again = false;
                foreach (var b in behaviours.ToArray())
                    if (!b.started && Ready(b)) { b.started = again = true; Call(b, "Start"); }
            }
            var cam = Camera.main;
            if (Input.GetMouseButtonDown(0) && cam)
            {
                var hit = Physics2D.Raycast(cam.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
                if (hit) hit.collider.gameObject.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
            }
            Each("Update");
            foreach (var c in routines.ToArray()) c.Tick();
            routines.RemoveAll(c => c.done);
            Each("LateUpdate");
            foreach (var c in Object.FindObjectsOfType<Camera>().Where(c => c.enabled))
                foreach (var b in c.gameObject.comps.OfType<MonoBehaviour>().ToArray())
                    if (b.started && Ready(b)) Call(b, "OnPostRender");
            // Destroyed objects go only here, after OnPostRender, so they still get OnPostRender
            // this frame, while Unity removes them after the update loop and before rendering.
            while (doomed.Count > 0)
            {
                var list = doomed.ToArray();
                doomed.Clear();
                foreach (var o in list) Kill(o);
            }
        }

        // Broadcasts OnApplicationPause(paused) to the behaviours of active objects.
        public static void Pause(bool paused)
        {
            foreach (var b in behaviours.ToArray())
                if (b && b.gameObject.activeInHierarchy) Call(b, "OnApplicationPause", paused);
        }

        // Destroys every object and clears the engine's state (input, time, caches); settings stay.
        public static void Reset()
        {
            foreach (var g in objects.ToArray()) Kill(g);
            objects.Clear();
            behaviours.Clear();
            routines.Clear();
            doomed.Clear();
            Time.Reset();
            Input.Reset();
            Resources.cache.Clear();
            PlayerPrefs.data = null;
        }

        static bool Ready(MonoBehaviour b) => b && b.enabled && b.gameObject.activeInHierarchy;

        static void Each(string message)
        {
            foreach (var b in behaviours.ToArray())
                if (b.started && Ready(b)) Call(b, message);
        }

        // Unity's messages: found by name, private ones and those of base classes too.
        internal static bool Call(MonoBehaviour b, string name, object arg = null)
        {
            var t = b.GetType();
            if (!methods.TryGetValue((t, name), out var m))
            {
                for (var k = t; m == null && k != typeof(MonoBehaviour); k = k.BaseType)
                    m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                methods[(t, name)] = m;
            }
            if (m == null) return false;
            try
            {
                var ps = m.GetParameters();
                var r = m.Invoke(b, ps.Length == 0 ? null : new[] { arg ?? (ps[0].HasDefaultValue ? ps[0].DefaultValue : null) });
                if (r is IEnumerator e) b.StartCoroutine(e);
            }
            catch (Exception e) { Debug.LogException(e is TargetInvocationException ti ? ti.InnerException : e); }
            return true;
        }

        internal static void Register(GameObject g)
        {
            g.inScene = true;
            objects.Add(g);
            foreach (var c in g.comps) if (c is MonoBehaviour b) behaviours.Add(b);
            foreach (var k in g.transform.kids) Register(k.gameObject);
        }

        // After activation or a new parent: Awake what is now active; coroutines of inactive objects stop.
        internal static void Changed(GameObject g)
        {
            if (g.activeInHierarchy) Wake(g);
            else foreach (var c in routines) if (c.owner && !c.owner.gameObject.activeInHierarchy) c.done = true;
        }

        static void Wake(GameObject g)
        {
            if (!g.activeInHierarchy) return;
            foreach (var b in g.comps.OfType<MonoBehaviour>().ToArray())
                if (b && !b.awoken) { b.awoken = true; Call(b, "Awake"); }
            foreach (var k in g.transform.kids.ToArray()) Wake(k.gameObject);
        }

        internal static void Kill(Object o)
        {
            if (o is null || o.destroyed || o is Transform) return;
            if (o is GameObject g)
            {
                foreach (var k in g.transform.kids.ToArray()) Kill(k.gameObject);
                g.transform.Link(null);
                foreach (var c in g.comps)
                {
                    if (c is MonoBehaviour b && behaviours.Remove(b) && b.awoken) Call(b, "OnDestroy");
                    c.destroyed = true;
                }
                objects.Remove(g);
            }
            else if (o is Component c)
            {
                // A component destroyed on its own gets no OnDestroy in this stub, unlike Unity,
                // which calls OnDestroy on a destroyed script that had awoken.
                c.gameObject.comps.Remove(c);
                if (c is MonoBehaviour b) behaviours.Remove(b);
            }
            o.destroyed = true;
        }

        // Instantiate: copies the tree, the serialized fields (references inside the tree point to the copies), then Awake.
        internal static Object Clone(Object o, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (!o) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = o as GameObject ?? ((Component)o).gameObject;
            var map = new Dictionary<Object, Object>();
            var g = CloneTree(src, map);
            g.name = src.name + "(Clone)";
            foreach (var kv in map)
                if (kv.Key is Component c && !(c is Transform)) CopyFields(c, (Component)kv.Value, map);
            if (parent is not null) g.transform.SetParent(parent, worldStays);
            if (pos.HasValue) g.transform.position = pos.Value;
            if (rot.HasValue) g.transform.rotation = rot.Value;
            Register(g);
            Wake(g);
            return o is GameObject ? g : map[o];
        }

        static GameObject CloneTree(GameObject s, Dictionary<Object, Object> map)
        {
            var g = new GameObject(s.name, false) { active = s.active, tag = s.tag };
            map[s] = g;
            map[s.transform] = g.transform;
            g.transform.localPosition = s.transform.localPosition;
            g.transform.localRotation = s.transform.localRotation;
            g.transform.localScale = s.transform.localScale;
            foreach (var c in s.comps)
            {
                if (c is Transform) continue;
                var d = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(d);
                map[c] = d;
            }
            foreach (var k in s.transform.kids) CloneTree(k.gameObject, map).transform.Link(g.transform);
            return g;
        }

        // What Unity serializes: every field of the engine's own components; public or [SerializeField]
        // fields of the scripts whose type is a value, string, Object or array.
        internal static bool Serialized(FieldInfo f)
        {
            var ns = f.DeclaringType.Namespace;
            // UnityEvent fields are skipped, so a clone's events keep what its new component
            // starts with, while Unity's Instantiate copies their persistent listeners.
            if (ns != null && ns.StartsWith("UnityEngine")) return !f.IsInitOnly && !typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType);
            var t = f.FieldType;
            // Unlike Unity, a List<T> field or a field holding a [Serializable] class is not
            // copied, so the clone keeps its own initial value there.
            return (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly
                && (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsArray && t.GetArrayRank() == 1);
        }

        static void CopyFields(Component s, Component d, Dictionary<Object, Object> map)
        {
            if (s is Behaviour b) ((Behaviour)d).enabled = b.enabled;
            for (var t = s.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f)) f.SetValue(d, Remap(f.GetValue(s), map));
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o && map.TryGetValue(o, out var m)) return m;
            if (v is Array a && a.Rank == 1)
            {
                a = (Array)a.Clone();
                for (int i = 0; i < a.Length; i++) a.SetValue(Remap(a.GetValue(i), map), i);
                return a;
            }
            return v;
        }
    }

    public static class Time
    {
        internal static double now, real;
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        // The host's frames are the clock: the sum of the frames' unscaled lengths.
        public static float realtimeSinceStartup => (float)real;
        public static int frameCount { get; private set; }

        internal static void Advance(float seconds)
        {
            frameCount++;
            // deltaTime has no cap here, unlike Unity, which limits it by Time.maximumDeltaTime; a
            // 1 s host frame at timeScale 1 gives deltaTime 1.
            deltaTime = seconds * timeScale;
            now += deltaTime;
            real += seconds;
        }

        internal static void Reset()
        {
            now = real = 0;
            deltaTime = 0;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public static class Debug
    {
        // Log prints only when verbose; errors and exceptions always (stdout).
        public static bool verbose;
        public static void Log(object message) { if (verbose) System.Console.WriteLine(message); }
        public static void LogError(object message) => System.Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => System.Console.WriteLine("Exception: " + exception);
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
        /// <summary>
        /// NextDouble stays below 1, so max itself never comes back, while Unity's float Range
        /// includes both ends.
        /// </summary>
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int i) => Math.Abs(i);
    }

    // The old UnityEngine.Profiler: figures from the .NET garbage collector.
    public static class Profiler
    {
        public static long usedHeapSize => GC.GetTotalMemory(false);
        public static long GetMonoUsedSize() => GC.GetTotalMemory(false);
        public static long GetMonoHeapSize() => GC.GetGCMemoryInfo().HeapSizeBytes;
        public static long GetTotalAllocatedMemory() => GC.GetTotalAllocatedBytes();
    }
}

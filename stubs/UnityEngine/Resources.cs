// Stand-in for the Unity engine: Resources (text, prefab files, blank sprites), TextAsset, PlayerPrefs, Application, WWW.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        // Sprite: a blank one named by the path (art is missing); GameObject: <path>.prefab; TextAsset: <path>.txt.
        public static Object Load(string path, Type type)
        {
            string f = Path.Combine(Engine.ResourcesRoot, path);
            // Any path gives a sprite with default bounds, even where no file exists; Unity's Load
            // returns null for a missing asset.
            if (type == typeof(Sprite)) return Cached("s:" + path, () => new Sprite { name = path });
            if (type.IsAssignableFrom(typeof(GameObject)) && File.Exists(f + ".prefab"))
                return Cached("p:" + path, () => Prefab(f + ".prefab", Path.GetFileName(path)));
            if (type.IsAssignableFrom(typeof(TextAsset)) && File.Exists(f + ".txt"))
                return new TextAsset(File.ReadAllText(f + ".txt")) { name = Path.GetFileName(path) };
            return null;
        }

        /// <summary>
        /// Nothing is unloaded and the cache keeps every sprite and prefab; Unity frees assets that
        /// nothing references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();

        static Object Cached(string key, Func<Object> make) => cache.TryGetValue(key, out var o) ? o : cache[key] = make();

        // A prefab file: the first line holds the root's tokens, every other line "child/path [x,y] Token ...".
        static GameObject Prefab(string file, string name)
        {
            var lines = File.ReadAllLines(file);
            var root = new GameObject(name, false);
            for (int n = 0; n < lines.Length; n++)
            {
                var tok = lines[n].Split(' ', StringSplitOptions.RemoveEmptyEntries);
                var g = root;
                int i = 0;
                if (n > 0)
                {
                    if (tok.Length == 0) continue;
                    foreach (var part in tok[i++].Split('/'))
                    {
                        var t = g.transform.Find(part);
                        if (t is null) (t = new GameObject(part, false).transform).Link(g.transform);
                        g = t.gameObject;
                    }
                }
                for (; i < tok.Length; i++) Token(g, tok[i]);
            }
            return root;
        }

        static void Token(GameObject g, string s)
        {
            if (s == "-") { g.active = false; return; }
            if (s[0] == '#') { g.tag = s.Substring(1); return; }
            if (char.IsDigit(s[0]) || s[0] == '-' || s[0] == '.')
            {
                var v = s.Split(',').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
                g.transform.localPosition = new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0);
                return;
            }
            int k = s.IndexOf('(');
            var type = FindType(k < 0 ? s : s.Substring(0, k));
            var c = type == typeof(Transform) ? g.transform : g.AddComponent(type);
            if (k < 0) return;
            foreach (var kv in s.Substring(k + 1, s.Length - k - 2).Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                var p = kv.Split('=', 2);
                Set(c, p[0], p.Length > 1 ? p[1] : string.Empty);
            }
        }

        // A field that Instantiate copies, or a public property of the engine's own components.
        static void Set(Component c, string member, string value)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var f = c.GetType().GetField(member, all);
            var p = f is null ? c.GetType().GetProperty(member) : null;
            if (f is null ? p is null || !p.CanWrite || !(p.DeclaringType.Namespace ?? "").StartsWith("UnityEngine") : !Engine.Serialized(f))
                throw new ArgumentException("prefab: " + c.GetType().Name + " has no settable member " + member);
            var t = f?.FieldType ?? p.PropertyType;
            object v = t.IsEnum ? Enum.Parse(t, value, true) : Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
            if (f is null) p.SetValue(c, v); else f.SetValue(c, v);
        }

        // Component types by simple name, in the loaded assemblies.
        static Type FindType(string name)
        {
            if (!types.ContainsKey(name))
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (a != typeof(Component).Assembly && !a.GetReferencedAssemblies().Any(r => r.Name == typeof(Component).Assembly.GetName().Name)) continue;
                    foreach (var t in a.GetTypes())
                        if (typeof(Component).IsAssignableFrom(t) && !types.ContainsKey(t.Name)) types[t.Name] = t;
                }
            return types.TryGetValue(name, out var found) ? found : throw new ArgumentException("prefab: no component type " + name);
        }
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
        /// <summary>
        /// Re-encodes the decoded text as UTF-8, so a byte-order mark or bytes of another encoding
        /// in the file are lost; Unity gives the file's raw bytes.
        /// </summary>
        public byte[] bytes => Encoding.UTF8.GetBytes(text);
    }

    // Saved to <persistentDataPath>/PlayerPrefs.json on every change, reloaded when the path changes.
    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> data;
        static string loaded;
        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, string> D
        {
            get
            {
                if (data == null || loaded != File)
                {
                    loaded = File;
                    data = System.IO.File.Exists(loaded)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(loaded))
                        : new Dictionary<string, string>();
                }
                return data;
            }
        }

        static string Get(string key, string kind) => D.TryGetValue(key, out var v) && v.StartsWith(kind) ? v.Substring(2) : null;
        static void Put(string key, string value) { D[key] = value; Save(); }

        public static bool HasKey(string key) => D.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Get(key, "i:") is string s ? int.Parse(s) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Get(key, "s:") ?? defaultValue;
        public static void SetInt(string key, int value) => Put(key, "i:" + value);
        public static void SetString(string key, string value) => Put(key, "s:" + value);
        public static void DeleteAll() { D.Clear(); Save(); }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllText(File, JsonSerializer.Serialize(D));
        }
    }

    public static class Application
    {
        // Settings that the host and the tests set.
        public static string persistentDataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "PersistentData");
        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        /// <summary>
        /// Only prints the URL to the console; Unity opens it in the system browser or handler.
        /// </summary>
        public static void OpenURL(string url) => System.Console.WriteLine("OpenURL " + url);
    }

    // http(s) through HttpClient on a task; file:// (or a plain path) from disk.
    public class WWW : IDisposable
    {
        static readonly HttpClient http = new HttpClient();
        readonly Task task;
        public string url { get; }
        public byte[] bytes { get; private set; } = new byte[0];
        public string error { get; private set; }
        public string text => Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');

        public WWW(string url)
        {
            this.url = url;
            task = Task.Run(Fetch);
        }

        async Task Fetch()
        {
            try
            {
                if (url.StartsWith("http://") || url.StartsWith("https://"))
                {
                    using var r = await http.GetAsync(url);
                    bytes = await r.Content.ReadAsByteArrayAsync();
                    if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
                }
                else bytes = await System.IO.File.ReadAllBytesAsync(url.StartsWith("file://") ? url.Substring(7) : url);
            }
            catch (Exception e) { error = e.Message; }
        }

        // A coroutine that yields this resumes in the next frame once the download is done (the frame waits for it).
        internal void Wait() => task.Wait();
        /// <summary>
        /// Does nothing and the fetch runs on; Unity's Dispose releases the request.
        /// </summary>
        public void Dispose() { }
    }
}

// The engine's part that Unity would do: the server, the settings, the scene, the frames and the input.
using System;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using SylaRiaFramework;

namespace Host
{
    public static class Player
    {
        const float FrameTime = 1f / 30f;
        static string url;

        // a fresh start of the game on dataDir (the server stand-in starts once per process)
        public static void Start(string dataDir)
        {
            Engine.Reset();
            ResetStatics();
            GC.KeepAlive(Requests.watch);
            if (url == null) url = ServerStub.GameServer.Start();
            Server.APP_ROOT = url;
            Directory.CreateDirectory(dataDir);
            ServerStub.GameServer.chipFile = Path.Combine(dataDir, "server_chip.txt");
            Application.persistentDataPath = dataDir;
            Screen.SetResolution(640, 960, false);
            Scene.Build();
        }

        // runs one command and returns what was printed meanwhile
        public static string Run(string line)
        {
            var old = System.Console.Out;
            var output = new StringWriter();
            System.Console.SetOut(output);
            try
            {
                Do(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            }
            finally
            {
                System.Console.SetOut(old);
            }
            return output.ToString();
        }

        static void Do(string[] a)
        {
            if (a.Length == 0) return;
            switch (a[0])
            {
                case "wait":
                    for (int i = (int)Math.Round(Num(a[1]) / FrameTime); i > 0; i--) Frame();
                    break;
                case "tap":
                    Tap(a.Skip(1).Select(p => Camera.main.WorldToScreenPoint(Find(p).transform.position)).ToArray());
                    break;
                case "send":
                    if (a.Length > 3) Find(a[1]).SendMessage(a[2], Arg(a[3]));
                    else Find(a[1]).SendMessage(a[2]);
                    break;
                case "background":
                    Engine.Pause(true);
                    Frame();
                    ServerStub.GameServer.timeOffset += Num(a[1]);
                    Engine.Pause(false);
                    Frame();
                    break;
                case "wall":
                    ReviewManager.instance.isWallButton = AD_NoahManager.instance.isOpenWall = a[1] == "on";
                    break;
                case "answer":
                    DialogManager.instance.Answer(a[1] == "yes");
                    break;
                case "show":
                    Show();
                    break;
                case "quit":
                    break;
                default:
                    throw new ArgumentException("unknown command: " + a[0]);
            }
        }

        // A frame waits for the HTTP requests in flight and the queued tasks, and frames are paced (1 ms) while
        // the network was busy in the last 0.1 s, so that downloads take frames, not wall-clock time.
        static void Frame()
        {
            SpinWait.SpinUntil(() => Volatile.Read(ref Requests.busy) == 0 && ThreadPool.PendingWorkItemCount == 0, 10000);
            Engine.Frame(FrameTime);
            if (Environment.TickCount64 - Volatile.Read(ref Requests.last) < 100) Thread.Sleep(1);
        }

        // counts HttpClient's requests in flight (from the start to the end of the response's content)
        class Requests : EventListener
        {
            public static int busy;
            public static long last;
            public static readonly Requests watch = new Requests();

            protected override void OnEventSourceCreated(EventSource source)
            {
                if (source.Name == "System.Net.Http") EnableEvents(source, EventLevel.Informational);
            }

            protected override void OnEventWritten(EventWrittenEventArgs e)
            {
                if (e.EventName == "RequestStart") Interlocked.Increment(ref busy);
                else if (e.EventName == "RequestStop") Interlocked.Decrement(ref busy);
                Volatile.Write(ref last, Environment.TickCount64);
            }
        }

        static float Num(string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        // an int if it parses, else a float, else the string
        static object Arg(string s)
        {
            int i;
            float f;
            if (int.TryParse(s, out i)) return i;
            if (float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) return f;
            return s;
        }

        static GameObject Find(string path)
        {
            var go = GameObject.Find(path);
            if (go == null) throw new ArgumentException("no active object " + path);
            return go;
        }

        // one point: the mouse, down a frame and up a frame; several: one finger on each, Began then Ended
        static void Tap(Vector3[] points)
        {
            if (points.Length == 1)
            {
                Input.SetMouse(true, points[0]);
                Frame();
                Input.SetMouse(false, points[0]);
                Frame();
                return;
            }
            Input.SetTouches(Touches(points, TouchPhase.Began));
            Frame();
            Input.SetTouches(Touches(points, TouchPhase.Ended));
            Frame();
        }

        static Touch[] Touches(Vector3[] points, TouchPhase phase)
        {
            return points.Select((p, i) => new Touch { fingerId = i, position = p, phase = phase }).ToArray();
        }

        // the scene, the open popup and window, then each active text and sprite by path
        static void Show()
        {
            var o = System.Console.Out;
            o.WriteLine("scene " + App.sceneName);
            o.WriteLine("popup " + (App.nowPopupObj != null ? App.nowPopupObj.name : "-"));
            o.WriteLine("window " + (App.nowWindowObj != null ? App.nowWindowObj.name : "-"));
            var lines = new List<string>();
            foreach (var t in UnityEngine.Object.FindObjectsOfType<Text>())
                lines.Add(PathOf(t.transform) + " \"" + t.text + "\"");
            foreach (var t in UnityEngine.Object.FindObjectsOfType<TextMesh>())
                lines.Add(PathOf(t.transform) + " \"" + t.text + "\"");
            foreach (var r in UnityEngine.Object.FindObjectsOfType<SpriteRenderer>())
                if (r.enabled && r.sprite != null) lines.Add(PathOf(r.transform) + " [" + r.sprite.name + "]");
            lines.Sort(StringComparer.Ordinal);
            foreach (var l in lines) o.WriteLine(l.Replace("\n", "\\n"));
        }

        static string PathOf(Transform t)
        {
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        }

        // the game's static state as a new process has it (Engine.Reset clears the engine's; the server stays)
        static void ResetStatics()
        {
            var types = typeof(App).Assembly.GetTypes().Concat(typeof(DialogManager).Assembly.GetTypes()
                .Where(t => t.Namespace == null || !(t.Namespace.StartsWith("UnityEngine") || t.Namespace == "ServerStub")));
            types = types.Where(t => !t.ContainsGenericParameters && !t.Name.StartsWith("<")).ToArray();
            foreach (var t in types)
                foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            // reflection runs a static constructor only once, so call its code directly
            foreach (var t in types)
                if (t.TypeInitializer != null)
                    unsafe { ((delegate*<void>)t.TypeInitializer.MethodHandle.GetFunctionPointer())(); }
        }
    }
}

// Stand-in for the Unity engine: Object (null rule), components, behaviours, coroutines, yields and attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string _name = string.Empty;
        internal bool destroyed;

        public virtual string name { get => _name; set => _name = value; }

        // Unity's null rule: a destroyed object compares equal to null and converts to false.
        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        public static bool operator ==(Object x, Object y) => x is null || y is null ? !x && !y : ReferenceEquals(x, y);
        public static bool operator !=(Object x, Object y) => !(x == y);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && !this;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj) { if (obj is not null) Engine.doomed.Add(obj); }
        /// <summary>
        /// Does nothing here; Unity keeps the target's root object alive when a new scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, true, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace = false) where T : Object
            => (T)Engine.Clone(original, parent, instantiateInWorldSpace, null, null);
        public static Object Instantiate(Object original) => Engine.Clone(original, null, true, null, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace = false)
            => Engine.Clone(original, parent, instantiateInWorldSpace, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
            => Engine.Clone(original, null, true, position, rotation);

        // Active objects only.
        public static T[] FindObjectsOfType<T>() where T : Object
            => Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g is T t ? new[] { t } : g.comps.OfType<T>()).ToArray();
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
            => gameObject.SendMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain flag here; in Unity, setting it on a MonoBehaviour also calls OnEnable or
        /// OnDisable.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        // Runs the first step at once, as Unity does; the rest from the player loop.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { routine = routine, owner = this };
            Engine.routines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal object wait;
        internal double until;
        internal int frame;
        internal bool done;

        internal void Step()
        {
            frame = Time.frameCount;
            bool more;
            try { more = routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more || done) { done = true; return; }
            wait = routine.Current;
            if (wait is IEnumerator nested) wait = owner.StartCoroutine(nested);
            if (wait is WaitForSeconds w) until = Time.now + w.seconds;
        }

        // Called once a frame after Update; a coroutine steps at most once a frame.
        internal void Tick()
        {
            if (done) return;
            if (!owner || !owner.gameObject.activeInHierarchy) { done = true; return; }
            if (frame == Time.frameCount) return;
            if (wait is WaitForSeconds && Time.now < until) return;
            if (wait is Coroutine c && !c.done) return;
            if (wait is WWW www) www.Wait();
            Step();
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }
}

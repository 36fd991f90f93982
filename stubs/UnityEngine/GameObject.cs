// Stand-in for the Unity engine: GameObject and the Transform hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool active = true, inScene;
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }

        // Prefab assets are built with scene false: not found, not updated, cloned by Instantiate.
        internal GameObject(string name, bool scene)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            if (scene) Engine.Register(this);
        }

        internal void Attach(Component c) { c.gameObject = this; comps.Add(c); }

        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.p is null || transform.p.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            if (inScene) Engine.Changed(this);
        }

        public T GetComponent<T>()
        {
            foreach (var c in comps) if (c is T t) return t;
            return default;
        }
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }
        void Collect<T>(List<T> list, bool all)
        {
            if (!all && !activeInHierarchy) return;
            list.AddRange(comps.OfType<T>());
            foreach (var k in transform.kids) k.gameObject.Collect(list, all);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (inScene)
            {
                if (c is MonoBehaviour b) Engine.behaviours.Add(b);
                Engine.Changed(this);
            }
            return c;
        }

        // Calls the method on every behaviour of this (active) object, private ones too.
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool found = false;
            if (activeInHierarchy)
                foreach (var b in comps.OfType<MonoBehaviour>().ToArray()) found |= Engine.Call(b, methodName, value);
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // By name, or by a path "a/b/c" (a leading "/" anchors it at a root); active objects only.
        public static GameObject Find(string name)
        {
            var parts = name.Split('/', StringSplitOptions.RemoveEmptyEntries);
            foreach (var g in Engine.objects)
            {
                if (!g.activeInHierarchy) continue;
                var t = g.transform;
                int i = parts.Length - 1;
                for (; i >= 0 && t is not null && t.name == parts[i]; i--) t = t.p;
                if (i < 0 && (!name.StartsWith("/") || t is null)) return g;
            }
            return null;
        }

        /// <summary>
        /// A tag that no active object carries gives null here, even a tag never defined; Unity
        /// throws for a tag missing from the tag manager.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform p;
        internal readonly List<Transform> kids = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => p; set => SetParent(value); }
        public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();

        // Direct children by name, or a path "a/b"; inactive ones too.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
                if ((t = t.kids.FirstOrDefault(k => k.name == part)) is null) return null;
            return t;
        }
        public Transform FindChild(string n) => Find(n);

        public void SetAsLastSibling()
        {
            if (p is null) return;
            p.kids.Remove(this);
            p.kids.Add(this);
        }

        public Vector3 TransformPoint(Vector3 v)
        {
            v = localRotation * Vector3.Scale(localScale, v) + localPosition;
            return p is null ? v : p.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 v)
        {
            if (p is not null) v = p.InverseTransformPoint(v);
            v = Quaternion.Inverse(localRotation) * (v - localPosition);
            return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
        }

        public Vector3 position
        {
            get => p is null ? localPosition : p.TransformPoint(localPosition);
            set => localPosition = p is null ? value : p.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => p is null ? localRotation : p.rotation * localRotation;
            set => localRotation = p is null ? value : Quaternion.Inverse(p.rotation) * value;
        }
        public Vector3 lossyScale => p is null ? localScale : Vector3.Scale(p.lossyScale, localScale);

        public void SetParent(Transform parent) => SetParent(parent, true);
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 pos = position, s = lossyScale;
            Quaternion r = rotation;
            Link(parent);
            if (worldPositionStays)
            {
                position = pos;
                rotation = r;
                var ps = p is null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(s.x / ps.x, s.y / ps.y, s.z / ps.z);
            }
            if (gameObject.inScene) Engine.Changed(gameObject);
        }

        internal void Link(Transform parent)
        {
            p?.kids.Remove(this);
            p = parent;
            parent?.kids.Add(this);
        }
    }
}

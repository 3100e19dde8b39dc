// Stand-in for UnityEngine.GameObject: a named object holding components, with a layer, a tag and an active flag.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf = true;
        internal bool keepOnLoad;
        internal bool assetRoot;

        /// <summary>Whether the object is in the scene: alive, and not part of an asset (see Engine.AddAsset).</summary>
        internal bool InScene { get { return !destroyed && !transform.root.gameObject.assetRoot; } }
        public int layer;
        /// <summary>
        /// Any string is accepted as a tag here, whereas Unity throws when the tag is not defined
        /// in its tag manager.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool awaken)
        {
            this.name = name;
            AddComponentRaw(typeof(Transform));
            Engine.Register(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

        /// <summary>Unity 3.5's per-object active flag.</summary>
        public bool active
        {
            get { return activeSelf && !destroyed; }
            set
            {
                if (activeSelf == value) return;
                activeSelf = value;
                foreach (Component c in components.ToArray())
                {
                    if (c is MonoBehaviour mb && !c.destroyed && InScene)
                    {
                        if (value)
                        {
                            Engine.AwakeOnce(mb);
                            if (mb.enabled) Engine.Send(mb, "OnEnable");
                        }
                        else
                        {
                            if (mb.awoken && mb.enabled) Engine.Send(mb, "OnDisable");
                            mb.StopAllCoroutines();
                        }
                    }
                }
            }
        }

        public void SetActiveRecursively(bool state)
        {
            active = state;
            foreach (Transform child in transform.children.ToArray()) child.gameObject.SetActiveRecursively(state);
        }

        internal Component AddComponentRaw(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (c is Collider col) Physics.colliders.Add(col);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            Component c = AddComponentRaw(type);
            if (c is MonoBehaviour mb && active && InScene)
            {
                Engine.AwakeOnce(mb);
                if (mb.enabled && !mb.destroyed) Engine.Send(mb, "OnEnable");
            }
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        /// <summary>The first component whose class or one of its base classes has that name.</summary>
        public Component GetComponent(string type)
        {
            foreach (Component c in components)
                for (Type t = c.GetType(); t != null; t = t.BaseType)
                    if (!c.destroyed && t.Name == type) return c;
            return null;
        }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (go.destroyed) return;
            if (includeInactive || go.activeSelf)
                foreach (Component c in go.components)
                    if (!c.destroyed && c is T t) found.Add(t);
            foreach (Transform child in go.transform.children) Collect(child.gameObject, includeInactive, found);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb && !c.destroyed) received |= Engine.Call(mb, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>
        /// This never logs anything when no component answers, whereas Unity's BroadcastMessage
        /// requires a receiver by default and logs an error when none is found.
        /// </summary>
        public void BroadcastMessage(string methodName, object value)
        {
            foreach (MonoBehaviour mb in GetComponentsInChildren<MonoBehaviour>())
                Engine.Call(mb, methodName, value);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = slash < 0 ? path : path.Substring(0, slash);
                foreach (GameObject go in Engine.Scene)
                {
                    if (go.destroyed || go.transform.parent != null || go.name != rootName) continue;
                    if (slash < 0) return go.active ? go : null;
                    Transform t = go.transform.Find(path.Substring(slash + 1));
                    if (t != null && t.gameObject.active) return t.gameObject;
                }
                return null;
            }
            foreach (GameObject go in Engine.Scene)
                if (!go.destroyed && go.active && go.name == name) return go;
            return null;
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}

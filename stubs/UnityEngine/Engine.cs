// The stand-in's own frame driver (not a Unity class): the host and the tests run frames through it.
// It calls messages by name as Unity does, and runs Start, contacts, Update, invokes, coroutines, LateUpdate, OnGUI
// and destroys; a test or the host gives the next frame's input (Press, Click, Touch).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal sealed class Invocation
        {
            public string method;
            public float time, repeat;
        }

        /// <summary>Seconds a frame lasts before Time.timeScale.</summary>
        public static float FrameTime = 0.02f;
        /// <summary>Exceptions the game's code threw inside a message; Unity logs them and goes on, so does this.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static IEnumerable<GameObject> Scene { get { return Objects.ToArray().Where(go => go.InScene); } }
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
        internal static string levelToLoad;

        /// <summary>Removes every object and restarts time; settings are read again from the environment.</summary>
        public static void Reset(int seed = 0)
        {
            // Again while any is left: an OnDestroy may have taken a child out of its tree, which makes it a root.
            while (Objects.Any(go => !go.destroyed && go.transform.parent == null))
                foreach (GameObject go in Objects.ToArray())
                    if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
            Objects.Clear();
            pendingDestroy.Clear();
            coroutines.Clear();
            Physics.colliders.Clear();
            contacts.Clear();
            ClearInput();
            Errors.Clear();
            levelToLoad = null;
            Time.time = 0f;
            Time.deltaTime = 0f;
            Time.timeScale = 1f;
            Time.frameCount = 0;
            Time.realtimeSinceStartup = 0f;
            Time.levelLoadTime = 0f;
            Random.seed = seed;
            Application.ReadSettings();
            Screen.ReadSettings();
            PlayerPrefs.Reload();
            Resources.cache.Clear();
            AudioListener.volume = 1f;
        }

        /// <summary>A key pressed in the next frame: Input.GetKeyDown answers true for it during that frame.</summary>
        public static void Press(KeyCode key) { Input.keysDown.Add(key); }
        /// <summary>A click in the next frame on the GUI button drawn with this text: GUI.Button answers true for it.</summary>
        public static void Click(string text) { GUI.clicked = text; }
        /// <summary>The fingers on the screen in the next frame (Input.touches).</summary>
        public static void Touch(params Touch[] touches) { Input.touches = touches; }

        static void ClearInput()
        {
            Input.keysDown.Clear();
            Input.touches = new Touch[0];
            GUI.clicked = null;
        }

        /// <summary>
        /// One frame: Start, contacts, Update, invokes, coroutines, LateUpdate, OnGUI, then the destroys and level
        /// loads that are due; the input given for it is then cleared.
        /// </summary>
        public static void Step()
        {
            Time.frameCount++;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += FrameTime;

            RunStarts();
            RunContacts();
            foreach (MonoBehaviour mb in Live()) if (mb.started) Send(mb, "Update");
            RunInvokes();
            RunCoroutines();
            foreach (MonoBehaviour mb in Live()) if (mb.started) Send(mb, "LateUpdate");
            foreach (MonoBehaviour mb in Live()) if (mb.started) Send(mb, "OnGUI");
            ClearInput();
            RunDestroys();
            if (levelToLoad != null)
            {
                levelToLoad = null;
                foreach (GameObject go in Scene)
                    if (go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
            }
            Screen.ApplyResolution();
        }

        public static void Run(int frames) { for (int i = 0; i < frames; i++) Step(); }
        public static void RunFor(float seconds) { float end = Time.time + seconds; while (Time.time < end - 1e-4f) Step(); }

        /// <summary>What the engine sends every script when the application quits.</summary>
        public static void Quit() { foreach (MonoBehaviour mb in All()) Send(mb, "OnApplicationQuit"); }

        static IEnumerable<MonoBehaviour> All()
        {
            return Scene
                .SelectMany(go => go.components.ToArray()).OfType<MonoBehaviour>().Where(mb => !mb.destroyed);
        }

        static IEnumerable<MonoBehaviour> Live()
        {
            foreach (MonoBehaviour mb in All().ToArray())
                if (!mb.destroyed && mb.enabled && mb.gameObject.active) yield return mb;
        }

        static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour mb in Live())
                {
                    if (mb.started || !mb.awoken) continue;
                    mb.started = true;
                    any = true;
                    object r = CallForResult(mb, "Start", null);
                    if (r is IEnumerator e) StartCoroutine(mb, e, null);
                }
            }
        }

        static void RunInvokes()
        {
            foreach (MonoBehaviour mb in All().ToArray())
            {
                foreach (Invocation inv in mb.invokes.ToArray())
                {
                    if (mb.destroyed || inv.time > Time.time + 1e-5f || !mb.invokes.Contains(inv)) continue;
                    if (inv.repeat > 0f) inv.time += inv.repeat;
                    else mb.invokes.Remove(inv);
                    Call(mb, inv.method, null);
                }
            }
        }

        /// <summary>
        /// Unity's contact messages, with no forces: a pair of live colliders, one on an object with a Rigidbody,
        /// whose boxes start to overlap sends OnTriggerEnter (either a trigger) or OnCollisionEnter to the scripts of
        /// both objects, the other's collider as argument; a pair of live colliders that stop overlapping sends
        /// OnTriggerExit. All layers meet.
        /// </summary>
        static void RunContacts()
        {
            Collider[] live = Physics.Live(~0).ToArray();
            var box = live.Select(c => { c.Bounds(out Vector3 min, out Vector3 max); return (min, max, body: c.rigidbody != null); }).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Length; i++)
                for (int j = i + 1; j < live.Length; j++)
                    if ((box[i].body || box[j].body) && live[i].gameObject != live[j].gameObject
                        && Overlap(box[i].min, box[i].max, box[j].min, box[j].max))
                        now.Add((live[i], live[j]));
            var left = contacts.Where(p => !now.Contains(p) && live.Contains(p.Item1) && live.Contains(p.Item2)).ToArray();
            var entered = now.Where(p => !contacts.Contains(p)).ToArray();
            contacts = now;
            foreach (var (a, b) in entered) SendContact(a.isTrigger || b.isTrigger ? "OnTriggerEnter" : "OnCollisionEnter", a, b);
            foreach (var (a, b) in left) if (a.isTrigger || b.isTrigger) SendContact("OnTriggerExit", a, b);
        }

        static void SendContact(string message, Collider a, Collider b)
        {
            bool collision = message == "OnCollisionEnter";
            a.gameObject.SendMessage(message, collision ? new Collision { gameObject = b.gameObject } : (object)b, SendMessageOptions.DontRequireReceiver);
            b.gameObject.SendMessage(message, collision ? new Collision { gameObject = a.gameObject } : (object)a, SendMessageOptions.DontRequireReceiver);
        }

        static bool Overlap(Vector3 aMin, Vector3 aMax, Vector3 bMin, Vector3 bMax)
        {
            return aMin.x <= bMax.x && bMin.x <= aMax.x && aMin.y <= bMax.y && bMin.y <= aMax.y && aMin.z <= bMax.z && bMin.z <= aMax.z;
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
        {
            mb.invokes.Add(new Invocation { method = method, time = Time.time + time, repeat = repeat });
        }

        // ---- objects ----

        /// <summary>
        /// Serves an asset through Resources.Load at that path, as the assets the editor builds into the game: a
        /// test or the host makes a prefab in code and adds it here. A game object added is out of the scene from
        /// then on, with everything under it; its scripts wake only in the copies Instantiate makes.
        /// </summary>
        public static void AddAsset(string path, Object asset)
        {
            if (asset is GameObject go) go.assetRoot = true;
            Resources.cache[path] = asset;
        }

        internal static void Register(GameObject go) { Objects.Add(go); }

        internal static void AwakeOnce(MonoBehaviour mb)
        {
            if (mb.awoken || mb.destroyed || !mb.gameObject.active) return;
            mb.awoken = true;
            Send(mb, "Awake");
        }

        /// <summary>Awake and OnEnable for every script of a new tree, after the whole tree exists.</summary>
        internal static void Awaken(GameObject root)
        {
            foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(true).ToArray())
            {
                if (!mb.gameObject.active || mb.destroyed) continue;
                AwakeOnce(mb);
                if (mb.enabled && !mb.destroyed) Send(mb, "OnEnable");
            }
        }

        internal static void ScheduleDestroy(Object obj, float time)
        {
            if (pendingDestroy.Any(p => ReferenceEquals(p.Key, obj) && p.Value <= time)) return;
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, time));
        }

        static void RunDestroys()
        {
            foreach (var p in pendingDestroy.ToArray())
            {
                if (p.Value > Time.time + 1e-5f) continue;
                pendingDestroy.Remove(p);
                DestroyNow(p.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                // As Unity: the object's scripts get OnDestroy before its children go, so one can still take a child
                // out of the tree to keep it.
                foreach (Component c in go.components.ToArray()) if (!(c is Transform)) DestroyComponent(c);
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                DestroyComponent(go.transform);
                go.destroyed = true;
                go.transform.SetParentRaw(null);
                Objects.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.awoken && mb.enabled && mb.gameObject.active) Send(mb, "OnDisable");
                mb.StopAllCoroutines();
                mb.invokes.Clear();
                if (mb.awoken) Send(mb, "OnDestroy");
            }
            if (c is Collider col) Physics.colliders.Remove(col);
            c.destroyed = true;
        }

        // ---- messages by name ----

        static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();

        static MethodInfo[] Methods(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out MethodInfo[] found)) return found;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !list.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition())));
            found = list.ToArray();
            methodCache[(type, name)] = found;
            return found;
        }

        internal static void Send(MonoBehaviour mb, string name) { CallForResult(mb, name, null); }

        internal static bool Call(MonoBehaviour mb, string name, object value)
        {
            bool found = Methods(mb.GetType(), name).Length > 0;
            object r = CallForResult(mb, name, value);
            if (r is IEnumerator e) StartCoroutine(mb, e, null);
            return found;
        }

        internal static object CallForResult(MonoBehaviour mb, string name, object value)
        {
            MethodInfo[] methods = Methods(mb.GetType(), name);
            if (methods.Length == 0) return null;
            MethodInfo m = methods.FirstOrDefault(x => x.GetParameters().Length == 1 && value != null && x.GetParameters()[0].ParameterType.IsInstanceOfType(value))
                ?? methods.FirstOrDefault(x => x.GetParameters().Length == (value == null ? 0 : 1))
                ?? methods[0];
            object[] args = m.GetParameters().Length == 0 ? null : new[] { Convert(value, m.GetParameters()[0].ParameterType) };
            try
            {
                return m.Invoke(mb, args);
            }
            catch (TargetInvocationException ex)
            {
                Report(ex.InnerException);
                return null;
            }
        }

        static object Convert(object value, Type type)
        {
            if (value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value) || !(value is IConvertible)) return value;
            return System.Convert.ChangeType(value, type);
        }

        internal static void Report(Exception ex)
        {
            Errors.Add(ex);
            Debug.LogError(ex);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string name)
        {
            Coroutine c = new Coroutine(mb, routine, name);
            mb.coroutines.Add(c);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutine(Coroutine c)
        {
            c.done = true;
            c.owner.coroutines.Remove(c);
            coroutines.Remove(c);
        }

        sealed class NextFrame { public int frame; }
        sealed class Until { public float time; }

        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception ex) { Report(ex); StopCoroutine(c); return; }
                if (c.done) return;
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { StopCoroutine(c); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                if (y is WaitForSeconds w) c.waitingOn = new Until { time = Time.time + w.seconds };
                else if (y is Coroutine || y is WWW || y is AsyncOperation) c.waitingOn = y;
                else c.waitingOn = new NextFrame { frame = Time.frameCount };
                return;
            }
        }

        static bool Ready(object wait)
        {
            switch (wait)
            {
                case NextFrame n: return Time.frameCount > n.frame;
                case Until u: return Time.time >= u.time - 1e-5f;
                case Coroutine c: return c.done;
                case WWW w: return w.isDone;
                case AsyncOperation a: return a.isDone;
                default: return true;
            }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done || c.owner.destroyed || !c.owner.gameObject.active) continue;
                if (Ready(c.waitingOn)) Advance(c);
            }
        }
    }
}

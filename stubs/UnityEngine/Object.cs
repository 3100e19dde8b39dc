// Stand-in for UnityEngine.Object: names, instance ids, Unity's null semantics, Instantiate, Destroy, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId = 1;
        readonly int instanceId = nextId++;
        string objName = "";
        internal bool destroyed;

        public virtual string name { get { return objName; } set { objName = value; } }
        public int GetInstanceID() { return instanceId; }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return instanceId; }

        static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (!Alive(a) || !Alive(b)) return !Alive(a) && !Alive(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return Alive(o); }

        public static Object Instantiate(Object original)
        {
            if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return Cloner.CloneTree(go, null, null);
            if (original is Component c)
            {
                Cloner.CloneTree(c.gameObject, null, null, out Dictionary<object, object> map);
                return (Object)map[c];
            }
            Object clone = (Object)Activator.CreateInstance(original.GetType(), true);
            Cloner.CopyFields(original, clone, new Dictionary<object, object>(), true);
            clone.name = original.name + "(Clone)";
            return clone;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return Cloner.CloneTree(go, position, rotation);
            if (original is Component c)
            {
                Cloner.CloneTree(c.gameObject, position, rotation, out Dictionary<object, object> map);
                return (Object)map[c];
            }
            return Instantiate(original);
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (!Alive(obj)) return;
            Engine.ScheduleDestroy(obj, Time.time + t);
        }
        public static void DestroyImmediate(Object obj)
        {
            if (!Alive(obj)) return;
            Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            return FindObjectsOfType(type).FirstOrDefault();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in Engine.Scene)
            {
                if (!go.active) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components)
                    if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
            }
            // As Unity's, the array is of the type asked for, so callers may cast it to that type's array.
            Object[] result = (Object[])Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), found.Count);
            found.CopyTo(result);
            return result;
        }
    }

    /// <summary>Serialized attributes the game's fields carry.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    /// <summary>Copies a GameObject tree as Instantiate does: serialized fields copied, references inside the tree remapped.</summary>
    static class Cloner
    {
        public static GameObject CloneTree(GameObject original, Vector3? position, Quaternion? rotation)
        {
            return CloneTree(original, position, rotation, out _);
        }

        public static GameObject CloneTree(GameObject original, Vector3? position, Quaternion? rotation,
            out Dictionary<object, object> map)
        {
            map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CopyObjects(original, null, map, pairs);
            root.name = original.name + "(Clone)";
            foreach (var pair in pairs)
                CopyFields(pair.Key, pair.Value, map, false);
            Transform t = root.transform;
            t.SetParentRaw(null);
            t.localPosition = position ?? original.transform.position;
            t.localRotation = rotation ?? original.transform.rotation;
            t.localScale = original.transform.localScale;
            Engine.Awaken(root);
            return root;
        }

        static GameObject CopyObjects(GameObject src, Transform parent, Dictionary<object, object> map,
            List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject copy = new GameObject(src.name, false);
            copy.layer = src.layer;
            copy.tag = src.tag;
            copy.activeSelf = src.activeSelf;
            map[src] = copy;
            foreach (Component c in src.components)
            {
                if (c.destroyed) continue;
                Component cc = c is Transform ? copy.transform : copy.AddComponentRaw(c.GetType());
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            if (parent != null) copy.transform.SetParentRaw(parent);
            foreach (Transform child in src.transform.children.ToArray())
                if (!child.destroyed) CopyObjects(child.gameObject, copy.transform, map, pairs);
            return copy;
        }

        static bool IsEngineType(Type t)
        {
            return t.Assembly == typeof(Object).Assembly;
        }

        public static void CopyFields(object src, object dst, Dictionary<object, object> map, bool allFields)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engine = allFields || IsEngineType(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
            }
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (map.TryGetValue(value, out object mapped)) return mapped;
            if (value is Array arr && !(value is string))
            {
                Array copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(Remap(arr.GetValue(i), map), i);
                return copy;
            }
            Type vt = value.GetType();
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(vt);
                foreach (object o in (IList)value) list.Add(Remap(o, map));
                return list;
            }
            // Any other reference, such as an instance of a plain class, is shared by the original
            // and the clone. Unity serializes fields of [Serializable] classes by value, so there
            // each clone gets its own copy.
            return value;
        }
    }
}

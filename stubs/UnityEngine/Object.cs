// Stand-in for the Unity engine: Object (name, destroyed-is-null equality, Destroy, Instantiate, FindObjectsOfType).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        [NonSerialized] readonly int id = --lastId;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objectName = "";

        public virtual string name { get => objectName; set => objectName = value; }

        public int GetInstanceID() => id;

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        /// <summary>
        /// This compares references only, so a destroyed object's Equals(null) is false here, while
        /// Unity's Equals gives true, as its == operator does.
        /// </summary>
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        // Unity removes the object at the end of the frame; outside a frame at once.
        public static void Destroy(Object obj)
        {
            if (obj == null) return;
            if (Engine.stepping) Engine.doomed.Add(obj);
            else Engine.destroyNow(obj);
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            if (type.IsAssignableFrom(typeof(GameObject)))
                foreach (GameObject go in Engine.gameObjects)
                    if (go.activeInHierarchy) found.Add(go);
            foreach (Component c in Engine.components)
                if (type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy) found.Add(c);
            var typed = (Object[])Array.CreateInstance(type, found.Count);     // an array of the type asked for
            found.CopyTo(typed);
            return typed;
        }

        // the live object with this instance ID (JsonUtility's references), null if none
        internal static Object findById(int id)
        {
            foreach (GameObject go in Engine.gameObjects) if (go.GetInstanceID() == id) return go;
            foreach (Component c in Engine.components) if (c.GetInstanceID() == id) return c;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);

        // Copies the GameObject (or the component's GameObject) with its children, components and
        // serialized values; references into the copied hierarchy point at the copy.
        public static T Instantiate<T>(T original) where T : Object
        {
            // An Object that is neither a GameObject nor a Component fails this cast here with an
            // InvalidCastException, while Unity's Instantiate also copies such objects, a Material
            // for instance.
            GameObject src = original is Component oc ? oc.gameObject : (GameObject)(Object)original;
            var map = new Dictionary<Object, Object>();
            GameObject copy = Serializer.cloneTree(src, null, map);
            Serializer.copyAll(map);
            copy.name = src.name + "(Clone)";
            copy.transform.localPosition = src.transform.position;
            copy.transform.localRotation = src.transform.rotation;
            Engine.awaken(copy);
            return (T)map[original];
        }
    }

    // Unity's serializer, as far as scripts see it: which fields it keeps, the instances it creates
    // in null fields (as when a scene loads) and the copies Instantiate makes.
    internal static class Serializer
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, List<(FieldInfo f, bool engine)>> cache = new Dictionary<Type, List<(FieldInfo, bool)>>();

        // Script classes: public or [SerializeField] fields of serializable types. Engine classes: every
        // field of a value, string, Object or array type that is not [NonSerialized].
        static List<(FieldInfo f, bool engine)> fields(Type type)
        {
            if (cache.TryGetValue(type, out var list)) return list;
            list = new List<(FieldInfo, bool)>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    Type ft = f.FieldType;
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly) continue;
                    if (engine ? ft.IsValueType || ft == typeof(string) || typeof(Object).IsAssignableFrom(ft) || ft.IsArray
                               : (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && serializable(ft))
                        list.Add((f, engine));
                }
            }
            return cache[type] = list;
        }

        static bool isList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        static Type elementOf(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

        static bool isDataClass(Type t) => t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
            && t.Assembly != typeof(Object).Assembly && t.Assembly != typeof(object).Assembly
            && !(t.Namespace ?? "").StartsWith("System") && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t);

        static bool serializable(Type t) =>
            t.IsValueType ? t.IsEnum || t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == typeof(Object).Assembly
            : t == typeof(string) || t == typeof(AnimationCurve) || typeof(Object).IsAssignableFrom(t) || isDataClass(t)
              || ((t.IsArray && t.GetArrayRank() == 1 || isList(t)) && !elementOf(t).IsArray && !isList(elementOf(t)) && serializable(elementOf(t)));

        static object create(Type t) => t.GetConstructor(Declared & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        // Null serialized fields get a new instance, an empty array or list, a new AnimationCurve.
        internal static void fill(object o, int depth)
        {
            foreach (var (f, engine) in fields(o.GetType()))
            {
                if (engine) continue;
                Type t = f.FieldType;
                object v = f.GetValue(o);
                if (v == null)
                {
                    if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                    else if (isList(t) || t == typeof(AnimationCurve)) v = Activator.CreateInstance(t);
                    else if (isDataClass(t) && depth < 7) v = create(t);
                    if (v != null) f.SetValue(o, v);
                }
                // Nesting stops at depth 7 here, while Unity's serializer goes down to a depth
                // limit of 10.
                if (depth >= 7 || v == null) continue;
                if (isDataClass(t)) fill(v, depth + 1);
                else if ((t.IsArray || isList(t)) && isDataClass(elementOf(t)))
                {
                    var items = (IList)v;
                    for (int i = 0; i < items.Count; i++) fill(items[i] ??= create(elementOf(t)), depth + 1);
                }
            }
        }

        static object clone(object v, Type t, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object n) ? n : o;
            if (t.IsArray || isList(t))
            {
                Type e = elementOf(t);
                var src = (IList)v;
                IList dst = t.IsArray ? Array.CreateInstance(e, src.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < src.Count; i++)
                    if (t.IsArray) dst[i] = clone(src[i], e, map, depth); else dst.Add(clone(src[i], e, map, depth));
                return dst;
            }
            if (!isDataClass(t)) return v;
            if (depth > 7) return null;
            object copy = create(t);
            foreach (var (f, _) in fields(t)) f.SetValue(copy, clone(f.GetValue(v), f.FieldType, map, depth + 1));
            return copy;
        }

        // New objects with the same names, tags, layers, active flags and component types; map: original -> copy.
        internal static GameObject cloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            go.active = src.activeSelf;
            map[src] = go;
            map[src.transform] = go.transform;
            if (parent != null) go.transform.setParent(parent, false);
            foreach (Component c in src.components)
                if (!(c is Transform)) map[c] = go.attach(c.GetType());
            foreach (Transform child in src.transform.children) cloneTree(child.gameObject, go.transform, map);
            return go;
        }

        internal static void copyAll(Dictionary<Object, Object> map)
        {
            foreach (KeyValuePair<Object, Object> p in map)
                if (p.Key is Component)
                {
                    foreach (var (f, _) in fields(p.Key.GetType())) f.SetValue(p.Value, clone(f.GetValue(p.Key), f.FieldType, map, 1));
                    fill(p.Value, 0);
                }
        }
    }
}

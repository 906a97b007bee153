// Stand-in for the Unity engine: GameObject (components, active state, Find by path).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool active = true;

        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            Engine.gameObjects.Add(this);
            transform = (Transform)attach(typeof(Transform));
        }

        public bool activeSelf => active;
        /// <summary>
        /// A destroyed object reads as inactive here, while Unity throws a
        /// MissingReferenceException when a destroyed GameObject's properties are read.
        /// </summary>
        public bool activeInHierarchy => active && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
            Engine.awaken(this);
        }

        // Creates and registers a component; no serializer, no Awake.
        internal Component attach(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Engine.components.Add(c);
            if (c is MonoBehaviour mb) Engine.behaviours.Add(mb);
            return c;
        }

        public Component AddComponent(Type componentType)
        {
            Component c = attach(componentType);
            Serializer.fill(c, 0);
            if (c is MonoBehaviour mb && activeInHierarchy) Engine.awake(mb);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t) return t;
            return default;
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component c in components) if (c is T t) found.Add(t);
            return found.ToArray();
        }

        // Depth first, itself first, active objects only (Unity's default, includeInactive false).
        public T GetComponentInChildren<T>()
        {
            T[] found = GetComponentsInChildren<T>();
            return found.Length > 0 ? found[0] : default;
        }

        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            collect(this, found);
            return found.ToArray();
        }

        static void collect<T>(GameObject go, List<T> found)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components) if (c is T t) found.Add(t);
            foreach (Transform child in go.transform.children) collect(child.gameObject, found);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t is not null; t = t.parent)
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent<T>() is T c) return c;
            return default;
        }

        // Active objects only. "a/b/c": the first element may be any object ("/a/b": a root), the rest
        // are children in turn; a trailing "/" is ignored.
        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            string[] path = name.Trim('/').Split('/');
            foreach (GameObject go in Engine.gameObjects)
                if (go.name == path[0] && go.activeInHierarchy && !(rooted && go.transform.parent is not null))
                {
                    GameObject found = follow(go, path, 1);
                    if (found is not null) return found;
                }
            return null;
        }

        static GameObject follow(GameObject go, string[] path, int i)
        {
            if (i == path.Length) return go;
            foreach (Transform child in go.transform.children)
                if (child.name == path[i] && child.gameObject.active)
                {
                    GameObject found = follow(child.gameObject, path, i + 1);
                    if (found is not null) return found;
                }
            return null;
        }
    }
}

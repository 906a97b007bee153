// Stand-in for the Unity engine: the host's side (not a Unity type). Keeps every object, runs the
// script messages frame by frame and takes the input, screen and data folder from the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();   // creation order
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> doomed = new List<Object>();
        internal static bool stepping;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static bool quit;                        // set by Application.Quit()
        public static bool touchSupported;
        public static Action<AudioSource> played;       // called by AudioSource.Play()
        public static Action<string> logged;            // called with each Debug line (the Console when none)

        // One frame.
        public static void step(float dt)
        {
            stepping = true;
            try
            {
                Time.advance(dt);
                startAll();
                broadcast("FixedUpdate");
                Physics.simulate(Time.deltaTime, dt);
                startAll();
                broadcast("Update");
                broadcast("LateUpdate");
                foreach (Camera cam in Object.FindObjectsOfType<Camera>())
                    if (cam.enabled && cam.gameObject.activeInHierarchy)
                    {
                        send(cam.gameObject, "OnPreRender", null);
                        send(cam.gameObject, "OnPostRender", null);
                    }
            }
            finally
            {
                stepping = false;
                foreach (Object o in doomed.ToArray()) destroyNow(o);
                doomed.Clear();
                Input.endFrame();
            }
        }

        // Calls the message method (public or private, one parameter taking arg, or none) on every
        // enabled script of go.
        public static void send(GameObject go, string message, object arg)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && live(mb)) call(mb, message, arg);
        }

        static bool live(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;

        static void broadcast(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && live(mb)) call(mb, message, null);
        }

        // Start, once, for every awake script that is enabled on an active object (also those made by a Start).
        static void startAll()
        {
            for (bool again = true; again;)
            {
                again = false;
                foreach (MonoBehaviour mb in behaviours.ToArray())
                    if (!mb.started && mb.awoken && live(mb))
                    {
                        mb.started = again = true;
                        call(mb, "Start", null);
                    }
            }
        }

        internal static void awake(MonoBehaviour mb)
        {
            mb.awoken = true;
            call(mb, "Awake", null);
        }

        // Awake for the scripts of go and its children that are now active and not yet awake.
        internal static void awaken(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.awoken && !mb.destroyed) awake(mb);
            foreach (Transform child in go.transform.children.ToArray()) awaken(child.gameObject);
        }

        static void call(MonoBehaviour mb, string message, object arg)
        {
            Type type = mb.GetType();
            if (!methods.TryGetValue((type, message), out MethodInfo m))
            {
                for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
                        x => x.Name == message && takes(x.GetParameters(), arg));
                methods[(type, message)] = m;
            }
            // as the engine: an exception thrown by the message is logged, and the next script and frame go on
            try
            {
                m?.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { arg }, null);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        internal static void log(string line)
        {
            if (logged != null) logged(line);
            else Console.Out.WriteLine(line);
        }

        static bool takes(ParameterInfo[] ps, object arg) =>
            ps.Length == 0 || ps.Length == 1 && arg != null && ps[0].ParameterType.IsInstanceOfType(arg);

        internal static void destroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                go.transform.setParent(null, false);
                kill(go);
            }
            else if (o is Component c && !(c is Transform))
            {
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
            gameObjects.RemoveAll(g => g.destroyed);
            components.RemoveAll(x => x.destroyed);
            behaviours.RemoveAll(x => x.destroyed);
        }

        static void kill(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
            foreach (Transform child in go.transform.children) kill(child.gameObject);
        }

        // Destroys every object and clears the engine state, for a fresh start of the game.
        public static void reset()
        {
            foreach (GameObject go in gameObjects) kill(go);
            gameObjects.Clear();
            components.Clear();
            behaviours.Clear();
            doomed.Clear();
            stepping = quit = touchSupported = false;
            Time.reset();
            Input.reset();
            Physics.reset();
        }

        public static void setKey(KeyCode key, bool held) => Input.setKey(key, held);
        public static void setMouse(Vector3 position, bool button0) => Input.setMouse(position, button0);
        public static void setTouches(Touch[] touches) => Input.touches = touches;

        public static void setScreen(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        public static void setDataPath(string path)
        {
            Directory.CreateDirectory(path);
            Application.persistentDataPath = path;
        }
    }
}

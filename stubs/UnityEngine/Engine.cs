// Stand-in for the Unity engine's player loop. The host program registers its scenes here and calls
// Step once a frame; messages go out by name in Unity's order: Awake and OnEnable on activation,
// Start before the first Update, Update, coroutines, LateUpdate, OnWillRenderObject, then the
// objects destroyed during the frame get OnDisable and OnDestroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Scene builders by scene name, registered by the host.</summary>
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static bool HasQuit { get; internal set; }
        static int Frame;
        /// <summary>Exceptions thrown by scripts; as in Unity, each is logged and play goes on.</summary>
        public static int Errors { get; private set; }

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static AsyncOperation pendingLoad;
        internal static string activeScene = "";
        internal static int building;

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Runs one frame of deltaTime seconds.</summary>
        public static void Step(float deltaTime)
        {
            Frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            var live = ActiveObjects().SelectMany(g => g.components).ToList();
            foreach (var c in live)
            {
                if (c is MonoBehaviour && !c.startSent && Runs(c))
                {
                    c.startSent = true;
                    if (Send(c, "Start") is IEnumerator routine) ((MonoBehaviour)c).StartCoroutine(routine);
                }
            }
            foreach (var c in live)
                if (Runs(c) && (c.startSent || !(c is MonoBehaviour))) Send(c, "Update");
            foreach (var co in coroutines.ToArray())
                if (co.lastFrame != Frame) Resume(co);
            coroutines.RemoveAll(co => co.done);
            foreach (var c in live)
                if (Runs(c) && c.startSent) Send(c, "LateUpdate");
            // Sent by SendMessage once per enabled renderer every frame, whether or not anything
            // would see it; Unity sends it once for each camera about to render the object.
            foreach (var c in live)
                if (c is Renderer r && r.enabled && Runs(c)) c.gameObject.SendMessage("OnWillRenderObject");
            if (pendingLoad != null)
            {
                var op = pendingLoad;
                // The first frame that finds a pending load lifts progress to 0.9, and a later
                // frame with activation allowed loads the scene; a Unity load takes as long as its
                // loading does, though it too waits at 0.9 while activation is off.
                if (op.progress < 0.9f) op.progress = 0.9f;
                else if (op.allowSceneActivation)
                {
                    pendingLoad = null;
                    SceneManager.LoadScene(op.sceneName);
                    op.progress = 1f;
                }
            }
            while (destroyQueue.Count > 0)
            {
                var batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in batch) if (o) DestroyNow(o);
            }
        }

        /// <summary>Destroys every object, kept ones too, and starts the clock again.</summary>
        public static void Reset()
        {
            foreach (var root in roots.ToArray()) DestroyNow(root);
            destroyQueue.Clear();
            coroutines.Clear();
            pendingLoad = null;
            activeScene = "";
            HasQuit = false;
            Time.time = 0f;
            Errors = 0;
            // A fixed seed repeats the same random numbers after each reset; a Unity player seeds
            // its generator differently each run.
            Random.InitState(1);
            PlayerPrefs.Reload();
            EventSystems.EventSystem.Gaze(null);
        }

        static bool Runs(Component c)
        {
            if (c.destroyed || !c.awoken || !c.gameObject.activeInHierarchy) return false;
            return !(c is Behaviour b) || b.enabled;
        }

        internal static IEnumerable<GameObject> ActiveObjects()
        {
            var found = new List<GameObject>();
            foreach (var root in roots.ToArray()) Walk(root, found);
            return found;
        }

        static void Walk(GameObject go, List<GameObject> found)
        {
            if (!go.activeSelf) return;
            found.Add(go);
            foreach (var child in go.transform.children.ToArray()) Walk(child.gameObject, found);
        }

        internal static object Send(Component c, string message)
        {
            var type = c.GetType();
            MethodInfo method;
            if (!methods.TryGetValue((type, message), out method))
            {
                for (var t = type; t != null && method == null; t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, message)] = method;
            }
            if (method == null) return null;
            try { return method.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null); }
            catch (Exception e) { Report(e); return null; }
        }

        internal static void Report(Exception e)
        {
            Errors++;
            Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message + " (" + e.StackTrace.Split('\n')[0].Trim() + ")");
        }

        /// <summary>Sends Awake and OnEnable to what has just become active, children after parents.</summary>
        internal static void Activate(GameObject go)
        {
            if (building > 0) return;
            foreach (var c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                Activate(c);
            }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf && go.activeInHierarchy) Activate(child.gameObject);
        }

        internal static void Activate(Component c)
        {
            if (building > 0 || c.destroyed) return;
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            if (!c.enabledSent && (!(c is Behaviour b) || b.enabled) && c.gameObject.activeInHierarchy && !c.destroyed)
            {
                c.enabledSent = true;
                Send(c, "OnEnable");
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray()) Disable(c);
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        internal static void Disable(Component c)
        {
            if (c.enabledSent)
            {
                c.enabledSent = false;
                Send(c, "OnDisable");
            }
            if (c is MonoBehaviour && !c.gameObject.activeInHierarchy)
                foreach (var co in coroutines.Where(co => co.owner == (object)c)) co.done = true;
        }

        internal static void Resume(Coroutine co)
        {
            if (co.done) return;
            if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; return; }
            var wait = co.routine.Current;
            if (co.lastFrame >= 0 && wait is Coroutine inner && !inner.done) return;
            co.lastFrame = Frame;
            try { if (!co.routine.MoveNext()) co.done = true; }
            catch (Exception e) { co.done = true; Report(e); }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                DestroyTree(go);
                go.transform.SetParent(null, false);
                roots.Remove(go);
            }
            else if (obj is Component c)
            {
                Disable(c);
                if (c.awoken) Send(c, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                foreach (var co in coroutines.Where(co => co.owner == (object)c)) co.done = true;
            }
            else obj.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            foreach (var c in go.components.ToArray())
            {
                if (c.awoken) Send(c, "OnDestroy");
                c.destroyed = true;
            }
            foreach (var co in coroutines.Where(co => co.owner != null && co.owner.gameObject == (object)go)) co.done = true;
            go.destroyed = true;
        }

        internal static void LoadScene(string name)
        {
            Action build;
            if (!Scenes.TryGetValue(name, out build))
                throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            // Kept roots survive, the rest are destroyed and the new scene is built within this
            // call; a Unity scene load finishes only in the next frame.
            foreach (var root in roots.ToArray())
                if (!root.keepOnLoad) DestroyNow(root);
            activeScene = name;
            building++;
            var before = new HashSet<GameObject>(roots);
            try { build(); }
            finally { building--; }
            foreach (var root in roots.Where(r => !before.Contains(r)).ToArray())
                if (root.activeInHierarchy) Activate(root);
        }
    }
}

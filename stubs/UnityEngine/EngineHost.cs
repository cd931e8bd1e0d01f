// Stand-in for the Unity player's frame loop, scene loading, input and screen (a plain host, no
// rendering): the host program registers one builder per scene, delivers input and steps frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>
    /// Runs Unity's frame loop without a player: each step sends Start, one FixedUpdate, queued
    /// input, Update and coroutine resumes, OnGUI, then end-of-frame destroys and scene loads.
    /// Unlike Unity, FixedUpdate runs exactly once a frame rather than as often as the fixed
    /// timestep needs, and OnGUI runs once rather than once per GUI event. LateUpdate is never
    /// sent, and destroying an object sends no OnDestroy.
    /// </summary>
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waitFor;
        internal float resumeTime;
        internal int yieldFrame;
    }

    public static class EngineHost
    {
        public const int FramesPerSecond = 60;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly List<string> pendingLoads = new List<string>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Action> pendingInput = new List<Action>();
        static readonly HashSet<Object> toDestroy = new HashSet<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static readonly List<string> guiLabels = new List<string>();

        internal static string activeScene = string.Empty;
        internal static int frame;
        internal static float time;
        internal static float levelLoadTime;

        // Every exception a script threw, as Unity's console would list them.
        public static readonly List<Exception> errors = new List<Exception>();

        public static void registerScene(string name, Action build) { sceneBuilders[name] = build; }

        // Forgets every object, coroutine and input, as a fresh start of the player.
        public static void reset()
        {
            objects.ForEach(g => { g.destroyed = true; g.components.ForEach(c => c.destroyed = true); });
            objects.Clear();
            coroutines.Clear();
            pendingInput.Clear();
            pendingLoads.Clear();
            toDestroy.Clear();
            errors.Clear();
            activeScene = string.Empty;
            frame = 0;
            time = levelLoadTime = 0;
        }

        // Makes a template of the object: outside any scene, never updated, only instantiated.
        public static GameObject makePrefab(GameObject go)
        {
            go.isPrefab = true;
            return go;
        }

        internal static IEnumerable<GameObject> liveObjects()
        {
            return objects.Where(g => !g.destroyed && !g.transform.root.gameObject.isPrefab);
        }

        static IEnumerable<MonoBehaviour> behaviours()
        {
            return liveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();
        }

        internal static void awake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                send(mb, "Awake");
            }
        }

        static void send(MonoBehaviour mb, string message)
        {
            Type type = mb.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messages[(type, message)] = method;
            }
            if (method == null || mb.destroyed) return;
            try
            {
                object result = method.Invoke(mb, null);
                if (result is IEnumerator routine) startCoroutine(mb, routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static Coroutine startCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            if (advance(c)) coroutines.Add(c);
            return c;
        }

        // Runs the coroutine to its next yield; false when it has ended.
        static bool advance(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext()) return false;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
            c.waitFor = c.routine.Current;
            c.yieldFrame = frame;
            if (c.waitFor is WaitForSeconds w) c.resumeTime = time + w.seconds;
            return true;
        }

        static void resumeCoroutines(bool fixedStep)
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
                {
                    coroutines.Remove(c);
                    continue;
                }
                bool ready = fixedStep ? c.waitFor is WaitForFixedUpdate
                    : !(c.waitFor is WaitForFixedUpdate) && c.yieldFrame < frame && (!(c.waitFor is WaitForSeconds) || time >= c.resumeTime - 1e-4f);
                if (ready && !advance(c)) coroutines.Remove(c);
            }
        }

        internal static void destroyLater(Object obj) { toDestroy.Add(obj); }

        static void destroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) destroyNow(child.gameObject);
                go.transform.parent = null;
                go.components.ForEach(c => c.destroyed = true);
                objects.Remove(go);
            }
            obj.destroyed = true;
        }

        internal static void loadLater(string name) { pendingLoads.Add(name); }

        static void loadNow(string name)
        {
            if (!sceneBuilders.TryGetValue(name, out Action build))
            {
                Debug.Log("Scene '" + name + "' is not in the build");
                return;
            }
            // the old scene's objects and templates go
            foreach (GameObject go in objects.Where(g => g.transform.parent == null && !g.keptOnLoad).ToList()) destroyNow(go);
            activeScene = name;
            levelLoadTime = time;
            build();
        }

        // One frame in Unity's order: Start, FixedUpdate and its coroutines, input, Update and the
        // other coroutines, OnGUI, then destroys and scene loads.
        public static void step()
        {
            frame++;
            time += 1f / FramesPerSecond;
            List<MonoBehaviour> unstarted;
            while ((unstarted = behaviours().Where(b => !b.started).ToList()).Count > 0)
            {
                foreach (MonoBehaviour mb in unstarted)
                {
                    awake(mb);
                    mb.started = true;
                    send(mb, "Start");
                }
            }
            foreach (MonoBehaviour mb in behaviours()) send(mb, "FixedUpdate");
            resumeCoroutines(true);
            List<Action> input = pendingInput.ToList();
            pendingInput.Clear();
            foreach (Action a in input)
            {
                try { a(); }
                catch (Exception e) { Debug.LogException(e); }
            }
            foreach (MonoBehaviour mb in behaviours()) send(mb, "Update");
            resumeCoroutines(false);
            guiLabels.Clear();
            foreach (MonoBehaviour mb in behaviours()) send(mb, "OnGUI");
            foreach (Object obj in toDestroy.ToList()) destroyNow(obj);
            toDestroy.Clear();
            List<string> loads = pendingLoads.ToList();
            pendingLoads.Clear();
            foreach (string name in loads) loadNow(name);
            keysDown.Clear();
        }

        public static void step(int frames)
        {
            for (int i = 0; i < frames; i++) step();
        }

        public static void key(KeyCode code) { pendingInput.Add(() => keysDown.Add(code)); }

        // A click reaches a Button only when it is active, enabled and interactable, and no
        // Canvas above it is disabled.
        public static void click(string name)
        {
            pendingInput.Add(() =>
            {
                Button b = GameObject.Find(name)?.GetComponent<Button>();
                if (clickable(b)) b.onClick.Invoke();
                else Debug.Log("click " + name + ": nothing to click");
            });
        }

        public static void toggle(string name)
        {
            pendingInput.Add(() =>
            {
                Toggle t = GameObject.Find(name)?.GetComponent<Toggle>();
                if (clickable(t) && !(t.isOn && t.group != null && !t.group.allowSwitchOff)) t.isOn = !t.isOn;
                else Debug.Log("toggle " + name + ": nothing to toggle");
            });
        }

        // A touch on a 3D object sends it OnMouseDown.
        public static void touch(string name)
        {
            // Unity sends OnMouseDown only when a raycast hits the object's Collider, but here the
            // object is found by name alone and each MonoBehaviour on it gets the message.
            pendingInput.Add(() =>
            {
                GameObject go = GameObject.Find(name);
                if (go == null) Debug.Log("touch " + name + ": nothing there");
                else go.GetComponents<MonoBehaviour>().ToList().ForEach(mb => send(mb, "OnMouseDown"));
            });
        }

        static bool clickable(Selectable s)
        {
            if (s == null || !s.enabled || !s.interactable) return false;
            for (Transform t = s.transform; t != null; t = t.parent)
            {
                if (t.gameObject.GetComponents<Canvas>().Any(c => !c.enabled)) return false;
            }
            return true;
        }

        // The screen as text: the scene, each active object with what its components show, and
        // the labels OnGUI drew. Nothing under a disabled Canvas or off the screen shows.
        public static string screenText()
        {
            StringBuilder sb = new StringBuilder("scene " + activeScene + "\n");
            foreach (GameObject go in liveObjects().Where(g => g.transform.parent == null)) describe(go, 0, sb);
            guiLabels.ForEach(l => sb.Append("gui \"" + l + "\"\n"));
            return sb.ToString();
        }

        static void describe(GameObject go, int depth, StringBuilder sb)
        {
            if (!go.activeSelf || go.transform is RectTransform && System.Math.Abs(go.transform.localPosition.x) >= Screen.width) return;
            List<string> shown = go.components.Select(c => c.describe()).Where(s => s != null).ToList();
            if (go.transform.position != Vector3.zero) shown.Add("at " + go.transform.position);
            sb.Append(new string(' ', depth * 2) + go.name + (shown.Count > 0 ? ": " + string.Join(", ", shown) : string.Empty) + "\n");
            if (go.GetComponents<Canvas>().Any(c => !c.enabled)) return;
            foreach (Transform child in go.transform.children) describe(child.gameObject, depth + 1, sb);
        }
    }
}

// Stand-in for the rest of the Unity engine API these scripts call (a plain host: no rendering,
// no sound device): time, input, resources, animation, camera, GUI, logging, random numbers,
// coroutine waits, PlayerPrefs and scene loading.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Stands in for Unity's time, input, screen, asset, camera, GUI, logging, random-number,
    /// coroutine-wait, PlayerPrefs and scene calls, driven by EngineHost's frames. Unlike Unity,
    /// where deltaTime is the measured length of the last frame, deltaTime here is always 1/60 s,
    /// and time advances by exactly that each step.
    /// </summary>
    public static class Time
    {
        public static float deltaTime { get { return 1f / EngineHost.FramesPerSecond; } }
        public static float time { get { return EngineHost.time; } }
        public static float timeSinceLevelLoad { get { return EngineHost.time - EngineHost.levelLoadTime; } }
    }

    public enum KeyCode { None, Escape }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return EngineHost.keysDown.Contains(key); }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720, whereas Unity reports the real screen or window size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public class Texture : Object { }

    public class Texture2D : Texture { }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
    }

    public class AudioClip : Object { }

    public static class AudioSource
    {
        // No sound device: the clip's name is logged.
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { Debug.Log("sound " + clip?.name); }
    }

    public static class Resources
    {
        // One Sprite per file in the game's Resources/<folder>, in name order.
        public static T[] LoadAll<T>(string folder) where T : Object
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", folder);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).Select(f =>
            {
                string name = Path.GetFileNameWithoutExtension(f);
                // Unity returns only assets of type T, but here every file becomes a Sprite, so
                // this cast fails for a T other than Sprite or Object.
                return (T)(Object)new Sprite { name = name, texture = new Texture2D { name = name } };
            }).ToArray();
        }
    }

    public class Animation : Behaviour
    {
        public string playing { get; private set; }

        /// <summary>
        /// Always true, unlike Unity, which returns false when the clip cannot be played.
        /// </summary>
        public bool Play(string clip) { playing = clip; return true; }

        internal override string describe() { return playing == null ? null : "playing " + playing; }
    }

    public class Animator : Behaviour
    {
        Dictionary<string, bool> bools;

        public void SetBool(string name, bool value)
        {
            // Copied on write, so a clone of a prefab keeps its own values.
            bools = new Dictionary<string, bool>(bools ?? new Dictionary<string, bool>());
            bools[name] = value;
        }

        internal override string describe()
        {
            string on = bools == null ? string.Empty : string.Join(" ", bools.Where(b => b.Value).Select(b => b.Key));
            return enabled && on.Length > 0 ? "animating " + on : null;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        /// <summary>
        /// Unity's Camera.main is the first enabled camera tagged MainCamera; this stub ignores
        /// tags and takes any enabled camera.
        /// </summary>
        public static Camera main { get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled); } }

        // A plain pinhole projection to pixels, z being the depth.
        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            float f = Screen.height / 2f / (float)Math.Tan(fieldOfView * Math.PI / 360);
            float z = Math.Abs(p.z) < 1e-4f ? 1e-4f : p.z;
            return new Vector3(Screen.width / 2f + p.x * f / z, Screen.height / 2f + p.y * f / z, p.z);
        }
    }

    public class GUIStyle { }

    public static class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style) { EngineHost.guiLabels.Add(text); }
    }

    public static class GUILayout
    {
        public static void Label(string text) { EngineHost.guiLabels.Add(text); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }

        public static void LogException(Exception e)
        {
            EngineHost.errors.Add(e);
            Console.WriteLine(e);
        }
    }

    public static class Random
    {
        static System.Random generator = new System.Random();

        public static void InitState(int seed) { generator = new System.Random(seed); }

        // The maximum is exclusive.
        public static int Range(int min, int max) { return max <= min ? min : generator.Next(min, max); }
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForFixedUpdate : YieldInstruction { }

    // Kept in the file that the environment variable PLAYERPREFS_FILE names (default
    // PlayerPrefs.txt in the working folder), one "key=i:value" or "key=s:value" a line.
    public static class PlayerPrefs
    {
        static string loadedPath;
        static Dictionary<string, string> values;

        static Dictionary<string, string> prefs()
        {
            string path = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "PlayerPrefs.txt";
            if (path != loadedPath)
            {
                loadedPath = path;
                values = File.Exists(path) ? File.ReadAllLines(path).Where(l => l.Contains('='))
                    .ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1)) : new Dictionary<string, string>();
            }
            return values;
        }

        public static bool HasKey(string key) { return prefs().ContainsKey(key); }
        public static void SetInt(string key, int value) { prefs()[key] = "i:" + value; }
        public static void SetString(string key, string value) { prefs()[key] = "s:" + value.Replace("\n", " "); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return prefs().TryGetValue(key, out string v) && v.StartsWith("i:") && int.TryParse(v.Substring(2), out int i) ? i : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return prefs().TryGetValue(key, out string v) && v.StartsWith("s:") ? v.Substring(2) : defaultValue;
        }

        // Written back to the file the values were loaded from.
        public static void Save()
        {
            Dictionary<string, string> current = prefs();
            File.WriteAllLines(loadedPath, current.Select(p => p.Key + "=" + p.Value));
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        // Loads at the end of the frame.
        public static void LoadScene(string sceneName) { EngineHost.loadLater(sceneName); }

        public static Scene GetActiveScene() { return new Scene { name = EngineHost.activeScene }; }
    }
}

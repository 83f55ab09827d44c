// Stand-in for the Unity engine, written for this project: the frame loop, scenes, prefabs, input
// and the application. Host holds the calls that only the host program makes and that Unity has no
// public form for; Time, Input, Application, Resources and Camera read what it holds.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static string sceneName, pendingScene;
        internal static float time;

        public static Vector3 tilt;
        public static RuntimePlatform platform;
        public static bool HasQuit { get; internal set; }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        public static void RegisterPrefab(string path, Func<GameObject> build) => prefabs[path] = build;

        // The key reads as pressed through the next frame only.
        public static void PressKey(KeyCode key) => keysDown.Add(key);

        public static void SetAxis(string name, float value) => axes[name] = value;

        // Starts the game in the given scene, as pressing Play in the editor: the world, the clock and the input start afresh.
        public static void Play(string scene)
        {
            foreach (GameObject item in Objects) { item.destroyed = true; }
            Objects.Clear();
            keysDown.Clear();
            axes.Clear();
            tilt = Vector3.zero;
            platform = RuntimePlatform.LinuxPlayer;
            time = 0f;
            HasQuit = false;
            pendingScene = null;
            Load(scene);
        }

        static void Load(string scene)
        {
            sceneName = scene;
            scenes[scene]();
        }

        // One frame as Unity runs a scene: Start for each new script, then FixedUpdate, the physics step and Update.
        public static void Frame()
        {
            MonoBehaviour fresh;
            while ((fresh = Behaviours().FirstOrDefault(item => !item.started)) != null)
            {
                fresh.started = true;
                Call(fresh, "Start");
            }
            foreach (MonoBehaviour item in Behaviours()) { if (item) { Call(item, "FixedUpdate"); } }
            foreach (Rigidbody body in Objects.SelectMany(item => item.GetComponents<Rigidbody>()).ToArray()) { body.Step(Time.fixedDeltaTime); }
            foreach (MonoBehaviour item in Behaviours()) { if (item) { Call(item, "Update"); } }
            time += Time.deltaTime;
            keysDown.Clear();

            if (pendingScene != null)
            {
                foreach (GameObject item in Objects.Where(item => item.transform.parent == null && !item.kept).ToArray())
                {
                    Object.Destroy(item);
                }
                string scene = pendingScene;
                pendingScene = null;
                Load(scene);
            }
        }

        static MonoBehaviour[] Behaviours() => Objects.ToArray().SelectMany(item => item.GetComponents<MonoBehaviour>()).ToArray();

        internal static void Call(MonoBehaviour behaviour, string method, params object[] arguments) =>
            behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, arguments, null);
    }

    public static class Time
    {
        public static float time => Host.time;
        public static float deltaTime => 0.02f;
        public static float fixedDeltaTime => 0.02f;
    }

    public enum KeyCode { Return, Escape, Space, LeftArrow, RightArrow }

    public enum RuntimePlatform { LinuxPlayer, Android }

    public static class Input
    {
        public static Vector3 acceleration => Host.tilt;

        public static float GetAxis(string axisName) => Host.axes.TryGetValue(axisName, out float value) ? value : 0f;

        public static bool GetKeyDown(KeyCode key) => Host.keysDown.Contains(key);
    }

    public static class Application
    {
        public static RuntimePlatform platform => Host.platform;

        public static string loadedLevelName => Host.sceneName;

        // Takes effect after the frame.
        public static void LoadLevel(string name) => Host.pendingScene = name;

        public static void Quit() => Host.HasQuit = true;
    }

    public static class Resources
    {
        public static Object Load(string path, Type systemTypeInstance) =>
            Host.prefabs.TryGetValue(path, out Func<GameObject> build) ? new Prefab { build = build } : null;
    }

    public sealed class Camera : Behaviour
    {
        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
    }
}

// A plain stand-in for the Unity engine, written for this project: the frame loop, the messages
// it sends to components, level loading, time, input, PlayerPrefs, Random and the log. Engine is
// the host's side of it; the example and the tests drive the game through it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        // Above 0 while objects are being built, when the engine holds its messages back.
        internal static int suppress;
        internal static int pendingLevel = -1;

        static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static float fixedTime;

        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static readonly List<string> openedUrls = new List<string>();
        public static bool quitCalled;

        /// <summary>Registers the code that builds a level, as a scene file would.</summary>
        public static void Register(int level, Action build) => builders[level] = build;

        /// <summary>A fresh start of the program: no level, no input, the clock and the audio reset.</summary>
        public static void Reset()
        {
            Unload();
            pendingLevel = -1;
            fixedTime = 0;
            Time.timeScale = 1;
            Time.time = 0;
            AudioListener.volume = 1;
            AudioListener.pause = false;
            Application.targetFrameRate = -1;
            openedUrls.Clear();
            quitCalled = false;
            Input.axes.Clear();
            Input.acceleration = Vector3.zero;
            ClearFrameInput();
            UsePrefs(null);
        }

        public static void SetScreen(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        /// <summary>Where PlayerPrefs live; null keeps them in memory.</summary>
        public static void UsePrefs(string path) => PlayerPrefs.Open(path);

        public static void Seed(int seed) => Random.rng = new System.Random(seed);

        public static void SetAxis(string name, float value) => Input.axes[name] = value;
        public static void PressKey(KeyCode key) => Input.keysDown.Add(key);
        public static void PressMouse(int button) => Input.mouseDown.Add(button);
        public static void Tilt(Vector3 acceleration) => Input.acceleration = acceleration;

        public static void Touch(TouchPhase phase, float x, float y)
        {
            var position = new Vector2(x, y);
            Input.touches.Add(new Touch { phase = phase, position = position, deltaPosition = position - Input.lastTouch });
            Input.lastTouch = position;
        }

        /// <summary>The first live component of that type on an active object.</summary>
        public static Component Find(Type type)
        {
            foreach (GameObject go in objects)
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component component in go.components)
                {
                    if (type.IsInstanceOfType(component)) return component;
                }
            }
            return null;
        }

        public static T Find<T>() where T : Component => (T)Find(typeof(T));

        public static IEnumerable<GameObject> Objects => objects.ToArray();

        /// <summary>Unloads the current level and builds the one asked for, then sends Awake and OnEnable.</summary>
        public static void LoadLevel(int level)
        {
            if (!builders.ContainsKey(level)) throw new UnityException("Level " + level + " is not registered.");
            Unload();
            Time.timeSinceLevelLoad = 0;
            suppress++;
            try { builders[level](); }
            finally { suppress--; }
            List<Component> all = Components();
            // Every Awake runs before any OnEnable here, while Unity calls each script's OnEnable
            // right after its own Awake.
            foreach (Component component in all)
            {
                if (component is MonoBehaviour && !component.destroyed && !component.awoken && component.gameObject.activeInHierarchy)
                {
                    component.awoken = true;
                    Send(component, "Awake");
                }
            }
            foreach (Component component in all) Sync(component);
        }

        /// <summary>Shuts the current level down, as a level change or the program quitting does: OnDisable, then OnDestroy, to each live component.</summary>
        public static void Unload()
        {
            List<Component> all = Components();
            foreach (Component component in all)
            {
                if (!component.enabledNotified) continue;
                component.enabledNotified = false;
                Send(component, "OnDisable");
            }
            foreach (Component component in all)
            {
                if (component.awoken) Send(component, "OnDestroy");
            }
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component component in go.components) component.destroyed = true;
            }
            objects.Clear();
            Physics.contacts.Clear();
        }

        /// <summary>Runs the given number of frames, each 1/Application.targetFrameRate seconds.</summary>
        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++) Frame(1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60));
        }

        /// <summary>One frame: Start, the fixed steps with physics, Update, LateUpdate, audio, OnGUI and gizmos, then a level load.</summary>
        public static void Frame(float step)
        {
            Time.unscaledDeltaTime = step;
            Time.deltaTime = step * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.timeSinceLevelLoad += Time.deltaTime;
            StartPass();
            fixedTime += Time.deltaTime;
            float frameDelta = Time.deltaTime;
            while (fixedTime >= Time.fixedDeltaTime)
            {
                fixedTime -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
            }
            Time.deltaTime = frameDelta;
            StartPass();
            Broadcast("Update");
            Broadcast("LateUpdate");
            AudioSource.Tick(step);
            Broadcast("OnGUI");
            Broadcast("OnDrawGizmos");
            ClearFrameInput();
            if (pendingLevel >= 0)
            {
                int level = pendingLevel;
                pendingLevel = -1;
                LoadLevel(level);
            }
        }

        /// <summary>The operating system sending the program to the background, or back.</summary>
        public static void Pause(bool pause)
        {
            foreach (Component component in Components())
            {
                if (component.awoken && !component.destroyed) Send(component, "OnApplicationPause", pause);
            }
        }

        static void ClearFrameInput()
        {
            Input.keysDown.Clear();
            Input.mouseDown.Clear();
            Input.touches.Clear();
        }

        static void StartPass()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (Component component in Components())
                {
                    if (component.started || !component.enabledNotified || component.destroyed) continue;
                    component.started = true;
                    any = true;
                    Send(component, "Start");
                }
            }
        }

        static void Broadcast(string message)
        {
            foreach (Component component in Components())
            {
                if (component.started && component.enabledNotified && !component.destroyed) Send(component, message);
            }
        }

        static List<Component> Components()
        {
            var result = new List<Component>();
            foreach (GameObject go in objects) result.AddRange(go.components);
            return result;
        }

        /// <summary>
        /// Brings the components of an object and its children up to date after a change: Awake the
        /// first time the object is active, OnEnable and OnDisable as each one starts or stops running.
        /// </summary>
        internal static void Refresh(GameObject go)
        {
            if (suppress > 0 || go.destroyed) return;
            var all = new List<Component>();
            Collect(go.transform, all);
            foreach (Component component in all)
            {
                if (component is MonoBehaviour && !component.awoken && !component.destroyed && component.gameObject.activeInHierarchy)
                {
                    component.awoken = true;
                    Send(component, "Awake");
                }
                Sync(component);
            }
        }

        static void Collect(Transform transform, List<Component> all)
        {
            all.AddRange(transform.gameObject.components);
            foreach (Transform child in transform.children) Collect(child, all);
        }

        static void Sync(Component component)
        {
            var behaviour = component as MonoBehaviour;
            if (behaviour == null || !behaviour.awoken || behaviour.destroyed) return;
            bool running = behaviour.enabled && behaviour.gameObject.activeInHierarchy;
            if (running == behaviour.enabledNotified) return;
            behaviour.enabledNotified = running;
            Send(behaviour, running ? "OnEnable" : "OnDisable");
        }

        /// <summary>Calls the message by name, public or not, declared on the type or a base type.</summary>
        internal static void Send(Component component, string message, params object[] args)
        {
            if (!(component is MonoBehaviour)) return;
            Type type = component.GetType();
            string key = type.FullName + ":" + message;
            if (!methods.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == message && m.GetParameters().Length == args.Length) { method = m; break; }
                    }
                }
                methods[key] = method;
            }
            if (method == null) return;
            try
            {
                method.Invoke(component, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }

    public static class Time
    {
        public static float deltaTime;
        public static float unscaledDeltaTime;
        public static float time;
        public static float timeSinceLevelLoad;
        public static float timeScale = 1;
        public static float fixedDeltaTime = 0.02f;
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public static class Application
    {
        public static int targetFrameRate = -1;

        public static RuntimePlatform platform => Engine.platform;

        /// <summary>
        /// Always true in this stub; Unity gives false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying => true;

        /// <summary>Takes effect after the current frame.</summary>
        public static void LoadLevel(int index) => Engine.pendingLevel = index;

        /// <summary>
        /// Only sets the flag that the host reads. Unity closes the player here.
        /// </summary>
        public static void Quit() => Engine.quitCalled = true;

        /// <summary>
        /// Only records the URL for the host to print; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Engine.openedUrls.Add(url);
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed portrait size until the host calls Engine.SetScreen, whereas Unity reports the
        /// real window size.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
        public static float dpi = 96;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class QualitySettings
    {
        public static int vSyncCount = 1;
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
        public Vector2 deltaPosition;
    }

    /// <summary>Input as the host set it; keys, buttons and touches last one frame.</summary>
    public static class Input
    {
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static readonly HashSet<int> mouseDown = new HashSet<int>();
        internal static readonly List<Touch> touches = new List<Touch>();
        internal static Vector2 lastTouch;

        public static Vector3 acceleration { get; internal set; }

        /// <summary>
        /// An axis that was never set gives 0 here, while Unity throws an ArgumentException for an
        /// axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool GetMouseButtonDown(int button) => mouseDown.Contains(button);
        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];
    }

    public static class Random
    {
        internal static System.Random rng = new System.Random();

        /// <summary>
        /// NextDouble never returns 1, so this value and the float Range below never reach their
        /// upper end, whereas Unity's versions include it.
        /// </summary>
        public static float value => (float)rng.NextDouble();

        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);

        /// <summary>The upper bound is excluded.</summary>
        public static int Range(int min, int max) => max > min ? rng.Next(min, max) : min;

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    var v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1) return v;
                }
            }
        }
    }

    /// <summary>Kept in memory, and in a file when the host names one; each change is written at once.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static string path;

        internal static void Open(string file)
        {
            path = file;
            values.Clear();
            if (file == null || !File.Exists(file)) return;
            foreach (string line in File.ReadAllLines(file))
            {
                string[] parts = line.Split(' ');
                if (parts.Length != 3) continue;
                string key = Uri.UnescapeDataString(parts[1]);
                string text = Uri.UnescapeDataString(parts[2]);
                if (parts[0] == "i") values[key] = int.Parse(text, CultureInfo.InvariantCulture);
                else if (parts[0] == "f") values[key] = float.Parse(text, CultureInfo.InvariantCulture);
                else values[key] = text;
            }
        }

        static void Set(string key, object value)
        {
            values[key] = value;
            if (path == null) return;
            var lines = new List<string>();
            foreach (KeyValuePair<string, object> pair in values)
            {
                string kind = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
                string text = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                lines.Add(kind + " " + Uri.EscapeDataString(pair.Key) + " " + Uri.EscapeDataString(text));
            }
            File.WriteAllLines(path, lines);
        }

        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
    }

    /// <summary>The game's log goes to standard error.</summary>
    public static class Debug
    {
        public static void Log(object message) => System.Console.Error.WriteLine(message);
        public static void LogWarning(object message) => System.Console.Error.WriteLine("warning: " + message);
        public static void LogError(object message) => System.Console.Error.WriteLine("error: " + message);
        /// <summary>
        /// Draws nothing in this stub, unlike Unity, which draws the line in the scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
    }

    public static class LayerMask
    {
        static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        /// <summary>The project defines no layers of its own, so only the built-in ones are found.</summary>
        public static int NameToLayer(string layerName) => layerName.Length == 0 ? -1 : Array.IndexOf(builtIn, layerName);
    }

    public static class Resources
    {
        /// <summary>There are no resource folders here, so nothing loads.</summary>
        public static Object Load(string path) => null;
    }
}

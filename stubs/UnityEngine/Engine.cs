// Stand-in for the Unity engine's player loop: the scene, its messages, the frames, the collisions
// that the host reports and the scene loads. Not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

    public static class Engine {
        public static float step = 0.02f;
        public static readonly List<GameObject> objects = new List<GameObject>();
        // The scenes that SceneManager.LoadScene can build, by name.
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        internal static string sceneToLoad;
        static readonly HashSet<Behaviour> started = new HashSet<Behaviour>();
        static readonly List<(MonoBehaviour owner, IEnumerator routine)> routines = new List<(MonoBehaviour, IEnumerator)>();

        internal static void Add(GameObject gameObject) {
            objects.Add(gameObject);
            foreach (Component part in gameObject.components.ToList())
                Wake(part);
        }

        internal static void Wake(Component part) {
            Send(part, "Awake");
            // Awake is sent even when the object is inactive, unlike Unity, which delays Awake
            // until the object is first active.
            if (part is Behaviour behaviour && behaviour.enabled && part.gameObject.activeSelf)
                Send(part, "OnEnable");
        }

        // Messages reach the game's scripts by name, private ones included.
        internal static void Send(Component part, string message, params object[] args) {
            part.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(part, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        static List<Behaviour> Live() => objects.Where(o => o.activeSelf).SelectMany(o => o.components)
            .OfType<Behaviour>().Where(b => b.enabled).ToList();

        static void SendAll(string message) {
            foreach (Behaviour behaviour in Live())
                if (started.Contains(behaviour))
                    Send(behaviour, message);
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
            if (routine.MoveNext())
                routines.Add((owner, routine));
        }

        public static void Frame() {
            Time.deltaTime = step;
            Time.time += step;
            foreach (Behaviour behaviour in Live())
                if (started.Add(behaviour))
                    Send(behaviour, "Start");
            // FixedUpdate runs exactly once per frame here, unlike Unity, which runs it as many
            // times as fixed steps fit in the elapsed time.
            SendAll("FixedUpdate");
            foreach (Rigidbody body in objects.SelectMany(o => o.components).OfType<Rigidbody>().ToList())
                body.Step(step);
            SendAll("Update");
            // A coroutine takes its next step once what it yielded is done.
            foreach (var entry in routines.ToList())
                if (!(entry.routine.Current is CustomYieldInstruction wait && wait.keepWaiting) && !entry.routine.MoveNext())
                    routines.Remove(entry);

            objects.RemoveAll(doomed.Contains);
            routines.RemoveAll(entry => doomed.Contains(entry.owner.gameObject));
            started.RemoveWhere(behaviour => doomed.Contains(behaviour.gameObject));
            doomed.Clear();
            if (sceneToLoad != null) {
                string name = sceneToLoad;
                sceneToLoad = null;
                Load(name);
            }
        }

        // Empties the scene and builds the one registered under that name.
        public static void Load(string name) {
            objects.Clear();
            routines.Clear();
            started.Clear();
            scenes[name]();
        }

        // Both objects get OnCollisionEnter, each told about the other.
        public static void Collide(GameObject a, GameObject b) {
            Hit(a, b);
            Hit(b, a);
        }

        static void Hit(GameObject self, GameObject other) {
            Collision collision = new Collision { gameObject = other, collider = other.GetComponent<Collider>() };
            foreach (MonoBehaviour behaviour in self.components.OfType<MonoBehaviour>().ToList())
                Send(behaviour, "OnCollisionEnter", collision);
        }
    }

    public static class Time {
        public static float time;
        public static float deltaTime;
    }

    public static class Screen {
        public static int width = 800;
        public static int height = 600;
    }

    public enum KeyCode { A, D, LeftArrow, RightArrow }

    // Set by the host before a frame.
    public static class Input {
        public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        public static bool mouseDown;
        public static Vector3 mousePosition;

        public static bool GetKey(KeyCode key) => held.Contains(key);

        /// <summary>
        /// Only button 0 ever reads as pressed here, unlike Unity, which reports the other mouse
        /// buttons too.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && mouseDown;
    }

    public static class Debug {
        public static void Log(object message) {
            Console.WriteLine(message);
        }
    }

    // Kept for the whole run, across scene loads.
    public static class PlayerPrefs {
        /// <summary>
        /// Values live only in memory for this process, unlike Unity's PlayerPrefs, which persist
        /// across runs.
        /// </summary>
        static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue) => prefs.TryGetValue(key, out object value) && value is int number ? number : defaultValue;

        public static void SetInt(string key, int value) {
            prefs[key] = value;
        }

        public static string GetString(string key, string defaultValue) => prefs.TryGetValue(key, out object value) && value is string text ? text : defaultValue;

        public static void SetString(string key, string value) {
            prefs[key] = value;
        }

        public static void DeleteAll() {
            prefs.Clear();
        }
    }
}

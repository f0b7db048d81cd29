// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement): only the
// members that the game's scripts and the example call, and Engine, a small player loop in place of
// Unity's. It renders nothing; the example builds the scenes and prints what they show.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class Component
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool awake, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { routine = routine, frame = Engine.frame };
            Engine.Step(coroutine);
            return coroutine;
        }
    }

    public class Collider : Component { }

    public class GameObject
    {
        public string name;
        /// <summary>
        /// Any tag is accepted here; Unity throws when a tag is not defined in the project.
        /// </summary>
        public string tag = "Untagged";
        public Transform transform;
        internal readonly List<Component> components = new();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.Objects.Add(this);
        }

        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only sets the flag: unlike Unity, no OnEnable or OnDisable is called, and coroutines
        /// keep running on a deactivated object.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// A name that no component has is ignored silently, where Unity by default logs an error
        /// for a message with no receiver.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (var component in components.ToList()) Engine.Call(component, methodName, value);
        }
    }

    public class Transform : Component
    {
        internal Transform parent;
        readonly List<Transform> children = new();
        Vector3 local;
        public Vector3 forward = new(0, 0, 1);

        public Vector3 position
        {
            get => (parent?.position ?? default) + local;
            set => local = value - (parent?.position ?? default);
        }

        public void LookAt(Transform target) => forward = (target.position - position).normalized;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p)
        {
            var at = position;
            parent = p;
            p.children.Add(this);
            position = at;
        }
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);

        public Vector3 normalized
        {
            // A zero vector gives NaN components here; Unity returns the zero vector for a
            // near-zero length.
            get { var length = MathF.Sqrt(x * x + y * y + z * z); return new(x / length, y / length, z / length); }
        }

        public override string ToString() => $"({x}, {y}, {z})";
    }

    public record struct Color(float r, float g, float b, float a)
    {
        public static Color red => new(1, 0, 0, 1);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in memory for the process, unlike Unity, which stores them on the
        /// device.
        /// </summary>
        static readonly Dictionary<string, int> values = new();
        public static int GetInt(string key) => values.GetValueOrDefault(key);
        public static void SetInt(string key, int value) => values[key] = value;
        public static void DeleteAll() => values.Clear();
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime { get; internal set; }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal int frame;
        internal float wait;
    }

    public class AsyncOperation
    {
        internal int scene;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        /// <summary>
        /// Starts false here, while Unity's defaults to true, so a load whose activation is never
        /// allowed never finishes.
        /// </summary>
        public bool allowSceneActivation;
    }

    public static class Mathf
    {
        public static float Clamp01(float value) => Math.Clamp(value, 0f, 1f);
    }

    public static class Screen
    {
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Application
    {
        public static void OpenURL(string url) => Console.WriteLine("Application.OpenURL: " + url);

        public static void Quit()
        {
            Console.WriteLine("Application.Quit");
            Engine.HasQuit = true;
        }
    }

    /// <summary>The stand-in's own player loop, not Unity API.</summary>
    public static class Engine
    {
        public static Action<int> BuildScene;
        public static int Scene;
        public static readonly List<GameObject> Objects = new();
        public static bool HasQuit;
        internal static int frame;
        internal static int? next;
        internal static readonly List<Coroutine> routines = new();
        internal static readonly List<AsyncOperation> loads = new();

        public static void Frame(float seconds)
        {
            frame++;
            Time.deltaTime = seconds * Time.timeScale;
            if (next is int scene)
            {
                next = null;
                Scene = scene;
                Objects.Clear();
                routines.Clear();
                loads.Clear();
                BuildScene(scene);
            }
            // Awake runs at the next Frame, whereas Unity calls it inside AddComponent for an
            // active object.
            foreach (var b in Behaviours()) if (!b.awake) { b.awake = true; Call(b, "Awake"); }
            foreach (var b in Behaviours()) if (!b.started) { b.started = true; Call(b, "Start"); }
            foreach (var b in Behaviours()) Call(b, "Update");
            foreach (var c in routines.ToList()) if (c.frame < frame && (c.wait -= Time.deltaTime) <= 0) Step(c);
            foreach (var load in loads.ToList())
            {
                if (!load.allowSceneActivation) { load.progress = Math.Min(0.9f, load.progress + 0.1f); continue; }
                loads.Remove(load);
                load.isDone = true;
                load.progress = 1;
                SceneManagement.SceneManager.LoadScene(load.scene);
            }
        }

        static IEnumerable<MonoBehaviour> Behaviours() =>
            Objects.ToList().Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>());

        internal static void Call(Component target, string name, object value = null)
        {
            var method = target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null)
                Guard(target.GetType().Name + "." + name, () => method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { value }));
        }

        internal static void Step(Coroutine c) => Guard("a coroutine", () =>
        {
            routines.Remove(c);
            if (!c.routine.MoveNext()) return;
            c.wait = (c.routine.Current as WaitForSeconds)?.seconds ?? 0;
            routines.Add(c);
        });

        static void Guard(string where, Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                var error = e is TargetInvocationException { InnerException: { } inner } ? inner : e;
                Console.WriteLine(error.GetType().Name + " in " + where + ": " + error.Message);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
        public Color color;
    }

    public class Image : Component
    {
        float fill;
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Engine.next = sceneBuildIndex;

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var load = new AsyncOperation { scene = sceneBuildIndex };
            Engine.loads.Add(load);
            return load;
        }
    }
}

// Stand-in for Unity's engine (UnityEngine and its UI, EventSystems, SceneManagement and Audio parts).
// Not the real engine: no rendering, no scene files, no editor. It keeps Unity's object model, the
// components' lifecycle and a frame loop that the host (the example, a test) moves on with Engine.Run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object o) => o != null && !o.destroyed;

        // Clones a GameObject with its components and children; the clone is active.
        public static Object Instantiate(Object original)
        {
            // Only a GameObject can be cloned here, and the clone is made active whatever the
            // original's state. Unity's Instantiate also takes components and keeps the original's
            // active state.
            GameObject clone = ((GameObject)original).Clone(null);
            clone.name += "(Clone)";
            clone.SetActive(true);
            return clone;
        }

        /// <summary>
        /// Destruction happens at once here, and only a GameObject may be passed; Unity also takes
        /// components and delays destruction until the end of the frame.
        /// </summary>
        public static void Destroy(Object o) => ((GameObject)o).Kill();

        public static void DontDestroyOnLoad(Object o) => ((GameObject)o).kept = true;
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        bool active = true, wasActive = true;

        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            scene.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
            Refresh();
        }

        // Awake and OnEnable for what became active, OnDisable for what stopped, here and below.
        internal void Refresh()
        {
            bool now = activeInHierarchy;
            if (now != wasActive)
            {
                wasActive = now;
                foreach (Component c in components.ToArray())
                {
                    if (now) c.Enable(); else c.Disable();
                }
            }
            foreach (Transform child in transform.children.ToArray()) child.gameObject.Refresh();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            components.Add(c);
            if (wasActive) c.Enable();
            return c;
        }

        public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();

        internal GameObject Clone(Transform parent)
        {
            GameObject g = new GameObject(name);
            g.active = g.wasActive = false;
            g.transform.localPosition = transform.localPosition;
            g.transform.localScale = transform.localScale;
            g.transform.SetParent(parent);
            foreach (Component c in components)
            {
                if (!(c is Transform)) g.components.Add(c.CloneTo(g));
            }
            foreach (Transform child in transform.children) child.gameObject.Clone(g.transform);
            g.active = active;
            return g;
        }

        internal void Kill()
        {
            if (destroyed) return;
            foreach (Transform child in transform.children.ToArray()) child.gameObject.Kill();
            SetActive(false);
            destroyed = true;
            components.ForEach(c => c.destroyed = true);
            transform.SetParent(null);
            scene.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        internal bool awoken, started;

        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();

        internal bool Live => !destroyed && gameObject.activeInHierarchy && (this as Behaviour)?.enabled != false;

        // Unity finds the lifecycle methods by name, private ones too.
        internal void Call(string method) =>
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);

        internal void Enable()
        {
            if (!awoken)
            {
                awoken = true;
                Call("Awake");
            }
            if (Live) Call("OnEnable");
        }

        internal void Disable()
        {
            if (awoken && (this as Behaviour)?.enabled != false) Call("OnDisable");
        }

        internal Component CloneTo(GameObject g)
        {
            // A shallow copy: a field pointing at an object inside the original still points
            // there. Unity's Instantiate redirects such references to the matching objects of the
            // clone.
            Component c = (Component)MemberwiseClone();
            c.gameObject = g;
            c.awoken = c.started = false;
            return c;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition = Vector3.zero, localScale = Vector3.one;

        public Transform parent { get; private set; }
        public Transform root => parent == null ? this : parent.root;

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            gameObject.Refresh();
        }

        /// <summary>
        /// Only a direct child's exact name matches here; Unity's lookup also follows a path such
        /// as a/b.
        /// </summary>
        public Transform FindChild(string childName) => children.FirstOrDefault(c => c.gameObject.name == childName);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
    }

    public class SerializeField : Attribute { }
    public class Sprite : Object { }
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;

        // There is no sound device: the clip is logged.
        public void PlayOneShot(AudioClip clip) => Debug.Log("Sound: " + clip.name);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public enum RuntimePlatform { OSXPlayer, IPhonePlayer, LinuxPlayer }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>
        /// Plain fields a host may set; in Unity both are read-only properties reporting the real
        /// device.
        /// </summary>
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Kept in memory only and lost when the process ends, whereas Unity's PlayerPrefs are
        /// saved to disk; only ints are held here.
        /// </summary>
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public static void SetInt(string key, int value) => ints[key] = value;
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static bool HasKey(string key) => ints.ContainsKey(key);
        public static void DeleteAll() => ints.Clear();
    }

    // The game's Resources folders are assets: the host puts what they hold in Assets.
    public static class Resources
    {
        public static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();

        // A prefab is an asset, not an object of the scene.
        public static void Add(string path, Object asset)
        {
            if (asset is GameObject g) GameObject.scene.RemoveAll(o => o.transform.root == g.transform);
            Assets[path] = asset;
        }

        public static Object Load(string path) => Assets.TryGetValue(path, out Object o) ? o : null;
        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }

    public static class Time
    {
        /// <summary>
        /// Set by the frame loop here; Unity's are read-only properties.
        /// </summary>
        public static float time, deltaTime;
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    // The stand-in's own frame loop; the host moves it on, nothing moves between calls.
    public static class Engine
    {
        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int frame;
            public float until;
        }

        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<Action> nextFrame = new List<Action>();
        static int frame;

        public static IEnumerable<GameObject> Objects => GameObject.scene.ToArray();

        internal static void NextFrame(Action action) => nextFrame.Add(action);

        // Moves the clock on by the given time in frames of 1/60 s.
        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds * 60); i++)
            {
                frame++;
                Time.deltaTime = 1f / 60;
                Time.time = frame / 60f;
                foreach (MonoBehaviour b in Behaviours())
                {
                    if (b.Live && !b.started)
                    {
                        b.started = true;
                        b.Call("Start");
                    }
                }
                Action[] due = nextFrame.ToArray();
                nextFrame.Clear();
                foreach (Action action in due) action();
                foreach (MonoBehaviour b in Behaviours())
                {
                    if (b.Live && b.started) b.Call("Update");
                }
                foreach (Routine r in routines.ToArray())
                {
                    bool ready = r.body.Current is AsyncOperation op ? op.isDone : Time.time >= r.until - 0.001f;
                    if (!r.owner.Live) routines.Remove(r);
                    else if (ready && r.frame < frame && !Step(r)) routines.Remove(r);
                }
            }
        }

        static List<MonoBehaviour> Behaviours() =>
            GameObject.scene.ToArray().SelectMany(g => g.components.ToArray()).OfType<MonoBehaviour>().Where(b => b.Live).ToList();

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            Routine r = new Routine { owner = owner, body = body };
            if (Step(r)) routines.Add(r);
        }

        static bool Step(Routine r)
        {
            if (!r.body.MoveNext()) return false;
            r.frame = frame;
            r.until = r.body.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
            return true;
        }

        // A fresh start: every object gone, the clock, the queues and the device back as new.
        public static void Reset()
        {
            foreach (GameObject g in Objects) Object.Destroy(g);
            routines.Clear();
            nextFrame.Clear();
            frame = 0;
            Time.time = 0;
            SceneManagement.SceneManager.loaded = 0;
            Application.platform = RuntimePlatform.LinuxPlayer;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current;

        public GameObject currentSelectedGameObject { get; private set; }

        void OnEnable() => current = this;

        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        internal static int loaded;

        public static Scene GetActiveScene() => new Scene { buildIndex = loaded };

        public static void LoadScene(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex);

        // Done on the next frame: every root object not kept by DontDestroyOnLoad is destroyed.
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            AsyncOperation op = new AsyncOperation();
            Engine.NextFrame(() =>
            {
                Debug.Log("LoadScene " + sceneBuildIndex);
                foreach (GameObject g in Engine.Objects)
                {
                    if (g.transform.parent == null && !g.kept) Object.Destroy(g);
                }
                loaded = sceneBuildIndex;
                op.isDone = true;
            });
            return op;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> exposed = new Dictionary<string, float>();

        public AudioMixer(params string[] exposedParameters)
        {
            foreach (string p in exposedParameters) exposed[p] = 0f;
        }

        public bool SetFloat(string parameter, float value)
        {
            if (!exposed.ContainsKey(parameter)) return false;
            exposed[parameter] = value;
            return true;
        }

        public bool GetFloat(string parameter, out float value) => exposed.TryGetValue(parameter, out value);
    }
}

// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement): not the engine, a plain
// stand-in that lets the game's code run. Engine is its frame loop, driven by the host that builds the scene.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        // Only a render texture is destroyed, and it holds nothing here.
        public static void Destroy(Object obj) { }

        // Copies the original's object with its components and children, placed at position.
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            GameObject copy = Copy(source, null);
            copy.transform.position = position;
            return original is Component c ? (T)(Object)copy.components[source.components.IndexOf(c)] : (T)(Object)copy;
        }

        static GameObject Copy(GameObject source, Transform parent)
        {
            // The copy keeps the source's name, while Unity adds the suffix (Clone) to an
            // instantiated root.
            GameObject copy = new GameObject(source.name);
            copy.components.Clear();
            foreach (Component c in source.components)
            {
                Component k = (Component)c.MemberwiseClone();
                k.gameObject = copy;
                copy.components.Add(k);
            }
            copy.transform.children = new List<Transform>();
            copy.transform.parent = null;
            copy.transform.SetParent(parent, false);
            copy.SetActive(source.activeSelf);
            foreach (Transform child in source.transform.children)
            {
                Copy(child.gameObject, copy.transform);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.components.OfType<T>().ToArray();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        internal void Send(string method, params object[] args)
        {
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
        }

        public void StartCoroutine(IEnumerator routine)
        {
            Routine r = new Routine { routine = routine };
            Engine.routines.Add(r);
            r.Step();
        }

        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, float.PositiveInfinity);

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.repeats.Add(new Repeat { target = this, method = methodName, next = Engine.time + time, rate = repeatRate });
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name, params System.Type[] components)
        {
            this.name = name;
            Engine.objects.Add(this);
            Add(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool active => activeInHierarchy;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) => activeSelf = value;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T AddComponent<T>() where T : Component, new() => (T)Add(new T());

        Component Add(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            (c as MonoBehaviour)?.Send("Awake");
            return c;
        }

        // A path such as "Canvas/settingPanel/bg/haptic", from a root object; only an active object is found.
        public static GameObject Find(string name)
        {
            string[] path = name.Split('/');
            Transform t = Engine.objects.Select(g => g.transform).FirstOrDefault(g => g.parent == null && g.gameObject.name == path[0]);
            for (int i = 1; i < path.Length && t != null; i++)
            {
                t = t.children.FirstOrDefault(c => c.gameObject.name == path[i]);
            }
            return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
        }
    }

    public class Transform : Component
    {
        internal Transform parent;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Vector3 position
        {
            // World position is only the sum of the parents' local positions, while Unity also
            // applies their rotation and scale.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public int GetSiblingIndex() => parent.children.IndexOf(this);

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            Vector3 world = position;
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = world;
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
    }

    public record struct Vector2(float x, float y);

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 zero => default;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public struct Quaternion
    {
        public static Quaternion identity => default;
    }

    public record struct Color(float r, float g, float b, float a)
    {
        public static Color magenta => new Color(1, 0, 1, 1);
        public static Color white => new Color(1, 1, 1, 1);
    }

    public record struct Rect(float x, float y, float width, float height);

    public static class Random
    {
        static System.Random random = new System.Random();
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Input
    {
        public static bool GetMouseButtonDown(int button) => button == 0 && Engine.pressed;
    }

    public static class Time
    {
        public static float timeScale = 1;
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, int> values = new Dictionary<string, int>();
        /// <summary>
        /// Values live only in memory for the process, while Unity keeps PlayerPrefs on disk across
        /// runs.
        /// </summary>
        public static int GetInt(string key) => values.GetValueOrDefault(key);
        public static void SetInt(string key, int value) => values[key] = value;
    }

    public class WaitForSeconds
    {
        public readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForSecondsRealtime : WaitForSeconds
    {
        public WaitForSecondsRealtime(float time) : base(time) { }
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1;
    }

    public class AudioClip : Object { }

    public class Material : Object
    {
        Dictionary<string, float> values = new Dictionary<string, float>();
        public void SetFloat(string name, float value) => values[name] = value;
    }

    public class MeshRenderer : Component
    {
        public Material material = new Material();
    }

    // No renderer here: Render draws nothing.
    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;
        public void Render() { }
    }

    public class RenderTexture : Object
    {
        public static RenderTexture active;
        public RenderTexture(int width, int height, int depth) { }
    }

    public enum TextureFormat { RGB24 }

    public class Texture2D : Object
    {
        public readonly int width, height;
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) => (this.width, this.height) = (width, height);
        /// <summary>
        /// ReadPixels reads nothing and Apply uploads nothing, so the texture stays blank, while
        /// Unity copies pixels from the active render target.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public Vector2 pivot;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, pivot = pivot };
    }

    class Routine
    {
        internal IEnumerator routine;
        internal int frame;
        internal double until;
        internal bool realtime;

        // Runs the routine to its next yield and notes when that yield is over.
        internal void Step()
        {
            if (!routine.MoveNext())
            {
                Engine.routines.Remove(this);
                return;
            }
            frame = Engine.frame;
            realtime = routine.Current is WaitForSecondsRealtime;
            until = (realtime ? Engine.realtime : Engine.time) + ((routine.Current as WaitForSeconds)?.seconds ?? 0);
        }
    }

    class Repeat
    {
        internal MonoBehaviour target;
        internal string method;
        internal double next, rate;
    }

    // The frame loop: the host registers the scene builder and advances frames.
    public static class Engine
    {
        public static System.Action sceneBuilder;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Routine> routines = new List<Routine>();
        internal static List<Repeat> repeats = new List<Repeat>();
        internal static double time, realtime;
        internal static int frame;
        internal static bool pressed;
        static bool press;

        static List<MonoBehaviour> behaviours() => objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();

        // A mouse press that Input.GetMouseButtonDown(0) sees during the next frame.
        public static void Press() => press = true;

        public static void Pause(bool pauseStatus) => behaviours().ForEach(b => b.Send("OnApplicationPause", pauseStatus));

        public static void Frame(double seconds)
        {
            frame++;
            time += seconds * Time.timeScale;
            realtime += seconds;
            pressed = press;
            press = false;
            List<MonoBehaviour> live = behaviours();
            foreach (MonoBehaviour b in live.Where(b => !b.started))
            {
                b.started = true;
                b.Send("Start");
            }
            live.ForEach(b => b.Send("Update"));
            foreach (Routine r in routines.ToList())
            {
                if (r.frame < frame && (r.realtime ? realtime : time) >= r.until - 1e-6)
                {
                    r.Step();
                }
            }
            foreach (Repeat r in repeats.ToList())
            {
                for (; r.next <= time + 1e-6; r.next += r.rate)
                {
                    r.target.Send(r.method);
                }
            }
            pressed = false;
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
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
        /// <summary>
        /// Always reports build index 0, whatever was loaded, while Unity returns the loaded scene.
        /// </summary>
        public static Scene GetActiveScene() => default;

        // Drops every object, coroutine and pending invoke and has the host's scene builder build the scene anew.
        public static void LoadScene(int sceneBuildIndex)
        {
            // The new scene is built within the call, while Unity completes a LoadScene only in
            // the next frame.
            Engine.objects.Clear();
            Engine.routines.Clear();
            Engine.repeats.Clear();
            Engine.sceneBuilder();
        }
    }
}

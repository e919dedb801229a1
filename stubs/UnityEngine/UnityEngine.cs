// Stand-in for Unity's UnityEngine: not the engine. It holds the members that the game's scripts
// call, and Host, which does what Unity itself does: scenes, frames, coroutines, invokes, triggers.
using System.Collections;
using System.Globalization;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    public string name;

    public static T FindObjectOfType<T>() where T : Component => Host.Active<T>().FirstOrDefault();

    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        var map = new Dictionary<object, object>();
        var copy = Copy(original, null, map);
        foreach (var b in map.Values.OfType<MonoBehaviour>())
            foreach (var f in b.GetType().GetFields(Host.Fields))
                f.SetValue(b, Remap(f.GetValue(b), map));
        copy.name += "(Clone)";
        copy.transform.position = position;
        return copy;
    }

    static GameObject Copy(GameObject original, Transform parent, Dictionary<object, object> map)
    {
        var copy = new GameObject(original.name) { tag = original.tag };
        copy.SetActive(original.activeSelf);
        copy.transform.parent = parent;
        copy.transform.localPosition = original.transform.localPosition;
        map[original] = copy;
        foreach (var c in original.components.Skip(1))
        {
            var n = (Component)c.MemberwiseClone();
            n.gameObject = copy;
            copy.components.Add(n);
            map[c] = n;
        }
        foreach (var child in original.transform.children) Copy(child.gameObject, copy.transform, map);
        return copy;
    }

    static object Remap(object value, Dictionary<object, object> map)
    {
        if (value is not object[] array) return value != null && map.TryGetValue(value, out var mapped) ? mapped : value;
        array = (object[])array.Clone();
        for (int i = 0; i < array.Length; i++) array[i] = Remap(array[i], map);
        return array;
    }
}

public class GameObject : Object
{
    public Transform transform;
    public string tag;
    bool active = true;
    internal readonly List<Component> components = new();

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        Host.objects.Add(this);
    }

    public GameObject gameObject => this;
    public bool activeSelf => active;
    public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
    public void SetActive(bool value) => active = value;
    public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

    public T AddComponent<T>() where T : Component, new()
    {
        var c = new T { gameObject = this };
        components.Add(c);
        return c;
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    public bool CompareTag(string tag) => gameObject.tag == tag;

    public T GetComponentInParent<T>() where T : Component
    {
        for (var t = transform; t != null; t = t.parent)
            if (t.GetComponent<T>() is T c) return c;
        return null;
    }
}

public class MonoBehaviour : Component
{
    internal bool started;

    /// <summary>
    /// Unlike Unity, returns no Coroutine, and any yield other than WaitUntil waits only one frame.
    /// </summary>
    public void StartCoroutine(IEnumerator routine)
    {
        if (routine.MoveNext()) Host.routines.Add(routine);
    }

    public void Invoke(string methodName, float time) => Host.invokes.Add((this, methodName, Host.time + time));
    public void CancelInvoke() => Host.invokes.RemoveAll(v => v.target == this);
}

public class Transform : Component
{
    public Vector3 localPosition;
    public Quaternion rotation;
    Transform parentTransform;
    internal readonly List<Transform> children = new();

    public Transform parent
    {
        get => parentTransform;
        set
        {
            var world = position;
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
            position = world;
        }
    }

    public Vector3 position
    {
        // Adds only the parent's position, ignoring rotation and scale, unlike Unity, which
        // applies the parent's full transform.
        get => parent == null ? localPosition : parent.position + localPosition;
        set => localPosition = parent == null ? value : value + parent.position * -1;
    }

    public Transform GetChild(int index) => children[index];
    public void Translate(Vector3 translation) => localPosition += translation;
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);
    public static Vector3 down => new(0, -1, 0);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
}

public struct Quaternion { }

public struct Color
{
    public float r, g, b;
    public Color(float r, float g, float b) => (this.r, this.g, this.b) = (r, g, b);
}

public static class Random
{
    static readonly System.Random random = new();
    public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
}

public static class Mathf
{
    public static int FloorToInt(float f) => (int)MathF.Floor(f);
    public static float MoveTowards(float current, float target, float maxDelta) =>
        MathF.Abs(target - current) <= maxDelta ? target : current + MathF.Sign(target - current) * maxDelta;
    public static float Log10(float f) => MathF.Log10(f);
    public static float Sin(float f) => MathF.Sin(f);
}

public static class Time
{
    /// <summary>
    /// Host fixes this at each frame's length, where Unity measures the real time between frames.
    /// </summary>
    public static float deltaTime;
}

public enum KeyCode { Escape, LeftArrow, RightArrow }

public static class Input
{
    /// <summary>
    /// One key at a time, down only in the frame it was sent; Unity tracks every key.
    /// </summary>
    public static bool GetKeyDown(KeyCode key) => Host.key == key;
}

public static class PlayerPrefs
{
    static readonly string file = Path.Combine(Path.GetTempPath(), "playerprefs.txt");
    static readonly Dictionary<string, string> prefs = File.Exists(file) ? File.ReadLines(file).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1]) : new();

    public static bool HasKey(string key) => prefs.ContainsKey(key);
    public static string GetString(string key) => prefs.GetValueOrDefault(key, "");
    public static float GetFloat(string key) => float.Parse(prefs.GetValueOrDefault(key, "0"), CultureInfo.InvariantCulture);
    public static void SetFloat(string key, float value) => SetString(key, value.ToString(CultureInfo.InvariantCulture));
    public static void SetInt(string key, int value) => SetString(key, value.ToString());

    public static void SetString(string key, string value) => Save(() => prefs[key] = value);
    public static void DeleteKey(string key) => Save(() => prefs.Remove(key));
    public static void DeleteAll() => Save(prefs.Clear);

    /// <summary>
    /// Every change rewrites the whole file at once, unlike Unity, which writes to disk on Save or
    /// at quit.
    /// </summary>
    static void Save(Action change)
    {
        change();
        File.WriteAllLines(file, prefs.Select(p => p.Key + "\t" + p.Value));
    }
}

public static class Application
{
    /// <summary>
    /// Only sets a flag that stops Main reading commands, where Unity closes the player.
    /// </summary>
    public static void Quit() => Host.quit = true;
    /// <summary>
    /// Prints the address instead of opening it in a browser as Unity does.
    /// </summary>
    public static void OpenURL(string url) => Console.WriteLine("open " + url);
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
    public static void LogWarning(object message) => Console.WriteLine("warning: " + message);
}

public class Animator : Component
{
    public string state;
    /// <summary>
    /// Only records the state name; no animation runs, unlike Unity.
    /// </summary>
    public void Play(string stateName) => state = stateName;
}

public class AudioClip : Object
{
    public float length;
}

public class AudioSource : Component
{
    public AudioClip clip;
    public int plays;
    public void Play() => plays++;
}

public class Material : Object
{
    public readonly Dictionary<string, float> floats = new();
    public void SetFloat(string name, float value) => floats[name] = value;
}

public class MeshRenderer : Component
{
    public Material[] materials;
}

/// <summary>
/// An axis-aligned box of this size centred on the object; in Unity the base Collider2D has no
/// size, BoxCollider2D does.
/// </summary>
public class Collider2D : Component
{
    public Vector3 size = new(1, 1, 0);
}

public class WaitUntil
{
    internal readonly Func<bool> predicate;
    public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
}

public class SerializeField : Attribute { }

public class RequireComponent : Attribute
{
    public RequireComponent(Type type) { }
}

public static class Host
{
    internal const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    public static readonly List<GameObject> objects = new();
    public static readonly Dictionary<string, Action> scenes = new();
    internal static readonly List<IEnumerator> routines = new();
    internal static readonly List<(MonoBehaviour target, string method, float due)> invokes = new();
    static HashSet<(Collider2D, Collider2D)> touching = new();
    internal static string scene, pending;
    public static KeyCode? key;
    internal static float time;
    public static bool quit;

    // Runs one frame; true when a scene was loaded at its end.
    public static bool Frame(float length)
    {
        Time.deltaTime = length;
        time += length;
        var behaviours = Active<MonoBehaviour>().ToList();
        foreach (var b in behaviours.Where(b => !b.started).ToList())
        {
            b.started = true;
            Call(b, "Start");
        }
        foreach (var b in behaviours) Call(b, "Update");
        for (int i = 0; i < routines.Count; i++)
            if ((routines[i].Current is not WaitUntil w || w.predicate()) && !routines[i].MoveNext()) routines[i] = null;
        routines.RemoveAll(r => r == null);
        foreach (var due in invokes.Where(v => v.due <= time).ToList())
        {
            invokes.Remove(due);
            Call(due.target, due.method);
        }
        Triggers();
        key = null;
        if (pending == null) return false;
        objects.Clear();
        routines.Clear();
        invokes.Clear();
        (scene, pending) = (pending, null);
        scenes[scene]();
        return true;
    }

    /// <summary>
    /// Any two active colliders whose boxes overlap get OnTriggerEnter2D, without Unity's need for
    /// a Rigidbody2D and isTrigger, and no exit or stay messages are sent.
    /// </summary>
    static void Triggers()
    {
        var colliders = Active<Collider2D>().Select(c => (c, p: c.transform.position)).ToArray();
        var now = new HashSet<(Collider2D, Collider2D)>();
        for (int i = 0; i < colliders.Length; i++)
            for (int j = i + 1; j < colliders.Length; j++)
            {
                var ((a, pa), (b, pb)) = (colliders[i], colliders[j]);
                if (Math.Abs(pa.x - pb.x) * 2 >= a.size.x + b.size.x || Math.Abs(pa.y - pb.y) * 2 >= a.size.y + b.size.y) continue;
                now.Add((a, b));
                if (touching.Contains((a, b))) continue;
                foreach (var (self, other) in new[] { (a, b), (b, a) })
                    foreach (var m in self.gameObject.components.OfType<MonoBehaviour>().ToList()) Call(m, "OnTriggerEnter2D", other);
            }
        touching = now;
    }

    internal static IEnumerable<T> Active<T>() => objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>());

    static void Call(MonoBehaviour target, string method, params object[] args) =>
        target.GetType().GetMethod(method, Fields)?.Invoke(target, args.Length == 0 ? null : args);
}

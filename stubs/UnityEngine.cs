// Stand-in for the Unity engine: the objects, hierarchy, maths, assets and player loop the plugin
// and the game's classes use. Nothing is rendered or played.
using System.Collections;
using System.Reflection;
using Matrix = System.Numerics.Matrix4x4;

namespace UnityEngine;

public class Object
{
    public string name = "";
    private bool destroyed;

    public static implicit operator bool(Object? o) => o is { destroyed: false };

    /// <summary>
    /// Destruction takes effect at once here; Unity defers it to the end of the current frame.
    /// </summary>
    public static void Destroy(Object o)
    {
        o.destroyed = true;
        if (o is Component c)
        {
            c.gameObject.components.Remove(c);
        }
    }

    /// <summary>
    /// Copies only the name, local position, rotation and child objects, without components; Unity
    /// copies every component and appends "(Clone)" to the name.
    /// </summary>
    public static GameObject Instantiate(GameObject original, Transform parent)
    {
        var copy = new GameObject(original.name);
        copy.transform.localPosition = original.transform.localPosition;
        copy.transform.localEulerAngles = original.transform.localEulerAngles;
        copy.transform.SetParent(parent);
        foreach (var child in original.transform.children)
        {
            Instantiate(child.gameObject, copy.transform);
        }
        return copy;
    }
}

public class Component : Object
{
    public GameObject gameObject = null!;
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();

    internal void Call(string method) =>
        GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
}

public class MonoBehaviour : Component
{
    private bool started;
    private readonly List<IEnumerator> routines = [];

    // Runs to the first yield now, then a step a frame.
    public void StartCoroutine(IEnumerator routine)
    {
        if (routine.MoveNext())
        {
            routines.Add(routine);
        }
    }

    internal void Tick()
    {
        if (!started)
        {
            started = true;
            Call("Start");
        }
        Call("Update");
        routines.RemoveAll(routine => !routine.MoveNext());
    }
}

public class GameObject : Object
{
    internal readonly List<Component> components = [];
    public Transform transform;
    public bool activeSelf { get; private set; } = true;
    public bool activeInHierarchy => activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy);

    public GameObject() : this("New Game Object")
    {
    }

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
    }

    public void SetActive(bool value) => activeSelf = value;

    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this };
        components.Add(component);
        if (component is MonoBehaviour behaviour)
        {
            Player.behaviours.Add(behaviour);
        }
        // Awake runs here even on an inactive object; Unity delays it until the object becomes
        // active.
        component.Call("Awake");
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault()!;
    public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
}

public class Transform : Component
{
    internal readonly List<Transform> children = [];
    public Transform parent { get; private set; } = null!;
    public Vector3 localPosition, localEulerAngles;

    /// <summary>
    /// Keeps the local values, so the world position changes; Unity's one-argument SetParent keeps
    /// the world position instead.
    /// </summary>
    public void SetParent(Transform p)
    {
        parent?.children.Remove(this);
        parent = p;
        p?.children.Add(this);
    }

    /// <summary>
    /// Matches only a direct child's exact name; Unity's Find also accepts slash-separated paths.
    /// </summary>
    public Transform Find(string n) => children.FirstOrDefault(child => child.gameObject.name == n)!;

    internal Transform AddChild(string name)
    {
        var child = new GameObject(name).transform;
        child.SetParent(this);
        return child;
    }

    /// <summary>
    /// Adds the angles per axis; Unity composes a local rotation, which differs once two axes turn.
    /// </summary>
    public void Rotate(Vector3 eulers) => localEulerAngles = new(Wrap(localEulerAngles.x + eulers.x),
        Wrap(localEulerAngles.y + eulers.y), Wrap(localEulerAngles.z + eulers.z));

    private static float Wrap(float angle) => (angle % 360f + 360f) % 360f;

    // Unity turns about Z, then X, then Y, as yaw-pitch-roll does.
    private Matrix World => Matrix.CreateFromYawPitchRoll(Radians(localEulerAngles.y), Radians(localEulerAngles.x),
        Radians(localEulerAngles.z)) * Matrix.CreateTranslation(localPosition) * ParentWorld;

    private Matrix ParentWorld => parent ? parent.World : Matrix.Identity;

    private static float Radians(float degrees) => degrees * MathF.PI / 180f;

    public Vector3 position
    {
        get => World.Translation;
        set
        {
            Matrix.Invert(ParentWorld, out var toLocal);
            localPosition = System.Numerics.Vector3.Transform(value, toLocal);
        }
    }
}

public struct Vector3(float x, float y, float z)
{
    public float x = x, y = y, z = z;
    public static Vector3 zero => default;
    public static implicit operator System.Numerics.Vector3(Vector3 v) => new(v.x, v.y, v.z);
    public static implicit operator Vector3(System.Numerics.Vector3 v) => new(v.X, v.Y, v.Z);
    public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
}

public struct Color(float r, float g, float b, float a = 1f)
{
    public float r = r, g = g, b = b, a = a;
    public static Color black => new(0f, 0f, 0f);
    public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
}

public static class Time
{
    public static float deltaTime;
}

public class Camera : Component
{
    public float fieldOfView = 60f;
}

public class AudioClip : Object
{
}

// Reads a placeholder bundle: an asset path a line, a prefab's child paths after a space.
public class AssetBundle : Object
{
    private string[][] assets = [];

    public static AssetBundle LoadFromFile(string path) =>
        File.Exists(path) ? new() { assets = File.ReadAllLines(path).Select(line => line.Split(' ')).ToArray() } : null!;

    public string[] GetAllAssetNames() => assets.Select(asset => asset[0]).ToArray();

    public T LoadAsset<T>(string name) where T : Object, new()
    {
        var asset = assets.FirstOrDefault(a => Path.GetFileNameWithoutExtension(a[0]).Equals(name, StringComparison.OrdinalIgnoreCase));
        if (asset == null)
        {
            return null!;
        }
        var loaded = new T { name = name };
        foreach (var path in asset.Skip(1))
        {
            var node = (loaded as GameObject)!.transform;
            foreach (var part in path.Split('/'))
            {
                node = node.Find(part) ?? node.AddChild(part);
            }
        }
        return loaded;
    }
}

public static class Application
{
    /// <summary>
    /// Only prints the text; Unity opens it.
    /// </summary>
    public static void OpenURL(string url) => Console.WriteLine("Opening " + url);
}

// The player loop: one call runs one frame.
public static class Player
{
    public static readonly List<MonoBehaviour> behaviours = [];

    public static void Frame(float deltaTime)
    {
        Time.deltaTime = deltaTime;
        foreach (var behaviour in behaviours.ToArray())
        {
            if (behaviour && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.Tick();
            }
        }
    }
}

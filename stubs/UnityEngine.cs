// Stand-in for the Unity engine: a plain in-memory scene with no renderer, physics or sound.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object {
    internal bool destroyed;
    public virtual string name { get; set; }

    public static implicit operator bool(Object o) => o != null && !(o is Component c ? c.gameObject : o).destroyed;

    /// <summary>
    /// Copies get no Awake call, which Unity sends to active instantiated objects.
    /// </summary>
    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
        var source = original as GameObject ?? ((Component)original).gameObject;
        var copy = (GameObject)source.MemberwiseClone();
        var copies = new Dictionary<object, object> { [source] = copy };
        copy.name += "(Clone)";
        copy.components = source.components.Select(c => (Component)(copies[c] = c.MemberwiseClone())).ToList();
        foreach (var c in copy.components) {
            foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
                var value = f.GetValue(c);
                if (value is UnityEvent) {
                    f.SetValue(c, new UnityEvent());
                } else if (value != null && copies.TryGetValue(value, out var mapped)) {
                    f.SetValue(c, mapped);
                }
            }
        }
        GameObject.all.Add(copy);
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        return (Object)copies[original];
    }

    /// <summary>
    /// Takes effect at once, whereas Unity destroys after the current Update loop.
    /// </summary>
    public static void Destroy(Object obj) {
        obj.destroyed = true;
        GameObject.all.Remove(obj as GameObject);
    }
}

public class GameObject : Object {
    public static List<GameObject> all = new List<GameObject>();
    public List<Component> components = new List<Component>();
    public string tag = "Untagged";
    public bool activeSelf = true;

    /// <summary>
    /// Adds only the first given type, in place of Transform; Unity adds every listed type.
    /// </summary>
    public GameObject(string name, params Type[] types) {
        this.name = name;
        all.Add(this);
        AddComponent(types.Length > 0 ? types[0] : typeof(Transform));
    }

    public Transform transform => GetComponent<Transform>();

    public void SetActive(bool value) => activeSelf = value;

    public Component AddComponent(Type type) {
        var c = (Component)Activator.CreateInstance(type);
        c.gameObject = this;
        components.Add(c);
        return c;
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    /// <summary>
    /// A message nobody handles is dropped silently; Unity logs an error by default.
    /// </summary>
    public void SendMessage(string methodName, params object[] args) {
        foreach (var c in components.ToArray()) {
            c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length)?.Invoke(c, args);
        }
    }
}

public class Component : Object {
    public GameObject gameObject;
    public override string name { get => gameObject.name; set => gameObject.name = value; }
    public Transform transform => gameObject.transform;
    public string tag => gameObject.tag;

    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class Behaviour : Component {
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour {
    /// <summary>
    /// Runs the routine to its end at once, so waits it yields, such as WaitForSeconds, take no
    /// time, unlike Unity, which resumes it across frames.
    /// </summary>
    public void StartCoroutine(IEnumerator routine) {
        while (routine.MoveNext()) {
        }
    }
}

public class Transform : Component {
    public Vector3 position, localPosition, localScale;
    public Quaternion rotation = Quaternion.identity;
    public Transform parent;
}

public class RectTransform : Transform {
    public Vector2 sizeDelta, anchorMin, anchorMax;
}

public class Rigidbody : Component {
    public Vector3 velocity;
    public Vector3 position { get => transform.position; set => transform.position = value; }
    public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
}

public class Collider : Behaviour {
}

public class Renderer : Behaviour {
}

public class Collision {
    public Transform transform;
}

public class AudioSource : Component {
    public bool isPlaying;

    public void Play() => isPlaying = true;
}

public class ParticleSystem : Component {
    public bool isPlaying;

    public void Play() => isPlaying = true;
}

public struct Vector2 {
    public float x, y;

    public Vector2(float x, float y) => (this.x, this.y) = (x, y);
}

public struct Vector3 {
    public static readonly Vector3 zero;
    public float x, y, z;

    public Vector3(float x, float y, float z = 0) => (this.x, this.y, this.z) = (x, y, z);

    public Vector3 normalized => this * (1 / Math.Max(MathF.Sqrt(x * x + y * y + z * z), 1e-5f));

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1;
    public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);

    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);

    public override string ToString() => $"({x}, {y}, {z})";
}

public struct Quaternion {
    public static readonly Quaternion identity = new Quaternion { w = 1 };
    public float x, y, z, w;

    /// <summary>
    /// Unity normalizes the result; this stub does not.
    /// </summary>
    public static Quaternion Lerp(Quaternion a, Quaternion b, float t) {
        t = Math.Clamp(t, 0, 1);
        return new Quaternion { x = a.x + (b.x - a.x) * t, y = a.y + (b.y - a.y) * t, z = a.z + (b.z - a.z) * t, w = a.w + (b.w - a.w) * t };
    }

    public override string ToString() => $"({x}, {y}, {z}, {w})";
}

public class UnityEvent {
    List<Action> listeners = new List<Action>();

    public void AddListener(Action listener) => listeners.Add(listener);

    public void Invoke() => listeners.ForEach(l => l());
}

public static class Debug {
    public static void Log(object message) => Console.WriteLine(message);
}

public static class Time {
    /// <summary>
    /// Fixed for every frame here; in Unity it is the measured frame time.
    /// </summary>
    public static float deltaTime = 0.05f;
}

public enum KeyCode { Space }

public static class Input {
    public static KeyCode? released;

    public static bool GetKeyUp(KeyCode key) => released == key;
}

public enum RuntimePlatform { LinuxPlayer, WindowsEditor }

public static class Application {
    public static RuntimePlatform platform;
    public static string loadedLevelName, openedURL;

    public static void LoadLevel(string name) => loadedLevelName = name;

    public static void OpenURL(string url) => openedURL = url;
}

public static class PlayerPrefs {
    static Dictionary<string, object> values = new Dictionary<string, object>();

    public static int GetInt(string key) => values.GetValueOrDefault(key) as int? ?? 0;
    public static string GetString(string key) => values.GetValueOrDefault(key) as string ?? "";
    public static void SetInt(string key, int value) => values[key] = value;
    public static void SetString(string key, string value) => values[key] = value;
}

public class WaitForSeconds {
    public WaitForSeconds(float seconds) {
    }
}

public class HideInInspector : Attribute {
}

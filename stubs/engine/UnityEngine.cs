// Stand-in for the Unity engine: only the members that the scripts call, and a player loop that the example drives.
// It renders nothing: a scene is a list of GameObjects, and a frame calls Start, Update and LateUpdate.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine {
  public class Object {
    public static GameObject Instantiate(GameObject original) {
      return Instantiate(original, null);
    }

    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) {
      return Instantiate(original, null);
    }

    // Copies the hierarchy; public fields that point inside it point at the copy, as in Unity.
    public static GameObject Instantiate(GameObject original, Transform parent) {
      Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
      GameObject copy = original.Copy(parent, copies);
      copy.name = original.name + "(Clone)";
      foreach (KeyValuePair<Object, Object> pair in copies.Where(o => o.Key is Component)) {
        foreach (FieldInfo field in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
          Type type = field.FieldType;
          if (field.IsInitOnly || !(type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type))) continue;
          object value = field.GetValue(pair.Key);
          field.SetValue(pair.Value, value is Object o && copies.TryGetValue(o, out Object mapped) ? mapped : value);
        }
      }
      // Awake runs on every copy, inactive ones too; Unity runs it only on active objects.
      foreach (MonoBehaviour behaviour in copies.Values.OfType<MonoBehaviour>()) behaviour.Call("Awake");
      return copy;
    }

    // Takes effect at the end of the frame.
    public static void Destroy(Object obj) {
      // A component passed here throws InvalidCastException; Unity destroys just that component.
      PlayerLoop.destroyed.Add((GameObject)obj);
    }

    // The newest active one.
    public static T FindObjectOfType<T>() {
      // Unity makes no promise which match it returns; this gives the last in hierarchy order.
      return FindObjectsOfType<T>().LastOrDefault();
    }

    public static T[] FindObjectsOfType<T>() {
      return GameObject.scene.SelectMany(o => o.components).OfType<T>().ToArray();
    }
  }

  public class GameObject : Object {
    internal static readonly List<GameObject> roots = new List<GameObject>();
    internal readonly List<Component> components = new List<Component>();
    public string name;
    public bool activeSelf { get; private set; } = true;
    public Transform transform => (Transform)components[0];
    // The active objects of the scene, in hierarchy order.
    internal static IEnumerable<GameObject> scene => roots.ToList().SelectMany(o => o.Active());

    public GameObject(string name) {
      this.name = name;
      roots.Add(this);
      Attach(typeof(Transform));
    }

    public static GameObject Find(string name) {
      // Matches the name only; Unity treats a "/" in it as a hierarchy path.
      return scene.FirstOrDefault(o => o.name == name);
    }

    internal IEnumerable<GameObject> Active() {
      if (!activeSelf) return Enumerable.Empty<GameObject>();
      return transform.children.ToList().SelectMany(o => o.gameObject.Active()).Prepend(this);
    }

    internal Component Attach(Type type) {
      Component component = (Component)Activator.CreateInstance(type);
      component.gameObject = this;
      components.Add(component);
      return component;
    }

    internal GameObject Copy(Transform parent, Dictionary<Object, Object> copies) {
      GameObject copy = new GameObject(name);
      copy.transform.SetParent(parent);
      copies[this] = copy;
      copies[transform] = copy.transform;
      foreach (Component component in components.Skip(1)) copies[component] = copy.Attach(component.GetType());
      foreach (Transform child in transform) child.gameObject.Copy(copy.transform, copies);
      return copy;
    }

    public T AddComponent<T>() where T : Component {
      T component = (T)Attach(typeof(T));
      (component as MonoBehaviour)?.Call("Awake");
      return component;
    }

    public T GetComponent<T>() {
      return components.OfType<T>().FirstOrDefault();
    }

    public void SetActive(bool value) {
      // No OnEnable or OnDisable is called here, unlike Unity.
      activeSelf = value;
    }
  }

  public class Component : Object {
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public T GetComponent<T>() {
      return gameObject.GetComponent<T>();
    }

    public T GetComponentInChildren<T>() {
      return GetComponentsInChildren<T>().FirstOrDefault();
    }

    // Active ones only, in hierarchy order.
    public T[] GetComponentsInChildren<T>() {
      return gameObject.Active().SelectMany(o => o.components).OfType<T>().ToArray();
    }
  }

  public class MonoBehaviour : Component {
    internal bool started;

    // An exception is logged and the frame goes on, as in Unity.
    internal void Call(string method) {
      try {
        GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)?.Invoke(this, null);
      }
      catch (TargetInvocationException e) {
        Debug.LogError(e.InnerException);
      }
    }
  }

  public class Transform : Component, IEnumerable {
    internal readonly List<Transform> children = new List<Transform>();
    public Vector3 position;
    public Quaternion rotation;
    public Transform parent { get; private set; }
    public int childCount => children.Count;

    public Transform GetChild(int index) {
      return children[index];
    }

    public void SetParent(Transform value) {
      if (parent != null) parent.children.Remove(this);
      else GameObject.roots.Remove(gameObject);
      parent = value;
      if (parent != null) parent.children.Add(this);
      else GameObject.roots.Add(gameObject);
    }

    public IEnumerator GetEnumerator() {
      return children.ToList().GetEnumerator();
    }
  }

  public class RectTransform : Transform { }

  public struct Vector3 { }

  public struct Quaternion { }

  public struct Color {
    public float r, g, b, a;
    public static Color black => new Color(0, 0, 0, 1);
    public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1);

    public Color(float r, float g, float b, float a) {
      this.r = r;
      this.g = g;
      this.b = b;
      this.a = a;
    }
  }

  public static class Random {
    static readonly System.Random random = new System.Random();

    public static Color ColorHSV() {
      // Draws red, green and blue directly, where Unity draws hue, saturation and value and
      // converts them.
      return new Color((float)random.NextDouble(), (float)random.NextDouble(), (float)random.NextDouble(), 1);
    }
  }

  public static class Debug {
    public static void Log(object message) {
      Console.Error.WriteLine(message);
    }

    public static void LogError(object message) {
      Console.Error.WriteLine("Error: " + message);
    }
  }

  public static class Time {
    static readonly DateTime start = DateTime.Now;
    public static float time => (float)(DateTime.Now - start).TotalSeconds;
    /// <summary>
    /// Equal to time here; Unity's advances in fixed-timestep steps.
    /// </summary>
    public static float fixedTime => time;
    public static int frameCount { get; internal set; }
  }

  public static class Mathf {
    public static int Max(int a, int b) {
      return Math.Max(a, b);
    }
  }

  public enum KeyCode { Return }

  public static class Input {
    internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

    // The example's keyboard: the key is down during the next frame.
    public static void Press(KeyCode key) {
      pressed.Add(key);
    }

    public static bool GetKeyDown(KeyCode key) {
      return pressed.Contains(key);
    }
  }

  // The project's Resources folder: the example adds the prefabs, which leave the scene.
  public static class Resources {
    static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

    public static GameObject Add(GameObject prefab) {
      GameObject.roots.Remove(prefab);
      return prefabs[prefab.name] = prefab;
    }

    public static Object Load(string path) {
      return prefabs[path];
    }

    public static T Load<T>(string path) where T : Object {
      return (T)Load(path);
    }
  }

  public static class PlayerLoop {
    internal static readonly List<GameObject> destroyed = new List<GameObject>();
    static readonly MainThreadContext context = new MainThreadContext();

    // True while an async method that a frame started has not finished.
    public static bool busy => context.busy;

    public static void Reset() {
      GameObject.roots.Clear();
      destroyed.Clear();
    }

    public static void RunFrame() {
      SynchronizationContext.SetSynchronizationContext(context);
      List<MonoBehaviour> behaviours = Object.FindObjectsOfType<MonoBehaviour>().ToList();
      foreach (MonoBehaviour behaviour in behaviours.Where(o => !o.started)) {
        behaviour.started = true;
        behaviour.Call("Start");
      }
      behaviours.ForEach(o => o.Call("Update"));
      context.Run();
      behaviours.ForEach(o => o.Call("LateUpdate"));
      foreach (GameObject obj in destroyed) {
        obj.transform.SetParent(null);
        GameObject.roots.Remove(obj);
      }
      destroyed.Clear();
      Input.pressed.Clear();
      Time.frameCount++;
    }

    // Runs the continuations of awaits on the main thread, within frames.
    class MainThreadContext : SynchronizationContext {
      readonly ConcurrentQueue<(SendOrPostCallback, object)> posted = new ConcurrentQueue<(SendOrPostCallback, object)>();
      int operations;
      public bool busy => operations > 0 || !posted.IsEmpty;

      public override void Post(SendOrPostCallback callback, object state) {
        posted.Enqueue((callback, state));
      }

      public override void OperationStarted() {
        Interlocked.Increment(ref operations);
      }

      public override void OperationCompleted() {
        Interlocked.Decrement(ref operations);
      }

      public void Run() {
        while (posted.TryDequeue(out (SendOrPostCallback callback, object state) item)) {
          try {
            item.callback(item.state);
          }
          catch (Exception e) {
            Debug.LogError(e);
          }
        }
      }
    }
  }
}

namespace UnityEngine.UI {
  public class Image : Component {
    public Color color;
  }

  public class Toggle : Component {
    public bool isOn;
  }

  // There is no layout here.
  public static class LayoutRebuilder {
    public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
  }
}

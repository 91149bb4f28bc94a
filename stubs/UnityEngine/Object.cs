// Stand-in for Unity's object model (Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform), not Unity itself: only the members that src/, example/ and tests/ call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
  /// <summary>
  /// GameObjects keep a component list headed by the Transform their constructor attaches, and they
  /// register with Host. A destroyed object converts to false and compares equal to null.
  /// Instantiate clones a hierarchy by reflection and maps each original to its copy first, so
  /// copied references can be pointed at the copies.
  /// </summary>
  public class Object {
    internal bool destroyed;

    public virtual string name { get; set; }

    public static implicit operator bool(Object aObject) {
      return !(aObject is null) && !aObject.destroyed;
    }

    public static bool operator ==(Object aLeft, Object aRight) {
      return !aLeft ? !aRight : ReferenceEquals(aLeft, aRight);
    }

    public static bool operator !=(Object aLeft, Object aRight) {
      return !(aLeft == aRight);
    }

    /// <summary>
    /// Equals compares references only, so a destroyed object is not Equal to null, unlike Unity,
    /// whose Equals treats it as null just as == does.
    /// </summary>
    public override bool Equals(object aOther) {
      return ReferenceEquals(this, aOther);
    }

    public override int GetHashCode() {
      return base.GetHashCode();
    }

    public static void Destroy(Object aObject) {
      Host.Destroy(aObject);
    }

    public static void DontDestroyOnLoad(Object aObject) {
      GameObject go = aObject as GameObject ?? ((Component)aObject).gameObject;
      go.root.keep = true;
    }

    public static T[] FindObjectsOfType<T>() {
      return Host.Live().SelectMany(aGo => aGo.GetComponents<T>()).ToArray();
    }

    /// <summary>
    /// Copies the object's GameObject with its children and components; public and
    /// [SerializeField] fields are copied, references inside the copy pointed at the copies.
    /// </summary>
    public static T Instantiate<T>(T aOriginal, Vector3 aPosition, Quaternion aRotation)
        where T : Object {
      var map = new Dictionary<Object, Object>();
      GameObject root = aOriginal as GameObject ?? ((Component)(Object)aOriginal).gameObject;
      GameObject copy = Copy(root, root.name + "(Clone)", map);
      foreach (KeyValuePair<Object, Object> pair in map) {
        if (pair.Key is Component && !(pair.Key is Transform)) {
          foreach (FieldInfo f in SerializedFields(pair.Key.GetType())) {
            f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
          }
        }
      }
      copy.transform.localPosition = aPosition;
      copy.transform.localRotation = aRotation;
      Host.Wake(copy);
      return (T)map[aOriginal];
    }

    private static GameObject Copy(GameObject aOriginal, string aName,
        Dictionary<Object, Object> aMap) {
      var copy = new GameObject(aName) { tag = aOriginal.tag, activeSelf = aOriginal.activeSelf };
      aMap[aOriginal] = copy;
      aMap[aOriginal.transform] = copy.transform;
      copy.transform.localScale = aOriginal.transform.localScale;
      foreach (Component c in aOriginal.components.Skip(1)) {
        aMap[c] = copy.Attach((Component)Activator.CreateInstance(c.GetType(), true));
      }
      foreach (Transform child in aOriginal.transform.children) {
        Transform t = Copy(child.gameObject, child.name, aMap).transform;
        t.SetParent(copy.transform, false);
        t.localPosition = child.localPosition;
        t.localRotation = child.localRotation;
      }
      return copy;
    }

    private static object Remap(object aValue, Dictionary<Object, Object> aMap) {
      if (aValue is Object o && aMap.TryGetValue(o, out Object mapped)) {
        return mapped;
      }
      if (aValue is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType())) {
        Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
        for (int i = 0; i < a.Length; i++) {
          copy.SetValue(Remap(a.GetValue(i), aMap), i);
        }
        return copy;
      }
      // Lists, arrays of other element types and other reference values come back unchanged, so
      // the original and the clone share them, unlike Unity, which gives the clone its own copies
      // of serialized values.
      return aValue;
    }

    internal static IEnumerable<FieldInfo> SerializedFields(Type aType) {
      for (Type t = aType; t != typeof(Component); t = t.BaseType) {
        foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public
            | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
          if (f.IsPublic || f.IsDefined(typeof(SerializeField))) {
            yield return f;
          }
        }
      }
    }
  }

  public class GameObject : Object {
    internal readonly List<Component> components = new List<Component>();
    internal bool isPrefab;
    internal bool keep;

    public string tag = "Untagged";
    public Transform transform { get; }
    public bool activeSelf { get; internal set; } = true;

    public bool activeInHierarchy {
      get { return activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy); }
    }

    internal GameObject root {
      get { return transform.parent ? transform.parent.gameObject.root : this; }
    }

    public GameObject(string aName = "GameObject") {
      name = aName;
      transform = new Transform();
      Attach(transform);
      Host.objects.Add(this);
    }

    internal Component Attach(Component aComponent) {
      aComponent.gameObject = this;
      components.Add(aComponent);
      return aComponent;
    }

    /// <summary>
    /// As Unity's loader does, serialized strings and arrays left null start empty.
    /// </summary>
    public T AddComponent<T>() where T : Component, new() {
      T c = new T();
      foreach (FieldInfo f in SerializedFields(typeof(T))) {
        if (f.GetValue(c) == null && f.FieldType == typeof(string)) {
          f.SetValue(c, "");
        } else if (f.GetValue(c) == null && f.FieldType.IsArray) {
          f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
        }
      }
      Attach(c);
      Host.Wake(this);
      return c;
    }

    public T GetComponent<T>() {
      return components.OfType<T>().FirstOrDefault();
    }

    public T[] GetComponents<T>() {
      return components.OfType<T>().ToArray();
    }

    public T[] GetComponentsInChildren<T>() {
      if (!activeSelf) {
        return new T[0];
      }
      return components.OfType<T>().Concat(transform.children.ToArray()
          .SelectMany(aChild => aChild.gameObject.GetComponentsInChildren<T>())).ToArray();
    }

    public void SetActive(bool aActive) {
      activeSelf = aActive;
      Host.Wake(this);
    }
  }

  public class Component : Object {
    public GameObject gameObject { get; internal set; }

    public Transform transform {
      get { return gameObject.transform; }
    }

    public override string name {
      get { return gameObject.name; }
      set { gameObject.name = value; }
    }

    public string tag {
      get { return gameObject.tag; }
      set { gameObject.tag = value; }
    }

    public T GetComponent<T>() {
      return gameObject.GetComponent<T>();
    }

    public T[] GetComponents<T>() {
      return gameObject.GetComponents<T>();
    }

    public T[] GetComponentsInChildren<T>() {
      return gameObject.GetComponentsInChildren<T>();
    }
  }

  public class Behaviour : Component {
    /// <summary>
    /// This is a plain field here, so setting it runs no code, unlike Unity's enabled property,
    /// which calls OnEnable or OnDisable.
    /// </summary>
    public bool enabled = true;
  }

  public class MonoBehaviour : Behaviour {
    internal bool awoken;
    internal bool started;

    public void StartCoroutine(IEnumerator aRoutine) {
      Host.StartCoroutine(this, aRoutine);
    }
  }

  /// <summary>
  /// Position, rotation and scale relative to the parent; the world pose composes them (scale
  /// without rotation).
  /// </summary>
  public class Transform : Component {
    private Transform _parent;
    internal readonly List<Transform> children = new List<Transform>();

    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    public Vector3 localScale = Vector3.one;

    public Transform parent {
      get { return _parent; }
      set { SetParent(value, true); }
    }

    public void SetParent(Transform aParent, bool aWorldPositionStays) {
      Vector3 pos = position;
      Quaternion rot = rotation;
      _parent?.children.Remove(this);
      _parent = aParent;
      aParent?.children.Add(this);
      if (aWorldPositionStays) {
        position = pos;
        rotation = rot;
      }
    }

    public Vector3 position {
      get { return _parent ? _parent.position + _parent.rotation * Vector3.Scale(_parent.lossyScale, localPosition) : localPosition; }
      set {
        localPosition = _parent
            ? Vector3.Scale(Quaternion.Inverse(_parent.rotation) * (value - _parent.position),
                            _parent.lossyScale.Reciprocal())
            : value;
      }
    }

    public Quaternion rotation {
      get { return _parent ? _parent.rotation * localRotation : localRotation; }
      set { localRotation = _parent ? Quaternion.Inverse(_parent.rotation) * value : value; }
    }

    public Vector3 lossyScale {
      get { return _parent ? Vector3.Scale(_parent.lossyScale, localScale) : localScale; }
    }

    public Vector3 forward {
      get { return rotation * Vector3.forward; }
    }

    public Vector3 up {
      get { return rotation * Vector3.up; }
    }
  }
}

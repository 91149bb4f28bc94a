// Stand-in for the Unity engine's player loop, for the example and the tests; not a Unity class.
// Registers scenes and loads the first, steps frames of 0.02 s sending the scripts' messages in
// Unity's order (Awake, Start, FixedUpdate, physics, Update, coroutines, LateUpdate, then
// destruction and scene loads at the end of the frame), holds input, sets serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
  public static class Host {
    private class Routine {
      public MonoBehaviour owner;
      public IEnumerator body;
      public int frame;
      public float until;
    }

    private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
    private static readonly Dictionary<(Type, string), MethodInfo> methods
        = new Dictionary<(Type, string), MethodInfo>();
    private static readonly List<Routine> routines = new List<Routine>();
    private static readonly List<Object> doomed = new List<Object>();
    internal static readonly List<GameObject> objects = new List<GameObject>();
    internal static string nextScene;
    internal static string sceneName;
    private static bool building;
    private static int frame;
    private static double now;
    private static double fixedTime;

    public static void AddScene(string aName, Action aBuilder) {
      scenes[aName] = aBuilder;
    }

    /// <summary>
    /// A fresh start: every object goes, time and input start again, and scene aName is built.
    /// </summary>
    public static void Play(string aName) {
      objects.ToList().ForEach(Kill);
      routines.Clear();
      doomed.Clear();
      Input.held.Clear();
      Input.lastFrame.Clear();
      now = fixedTime = Time.time = 0;
      Time.timeScale = 1;
      nextScene = null;
      Load(aName);
    }

    /// <summary>
    /// An object kept out of the scene: it gets no messages and can be instantiated.
    /// </summary>
    public static GameObject Prefab(string aName) {
      return new GameObject(aName) { isPrefab = true };
    }

    public static void Hold(string aName, float aValue = 1) {
      Input.held[aName] = aValue;
    }

    public static void Release() {
      Input.held.Clear();
    }

    public static void Set(object aTarget, string aField, object aValue) {
      for (Type t = aTarget.GetType(); t != null; t = t.BaseType) {
        FieldInfo f = t.GetField(aField, BindingFlags.Instance | BindingFlags.Public
            | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
        if (f != null) {
          f.SetValue(aTarget, aValue);
          return;
        }
      }
      throw new ArgumentException("no field " + aField + " in " + aTarget.GetType());
    }

    public static void Step(int aFrames = 1) {
      for (int i = 0; i < aFrames; i++) {
        frame++;
        Time.deltaTime = Time.fixedDeltaTime * Time.timeScale;
        now += Time.deltaTime;
        Time.time = (float)now;
        while (fixedTime + Time.fixedDeltaTime <= now + 1e-6) {
          fixedTime += Time.fixedDeltaTime;
          Broadcast("FixedUpdate");
          Physics.Step();
        }
        Broadcast("Update");
        foreach (Routine r in routines.ToArray()) {
          if (!r.owner || !r.owner.gameObject.activeInHierarchy) {
            routines.Remove(r);
          } else if (r.frame < frame && Time.time >= r.until) {
            Advance(r);
          }
        }
        Broadcast("LateUpdate");
        doomed.ForEach(Kill);
        doomed.Clear();
        Input.lastFrame = new Dictionary<string, float>(Input.held);
        if (nextScene != null) {
          objects.Where(aGo => !aGo.root.keep).ToList().ForEach(Kill);
          Load(nextScene);
        }
      }
    }

    private static void Load(string aName) {
      nextScene = null;
      sceneName = aName;
      building = true;
      scenes[aName]();
      building = false;
      objects.ToList().ForEach(Wake);
      StartAll();
    }

    /// <summary>
    /// The objects in the scene that are alive and active.
    /// </summary>
    internal static IEnumerable<GameObject> Live() {
      return objects.Where(aGo => !aGo.root.isPrefab && aGo.activeInHierarchy).ToList();
    }

    internal static void Wake(GameObject aObject) {
      if (building || aObject.root.isPrefab || !aObject.activeInHierarchy) {
        return;
      }
      foreach (MonoBehaviour b in aObject.GetComponents<MonoBehaviour>()) {
        if (!b.awoken) {
          b.awoken = true;
          Call(b, "Awake");
        }
      }
      aObject.transform.children.ToList().ForEach(aChild => Wake(aChild.gameObject));
    }

    private static void Broadcast(string aMessage) {
      StartAll();
      foreach (MonoBehaviour b in Behaviours()) {
        if (b && b.enabled && b.gameObject.activeInHierarchy) {
          Call(b, aMessage);
        }
      }
    }

    /// <summary>
    /// Start, to every enabled component that has not had it, including those that another Start
    /// creates; before each message and once a scene is loaded.
    /// </summary>
    private static void StartAll() {
      List<MonoBehaviour> pending;
      while ((pending = Behaviours().Where(aB => !aB.started).ToList()).Count > 0) {
        foreach (MonoBehaviour b in pending) {
          b.started = true;
          Call(b, "Start");
        }
      }
    }

    private static List<MonoBehaviour> Behaviours() {
      return Live().SelectMany(aGo => aGo.GetComponents<MonoBehaviour>())
          .Where(aB => aB.enabled && aB.awoken).ToList();
    }

    internal static void Send(GameObject aObject, string aMessage, object aArgument) {
      foreach (MonoBehaviour b in aObject.GetComponents<MonoBehaviour>()) {
        if (b.enabled) {
          Call(b, aMessage, aArgument);
        }
      }
    }

    /// <summary>
    /// Finds the message by name whatever its access, as Unity does.
    /// </summary>
    private static void Call(MonoBehaviour aTarget, string aMessage, params object[] aArguments) {
      if (!methods.TryGetValue((aTarget.GetType(), aMessage), out MethodInfo m)) {
        for (Type t = aTarget.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType) {
          m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic
              | BindingFlags.DeclaredOnly).FirstOrDefault(aM => aM.Name == aMessage
                  && aM.GetParameters().Length == aArguments.Length);
        }
        methods[(aTarget.GetType(), aMessage)] = m;
      }
      m?.Invoke(aTarget, BindingFlags.DoNotWrapExceptions, null, aArguments, null);
    }

    internal static void StartCoroutine(MonoBehaviour aOwner, IEnumerator aBody) {
      var r = new Routine { owner = aOwner, body = aBody };
      routines.Add(r);
      Advance(r);
    }

    private static void Advance(Routine aRoutine) {
      if (!aRoutine.body.MoveNext()) {
        routines.Remove(aRoutine);
        return;
      }
      aRoutine.frame = frame;
      aRoutine.until = aRoutine.body.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
    }

    internal static void Destroy(Object aObject) {
      doomed.Add(aObject);
    }

    private static void Kill(Object aObject) {
      if (!aObject) {
        return;
      }
      aObject.destroyed = true;
      if (aObject is GameObject go) {
        go.components.ForEach(aC => aC.destroyed = true);
        go.transform.children.ToList().ForEach(aChild => Kill(aChild.gameObject));
        go.transform.parent?.children.Remove(go.transform);
        objects.Remove(go);
      } else {
        ((Component)aObject).gameObject.components.Remove((Component)aObject);
      }
    }
  }
}

// Stand-in for Unity's Time, Input, Debug, script attributes, WaitForSeconds and scene loading,
// not Unity itself: the members that the scripts call. Host sets time and input each frame.
using System;
using System.Collections.Generic;

namespace UnityEngine {
  public static class Time {
    public static float time { get; internal set; }
    public static float deltaTime { get; internal set; }
    public static float timeScale = 1;
    public const float fixedDeltaTime = 0.02f;
  }

  public enum KeyCode { Escape }

  /// <summary>
  /// Axes and buttons by name, keys by their KeyCode name, held as the host sets them.
  /// </summary>
  public static class Input {
    internal static readonly Dictionary<string, float> held = new Dictionary<string, float>();
    internal static Dictionary<string, float> lastFrame = new Dictionary<string, float>();

    public static float GetAxis(string aName) {
      return held.GetValueOrDefault(aName);
    }

    public static bool GetButton(string aName) {
      return GetAxis(aName) != 0;
    }

    public static bool GetButtonDown(string aName) {
      return GetButton(aName) && lastFrame.GetValueOrDefault(aName) == 0;
    }

    public static bool GetKeyDown(KeyCode aKey) {
      return GetButtonDown(aKey.ToString());
    }
  }

  public static class Debug {
    public static void Log(object aMessage) {
      Console.WriteLine(aMessage);
    }
  }

  public class WaitForSeconds {
    internal readonly float seconds;

    public WaitForSeconds(float aSeconds) {
      seconds = aSeconds;
    }
  }

  [AttributeUsage(AttributeTargets.Field)]
  public class SerializeField : Attribute { }

  public class HeaderAttribute : Attribute {
    public HeaderAttribute(string aHeader) { }
  }

  public class TooltipAttribute : Attribute {
    public TooltipAttribute(string aTooltip) { }
  }

  public class RequireComponent : Attribute {
    public RequireComponent(Type aType) { }
  }
}

namespace UnityEngine.SceneManagement {
  public struct Scene {
    public string name { get; internal set; }
  }

  public static class SceneManager {
    /// <summary>
    /// At the end of the frame.
    /// </summary>
    public static void LoadScene(string aName) {
      Host.nextScene = aName;
    }

    public static Scene GetActiveScene() {
      return new Scene { name = Host.sceneName };
    }
  }
}

namespace UnityEngine.EventSystems {
  // Only the namespace is named by the scripts; a namespace needs a type to be found.
  internal static class Namespace { }
}

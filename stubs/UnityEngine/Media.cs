// Stand-in for what Unity would draw or play (Renderer, Material, Animation, AudioSource,
// ParticleSystem, Light, Camera), not Unity itself: they keep their state, and played sounds are
// written to the console. Clips are blank placeholders with a name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
  public class Material {
    private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
    private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
    public Color color = Color.white;

    public void SetFloat(int aId, float aValue) {
      floats[aId] = aValue;
    }

    public float GetFloat(int aId) {
      return floats.GetValueOrDefault(aId);
    }

    public void SetColor(string aName, Color aColor) {
      colors[aName] = aColor;
    }

    public Color GetColor(string aName) {
      return colors.GetValueOrDefault(aName);
    }
  }

  public class Renderer : Component {
    public bool enabled = true;
    public Material[] materials = { new Material() };

    public Material material {
      get { return materials[0]; }
    }
  }

  public class MeshRenderer : Renderer { }

  public class AnimationClip : Object {
    public float length = Mathf.Infinity;
  }

  /// <summary>
  /// Clips by name; one plays at a time, a clip ends after its length, and a queued clip follows.
  /// </summary>
  public class Animation : Behaviour {
    [SerializeField] private List<AnimationClip> clips = new List<AnimationClip>();
    private AnimationClip playing;
    private AnimationClip queued;
    private float started;

    public void AddClip(AnimationClip aClip, string aName) {
      aClip.name = aName;
      clips.Add(aClip);
    }

    public AnimationClip GetClip(string aName) {
      return clips.FirstOrDefault(aClip => aClip.name == aName);
    }

    public bool Play(string aName) {
      AnimationClip clip = GetClip(aName);
      if (clip) {
        playing = clip;
        queued = null;
        started = Time.time;
      }
      return clip;
    }

    public bool CrossFade(string aName) {
      return Play(aName);
    }

    public void CrossFadeQueued(string aName) {
      queued = GetClip(aName);
    }

    public bool IsPlaying(string aName) {
      if (playing && queued && Time.time >= started + playing.length) {
        started += playing.length;
        playing = queued;
        queued = null;
      }
      return playing && playing.name == aName && Time.time < started + playing.length;
    }
  }

  public class AudioClip : Object { }

  public class AudioSource : Behaviour {
    public AudioClip clip;

    public void Play() {
      PlayOneShot(clip);
    }

    public void PlayOneShot(AudioClip aClip) {
      Console.WriteLine("sound: " + aClip.name + " (" + name + ")");
    }
  }

  public class ParticleSystem : Component {
    public float startLifetime = 5;
    public float startSpeed = 5;
    public bool isPlaying { get; private set; }

    public void Play() {
      isPlaying = true;
    }

    public void Stop() {
      isPlaying = false;
    }
  }

  public class Light : Behaviour { }

  public class Camera : Behaviour {
    /// <summary>
    /// The first enabled camera tagged MainCamera.
    /// </summary>
    public static Camera main {
      get { return FindObjectsOfType<Camera>().FirstOrDefault(aC => aC.enabled && aC.tag == "MainCamera"); }
    }
  }
}

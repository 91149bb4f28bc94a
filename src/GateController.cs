/*
 * Turns a gate on and off to match its ActivationController and sends a player through it to the
 * next scene. Each frame the all-triggers flag is read, and the light, particles, renderers and
 * on/off animations switch only when that state changes. A WarpablePlayer entering while the gate
 * is on warps at once. While it is off, the player is held in waitingToWarp and warps when the
 * gate turns on, unless it has left the trigger first. A warp plays its effects, tells
 * LevelLooper, and loads nextLevelName after 2.5 s.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

[RequireComponent(typeof(ActivationController))]
public class GateController : MonoBehaviour {
  [SerializeField] private Light onLight;
  [SerializeField] private ParticleSystem onParticles;
  [SerializeField] private Renderer[] onRenderers;
  [SerializeField] private Animation anims;
  [SerializeField] private string nextLevelName = "";
  [SerializeField] private string onAnimName = "portal-on";
  [SerializeField] private string offAnimName = "portal-off";
  [SerializeField] private string warpAnimName = "portal-warp";

  private ActivationController activation;
  private bool isWarping = false;
  private WarpablePlayer waitingToWarp = null;
  /// <summary>
  /// Starts true, so the first Update with triggers inactive runs the full off sequence, while one
  /// with them active changes nothing.
  /// </summary>
  private bool effectsEnabled = true;

  void Start() {
    activation = GetComponent<ActivationController>();
  }

  void Update() {
    if (isAllTriggersActive()) {
      EnableEffects();
    } else {
      DisableEffects();
    }
  }

  void OnTriggerEnter(Collider aCollider) {
    if (isWarping) {
      return;
    }

    WarpablePlayer player = aCollider.GetComponent<WarpablePlayer>();
    if (!effectsEnabled) {
      // Buffer the player until effects on; other colliders keep the buffered one
      if (player) {
        waitingToWarp = player;
      }
      return;
    }

    // With effects on, a collider without a WarpablePlayer reaches WarpPlayer as null and is
    // ignored there.
    WarpPlayer(player);
  }

  void WarpPlayer(WarpablePlayer aPlayer) {
    if (!aPlayer) {
      return;
    }

    // Set first so that OnTriggerEnter, EnableEffects and DisableEffects all return early from
    // here on, making the warp one-way.
    isWarping = true;
    aPlayer.WillWarp(transform.position);

    if (anims) {
      anims.CrossFade(warpAnimName);
    }

    LevelLooper.PlayerDidWarp(aPlayer);

    AudioSource audioSource = GetComponent<AudioSource>();
    if (audioSource) {
      audioSource.Play();
    }

    StartCoroutine(LoadNextLevelCoroutine());
  }

  void OnTriggerExit(Collider aCollider) {
    if (waitingToWarp &&
        aCollider.gameObject == waitingToWarp.gameObject) {
      waitingToWarp = null;
    }
  }

  IEnumerator LoadNextLevelCoroutine() {
    yield return new WaitForSeconds(1f);

    if (onLight) {
      onLight.enabled = false;
    }
    // The light and particles go out 1 s into the warp, and the scene loads 1.5 s after that.
    onParticles.Stop();
    yield return new WaitForSeconds(1.5f);
    // Without a scene name this only logs, and the gate stays in the warping state.
    if (nextLevelName != null && nextLevelName.Length > 0) {
      SceneManager.LoadScene(nextLevelName);
    } else {
      Debug.Log("ERROR: no scene name specified for next level.");
    }
  }

  bool isAllTriggersActive() {
    return activation.isAllTriggersActive;
  }

  void EnableEffects() {
    if (isWarping) {
      return;
    }

    if (effectsEnabled) {
      return;
    }

    effectsEnabled = true;

    if (anims) {
      anims.CrossFade(onAnimName);
    }

    onParticles.Play();

    if (onLight) {
      onLight.enabled = true;
    }

    EnableRenderers(true);

    // A player buffered while the gate was off, and still inside the trigger, warps as soon as it
    // turns on.
    if (waitingToWarp) {
      WarpPlayer(waitingToWarp);
    }
  }

  void DisableEffects() {
    if (isWarping) {
      return;
    }

    if (!effectsEnabled) {
      return;
    }

    effectsEnabled = false;

    if (anims) {
      anims.CrossFade(offAnimName);
    }

    onParticles.Stop();

    if (onLight) {
      onLight.enabled = false;
    }

    // Renderers are hidden 0.2 s later so the off animation can start while they are still
    // visible, unless the gate has opened again by then.
    StartCoroutine(DisableEffectsCoroutine());

  }

  IEnumerator DisableEffectsCoroutine() {
    yield return new WaitForSeconds(0.2f);
    if (!effectsEnabled) {
      EnableRenderers(false);
    }
  }

  void EnableRenderers(bool aEnabled) {
    foreach (Renderer r in onRenderers) {
      r.enabled = aEnabled;
    }
  }
}

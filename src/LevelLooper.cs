/*
 * Runs the repeating time loop. Each loop lasts loopSecs. When it runs out, the player is
 * destroyed and its input record stored, clones are destroyed, and reset handlers run. Then one
 * playback clone spawns per stored record, plus a fresh player at the next spawn point. One static
 * instance, set in Awake, serves other components' static calls to register reset handlers, add
 * time and stop the loop on a warp.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class LevelLooper : MonoBehaviour {
  public delegate void ResetHandler();
  [SerializeField] private bool DisableCountdown;
  public static float time { get; private set;}
  [SerializeField] private float loopSecs = 5.0f;
  /// <summary>
  /// The count is static, so it outlasts scene reloads and is shown as a running total at Start.
  /// </summary>
  private static int loopCount;
  private float loopSecsDefault;
  private float loopStartTime;
  [SerializeField] private TMP_Text loopCountText;
  [SerializeField] private SpawnTransforms spawns;
  [SerializeField] private RecordedCharacterController playerPrefab;
  [SerializeField] private PlaybackCharacterController playerClonePrefab;
  [SerializeField] private TMP_Text countdownText;
  [SerializeField] private CameraManager camManager;
  /// <summary>
  /// Handlers are added with += and invoked together, in registration order, at each reset.
  /// </summary>
  private ResetHandler resetHandlers;

  private RecordedCharacterController player;
  private List<RecordedCharacterController.Record> records
      = new List<RecordedCharacterController.Record>();
  private List<PlaybackCharacterController> clones
      = new List<PlaybackCharacterController>();

  private static LevelLooper instance;
  
  public static void AddResetHandler(ResetHandler aHandler) {
    if (instance) {
      instance.resetHandlers += aHandler;
    } else {
      Debug.Log("ERROR: no LevelLooper instance in AddResettable()!");
    }
  }

  public static void AddTime(float aTime, bool isPermanent) {
    // Time added without isPermanent lasts only until the next reset restores the default. For
    // example, loopSecs 5 with AddTime(2, false) gives 7 for this loop and 5 for the next.
    instance.loopSecs += aTime;
    if (isPermanent) {
      instance.loopSecsDefault += aTime;
    }
  }

  void Awake() {
    instance = this;
  }

  void Start() {
    loopSecsDefault = loopSecs;
    ResetLoop();

    if (loopCountText) {
      loopCountText.text = "Total Loops: " + loopCount;
    }
  }

  void Update() {
    if (DisableCountdown) {
      return;
    }
    
    // This static time counts seconds since the loop started and is the clock that playback and
    // boosts measure against.
    time = Time.time - loopStartTime;
    if (time >= loopSecs) {
      ++loopCount;
      ResetLoop();
    }

    if (countdownText) {
      countdownText.text = (loopSecs - time).ToString("0.0");
    }
  }

  public static void PlayerDidWarp(WarpablePlayer aPlayer) {
    if (!instance) {
      return;
    }
    instance.camManager.SetWatched(aPlayer.transform);
    if (instance.countdownText) {
      instance.countdownText.text = "!";
    }
    // Disabling this component stops Update, which freezes the countdown and prevents any further
    // reset.
    instance.enabled = false;
  }

  void ResetLoop() {
    if (player) {
      Destroy(player.gameObject);
      // Destroy takes effect at the end of the frame, so inputRecord can still be read here.
      records.Add(player.inputRecord);
    }

    if (clones != null) {
      foreach (PlaybackCharacterController clone in clones) {
        Destroy(clone.gameObject);
      }
      clones.Clear();
    }

    // Handlers run before anything spawns, so resettable objects are back in place when the clones
    // and the new player appear.
    resetHandlers?.Invoke();

    loopSecs = loopSecsDefault;
    loopStartTime = Time.time;
    time = 0.0f;

    // Every past record replays each loop, so the nth loop has n-1 clones.
    if (records.Count > 0) {
      foreach (RecordedCharacterController.Record r in records)
      {
        PlaybackCharacterController clone
            = Instantiate(playerClonePrefab, r.origin, transform.rotation);
        if (clone) {
          clone.playbackRecord = r;
          clones.Add(clone);
        }
      }
    }

    player = Instantiate(playerPrefab,
        spawns.NextSpawnPos(), transform.rotation);
    player.tag = "Player";
    camManager.SetWatched(player.transform);
  }
}

/*
 * Builds each level in code by creating GameObjects and their components, then sets their
 * serialized fields by name through Add and Host.Set. Register maps scene names to these builders,
 * and Host calls the builder when it loads a scene. Level1 first runs Level for the shared pieces,
 * then places its buttons, doors, key, lock, pads and gate, passing each piece's needed objects
 * into its ActivationController. Level stores the countdown text, the loop text and the pause
 * overlay in static fields. Status reads those fields together with the live objects, so it needs
 * a level to have been built first.
 */
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using ECM.Components;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

/// <summary>
/// The engine's part: builds the scenes from the game's components, as Unity would load them, and
/// tells what a player would see.
/// </summary>
public static class Scenes {
  /// <summary>
  /// These are set by Level on every build and read by Status; until a level is built they are
  /// null.
  /// </summary>
  private static TMP_Text countdown;
  private static TMP_Text loops;
  private static GameObject overlay;

  public static void Register() {
    Host.AddScene("Level1", Level1);
    // Level2 gets only the shared pieces, with no buttons, doors, pads or gate.
    Host.AddScene("Level2", Level);
  }

  /// <summary>
  /// Every piece is reached from the spawn (0, 0, 0) by walking; forward is +z, right is +x. The
  /// floor ends at z 20, so the boost pad launches the player off its far edge.
  /// </summary>
  public static void Level1() {
    // The shared pieces come first, so the looper, spawns and floor exist alongside this level's
    // pieces.
    Level();
    ButtonTrigger button = Button(new Vector3(0, 0, 4));
    // The permanent button's ActivationController lists the ordinary button's object, and the gate
    // in turn lists the permanent button.
    PermanentButtonTrigger permanent = PermanentButton(new Vector3(4, 0, 4), button.gameObject);
    // A null lock means this door needs only the button.
    Door("ButtonDoor", new Vector3(0, 1.5f, 10), null, button.gameObject);
    Key("gold", new Vector3(-4, 0, 4));
    // The lock sits at z 8, on the way from the key at z 4 to the door at z 12.
    Door("LockDoor", new Vector3(-4, 1.5f, 12), Lock("gold", new Vector3(-4, 0, 8)));
    BoostPad(new Vector3(-8, 0, 0));
    BouncePad(new Vector3(8, 0, 0));
    FloatPad(new Vector3(0, 0, -6));
    Gate(new Vector3(4, 0, 10), "Level2", permanent.gameObject);
  }

  /// <summary>
  /// What every level has: floor, cameras, spawn points, the looper with its prefabs, voices,
  /// music and the pause screen.
  /// </summary>
  public static void Level() {
    // A 40 x 1 x 30 box centred at (0, -0.5, 5) has its top at y 0 and spans x -20 to 20 and z -10
    // to 20.
    Box(Obj("Floor", new Vector3(0, -0.5f, 5)), new Vector3(40, 1, 30), false);
    Obj("Main Camera", new Vector3(0, 12, -14)).AddComponent<Camera>().tag = "MainCamera";
    CameraManager cameras = Add<CameraManager>(Obj("Cameras", Vector3.zero),
        "staticCam", Obj("StaticCam", new Vector3(0, 12, -14)).AddComponent<CinemachineVirtualCamera>(),
        "followCam", Obj("FollowCam", Vector3.zero).AddComponent<CinemachineVirtualCamera>(),
        "allowFollowCam", true);
    GameObject spawns = Obj("Spawns", Vector3.zero);
    // The spawn points are children of Spawns at the origin, so SpawnB lands at world (0, 0, -1).
    Add<SpawnTransforms>(spawns, "spawns", new[] {
      Obj("SpawnA", Vector3.zero, spawns.transform).transform,
      Obj("SpawnB", new Vector3(0, 0, -1), spawns.transform).transform });
    countdown = Obj("Countdown", Vector3.zero).AddComponent<TMP_Text>();
    loops = Obj("Loops", Vector3.zero).AddComponent<TMP_Text>();
    // Both characters are built with Host.Prefab, so they get no messages until the looper
    // instantiates them.
    Add<LevelLooper>(Obj("LevelLooper", Vector3.zero), "loopSecs", 10f, "loopCountText", loops,
        "spawns", spawns.GetComponent<SpawnTransforms>(), "countdownText", countdown,
        "playerPrefab", Character(true).GetComponent<RecordedCharacterController>(),
        "playerClonePrefab", Character(false).GetComponent<PlaybackCharacterController>(),
        "camManager", cameras);
    Add<FishTalkManager>(Obj("FishTalk", Vector3.zero), "hups", Clips("hup1", "hup2"),
        "hellos", Clips("hello1", "hello2", "hello3"), "warps", Clips("warp1", "warp2"),
        "spawns", Clips("spawn1", "spawn2", "spawn3"));
    Obj("Music", Vector3.zero).AddComponent<MusicPlayer>();
    // Status reports paused or running from overlay.activeSelf, so the overlay starts inactive.
    overlay = Obj("PauseOverlay", Vector3.zero);
    overlay.SetActive(false);
    Add<PauseScreen>(Obj("PauseScreen", Vector3.zero), "activeOnPause", overlay);
  }

  /// <summary>
  /// The player's prefab, or the clone's: a 0.8 x 1.8 x 0.8 body standing on its origin, with a
  /// greeter trigger reaching 0.4 around it.
  /// </summary>
  public static GameObject Character(bool aLive) {
    GameObject go = Host.Prefab(aLive ? "Player" : "Clone");
    go.AddComponent<Rigidbody>();
    // A 1.8-high box centred at 0.9 runs from y 0 to 1.8, so the object's origin is at its feet.
    Box(go, new Vector3(0.8f, 1.8f, 0.8f), false, new Vector3(0, 0.9f, 0));
    Anims(go, "idle run jump float", "boost thrown");
    go.AddComponent<AudioSource>();
    PlayerReactions reactions = go.AddComponent<PlayerReactions>();
    go.AddComponent<CharacterMovement>();
    go.AddComponent<PhysicsReactions>();
    // The key point is at 2.2, 0.4 above the top of the body.
    Add<KeychainController>(go, "_attachPoint", Obj("KeyPoint", new Vector3(0, 2.2f, 0), go.transform));
    if (aLive) {
      go.AddComponent<RecordedCharacterController>();
      go.AddComponent<WarpablePlayer>();
    } else {
      go.AddComponent<PlaybackCharacterController>();
    }
    GameObject greeter = Obj("Greeter", Vector3.zero, go.transform);
    // Both boxes are centred on the object. The 1.6-wide trigger reaches 0.4 past each side of the
    // 0.8-wide body, and being a trigger, it does not block movement.
    Box(greeter, new Vector3(1.6f, 1.8f, 1.6f), true, new Vector3(0, 0.9f, 0));
    Add<PlayerGreeter>(greeter, "reactions", reactions);
    return go;
  }

  public static ButtonTrigger Button(Vector3 aPos) {
    GameObject go = Obj("Button", aPos);
    // A 0.4-high trigger centred at 0.2 rests on the floor at the button's position.
    Box(go, new Vector3(1.6f, 0.4f, 1.6f), true, new Vector3(0, 0.2f, 0));
    return Add<ButtonTrigger>(go, "audioSource", go.AddComponent<AudioSource>(),
        "buttonDownClip", Clips("button-down")[0], "buttonUpClip", Clips("button-up")[0],
        "normal", Shown("Normal", go).gameObject, "pressed", Shown("Pressed", go).gameObject);
  }

  public static PermanentButtonTrigger PermanentButton(Vector3 aPos, params GameObject[] aNeeds) {
    GameObject go = Obj("PermanentButton", aPos);
    Box(go, new Vector3(1.6f, 0.4f, 1.6f), true, new Vector3(0, 0.2f, 0));
    // With no needs passed, params gives an empty array rather than null.
    Add<ActivationController>(go, "buttons", aNeeds);
    return Add<PermanentButtonTrigger>(go, "audioSource", go.AddComponent<AudioSource>(),
        "buttonDownClip", Clips("button-down")[0], "inactive", Shown("Inactive", go).gameObject,
        "normal", Shown("Normal", go).gameObject, "pressed", Shown("Pressed", go).gameObject);
  }

  /// <summary>
  /// Rises 3 when open.
  /// </summary>
  public static DoorController Door(string aName, Vector3 aPos, LockController aLock,
      params GameObject[] aNeeds) {
    GameObject go = Obj(aName, aPos);
    Add<ActivationController>(go, "buttons", aNeeds);
    return Add<DoorController>(go, "_openTranslation", new Vector3(0, 3, 0), "_lock", aLock);
  }

  public static KeyController Key(string aCode, Vector3 aPos) {
    GameObject go = Obj("Key", aPos);
    // A drag of 2 slows the key after a throw or a fall.
    go.AddComponent<Rigidbody>().drag = 2;
    Box(go, new Vector3(0.5f, 0.5f, 0.5f), false, new Vector3(0, 0.25f, 0));
    go.AddComponent<Throwable>();
    // The key's renderer gets two materials.
    return Add<KeyController>(go, "_keyCode", aCode, "keyRender", Shown("KeyModel", go, 2));
  }

  public static LockController Lock(string aCode, Vector3 aPos) {
    GameObject go = Obj("Lock", aPos);
    Box(go, new Vector3(1.6f, 2, 1.6f), true, new Vector3(0, 1, 0));
    Renderer model = Shown("LockModel", go, 2);
    // The lock's animations sit on a child of its model's object, not on the lock itself.
    return Add<LockController>(go, "_keyCode", aCode, "lockRender", model,
        "lockAnims", Anims(Obj("LockAnim", Vector3.zero, model.transform), "locked", "unlock"));
  }

  /// <summary>
  /// Boosts along +z.
  /// </summary>
  public static BoostPadTrigger BoostPad(Vector3 aPos, params GameObject[] aNeeds) {
    GameObject go = Obj("BoostPad", aPos);
    Box(go, new Vector3(2, 1, 2), true, new Vector3(0, 0.5f, 0));
    Add<ActivationController>(go, "buttons", aNeeds);
    TMP_Text arrows = Shown("Arrows", go).gameObject.AddComponent<TMP_Text>();
    return Add<BoostPadTrigger>(go, "boostArrows", arrows);
  }

  public static BouncePadTrigger BouncePad(Vector3 aPos, params GameObject[] aNeeds) {
    GameObject go = Obj("BouncePad", aPos);
    Box(go, new Vector3(2, 1, 2), true, new Vector3(0, 0.5f, 0));
    Add<ActivationController>(go, "buttons", aNeeds);
    return Add<BouncePadTrigger>(go, "force", 10,
        "stepCollider", Box(Obj("Step", new Vector3(0, -0.5f, 0), go.transform), new Vector3(2, 0.2f, 2), false),
        "anims", Anims(go, "disarmed armed", "bounce"), "armedRender", Shown("ArmedLight", go));
  }

  /// <summary>
  /// Lifts to 4 above the pad; its trigger is 8 high.
  /// </summary>
  public static FloatPadTrigger FloatPad(Vector3 aPos, params GameObject[] aNeeds) {
    GameObject go = Obj("FloatPad", aPos);
    // The trigger runs from the pad's base to 8 above it, centred at 4.
    Box(go, new Vector3(2, 8, 2), true, new Vector3(0, 4, 0));
    Add<ActivationController>(go, "buttons", aNeeds);
    return Add<FloatPadTrigger>(go, "anims", Anims(go, "on off", "transition-on transition-off"),
        "particles", Obj("Particles", Vector3.zero, go.transform).AddComponent<ParticleSystem>());
  }

  public static GateController Gate(Vector3 aPos, string aNext, params GameObject[] aNeeds) {
    GameObject go = Obj("Gate", aPos);
    Box(go, new Vector3(2, 2, 1), true, new Vector3(0, 1, 0));
    Add<ActivationController>(go, "buttons", aNeeds);
    go.AddComponent<AudioSource>().clip = Clips("gate-warp")[0];
    return Add<GateController>(go, "nextLevelName", aNext,
        "onLight", Obj("Light", Vector3.zero, go.transform).AddComponent<Light>(),
        "onParticles", Obj("Particles", Vector3.zero, go.transform).AddComponent<ParticleSystem>(),
        "onRenderers", new[] { Shown("Portal", go) },
        "anims", Anims(go, "portal-on portal-off", "portal-warp"));
  }

  public static GameObject Obj(string aName, Vector3 aPos, Transform aParent = null) {
    var go = new GameObject(aName);
    // Passing false keeps local values, so aPos below is relative to aParent, or to the world when
    // aParent is null.
    go.transform.SetParent(aParent, false);
    go.transform.localPosition = aPos;
    return go;
  }

  public static BoxCollider Box(GameObject aGo, Vector3 aSize, bool aTrigger, Vector3 aCenter = default) {
    BoxCollider box = aGo.AddComponent<BoxCollider>();
    box.size = aSize;
    box.isTrigger = aTrigger;
    box.center = aCenter;
    return box;
  }

  /// <summary>
  /// Adds the component and sets its fields from name, value pairs, as a scene file would.
  /// </summary>
  public static T Add<T>(GameObject aGo, params object[] aFields) where T : Component, new() {
    T component = aGo.AddComponent<T>();
    // aFields must alternate a name and a value. Host.Set throws when neither the type nor any of
    // its base types declares a field of that name.
    for (int i = 0; i < aFields.Length; i += 2) {
      Host.Set(component, (string)aFields[i], aFields[i + 1]);
    }
    return component;
  }

  /// <summary>
  /// Looping clips, and clips of half a second.
  /// </summary>
  private static Animation Anims(GameObject aGo, string aLoops, string aOnce) {
    Animation anims = aGo.AddComponent<Animation>();
    // Splitting on single spaces turns "idle run jump float" into four looping clips, and "boost
    // thrown" into two half-second clips.
    foreach (string clip in aLoops.Split(' ')) {
      anims.AddClip(new AnimationClip(), clip);
    }
    foreach (string clip in aOnce.Split(' ')) {
      anims.AddClip(new AnimationClip { length = 0.5f }, clip);
    }
    return anims;
  }

  private static AudioClip[] Clips(params string[] aNames) {
    // The clips carry only a name, which is enough for the scripts to tell them apart.
    return aNames.Select(aName => new AudioClip { name = aName }).ToArray();
  }

  private static MeshRenderer Shown(string aName, GameObject aParent, int aMaterials = 1) {
    MeshRenderer r = Obj(aName, Vector3.zero, aParent.transform).AddComponent<MeshRenderer>();
    // One new material is made for each count, for example two for the key and the lock.
    r.materials = Enumerable.Range(0, aMaterials).Select(aI => new Material()).ToArray();
    return r;
  }

  /// <summary>
  /// One line of what a player would see.
  /// </summary>
  public static string Status() {
    // The loop time is rounded to two places, so 3.456 shows as t=3.46. The loop text is quoted
    // because it may contain spaces.
    var s = new List<string> { SceneManager.GetActiveScene().name, "t=" + LevelLooper.time.ToString("0.00"),
        "countdown=" + countdown.text, "\"" + loops.text + "\"", "|" };
    foreach (KeychainController c in Object.FindObjectsOfType<KeychainController>()) {
      // Stripping "(Clone)" lets instantiated characters show their prefab's name, with "-" when
      // no key is held.
      s.Add(c.name.Replace("(Clone)", "") + c.transform.position + " key:" + (c.keyCode ?? "-"));
    }
    s.Add("|");
    s.AddRange(Object.FindObjectsOfType<ITrigger>().Select(aB => ((Component)aB).name + (aB.isPressed ? ":pressed" : ":up")));
    s.AddRange(Object.FindObjectsOfType<DoorController>().Select(aD => aD.name + aD.transform.position));
    s.AddRange(Object.FindObjectsOfType<LockController>().Select(aL => aL.name + (aL.isLocked ? ":locked" : ":open")));
    // Only pads and gates report armed or off. Doors and the permanent button also have an
    // ActivationController, but they are filtered out here.
    s.AddRange(Object.FindObjectsOfType<ActivationController>().Where(aA => aA.GetComponent<BoostPadTrigger>()
        || aA.GetComponent<BouncePadTrigger>() || aA.GetComponent<FloatPadTrigger>() || aA.GetComponent<GateController>())
        .Select(aA => aA.name + (aA.isAllTriggersActive ? ":armed" : ":off")));
    // When no virtual camera is found, the null-conditional gives a null name, so nothing follows
    // "camera:".
    s.Add("| camera:" + Object.FindObjectsOfType<CinemachineVirtualCamera>().FirstOrDefault()?.name);
    s.Add(overlay.activeSelf ? "paused" : "running");
    return string.Join(" ", s);
  }
}

/*
 * Runs the game scripts in small scenes built through World, Scenes and Host, and judges results
 * by positions, component flags, displayed texts and the sound log, which the AudioSource stub
 * writes as "sound: clip (object)". Each test opens with World.Play or
 * World.PlayArmedByFallingKey, whose callback adds the scene's extra pieces. It then advances with
 * Host.Step, World.Hold or World.StepUntil and asserts. A later Play call in the same test checks
 * a further case in a new scene.
 */
using System.Linq;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// One test a job of DESIGN.md, each a small scene of the real components stepped by the engine.
/// </summary>
public class JobTests {
  /// <summary>
  /// Counts PlaybackCharacterController components on live objects; the tests read this as the
  /// number of clones replaying earlier runs.
  /// </summary>
  private static int clones {
    get { return Object.FindObjectsOfType<PlaybackCharacterController>().Length; }
  }

  [Fact]
  public void LevelLoopKeepsEachRunAndAddsTime() {
    World.Play(() => { });
    Assert.Equal(Vector3.zero, World.player.transform.position);
    Host.Step(1);
    Assert.Equal(World.player.transform, World.Find<CinemachineVirtualCamera>("FollowCam").Follow);
    Assert.Equal("10.0", World.Find<TMP_Text>("Countdown").text);
    Assert.StartsWith("Total Loops: ", World.Find<TMP_Text>("Loops").text);
    // Taking a step as 0.02 s, as the recorded input times in the next test bear out, the 10.0
    // countdown ends near step 500, so after 505 steps one clone exists.
    Host.Step(504);
    Assert.Equal(1, clones);
    Assert.Equal(new Vector3(0, 0, -1), World.player.transform.position);
    LevelLooper.AddTime(5, false);
    // AddTime(5, false) stretches the second run to 15 s, ending near step 1250, so there is still
    // one clone at step 1205 and there are two at step 1265.
    Host.Step(700);
    Assert.Equal(1, clones);
    Host.Step(60);
    Assert.Equal(2, clones);
    // A third clone by step 1765 means the third run lasted about 10 s again, so the added time
    // held for one run only; otherwise that run would end near step 2000.
    Host.Step(500);
    Assert.Equal(3, clones);
  }

  [Fact]
  public void PlayerMovesJumpsAndRecordsEachChange() {
    World.Play(() => { });
    World.Hold("Vertical", 1, 20);
    Host.Step(1);
    Assert.InRange(World.player.transform.position.z, 1.4f, 2.2f);
    RecordedCharacterController.Record record = World.player.inputRecord;
    Assert.Equal(Vector3.zero, record.origin);
    // Only changes of input are recorded: one entry when forward is pressed, at 0.02 s, and one
    // with a zero direction when it is released 0.40 s later, which matches 20 held steps of 0.02
    // s.
    Assert.Equal(Vector3.forward, record.inputs[0].moveDirection);
    Assert.Equal(0.02f, record.inputs[0].time, 3);
    Assert.Equal(Vector3.zero, record.inputs[1].moveDirection);
    Assert.Equal(0.42f, record.inputs[1].time, 3);
    World.Hold("Jump", 1, 10);
    Assert.True(World.player.transform.position.y > 0.5f);
    Assert.True(record.inputs[2].jump);
  }

  [Fact]
  public void CloneReplaysTheRunWithPickupAndThrow() {
    World.Play(() => Scenes.Key("gold", new Vector3(0, 0, 1.5f)));
    World.Hold("Vertical", 1, 10);
    World.Hold("Pickup", 1, 3);
    Host.Step(20);
    World.Hold("Throw", 1, 3);
    Host.Step(10);
    Vector3 player = World.player.transform.position;
    Vector3 key = World.Find<KeyController>("Key").transform.position;
    World.UntilReset();
    // The throw came about 33 steps into the run (10 forward, 3 Pickup, 20 waiting). So 30 steps
    // after the reset the clone still carries the key, and by 46 steps it has thrown it, ending
    // near where the player stood.
    PlaybackCharacterController clone = Object.FindObjectsOfType<PlaybackCharacterController>().Single();
    Host.Step(30);
    Assert.True(clone.GetComponent<KeychainController>().hasKey);
    Host.Step(16);
    Assert.False(clone.GetComponent<KeychainController>().hasKey);
    Assert.True((clone.transform.position - player).magnitude < 0.2f);
    Assert.True((World.Find<KeyController>("Key").transform.position - key).magnitude < 0.3f);
  }

  [Fact]
  public void ButtonIsPressedWhileAnythingStandsOnItAndClearedAtReset() {
    World.Play(() => Scenes.Button(new Vector3(0, 0, 2)));
    ButtonTrigger button = Object.FindObjectsOfType<ButtonTrigger>().Single();
    World.Hold("Vertical", 1, 20);
    // Twenty steps forward from the spawn bring the player onto the button at z = 2, which swaps
    // in the pressed model and logs the down sound under the button's name.
    Assert.True(button.isPressed);
    Assert.True(button.pressed.activeSelf && !button.normal.activeSelf);
    Assert.Contains("sound: button-down (Button)", World.heard.ToString());
    World.Hold("Vertical", 1, 30);
    Assert.False(button.isPressed);
    Assert.Contains("sound: button-up (Button)", World.heard.ToString());
    World.Hold("Vertical", -1, 30);
    Assert.True(button.isPressed);
    World.UntilReset();
    Assert.False(button.isPressed);
    // Within 30 steps, the clone replaying the last run reaches the button and presses it without
    // the player, as any standing character does.
    Host.Step(30);
    Assert.True(button.isPressed);
    // A key on the button at the reset leaves it as it returns, then falls back on it.
    World.PlayArmedByFallingKey(aButton => { });
    button = Object.FindObjectsOfType<ButtonTrigger>().Single();
    World.StepUntil(() => button.isPressed);
    World.UntilReset();
    World.StepUntil(() => button.isPressed);
  }

  [Fact]
  public void PermanentButtonIsUsableOnceItsPrerequisiteIsPressedThenStaysPressed() {
    World.Play(() => {
      ButtonTrigger need = Scenes.Button(new Vector3(0, 0, 2));
      Scenes.PermanentButton(new Vector3(4, 0, 0), need.gameObject);
      Scenes.Key("gold", new Vector3(4, 3, 0));
    });
    PermanentButtonTrigger button = Object.FindObjectsOfType<PermanentButtonTrigger>().Single();
    Host.Step(5);
    Assert.False(button.isPressed);
    Assert.True(button.inactive.activeSelf);
    // The key falls on the button, leaves it at the reset and falls back on it.
    World.UntilReset();
    // By 100 steps after the reset the key lies on the permanent button again, so walking 30 steps
    // onto the prerequisite at z = 2 is what makes it pressed.
    Host.Step(100);
    World.Hold("Vertical", 1, 30);
    Assert.True(button.isPressed);
    World.Hold("Vertical", 1, 30);
    World.UntilReset();
    Assert.True(button.isPressed && button.pressed.activeSelf);
    // Walked over while unusable, it still looks unusable.
    World.Play(() => Scenes.PermanentButton(new Vector3(0, 0, 2), Scenes.Button(new Vector3(9, 0, 9)).gameObject));
    button = Object.FindObjectsOfType<PermanentButtonTrigger>().Single();
    // The prerequisite stands at (9, 0, 9), away from the walk, so crossing the permanent button
    // leaves the inactive model showing.
    World.Hold("Vertical", 1, 50);
    Assert.True(button.inactive.activeSelf && !button.normal.activeSelf);
  }

  [Fact]
  public void DoorOpensWhileItsButtonIsPressedAndClosesAtReset() {
    World.Play(() => Scenes.Door("Door", new Vector3(0, 0, 8), null,
                                 Scenes.Button(new Vector3(0, 0, 2)).gameObject));
    Transform door = World.Find<DoorController>("Door").transform;
    World.Hold("Vertical", 1, 20);
    Host.Step(10);
    // Ten steps after the walk onto the button, the door is partway up; 40 more bring it to its
    // full rise of 3.
    Assert.InRange(door.position.y, 0.5f, 2.9f);
    Host.Step(40);
    Assert.Equal(new Vector3(0, 3, 8), door.position);
    World.Hold("Vertical", 1, 30);
    Host.Step(40);
    Assert.Equal(new Vector3(0, 0, 8), door.position);
    World.Hold("Vertical", -1, 30);
    Host.Step(40);
    Assert.Equal(new Vector3(0, 3, 8), door.position);
    World.UntilReset();
    Assert.Equal(new Vector3(0, 0, 8), door.position);
    // Under a turned, offset parent the door still rises from where it stands.
    World.Play(() => {
      Transform frame = Scenes.Obj("Frame", new Vector3(5, 1, 8)).transform;
      frame.rotation = Quaternion.Euler(0, 90, 0);
      Scenes.Door("Door", new Vector3(1, 0, 0), null, Scenes.Button(Vector3.zero).gameObject)
          .transform.SetParent(frame, false);
    });
    door = World.Find<DoorController>("Door").transform;
    Host.Step(50);
    // SetParent with false keeps (1, 0, 0) as the local offset, and Euler(0, 90, 0) turns it to
    // (0, 0, -1). The closed door therefore stands at (5, 1, 7), and at (5, 4, 7) once risen by 3.
    // Its button lies at the spawn, so it is pressed from the start.
    Assert.True((door.position - new Vector3(5, 4, 7)).magnitude < 0.01f);
  }

  [Fact]
  public void KeyIsCarriedToItsLockAndReturnedAtReset() {
    World.Play(() => {
      Scenes.Key("gold", new Vector3(0, 0, 1.5f));
      Scenes.Door("Door", new Vector3(0, 0, 12), Scenes.Lock("gold", new Vector3(0, 0, 4)));
    });
    LockController lockGold = Object.FindObjectsOfType<LockController>().Single();
    Transform key = World.Find<KeyController>("Key").transform;
    Material glow = World.Find<MeshRenderer>("KeyModel").materials[1];
    Host.Step(1);
    Color before = glow.GetColor("_Emission");
    World.Hold("Pickup", 1, 2);
    // Two Pickup steps reach the key at z = 1.5: the keychain takes its code, the key moves under
    // an object named KeyPoint, and the glow material's emission changes.
    Assert.Equal("gold", World.player.GetComponent<KeychainController>().keyCode);
    Assert.Equal("KeyPoint", key.parent.name);
    Assert.NotEqual(before, glow.GetColor("_Emission"));
    World.Hold("Vertical", 1, 35);
    // Carrying the key 35 steps toward the lock at z = 4 unlocks it. Thirty steps later the lock
    // model is hidden and the door at z = 12 is over 2 high.
    Assert.False(lockGold.isLocked);
    Assert.True(World.Find<Animation>("LockAnim").IsPlaying("unlock"));
    Host.Step(30);
    Assert.False(World.Find<MeshRenderer>("LockModel").enabled);
    Assert.True(World.Find<DoorController>("Door").transform.position.y > 2);
    World.UntilReset();
    Assert.True(lockGold.isLocked && World.Find<MeshRenderer>("LockModel").enabled);
    Assert.Null(key.parent);
    Assert.Equal(new Vector3(0, 0, 1.5f), key.position);
    Host.Step(5);
    World.Hold("Pickup", 1, 2);
    Assert.True(World.player.GetComponent<KeychainController>().hasKey);
    Assert.False(Object.FindObjectsOfType<PlaybackCharacterController>().Single()
        .GetComponent<KeychainController>().hasKey);
  }

  [Fact]
  public void BoostPadBoostsWhatWaitsInsideWhenItArmsThenTheBoostDecays() {
    World.PlayArmedByFallingKey(aButton => Scenes.BoostPad(Vector3.zero, aButton));
    TMP_Text arrows = World.Find<TMP_Text>("Arrows");
    Host.Step(20);
    // The arrows' red channel marks whether the pad is armed: it is 0.1 while the player waits
    // unmoved at the spawn, and 1 once the falling key presses the button.
    Assert.Equal(0.1f, arrows.color.r);
    Assert.Equal(0, World.player.transform.position.z);
    World.StepUntil(() => Object.FindObjectsOfType<ButtonTrigger>().Single().isPressed);
    Host.Step(1);
    Assert.Equal(1, arrows.color.r);
    Assert.True(World.player.GetComponent<Animation>().IsPlaying("boost"));
    Assert.Contains("sound: hup", World.heard.ToString());
    int peak = 0;
    float top = 0;
    // The loop keeps the step of highest forward speed. The expected 58 to 68 steps, 1.16 to 1.36
    // s at 0.02 s a step, put the peak inside the decay rather than at the end of the half second
    // of full boost.
    for (int frame = 1; frame < 150; frame++) {
      Host.Step(1);
      if (World.player.GetComponent<Rigidbody>().velocity.z > top) {
        top = World.player.GetComponent<Rigidbody>().velocity.z;
        peak = frame;
      }
    }
    // 48 m/s² for 0.5 s, then falling to 0 over 2 s, against the walk's 30 m/s².
    Assert.InRange(peak, 58, 68);
    Assert.InRange(World.Find<MeshRenderer>("Arrows").material.GetFloat(ShaderUtilities.ID_UnderlaySoftness), 0.2f, 0.9f);
  }

  [Fact]
  public void BouncePadThrowsABodyUp() {
    World.Play(() => Scenes.BouncePad(new Vector3(0, 0, 2)));
    Host.Step(1);
    Assert.Equal(0, World.Find<Transform>("Step").localPosition.y);
    // Host.Hold takes no step count and is followed by StepUntil, so the walk stays held while
    // StepUntil advances until the pad's throw lifts the upward speed above 5.
    Host.Hold("Vertical", 1);
    World.StepUntil(() => World.player.GetComponent<Rigidbody>().velocity.y > 5);
    Assert.True(World.Find<Animation>("BouncePad").IsPlaying("bounce"));
    Assert.True(World.player.GetComponent<Animation>().IsPlaying("thrown"));
    Assert.Contains("sound: hup", World.heard.ToString());
    Host.Step(40);
    Assert.True(World.player.transform.position.y > 3);
  }

  [Fact]
  public void FloatPadLiftsToItsHeightWhenArmedUntilTheCharacterLeaves() {
    World.PlayArmedByFallingKey(aButton => Scenes.FloatPad(new Vector3(0, 0, 2), aButton));
    World.Hold("Vertical", 1, 20);
    // Standing on the pad before the falling key arms it leaves the player on the ground; 200
    // steps later the player floats between 3 and 5 high.
    Assert.Equal(0, World.player.transform.position.y, 3);
    Host.Step(200);
    Assert.InRange(World.player.transform.position.y, 3, 5);
    Assert.True(World.player.GetComponent<Animation>().IsPlaying("float"));
    Assert.True(World.Find<Animation>("FloatPad").IsPlaying("on"));
    Assert.True(World.Find<ParticleSystem>("Particles").isPlaying);
    World.Hold("Vertical", 1, 30);
    Host.Step(100);
    Assert.True(World.player.movement.isGrounded);
    Assert.Equal(0, World.player.transform.position.y, 3);
  }

  [Fact]
  public void GateWarpsThePlayerWaitingInsideWhenItOpensThenLoadsTheNextLevel() {
    World.PlayArmedByFallingKey(aButton => Scenes.Gate(new Vector3(0.5f, 0, 2), "Level2", aButton));
    World.Hold("Vertical", 1, 20);
    Assert.DoesNotContain("warp", World.heard.ToString());
    World.StepUntil(() => World.heard.ToString().Contains("sound: warp"));
    Assert.Equal(new Vector3(0.5f, 0, 2), World.player.transform.position);
    Assert.Equal("!", World.Find<TMP_Text>("Countdown").text);
    Host.Step(120);
    // The next level loads between 120 and 130 steps after the warp sound, so the scene stays Test
    // for that delay.
    Assert.Equal("Test", SceneManager.GetActiveScene().name);
    Host.Step(10);
    Assert.Equal("Level2", SceneManager.GetActiveScene().name);
    // A gate without a light; its button, at the spawn, is let go for a frame at the reset.
    World.Play(() => Host.Set(Scenes.Gate(new Vector3(0, 0, 4), "Level2", Scenes.Button(Vector3.zero).gameObject),
                              "onLight", null));
    World.UntilReset();
    Host.Step(20);
    // Twenty steps after the reset, despite the one-frame release, the portal shows again; 60
    // steps forward reach the gate at z = 4, and 130 more load Level2.
    Assert.True(World.Find<MeshRenderer>("Portal").enabled);
    World.Hold("Vertical", 1, 60);
    Host.Step(130);
    Assert.Equal("Level2", SceneManager.GetActiveScene().name);
  }

  [Fact]
  public void CameraFollowsTheWatchedCharacterUntilItFalls() {
    World.Play(() => { });
    CinemachineVirtualCamera follow = World.Find<CinemachineVirtualCamera>("FollowCam");
    Host.Step(1);
    Assert.Equal(new[] { "FollowCam" }, liveCameras);
    // With the player moved to z = 30, within 30 steps the follow camera is no longer found, only
    // the static one is, and FollowCam's Follow is cleared.
    World.player.transform.position = new Vector3(0, 0, 30);
    Host.Step(30);
    Assert.Equal(new[] { "StaticCam" }, liveCameras);
    Assert.Null(follow.Follow);
    World.Play(() => Host.Set(Object.FindObjectsOfType<CameraManager>()[0], "allowFollowCam", false));
    Host.Step(1);
    Assert.Equal(new[] { "StaticCam" }, liveCameras);
  }

  /// <summary>
  /// Names of the CinemachineVirtualCameras that FindObjectsOfType returns, so a one-name array
  /// also shows that the other camera is not found.
  /// </summary>
  private static string[] liveCameras {
    get { return Object.FindObjectsOfType<CinemachineVirtualCamera>().Select(aCam => aCam.name).ToArray(); }
  }

  [Fact]
  public void EscapeOrPausePausesAndResetReloads() {
    World.Play(() => { });
    World.Hold("Vertical", 1, 10);
    World.Hold("Escape", 1, 1);
    string countdown = World.Find<TMP_Text>("Countdown").text;
    Host.Step(50);
    // While paused, 50 steps leave the countdown text unchanged; after Pause it moves again and
    // the status ends in running.
    Assert.Equal(countdown, World.Find<TMP_Text>("Countdown").text);
    Assert.EndsWith("paused", Scenes.Status());
    World.Hold("Pause", 1, 1);
    Host.Step(50);
    Assert.NotEqual(countdown, World.Find<TMP_Text>("Countdown").text);
    Assert.EndsWith("running", Scenes.Status());
    World.Hold("Reset", 1, 1);
    Host.Step(1);
    Assert.Equal(Vector3.zero, World.player.transform.position);
    Assert.Equal("10.0", World.Find<TMP_Text>("Countdown").text);
  }

  [Fact]
  public void CharactersSpeakAndTheMusicSurvivesALevelLoad() {
    World.Play(() => { });
    Assert.Contains("sound: spawn", World.heard.ToString());
    World.Hold("Jump", 1, 2);
    Assert.Contains("sound: hup", World.heard.ToString());
    World.UntilReset();
    Host.Step(1);
    Assert.Contains("sound: hello", World.heard.ToString());
    MusicPlayer music = Object.FindObjectsOfType<MusicPlayer>().Single();
    Host.Step(1);
    Assert.Equal(Camera.main.transform.position, music.transform.position);
    SceneManager.LoadScene("Level2");
    Host.Step(1);
    // Assert.True(music) uses the stub's bool conversion, which is false for a destroyed object,
    // and Contains compares by reference, so the same MusicPlayer must still be found after Level2
    // loads.
    Assert.True(music);
    Assert.Contains(music, Object.FindObjectsOfType<MusicPlayer>());
  }

  [Fact]
  public void GlowFadesInGlowsBetweenItsAlphasAndFadesOut() {
    World.Play(() => Scenes.Obj("Glow", Vector3.zero).AddComponent<MeshRenderer>().gameObject.AddComponent<GlowEffect>());
    GlowEffect glow = Object.FindObjectsOfType<GlowEffect>().Single();
    Material material = glow.GetComponent<Renderer>().material;
    Host.Step(1);
    Assert.Equal(0, material.color.a);
    glow.Activate();
    float low = 1;
    float high = 0;
    for (int frame = 0; frame < 200; frame++) {
      Host.Step(1);
      // The first 41 steps are left out as the fade-in; over the remaining 159, the alpha must
      // reach both 0.2 and 0.6 to two decimals.
      if (frame > 40) {
        low = Mathf.Min(low, material.color.a);
        high = Mathf.Max(high, material.color.a);
      }
    }
    Assert.Equal(0.2f, low, 2);
    Assert.Equal(0.6f, high, 2);
    glow.Deactivate();
    Host.Step(40);
    Assert.Equal(0, material.color.a);
  }
}

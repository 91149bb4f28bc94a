/*
 * Checks gameplay rules by playing a small level and stepping frames: buttons, doors, locks,
 * recorded clones and voice clips. Each test builds its pieces inside World.Play, then drives
 * input and asserts on positions, flags or the captured console text.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Record = RecordedCharacterController.Record;
using InputDelta = RecordedCharacterController.InputDelta;

/// <summary>
/// The rules that the jobs rest on.
/// </summary>
public class RuleTests {
  [Fact]
  public void ButtonStaysPressedUntilTheLastBodyLeaves() {
    World.Play(() => {
      Scenes.Button(new Vector3(0, 0, 2));
      Scenes.Key("gold", new Vector3(0, 3, 2));
    });
    ButtonTrigger button = Object.FindObjectsOfType<ButtonTrigger>().Single();
    // Waits for the falling key to land on the button before the player walks over it.
    World.StepUntil(() => button.isPressed);
    World.Hold("Vertical", 1, 60);
    Assert.True(World.player.transform.position.z > 5);
    Assert.True(button.isPressed);
    // Exactly one press in the console text: the player crossing the already-held button adds no
    // second press and no release.
    Assert.Single(Regex.Matches(World.heard.ToString(), "button-down"));
    Assert.DoesNotContain("button-up", World.heard.ToString());
  }

  [Fact]
  public void DoorClosesFromWhereItIsInTheTimeItHadRun() {
    World.Play(() => Host.Set(Scenes.Door("Door", new Vector3(0, 0, 8), null,
        Scenes.Button(new Vector3(0, 0, 2)).gameObject), "_openDuration", 2f));
    ButtonTrigger button = Object.FindObjectsOfType<ButtonTrigger>().Single();
    Transform door = World.Find<DoorController>("Door").transform;
    Host.Hold("Vertical", 1);
    World.StepUntil(() => button.isPressed);
    // Counts the frames the door was opening, from the player's step onto the button until the
    // player's step off it.
    int opening = World.StepUntil(() => !button.isPressed);
    Assert.InRange(door.position.y, 0.5f, 2.9f);
    // Two frames short of that count the door is still raised, so closing takes as long as the
    // opening had run.
    Host.Step(opening - 2);
    Assert.True(door.position.y > 0);
    Host.Step(2);
    Assert.Equal(new Vector3(0, 0, 8), door.position);
  }

  [Fact]
  public void LockOpensOnlyToItsOwnKeyHeldOrThrown() {
    World.Play(() => {
      Scenes.Key("gold", new Vector3(0, 0, -1.5f));
      Scenes.Lock("silver", new Vector3(0, 0, -3));
      Scenes.Lock("gold", new Vector3(0, 0, 1.5f));
    });
    LockController[] locks = Object.FindObjectsOfType<LockController>();
    World.Hold("Pickup", 1, 2);
    World.Hold("Vertical", -1, 40);
    World.Hold("Vertical", 1, 40);
    // The gold key carried past the silver lock leaves it shut; the test expects locks[0] to be
    // silver and locks[1] gold.
    Assert.True(locks[0].isLocked && locks[1].isLocked);
    World.Hold("Throw", 1, 2);
    Host.Step(60);
    Assert.True(locks[0].isLocked);
    Assert.False(locks[1].isLocked);
  }

  [Fact]
  public void CloneFollowsTheLastInputAtOrBeforeTheLoopTime() {
    World.Play(() => { });
    PlaybackCharacterController clone = Object.Instantiate(
        Scenes.Character(false).GetComponent<PlaybackCharacterController>(), new Vector3(4, 0, 0),
        Quaternion.identity);
    // The second delta has a zero move direction, so it stops the clone that the first delta
    // started.
    clone.playbackRecord = new Record { inputs = {
      new InputDelta { time = 0.5f, moveDirection = Vector3.forward }, new InputDelta { time = 1 } } };
    Host.Step(24);
    // No delta's time has been reached yet, so the clone has not moved.
    Assert.Equal(0, clone.transform.position.z);
    Host.Step(26);
    Assert.InRange(clone.transform.position.z, 1.8f, 2.4f);
    Host.Step(100);
    Assert.InRange(clone.transform.position.z, 2.3f, 2.7f);
  }

  [Fact]
  public void VoicesAreThrottledAndDrawnWithoutRepeats() {
    World.Play(() => { });
    Host.Step(20);
    Assert.NotNull(FishTalkManager.HupClip());
    Assert.Null(FishTalkManager.HupClip());
    Assert.NotNull(FishTalkManager.ForceHupClip());
    // Nine frames after the forced clip, HupClip is still held back; it is allowed again two
    // frames later.
    Host.Step(9);
    Assert.Null(FishTalkManager.HupClip());
    Host.Step(2);
    Assert.NotNull(FishTalkManager.HupClip());
    Assert.NotNull(FishTalkManager.HelloClip());
    Host.Step(20);
    Assert.Null(FishTalkManager.HelloClip());
    Host.Step(6);
    Assert.NotNull(FishTalkManager.HelloClip());
    for (int block = 0; block < 3; block++) {
      // Two WarpClip draws in a row never give the same clip, checked over three pairs.
      Assert.NotEqual(FishTalkManager.WarpClip(), FishTalkManager.WarpClip());
    }
  }
}

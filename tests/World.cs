using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the example's shared level (floor, cameras, spawns at (0, 0, 0) then (0, 0, -1), 10 s
/// loops, voices) with a test's pieces, through the engine stand-in; the console is kept.
/// </summary>
static class World {
  public static StringWriter heard;

  public static void Play(Action aPieces) {
    Scenes.Register();
    Host.AddScene("Test", () => {
      Scenes.Level();
      aPieces();
    });
    heard = new StringWriter();
    Console.SetOut(heard);
    Host.Play("Test");
  }

  /// <summary>
  /// Plays a piece armed by a button at (3, 0, 0), which a key falling from (3, 3, 0) presses
  /// about a second in.
  /// </summary>
  public static void PlayArmedByFallingKey(Action<GameObject> aPiece) {
    Play(() => {
      aPiece(Scenes.Button(new Vector3(3, 0, 0)).gameObject);
      Scenes.Key("gold", new Vector3(3, 3, 0));
    });
  }

  public static RecordedCharacterController player {
    get { return Object.FindObjectsOfType<RecordedCharacterController>().Single(); }
  }

  public static T Find<T>(string aName) where T : Component {
    return Object.FindObjectsOfType<T>().First(aC => aC.name == aName);
  }

  public static void Hold(string aInput, float aValue, int aFrames) {
    Host.Hold(aInput, aValue);
    Host.Step(aFrames);
    Host.Release();
  }

  /// <summary>
  /// Steps until aDone, for at most 1000 frames, and gives the frames stepped.
  /// </summary>
  public static int StepUntil(Func<bool> aDone) {
    int frame = 0;
    for (; !aDone(); frame++) {
      Assert.True(frame < 1000, "not done after 1000 frames");
      Host.Step(1);
    }
    return frame;
  }

  /// <summary>
  /// Steps to the first frame of the next loop.
  /// </summary>
  public static void UntilReset() {
    int clones = Object.FindObjectsOfType<PlaybackCharacterController>().Length;
    StepUntil(() => Object.FindObjectsOfType<PlaybackCharacterController>().Length > clones);
  }
}

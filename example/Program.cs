using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Plays Level1 from standard input, one command a line: words held together for a number of
/// frames (50 a second), e.g. "forward 40", "left jump 10", "pickup 1", or "25" to wait.
/// </summary>
public static class Program {
  private static readonly Dictionary<string, (string, float)> words = new Dictionary<string, (string, float)> {
    ["forward"] = ("Vertical", 1), ["back"] = ("Vertical", -1), ["left"] = ("Horizontal", -1),
    ["right"] = ("Horizontal", 1), ["jump"] = ("Jump", 1), ["crouch"] = ("Crouch", 1),
    ["pickup"] = ("Pickup", 1), ["throw"] = ("Throw", 1), ["pause"] = ("Pause", 1),
    ["reset"] = ("Reset", 1)
  };

  public static void Main() {
    CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
    Scenes.Register();
    Host.Play("Level1");
    foreach (Transform t in Object.FindObjectsOfType<Transform>()) {
      Console.WriteLine(t.name + " " + t.position);
    }
    string line;
    while ((line = Console.ReadLine()) != null) {
      Host.Release();
      int frames = 1;
      foreach (string word in line.Split(' ', StringSplitOptions.RemoveEmptyEntries)) {
        if (words.TryGetValue(word, out (string name, float value) input)) {
          Host.Hold(input.name, input.value);
        } else if (!int.TryParse(word, out frames)) {
          Console.WriteLine("unknown word: " + word);
          frames = 0;
        }
      }
      Host.Step(frames);
      Console.WriteLine(Scenes.Status());
    }
  }
}

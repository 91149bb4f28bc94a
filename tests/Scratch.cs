using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
public class Scratch {
  private readonly ITestOutputHelper o;
  public Scratch(ITestOutputHelper aO) { o = aO; }
  [Fact]
  public void Debug1() {
    Scenes.Register();
    Host.Play("Level1");
    Host.Step(10);
    Host.Hold("Pickup"); Host.Step(1); Host.Release(); Host.Step(1);
    var p = Object.FindObjectsOfType<RecordedCharacterController>()[0];
    foreach (var d in p.inputRecord.inputs) o.WriteLine(d.time.ToString("R") + " " + d.pickup);
    Host.Step(489);
    o.WriteLine("after reset " + LevelLooper.time.ToString("R"));
    for (int i = 0; i < 12; i++) { Host.Step(1); o.WriteLine(LevelLooper.time.ToString("R")); }
  }
}

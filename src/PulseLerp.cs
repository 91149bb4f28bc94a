using UnityEngine;

/// <summary>
/// Goes smoothly from 0 to 1 and back once a second, starting at 0 at the start time.
/// </summary>
public class PulseLerp {
  private float startTime;

  public PulseLerp(float aStartTime) {
    startTime = aStartTime;
  }

  public float UpdateLerpVal(float aTime) {
    return 0.5f - 0.5f * Mathf.Cos((aTime - startTime) * 2 * Mathf.PI);
  }
}

using UnityEngine;

public class SpawnTransforms : MonoBehaviour {
  [SerializeField] private Transform[] spawns;
  private int next;

  /// <summary>
  /// Each call gives the next spawn point's position, going round.
  /// </summary>
  public Vector3 NextSpawnPos() {
    Vector3 pos = spawns[next].position;
    next = (next + 1) % spawns.Length;
    return pos;
  }
}

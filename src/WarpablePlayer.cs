using ECM.Controllers;
using UnityEngine;

public class WarpablePlayer : MonoBehaviour {
  /// <summary>
  /// The player stops taking input and moving, and waits at the gate.
  /// </summary>
  public void WillWarp(Vector3 aGatePosition) {
    GetComponent<BaseCharacterController>().enabled = false;
    Rigidbody body = GetComponent<Rigidbody>();
    body.velocity = Vector3.zero;
    body.isKinematic = true;
    transform.position = aGatePosition;
    GetComponent<PlayerReactions>().Say(FishTalkManager.WarpClip());
  }
}

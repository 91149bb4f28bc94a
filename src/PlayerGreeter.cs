/*
 * When another object with PlayerReactions, other than this trigger's parent, enters the trigger,
 * the assigned reactions say hello.
 */
using UnityEngine;

public class PlayerGreeter : MonoBehaviour {
  [SerializeField] private PlayerReactions reactions;

  private void OnTriggerEnter(Collider aCollider) {
    if (aCollider.transform &&
        aCollider.transform != transform.parent &&
        aCollider.GetComponent<PlayerReactions>() &&
        reactions) {
      reactions.SayHello();
    }
  }
}

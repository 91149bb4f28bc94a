/*
 * Replays a recorded run through the character controller. Each input step, it takes the last
 * recorded InputDelta at or before the loop time and copies its move, jump, crouch, pickup and
 * throw into the base controller. Pickup and throw act only on the step they turn on, using the
 * keychain the same way the player does. Animation goes through PlayerReactions.
 */
using ECM.Common;
using ECM.Controllers;
using UnityEngine;
using ECM.Components;

[RequireComponent (typeof(KeychainController))]
public class PlaybackCharacterController : BaseCharacterController {
  private KeychainController _keychain;
  private PlayerReactions reactions;
  public RecordedCharacterController.Record playbackRecord { get; set; }
  private bool pickup { get; set; }
  private bool wasPickup { get; set; }
  private bool isThrow { get; set; }
  private bool wasThrow { get; set; }

  public override void Awake() {
    base.Awake();
    reactions = GetComponent<PlayerReactions>();
    _keychain = GetComponent<KeychainController>();
  }

  protected RecordedCharacterController.InputDelta CurrentInput() {
    // Before the first recorded delta, this default value means no input. The scan stops at the
    // first later delta, so it relies on the inputs being in time order.
    RecordedCharacterController.InputDelta result = new RecordedCharacterController.InputDelta();

    foreach (RecordedCharacterController.InputDelta delta
        in playbackRecord.inputs) {
      if (delta.time > LevelLooper.time) {
        break;
      }
      result = delta;
    }

    return result;
  }

  // Read input
  protected override void HandleInput() {
    base.HandleInput();
    RecordedCharacterController.InputDelta curInput = CurrentInput();

    // Update movement intention
    moveDirection = curInput.moveDirection;

    // Update jump intention
    jump = curInput.jump;

    // Update crouch state
    crouch = curInput.crouch;

    // Pickup
    pickup = curInput.pickup;
    isThrow = curInput.throwPressed;

    Pickup();
    Throw();
  }

  protected override void Animate()
  {
    if (reactions) {
      reactions.UpdateMovementAnims(movement.forwardSpeed, isJumping);
    }
  }

  private void Pickup() {
    // Acting only when the input turns on means that holding the button does not pick up again
    // every step.
    if (pickup && !wasPickup) {
      _keychain.PickupKey();
    }

    wasPickup = pickup;
  }

  private void Throw() {
    if (isThrow && !wasThrow) {
      GameObject heldObject = _keychain.DropKey();
      if (heldObject) {
        Throwable key = heldObject.GetComponent<Throwable>();
        if (key) {
          // Throws along forward plus half of up, about 27 degrees above horizontal when forward
          // is level.
          key.Throw((transform.forward + transform.up / 2).normalized);
        }
      }
    }

    wasThrow = isThrow;
  }
}

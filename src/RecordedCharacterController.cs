using System.Collections.Generic;
using ECM.Controllers;
using UnityEngine;

/// <summary>
/// The live player: moves from the input and records every change of input against loop time, so
/// that a PlaybackCharacterController can replay the run.
/// </summary>
[RequireComponent(typeof(KeychainController))]
public class RecordedCharacterController : BaseCharacterController {
  public class Record {
    public Vector3 origin;
    public List<InputDelta> inputs = new List<InputDelta>();
  }

  /// <summary>
  /// The input from time on; the default is no input.
  /// </summary>
  public class InputDelta {
    public float time;
    public Vector3 moveDirection;
    public bool jump;
    public bool crouch;
    public bool pickup;
    public bool throwPressed;

    public bool SameInput(InputDelta aOther) {
      return moveDirection == aOther.moveDirection && jump == aOther.jump
          && crouch == aOther.crouch && pickup == aOther.pickup
          && throwPressed == aOther.throwPressed;
    }
  }

  private KeychainController keychain;
  private PlayerReactions reactions;
  private InputDelta lastInput = new InputDelta();

  public Record inputRecord { get; private set; }

  public override void Awake() {
    base.Awake();
    reactions = GetComponent<PlayerReactions>();
    keychain = GetComponent<KeychainController>();
    inputRecord = new Record { origin = transform.position };
  }

  protected override void HandleInput() {
    base.HandleInput();
    InputDelta input = new InputDelta {
      time = LevelLooper.time, moveDirection = moveDirection, jump = jump, crouch = crouch,
      pickup = Input.GetButton("Pickup"), throwPressed = Input.GetButton("Throw")
    };
    if (input.SameInput(lastInput)) {
      return;
    }
    inputRecord.inputs.Add(input);
    // Pickup and throw act on the rising edge only, as the clones replay them.
    if (input.pickup && !lastInput.pickup) {
      keychain.PickupKey();
    }
    if (input.throwPressed && !lastInput.throwPressed) {
      GameObject heldObject = keychain.DropKey();
      Throwable key = heldObject ? heldObject.GetComponent<Throwable>() : null;
      if (key) {
        key.Throw((transform.forward + transform.up / 2).normalized);
      }
    }
    lastInput = input;
  }

  protected override void Animate() {
    if (reactions) {
      reactions.UpdateMovementAnims(movement.forwardSpeed, isJumping);
    }
  }
}

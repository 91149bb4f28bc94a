// Stand-in for Easy Character Movement's CharacterMovement, with the project authors' addition
// `reactions`; not ECM itself. It moves the Rigidbody's velocity and reports ground contact while
// ground detection is on.
using UnityEngine;

namespace ECM.Components {
  [RequireComponent(typeof(Rigidbody))]
  public class CharacterMovement : MonoBehaviour {
    private Rigidbody body;
    private bool detectGround = true;

    public PlayerReactions reactions { get; private set; }

    public Vector3 velocity {
      get { return body.velocity; }
      set { body.velocity = value; }
    }

    public Vector3 gravity {
      get { return Physics.gravity; }
    }

    public bool isGrounded {
      get { return detectGround && body.resting; }
    }

    public float forwardSpeed {
      get { return Vector3.Dot(velocity, transform.forward); }
    }

    public void ApplyForce(Vector3 aForce, ForceMode aMode) {
      body.AddForce(aForce, aMode);
    }

    public void EnableGroundDetection() {
      detectGround = true;
    }

    /// <summary>
    /// Not grounded until enabled again, so the character is free to lift off.
    /// </summary>
    public void DisableGroundDetection() {
      detectGround = false;
    }

    void Awake() {
      body = GetComponent<Rigidbody>();
      reactions = GetComponent<PlayerReactions>();
    }
  }
}

// Stand-in for Easy Character Movement's BaseCharacterController and its ECM.Common helpers, not
// ECM itself. Each frame it reads the input and animates; each physics step it brings the lateral
// velocity toward moveDirection at a limited acceleration, faces moveDirection and jumps when
// grounded.
using ECM.Common;
using ECM.Components;
using UnityEngine;

namespace ECM.Common {
  public static class Extensions {
    public static Vector3 onlyXZ(this Vector3 aVector) {
      return new Vector3(aVector.x, 0, aVector.z);
    }
  }
}

namespace ECM.Controllers {
  public class BaseCharacterController : MonoBehaviour {
    [SerializeField] private float speed = 5;
    [SerializeField] private float acceleration = 30;
    [SerializeField] private float jumpSpeed = 6;

    public CharacterMovement movement { get; private set; }
    public Vector3 moveDirection { get; set; }
    public bool jump { get; set; }
    public bool crouch { get; set; }
    public bool isJumping { get; private set; }

    public virtual void Awake() {
      movement = GetComponent<CharacterMovement>();
    }

    protected virtual void HandleInput() {
      moveDirection = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
      jump = Input.GetButton("Jump");
      crouch = Input.GetButton("Crouch");
    }

    protected virtual void Animate() { }

    public virtual void Update() {
      HandleInput();
      Animate();
    }

    public virtual void FixedUpdate() {
      Vector3 velocity = Vector3.MoveTowards(movement.velocity.onlyXZ(), moveDirection * speed,
                                             acceleration * Time.fixedDeltaTime);
      velocity.y = movement.velocity.y;
      if (movement.isGrounded) {
        isJumping = jump;
        if (jump) {
          velocity.y = jumpSpeed;
        }
      }
      movement.velocity = velocity;
      if (moveDirection.sqrMagnitude > 0) {
        transform.rotation = Quaternion.Euler(0, Mathf.Atan2(moveDirection.x, moveDirection.z) * Mathf.Rad2Deg, 0);
      }
    }
  }
}

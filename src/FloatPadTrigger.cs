/*
 * While the ActivationController reports every trigger pressed, floats CharacterMovement bodies
 * inside the trigger toward _floatHeight above the pad along its up axis. FixedUpdate applies the
 * lifting acceleration, disables ground detection and starts the float animation. Update plays the
 * on or off animation and particles on each change. Switching off or leaving the trigger restores
 * ground detection and ends the animation override, and a level reset forgets every tracked body.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(ActivationController))]
public class FloatPadTrigger : MonoBehaviour {
    [Header("Float")]
    [Tooltip("Target height for floating, make sure there is ample space in the float pad trigger.")]
    [SerializeField] private float _floatHeight = 4;

    [SerializeField] private Animation anims;
    [SerializeField] private ParticleSystem particles;

    private readonly float _forceScale = -1.5f;
    private readonly float _attenuationRange = 2.0f;

    private List<ECM.Components.CharacterMovement> _currentObjects = new List<ECM.Components.CharacterMovement>();
    /// <summary>
    /// Starting true makes an inactive pad run its off transition on the first Update.
    /// </summary>
    private bool _wasActive = true;

    private ActivationController _activation;

    private void ResetHandler() {
        _currentObjects.Clear();
    }

    private void Awake() {
    }

    // Start is called before the first frame update
    private void Start() {
        ResetHandler();
        _activation = GetComponent<ActivationController>();
        LevelLooper.AddResetHandler(ResetHandler);
    }

    // Update is called once per frame
    private void Update() {
        if(_activation.isAllTriggersActive) {
            if(!_wasActive) {
                anims.Play("transition-on");
                anims.CrossFadeQueued("on");
                // Lifetime is set so particles travel 1.3 times the float height: a height of 4 at
                // speed 5 gives 1.04 s.
                particles.startLifetime = _floatHeight * 1.3f / particles.startSpeed;
                particles.Play();
            }
            _wasActive = true;
        } else {
            if(_wasActive) {
                // Bodies are released but stay tracked, so reactivation floats them again.
                foreach(var movement in _currentObjects) {
                    movement.EnableGroundDetection();
                    movement.reactions.EndOverrideAnim();
                }
                _wasActive = false;
                anims.Play("transition-off");
                anims.CrossFadeQueued("off");
                particles.Stop();
            }
        }
    }

    private void FixedUpdate() {
        if(_activation.isAllTriggersActive) {
            foreach(var movement in _currentObjects) {
                if(movement.isGrounded) {
                    movement.DisableGroundDetection();
                }
                Vector3 planePos = Vector3.Project(transform.position + transform.up * _floatHeight, transform.up);
                Vector3 movementPos = Vector3.Project(movement.transform.position, transform.up);

                // d is the remaining rise to the target height, clamped to 0..2; a body at or
                // above the target gets 0.
                float d = Mathf.Clamp(Vector3.Dot(planePos - movementPos, transform.up), 0.0f, _attenuationRange);
                // The weight is ln(2 - d) / ln 2. A d of 0 gives 1, which cancels 0.9 of gravity.
                // A d of 1 or more gives 0 or less, which Vector3.Lerp clamps, so 1.5 times
                // gravity lifts. A d of 0.5 gives about 0.58.
                Vector3 force = Vector3.Lerp(movement.gravity * _forceScale, -movement.gravity * 0.9f,
                                             Mathf.Log(_attenuationRange - d) / Mathf.Log(_attenuationRange));

                float v = Vector3.Dot(movement.velocity, transform.up);
                // Vertical speed above 1 m/s is damped: moving up at 3 m/s subtracts 6 m/s² along
                // up.
                if(Mathf.Abs(v) > 1.0f) {
                    force -= transform.up * v * 2;
                }

                movement.ApplyForce(force, ForceMode.Acceleration);
                if(!movement.reactions.isOverridingAnim) {
                    movement.reactions.OverrideAnim("float");
                    movement.reactions.SayHup();
                }
            }
        }
    }

    private void OnTriggerEnter(Collider aCollider) {
        ECM.Components.CharacterMovement m = aCollider.GetComponent<ECM.Components.CharacterMovement>();
        if(m) {
            _currentObjects.Add(m);
        }
    }

    private void OnTriggerExit(Collider aCollider) {
        ECM.Components.CharacterMovement m = aCollider.GetComponent<ECM.Components.CharacterMovement>();
        if(m) {
            m.EnableGroundDetection();
            m.reactions.EndOverrideAnim();
            _currentObjects.Remove(m);
        }
    }
}

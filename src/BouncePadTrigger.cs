/*
 * Arms and disarms a bounce pad from its ActivationController. Arming plays the armed animation,
 * shows the armed renderer and lifts the step collider to local y 0, and disarming reverses this
 * with y -0.5. While armed, each body entering the trigger gets an upward impulse, and players are
 * thrown.
 */
using UnityEngine;

public class BouncePadTrigger : MonoBehaviour {
    [SerializeField] private BoxCollider stepCollider;
    [SerializeField] private Animation anims;
    [SerializeField] private Renderer armedRender;
    public int force = 100;

    private ActivationController activation;
    private bool isActive;
    
    void Start() {
        // There is no RequireComponent here, so the ActivationController must be added to the same
        // object by hand.
        activation = GetComponent<ActivationController>();
        anims.Play("disarmed");
        armedRender.enabled = false;
    }

    void Update() {
        if(activation.isAllTriggersActive) {
            if(!isActive) {
                anims.CrossFade("armed");
                armedRender.enabled = true;
                Vector3 pos = stepCollider.transform.localPosition;
                pos.y = 0;
                stepCollider.transform.localPosition = pos;
                isActive = true;
            }
        }else if(isActive) {
            anims.CrossFade("disarmed");
            armedRender.enabled = false;
            Vector3 pos = stepCollider.transform.localPosition;
            pos.y = -0.5f;
            stepCollider.transform.localPosition = pos;
            isActive = false;
        }
    }

    void OnTriggerEnter(Collider aCollider) {
        HandleCollider(aCollider);
    }
    /// <summary>
    /// Left empty, so only entry launches a body; one resting on the armed pad is not pushed again.
    /// </summary>
    void OnTriggerStay(Collider aCollider) {
    }
    void HandleCollider(Collider aCollider) {
        if(!isActive) {
            return;
        }

        Rigidbody rb = aCollider.GetComponent<Rigidbody>();
        if (rb) {
            // Impulse adds force as momentum, so speed gained is force over mass: 100 on a 2 kg
            // body adds 50 m/s upward.
            rb.AddForce(new Vector3(0.0f, force, 0.0f), ForceMode.Impulse);
            if(!anims.IsPlaying("bounce")) {
                anims.Play("bounce");
            }
        }

        PlayerReactions r = aCollider.GetComponent<PlayerReactions>();
        if(r) {
            r.OverrideAnim("thrown", 1);
            r.SayHup();
        }
    }
}

/*
 * Launches bodies that carry PhysicsReactions along the pad's forward axis, but only while the
 * ActivationController reports every trigger pressed. Bodies that enter while the pad is inactive
 * wait in pendingObjects, and Update launches them on the frame activation arrives unless they
 * have already left. Update also switches the arrow text between dim and lit colours and, while
 * lit, pulses its underlay softness. Each immediate launch also plays a short arrow-widening
 * coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

[RequireComponent(typeof(ActivationController))]
public class BoostPadTrigger : MonoBehaviour {
    [Header("Boost")]
    [Tooltip("Boost magnitude (in m/s).")]
    [SerializeField] private float _boostSpeed = 48;
    [Tooltip("Boost duration (in seconds).")]
    [SerializeField] private float _boostDuration = 0.5f;
    [Tooltip("Boost decay duration (in seconds).")]
    [SerializeField] private float _decayDuration = 2;

    [SerializeField] private TMP_Text boostArrows;
    private MeshRenderer arrowsRender;
  
    private List<PhysicsReactions> pendingObjects = new List<PhysicsReactions>();
    private bool isActive;
    private PulseLerp pulse;
    private ActivationController activation;

    /// <summary>
    /// These setters clamp at zero, and OnValidate writes the inspector fields back through them,
    /// so a negative inspector value becomes 0.
    /// </summary>
    private float boostSpeed { get { return _boostSpeed; } set { _boostSpeed = Mathf.Max(0, value); } }
    
    private float boostDuration { get { return _boostDuration; } set { _boostDuration = Mathf.Max(0, value); } }
    
    private float decayDuration { get { return _decayDuration; } set { _decayDuration = Mathf.Max(0, value); } }

    /// <summary>
    /// Players also get the boost animation for the boost duration and a hup call. The body
    /// receives forward times speed, for example 48 m/s along transform.forward with the defaults,
    /// together with the duration and decay values.
    /// </summary>
    private void BoostObject(PhysicsReactions aObject) {
        if(aObject == null) {
            return;
        }
        PlayerReactions r = aObject.GetComponent<PlayerReactions>();
        if(r) {
            r.OverrideAnim("boost", boostDuration);
            r.SayHup();
        }
        aObject.Boost(transform.forward * boostSpeed, boostDuration, decayDuration);
    }

    // Start is called before the first frame update
    public void Start() {
        activation = GetComponent<ActivationController>();
        if(boostArrows) {
            arrowsRender = boostArrows.GetComponent<MeshRenderer>();
        }
        boostArrows.color = new Color(0.1f, 0.1f, 0.1f);
        if(arrowsRender) {
            arrowsRender.material.SetFloat(ShaderUtilities.ID_UnderlaySoftness, 0.0f);
        }
    }

    public void OnTriggerEnter(Collider aCollider) {
        PhysicsReactions reactions = aCollider.GetComponent<PhysicsReactions>();
        if(reactions != null) {
            if(activation.isAllTriggersActive) {
                BoostObject(reactions);
                StartCoroutine(BoostEffectsCoroutine());
            } else {
                // Update launches queued bodies once activation arrives, and OnTriggerExit drops
                // them if they leave first.
                pendingObjects.Add(reactions);
            }
        }
    }

    private bool isPlayingBoostEffects;
    IEnumerator BoostEffectsCoroutine() {
        // The flag turns a launch during a running effect into a no-op, so a second coroutine
        // never runs on the same text and material.
        if(!isPlayingBoostEffects) {
            isPlayingBoostEffects = true;
            float upStart = Time.time;
            float lerp = 0;
            float upDur = 0.1f;
            // The rise phase lasts 0.1 s: spacing goes from -25 to -10 and face dilate from 0 to
            // 0.5. The last frame can push lerp past 1, which Mathf.Lerp clamps.
            while(lerp < 1) {
                yield return null;
                lerp = (Time.time - upStart) / upDur;
                boostArrows.characterSpacing = Mathf.Lerp(-25, -10, lerp);
                if(arrowsRender) {
                    float dilate = Mathf.Lerp(0.0f, 0.5f, lerp);
                    arrowsRender.material.SetFloat(ShaderUtilities.ID_FaceDilate, dilate);
                }
            }
            float downStart = Time.time;
            lerp = 0;
            float downDur = 0.2f;
            // The fall phase lasts 0.2 s and mirrors the rise, and the lines after it set the
            // exact rest values.
            while(lerp < 1) {
                yield return null;
                lerp = (Time.time - downStart) / downDur;
                boostArrows.characterSpacing = Mathf.Lerp(-10, -25, lerp);
                if(arrowsRender) {
                    float dilate = Mathf.Lerp(0.5f, 0, lerp);
                    arrowsRender.material.SetFloat(ShaderUtilities.ID_FaceDilate, dilate);
                }
            }
            boostArrows.characterSpacing = -25;
            if(arrowsRender) {
                arrowsRender.material.SetFloat(ShaderUtilities.ID_FaceDilate, 0);
            }
            isPlayingBoostEffects = false;
        }
    }
    public void OnTriggerExit(Collider aCollider) {
        PhysicsReactions reactions = aCollider.GetComponent<PhysicsReactions>();
        if(reactions) {
            pendingObjects.Remove(reactions);
        }
    }
    public void Update() {
        if(activation.isAllTriggersActive) {
            // Runs only on the inactive-to-active edge: the arrows light and a new pulse starts
            // from now.
            if(!isActive) {
                boostArrows.color = new Color(1, 0.7f, 0.27f);
                pulse = new PulseLerp(Time.time);
            }
            isActive = true;
            // Pending bodies are launched once and the list is cleared. The arrow effect is not
            // played for them.
            foreach(PhysicsReactions r in pendingObjects) {
                BoostObject(r);
            }
            pendingObjects.Clear();
        } else if(isActive) {
            isActive = false;
            boostArrows.color = new Color(0.1f, 0.1f, 0.1f);
            if(arrowsRender) {
                arrowsRender.material.SetFloat(ShaderUtilities.ID_UnderlaySoftness, 0.0f);
            }
            pulse = null;
        }
        // The pulse value sets underlay softness between 0.2 and 0.9, and Mathf.Lerp clamps values
        // outside 0..1.
        if(pulse != null) {
            float lerp = pulse.UpdateLerpVal(Time.time);
            if(arrowsRender) {
                float softness = Mathf.Lerp(0.2f, 0.9f, lerp);
                arrowsRender.material.SetFloat(ShaderUtilities.ID_UnderlaySoftness, softness);
            }
        }
    }
    void OnValidate() {
        boostSpeed = _boostSpeed;
        boostDuration = _boostDuration;
        decayDuration = _decayDuration;
    }
}

/*
 * Acts as a pressable button by counting colliders inside its trigger. When the count leaves zero
 * it shows the pressed model and plays the down clip, and when the count returns to zero it
 * reverses both. Level resets through LevelLooper zero the count and show the unpressed model.
 */
using UnityEngine;

public class ButtonTrigger : MonoBehaviour, ITrigger
{
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioClip buttonDownClip;
    [SerializeField] private AudioClip buttonUpClip;
    public GameObject normal;
    public GameObject pressed;
    protected int collidingObjects;
    public bool isPressed { get; protected set; }

    // Start is called before the first frame update
    void Start() {
        // Called once here to set the starting visuals, then registered so every level reset
        // repeats it.
        ResetHandler();
        LevelLooper.AddResetHandler(ResetHandler);
    }

    // Update is called once per frame
    void Update() {
        
    }
    void OnTriggerEnter(Collider aCollider) {
        // Only the first overlapping collider changes state, so several bodies on the button press
        // it once.
        if(collidingObjects == 0) {
            pressed.SetActive(true);
            normal.SetActive(false);
            isPressed = true;
            if(audioSource && buttonDownClip) {
                audioSource.PlayOneShot(buttonDownClip);
            }
        }
        collidingObjects++;
    }
    void OnTriggerExit(Collider aCollider) {
        // A body counted before the last reset leaves nothing to take off.
        if(collidingObjects == 0) {
            return;
        }
        collidingObjects--;
        if(collidingObjects == 0) {
            normal.SetActive(true);
            pressed.SetActive(false);
            isPressed = false;
            if(audioSource && buttonUpClip) {
                audioSource.PlayOneShot(buttonUpClip);
            }
        }
    }

    public void ResetHandler() {
        normal.SetActive(true);
        pressed.SetActive(false);
        collidingObjects = 0;
        isPressed = false;
    }
}

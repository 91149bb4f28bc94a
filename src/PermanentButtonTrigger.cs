/*
 * A button that latches. Once pressed while usable, it stays pressed and ignores later enters and
 * exits, and a reset only clears its body count. It is usable while its ActivationController
 * reports all triggers active. The inactive, normal and pressed objects show its state, each
 * tinted once at Start.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class PermanentButtonTrigger : MonoBehaviour, ITrigger {
  [SerializeField] private AudioSource audioSource;
  [SerializeField] private AudioClip buttonDownClip;
  public GameObject inactive;
  public GameObject normal;
  public GameObject pressed;

  public bool isPressed { get; private set; }
  private int collidingObjects = 0;
  private ActivationController activation;
  private bool isActive;

  void Start() {
    ResetHandler();
    activation = GetComponent<ActivationController>();
    // A controller listing no buttons makes this button usable from the first frame.
    isActive = activation.buttons.Length == 0;
    LevelLooper.AddResetHandler(ResetHandler);

    inactive.GetComponent<Renderer>().material.SetColor("_Tint",
        new Color(0.392156869f, 0.392156869f, 0.392156869f, 1));
    inactive.SetActive(!isActive);
    
    normal.GetComponent<Renderer>().material.SetColor("_Tint",
        new Color(0.639215648f, 0.286274523f, 0.643137276f, 1));
    normal.SetActive(isActive);

    pressed.GetComponent<Renderer>().material.SetColor("_Tint",
        new Color(0.933333337f, 0.701960802f, 0, 1));
  }

  void Update() {
    if (isPressed) {
      return;
    }

    bool active = activation.isAllTriggersActive;
    
    if (isActive != active) {
      isActive = active;
      if (isActive) {
        normal.SetActive(true);
        inactive.SetActive(false);

        // A body already standing on the button presses it the moment it becomes usable, without
        // the press sound.
        if (collidingObjects > 0) {
          pressed.SetActive(true);
          normal.SetActive(false);

          isPressed = true;
        }
      } else {
        inactive.SetActive(true);
        normal.SetActive(false);
      }
    }
  }

  void OnTriggerEnter(Collider aCollider) {
    if (isPressed) {
      return;
    }

    // Bodies are counted even while the button is unusable, so one standing on it can press it
    // later.
    ++collidingObjects;
    if (isActive && !isPressed) {
      if (audioSource && buttonDownClip) {
        audioSource.PlayOneShot(buttonDownClip);
      }

      pressed.SetActive(true);
      normal.SetActive(false);
      isPressed = true;
    }
  }

  void OnTriggerExit(Collider aCollider) {
    if (isPressed) {
      return;
    }

    // A body counted before the last reset leaves nothing to take off.
    if (collidingObjects == 0) {
      return;
    }

    --collidingObjects;
    // While not pressed, this only restores the unpressed visuals of a usable or unusable button.
    if (collidingObjects == 0) {
      normal.SetActive(isActive);
      pressed.SetActive(false);
      isPressed = false;
    }
  }

  public void ResetHandler() {
    collidingObjects = 0;
  }
}

/*
 * Collects one ITrigger from each object in buttons and reports whether every collected trigger is
 * pressed; the pad, bounce and door components poll this every frame.
 */
using UnityEngine;

public class ActivationController : MonoBehaviour {
    public GameObject[] buttons;
    private ITrigger[] triggers;
    public bool isAllTriggersActive {
        get {
            foreach(var t in triggers) {
                // Null entries are skipped, so an empty buttons array counts as active.
                if(t != null && !t.isPressed) {
                    return false;
                }
            }
            return true;
        }
    }
    // Start is called before the first frame update
    public void Start() {
        triggers = new ITrigger[buttons.Length];
        for(int i = 0; i < buttons.Length; i++) {
            triggers[i] = buttons[i].GetComponentsInChildren<ITrigger>()[0];
        }
    }
}

/*
 * Gives a key a code that locks compare against and pulses the emission of its second material
 * between two gold tones. It remembers its pose at Start. A LevelLooper reset handler puts it back
 * there, unparents it, clears its velocity and re-enables physics and colliders, undoing a
 * keychain pickup.
 */
using UnityEngine;

public class KeyController : MonoBehaviour {
  [Header("Key")]
  [Tooltip("Key code used to match with valid lock(s)")]
  [SerializeField] private string _keyCode;
  [SerializeField] private Renderer keyRender;
  private Vector3 _originPosition;
  private Quaternion _originRotation;
  private Quaternion defaultModelRot = Quaternion.identity;
  private PulseLerp pulse;


  private static Color lowCol  = new Color(0.5f, 0.45f, 0.23f);
  private static Color highCol = new Color(0.8f, 0.7f, 0.15f);
  
  public string keyCode {
    get { return _keyCode; }
    set { _keyCode = value; }
  }

  void Update() {
   if (keyRender && pulse != null && keyRender.materials.Length > 1) {
     // This only runs once Start has created pulse and when the renderer has a second material,
     // which takes the colour.
     Color c = Color.Lerp(lowCol, highCol, pulse.UpdateLerpVal(Time.time));
     keyRender.materials[1].SetColor("_Emission", c);
   }
  }

  void HandleReset() {
    // Unparenting detaches the key from any keychain attach point that was holding it.
    transform.parent = null;
    transform.position = _originPosition;
    transform.rotation = _originRotation;

    Rigidbody rb = GetComponent<Rigidbody>();
    if (rb) {
      rb.isKinematic = false;
      rb.velocity = Vector3.zero;
    }

    Collider[] colliders = GetComponents<Collider>();
    foreach (Collider c in colliders) {
      c.enabled = true;
    }
  }

  void OnValidate() {
    keyCode = _keyCode;
  }

  void Start() {
    // Resets return the key to where it was when its Start ran, not to where it was last dropped.
    _originPosition = transform.position;
    _originRotation = transform.rotation;

    LevelLooper.AddResetHandler(HandleReset);
    pulse = new PulseLerp(Time.time);

    if (keyRender) {
      defaultModelRot = keyRender.transform.localRotation;
    }
  }
}

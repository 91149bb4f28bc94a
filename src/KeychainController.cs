/*
 * Lets a character carry at most one key. PickupKey searches within 2 units for a loose key, or
 * for another keychain that holds one and takes its key through DropKey. The key is parented to
 * the attach point, made kinematic and has its colliders disabled. DropKey reverses this and
 * returns the key object, and keyCode exposes the held key's code for locks.
 */
using UnityEngine;

public class KeychainController : MonoBehaviour {
  [Header("Keychain")]
  [Tooltip("Object to attach keys to when picked up")]
  [SerializeField] private GameObject _attachPoint;
  private KeyController _heldKey;

  public bool hasKey {
    get { return _heldKey != null; }
  }

  public string keyCode {
    get {
      if (!hasKey) {
        return null;
      }
      return _heldKey.keyCode;
    }
  }

  public void PickupKey() {
    // Nothing happens while a key is already held.
    if (!_heldKey) {
      Collider[] overlaps = Physics.OverlapSphere(transform.position, 2.0f);
      // The first match in OverlapSphere order wins. This object's own keychain can appear in the
      // list but holds no key here, so it is passed over.
      foreach (Collider c in overlaps) {
        KeyController key = c.GetComponent<KeyController>();
        if (key) {
          _heldKey = key;
          break;
        } else {
          KeychainController keychain = c.GetComponent<KeychainController>();
          if (keychain && keychain.hasKey) {
            // Taking a key from another keychain first restores its physics there, then it is
            // reattached here below.
            GameObject keyObj = keychain.DropKey();
            if (keyObj) {
              key = keyObj.GetComponent<KeyController>();
              if (key) {
                _heldKey = key;
                break;
              }
            }
          }
        }
      }

      // Without an attach point, the key counts as held but stays where it is, with its physics
      // and colliders unchanged.
      if (_heldKey && _attachPoint) {
        _heldKey.transform.parent = _attachPoint.transform;
        _heldKey.transform.localPosition = Vector3.zero;

        Rigidbody rb = _heldKey.GetComponent<Rigidbody>();
        if (rb) {
          rb.isKinematic = true;
        }

        Collider[] colliders = _heldKey.GetComponents<Collider>();
        foreach (Collider c in colliders) {
          c.enabled = false;
        }
      }
    }
  }

  public GameObject DropKey() {
    if (hasKey) {
      _heldKey.transform.parent = null;
      // Only parent and rotation are reset, so the key drops from where the attach point held it.
      _heldKey.transform.rotation = Quaternion.identity;

      Rigidbody rb = _heldKey.GetComponent<Rigidbody>();
      if (rb) {
        rb.isKinematic = false;
      }

      Collider[] colliders = _heldKey.GetComponents<Collider>();
      foreach (Collider c in colliders) {
        c.enabled = true;
      }

      KeyController keyController = _heldKey;
      _heldKey = null;
      return keyController.gameObject;
    } else {
      return null;
    }
  }

  void HandleReset() {
    // Only forgets the key, because KeyController's own reset handler moves it back and restores
    // its physics.
    _heldKey = null;
  }

  void Start() {
    LevelLooper.AddResetHandler(HandleReset);
  }
}

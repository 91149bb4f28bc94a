/*
 * A lock that opens when a matching code enters its trigger, either from a keychain's held key or
 * from a loose key. Unlocking plays the "unlock" clip and hides the renderer after that clip's
 * length. A reset relocks it, shows the renderer again and plays "locked". The second material's
 * emission pulses between two gold tones.
 */
using UnityEngine;

public class LockController : MonoBehaviour {
  [Header("Lock")]
  [Tooltip("Lock code used to match with valid key(s)")]
  [SerializeField] private string _keyCode;
  [SerializeField] private Renderer lockRender;
  [SerializeField] private Animation lockAnims;
  private static Color lowCol  = new Color(0.5f, 0.45f, 0.23f);
  private static Color highCol = new Color(0.8f, 0.7f, 0.15f);
  private PulseLerp pulse;

  public bool isLocked { get; private set;} = true;

  void Unlock() {
    isLocked = false;
    StartCoroutine(UnlockAnimCoroutine());
  }

  System.Collections.IEnumerator UnlockAnimCoroutine() {
    if (lockAnims) {
      AnimationClip unlock = lockAnims.GetClip("unlock");
      if (unlock != null) {
        lockAnims.Play("unlock");
        yield return new WaitForSeconds(unlock.length);
        // This is checked again after the wait, because a reset during the clip relocks and the
        // renderer must then stay visible.
        if (!isLocked && lockRender) {
          lockRender.enabled = false;
        }
      }
    }
  }

  void HandleReset() {
    isLocked = true;
    if (lockRender) {
      lockRender.enabled = true;
    }

    if (lockAnims) {
      lockAnims.Play("locked");
    }
  }

  void OnTriggerEnter(Collider aCollider) {

    KeychainController keychain = aCollider.GetComponent<KeychainController>();
    // A character carrying the right key opens the lock just by walking in, and a thrown key opens
    // it the same way.
    if (keychain && keychain.keyCode == _keyCode) {
      Unlock();
      return;
    }

    KeyController key = aCollider.GetComponent<KeyController>();
    if (key && key.keyCode == _keyCode) {
      Unlock();
      return;
    }
  }

  void Update() {
   if (lockRender && pulse != null && lockRender.materials.Length > 1) {
     Color c = Color.Lerp(lowCol, highCol, pulse.UpdateLerpVal(Time.time));
     lockRender.materials[1].SetColor("_Emission", c);
   }
  }

  void Start() {
    LevelLooper.AddResetHandler(HandleReset);
    pulse = new PulseLerp(Time.time);

    if (lockAnims) {
      float parentScale = lockRender.transform.lossyScale.x;
      // Rescales the animated object by 0.5 over the renderer's world x scale. For example, a
      // lossyScale of 2 gives a factor of 0.25.
      float scaleFactor = 0.5f / parentScale;
      lockAnims.transform.localScale = lockAnims.transform.localScale * scaleFactor;
    }
  }
}

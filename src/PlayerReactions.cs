using UnityEngine;

/// <summary>
/// A character's animations and voice: an override animation holds until its time is up or it is
/// ended; otherwise idle, run or jump follow the movement.
/// </summary>
public class PlayerReactions : MonoBehaviour {
  private Animation anims;
  private AudioSource voice;
  private float overrideEnd;
  private bool wasJumping;

  public bool isOverridingAnim {
    get { return Time.time < overrideEnd; }
  }

  void Awake() {
    anims = GetComponent<Animation>();
    voice = GetComponent<AudioSource>();
  }

  void Start() {
    Say(FishTalkManager.SpawnClip());
  }

  public void OverrideAnim(string aAnim, float aDuration) {
    anims.Play(aAnim);
    overrideEnd = Time.time + aDuration;
  }

  public void OverrideAnim(string aAnim) {
    OverrideAnim(aAnim, Mathf.Infinity);
  }

  public void EndOverrideAnim() {
    overrideEnd = 0;
  }

  public void UpdateMovementAnims(float aForwardSpeed, bool aIsJumping) {
    if (aIsJumping && !wasJumping) {
      Say(FishTalkManager.ForceHupClip());
    }
    wasJumping = aIsJumping;
    if (!isOverridingAnim) {
      string anim = aIsJumping ? "jump" : aForwardSpeed > 0.1f ? "run" : "idle";
      if (!anims.IsPlaying(anim)) {
        anims.CrossFade(anim);
      }
    }
  }

  public void SayHup() {
    Say(FishTalkManager.HupClip());
  }

  public void SayHello() {
    Say(FishTalkManager.HelloClip());
  }

  /// <summary>
  /// A null clip says nothing.
  /// </summary>
  public void Say(AudioClip aClip) {
    if (aClip) {
      voice.PlayOneShot(aClip);
    }
  }
}

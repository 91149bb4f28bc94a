/*
 * Collects timed pushes and applies their sum as one force through CharacterMovement on each
 * physics step. Each boost gives its full vector for boostDuration, then fades linearly to zero
 * over decayDuration, then is dropped. Its timing is measured on LevelLooper's loop clock.
 */
using System.Collections.Generic;
using ECM.Components;
using UnityEngine;


public class PhysicsReactions : MonoBehaviour {
  private CharacterMovement movement;
  private List<Boost_t> pendingBoosts = new List<Boost_t>();

  private class Boost_t {
    private readonly Vector3 _direction;
    private readonly float _boostDuration;
    private readonly float _decayDuration;
    private readonly float _startTime;

    public Boost_t(Vector3 aDirection, float aBoostDuration,
        float aDecayDuration) {
      _direction = aDirection;
      _boostDuration = aBoostDuration;
      _decayDuration = aDecayDuration;
      _startTime = LevelLooper.time;
    }

    public bool Expired() {
      return Elapsed() >= _boostDuration + _decayDuration;
    }

    public Vector3 Boost() {
      if (Expired()) {
        return Vector3.zero;
      } else if (Elapsed() < _boostDuration) {
        return _direction;
      } else {
        // Example: with a boost duration of 0.5, a decay of 1 and 1.0 elapsed, t is 0.5 and half
        // the vector applies.
        float t = (Elapsed() - _boostDuration) / _decayDuration;
        return Vector3.Lerp(_direction, Vector3.zero, t);
      }
    }

    private float Elapsed() {
      return LevelLooper.time - _startTime;
    }
  }

  public void Boost(Vector3 aBoostVector, float aBoostDuration,
      float aDecayDuration) {
    pendingBoosts.Add(new Boost_t(aBoostVector, aBoostDuration, aDecayDuration));
  }

  private void HandleBoosts() {
    // Expired boosts are removed before summing, and with none left no force is applied.
    pendingBoosts.RemoveAll(BoostExpired);
    if (pendingBoosts.Count > 0) {
      Vector3 totalBoost = Vector3.zero;
      foreach (Boost_t boost in pendingBoosts) {
        totalBoost += boost.Boost();
      }
      // ForceMode.Force is applied every FixedUpdate, so each boost keeps pushing for its whole
      // duration.
      movement.ApplyForce(totalBoost, ForceMode.Force);
    }
  }

  private static bool BoostExpired(Boost_t aBoost) {
    return aBoost.Expired();
  }

  private void Awake() {
    movement = GetComponent<CharacterMovement>();
  }

  private void FixedUpdate() {
    HandleBoosts();
  }
}

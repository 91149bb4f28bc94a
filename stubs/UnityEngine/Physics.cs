// Stand-in for Unity's physics (Collider, BoxCollider, Rigidbody, Physics), not Unity itself:
// axis-aligned boxes, gravity, bodies that come down through the top of a solid static box rest
// on it (nothing else blocks), trigger enter/stay/exit and OverlapSphere.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
  /// <summary>
  /// Each Step treats the enabled colliders of live objects as axis-aligned boxes. It moves every
  /// non-kinematic body against the enabled non-trigger colliders that have no Rigidbody. It then
  /// pairs overlapping colliders where one is a trigger and one has a body, comparing those pairs
  /// with the ones kept from the previous Step to choose Enter, Stay or Exit.
  /// </summary>
  public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

  public abstract class Collider : Component {
    public bool enabled = true;
    public bool isTrigger;

    public Rigidbody attachedRigidbody {
      get {
        for (Transform t = transform; t; t = t.parent) {
          Rigidbody body = t.GetComponent<Rigidbody>();
          if (body) {
            return body;
          }
        }
        return null;
      }
    }

    internal abstract void Box(out Vector3 aMin, out Vector3 aMax);

    internal bool Overlaps(Collider aOther) {
      Box(out Vector3 min, out Vector3 max);
      aOther.Box(out Vector3 otherMin, out Vector3 otherMax);
      return min.x < otherMax.x && otherMin.x < max.x && min.y < otherMax.y
          && otherMin.y < max.y && min.z < otherMax.z && otherMin.z < max.z;
    }
  }

  /// <summary>
  /// Scaled by the transform; its rotation is ignored.
  /// </summary>
  public class BoxCollider : Collider {
    public Vector3 center;
    public Vector3 size = Vector3.one;

    internal override void Box(out Vector3 aMin, out Vector3 aMax) {
      Vector3 scale = transform.lossyScale;
      Vector3 half = Vector3.Scale(size, scale) / 2;
      half = new Vector3(Mathf.Abs(half.x), Mathf.Abs(half.y), Mathf.Abs(half.z));
      Vector3 mid = transform.position + Vector3.Scale(center, scale);
      aMin = mid - half;
      aMax = mid + half;
    }
  }

  public class Rigidbody : Component {
    public float mass = 1;
    public float drag;
    public bool isKinematic;
    public Vector3 velocity;
    internal bool resting;

    public void AddForce(Vector3 aForce, ForceMode aMode) {
      if (isKinematic) {
        return;
      }
      switch (aMode) {
        case ForceMode.Force: velocity += aForce * (Time.fixedDeltaTime / mass); break;
        case ForceMode.Acceleration: velocity += aForce * Time.fixedDeltaTime; break;
        case ForceMode.Impulse: velocity += aForce / mass; break;
        default: velocity += aForce; break;
      }
    }

    internal void Move(List<Collider> aSolids) {
      float dt = Time.fixedDeltaTime;
      // Gravity applies to every body moved here, since this stub has no useGravity switch, unlike
      // Unity's Rigidbody.
      velocity = (velocity + Physics.gravity * dt) * Mathf.Max(0, 1 - drag * dt);
      float before = Bottom();
      transform.position += velocity * dt;
      float after = Bottom();
      resting = false;
      foreach (Collider solid in aSolids) {
        solid.Box(out Vector3 min, out Vector3 max);
        if (before >= max.y - 1e-3f && after < max.y && velocity.y <= 0 && Over(min, max)) {
          transform.position += new Vector3(0, max.y - after, 0);
          after = max.y;
          velocity.y = 0;
          resting = true;
        }
      }
    }

    private IEnumerable<Collider> Solid() {
      return GetComponents<Collider>().Where(aC => aC.enabled && !aC.isTrigger);
    }

    private float Bottom() {
      float bottom = Mathf.Infinity;
      foreach (Collider c in Solid()) {
        c.Box(out Vector3 min, out Vector3 max);
        bottom = Mathf.Min(bottom, min.y);
      }
      return bottom;
    }

    private bool Over(Vector3 aMin, Vector3 aMax) {
      return Solid().Any(aC => {
        aC.Box(out Vector3 min, out Vector3 max);
        return min.x < aMax.x && aMin.x < max.x && min.z < aMax.z && aMin.z < max.z;
      });
    }
  }

  public static class Physics {
    /// <summary>
    /// This is read-only here, unlike Unity's Physics.gravity, which can be assigned.
    /// </summary>
    public static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
    private static List<(Collider, Collider)> touching = new List<(Collider, Collider)>();

    private static List<Collider> Colliders() {
      return Host.Live().SelectMany(aGo => aGo.GetComponents<Collider>())
          .Where(aC => aC.enabled).ToList();
    }

    public static Collider[] OverlapSphere(Vector3 aCenter, float aRadius) {
      return Colliders().Where(aC => {
        aC.Box(out Vector3 min, out Vector3 max);
        Vector3 d = aCenter - new Vector3(Mathf.Clamp(aCenter.x, min.x, max.x),
            Mathf.Clamp(aCenter.y, min.y, max.y), Mathf.Clamp(aCenter.z, min.z, max.z));
        return d.sqrMagnitude <= aRadius * aRadius;
      }).ToArray();
    }

    /// <summary>
    /// Moves the bodies, then sends trigger messages to both objects of each pair that overlaps,
    /// one a trigger, one with a Rigidbody; a pair whose collider went away is dropped silently.
    /// </summary>
    internal static void Step() {
      List<Collider> colliders = Colliders();
      List<Collider> solids = colliders.Where(aC => !aC.isTrigger && !aC.attachedRigidbody).ToList();
      foreach (Rigidbody body in Host.Live().SelectMany(aGo => aGo.GetComponents<Rigidbody>())) {
        if (!body.isKinematic) {
          body.Move(solids);
        }
      }
      var now = new List<(Collider, Collider)>();
      List<Rigidbody> attached = colliders.Select(aC => aC.attachedRigidbody).ToList();
      for (int i = 0; i < colliders.Count; i++) {
        for (int j = i + 1; j < colliders.Count; j++) {
          Collider a = colliders[i];
          Collider b = colliders[j];
          Rigidbody bodyA = attached[i];
          Rigidbody bodyB = attached[j];
          if ((a.isTrigger || b.isTrigger) && (bodyA || bodyB) && bodyA != bodyB && a.Overlaps(b)) {
            now.Add((a, b));
          }
        }
      }
      List<(Collider, Collider)> before = touching;
      touching = now;
      foreach ((Collider a, Collider b) in now) {
        Send(a, b, before.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter");
      }
      foreach ((Collider a, Collider b) in before) {
        if (!now.Contains((a, b)) && colliders.Contains(a) && colliders.Contains(b)) {
          Send(a, b, "OnTriggerExit");
        }
      }
    }

    private static void Send(Collider aA, Collider aB, string aMessage) {
      Host.Send(aA.gameObject, aMessage, aB);
      Host.Send(aB.gameObject, aMessage, aA);
    }
  }
}

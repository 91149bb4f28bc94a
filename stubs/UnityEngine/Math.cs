// Stand-in for Unity's maths types (Vector3, Quaternion, Color, Mathf, Random), not Unity itself:
// the members that the scripts call; System.Numerics does the rotations.
using N = System.Numerics;

namespace UnityEngine {
  /// <summary>
  /// Holds vector, rotation, colour and scalar helpers for the scripts; quaternion products,
  /// inverses, interpolation and Euler angles are handed to System.Numerics and converted back
  /// field by field.
  /// </summary>
  public struct Vector3 {
    public float x;
    public float y;
    public float z;

    public Vector3(float aX, float aY, float aZ) {
      x = aX;
      y = aY;
      z = aZ;
    }

    public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
    public static Vector3 one { get { return new Vector3(1, 1, 1); } }
    public static Vector3 up { get { return new Vector3(0, 1, 0); } }
    public static Vector3 forward { get { return new Vector3(0, 0, 1); } }

    public float sqrMagnitude { get { return Dot(this, this); } }
    public float magnitude { get { return Mathf.Sqrt(sqrMagnitude); } }
    public Vector3 normalized { get { return magnitude > 1e-5f ? this / magnitude : zero; } }

    internal Vector3 Reciprocal() {
      return new Vector3(1 / x, 1 / y, 1 / z);
    }

    public static Vector3 operator +(Vector3 aA, Vector3 aB) {
      return new Vector3(aA.x + aB.x, aA.y + aB.y, aA.z + aB.z);
    }

    public static Vector3 operator -(Vector3 aA, Vector3 aB) {
      return new Vector3(aA.x - aB.x, aA.y - aB.y, aA.z - aB.z);
    }

    public static Vector3 operator -(Vector3 aA) {
      return new Vector3(-aA.x, -aA.y, -aA.z);
    }

    public static Vector3 operator *(Vector3 aA, float aD) {
      return new Vector3(aA.x * aD, aA.y * aD, aA.z * aD);
    }

    public static Vector3 operator *(float aD, Vector3 aA) {
      return aA * aD;
    }

    public static Vector3 operator /(Vector3 aA, float aD) {
      return new Vector3(aA.x / aD, aA.y / aD, aA.z / aD);
    }

    public static bool operator ==(Vector3 aA, Vector3 aB) {
      return (aA - aB).sqrMagnitude < 1e-10f;
    }

    public static bool operator !=(Vector3 aA, Vector3 aB) {
      return !(aA == aB);
    }

    /// <summary>
    /// Equality here uses the approximate == operator, so vectors within about 1e-5 of each other
    /// are Equal, unlike Unity, whose Equals compares the components exactly.
    /// </summary>
    public override bool Equals(object aOther) {
      return aOther is Vector3 v && v == this;
    }

    public override int GetHashCode() {
      return (x, y, z).GetHashCode();
    }

    public override string ToString() {
      return $"({x:F1}, {y:F1}, {z:F1})";
    }

    public static float Dot(Vector3 aA, Vector3 aB) {
      return aA.x * aB.x + aA.y * aB.y + aA.z * aB.z;
    }

    public static Vector3 Scale(Vector3 aA, Vector3 aB) {
      return new Vector3(aA.x * aB.x, aA.y * aB.y, aA.z * aB.z);
    }

    public static Vector3 Lerp(Vector3 aA, Vector3 aB, float aT) {
      return aA + (aB - aA) * Mathf.Clamp01(aT);
    }

    public static Vector3 Project(Vector3 aVector, Vector3 aNormal) {
      float sqr = Dot(aNormal, aNormal);
      return sqr < 1e-10f ? zero : aNormal * (Dot(aVector, aNormal) / sqr);
    }

    public static Vector3 MoveTowards(Vector3 aCurrent, Vector3 aTarget, float aMaxDelta) {
      Vector3 d = aTarget - aCurrent;
      float m = d.magnitude;
      return m <= aMaxDelta ? aTarget : aCurrent + d * (aMaxDelta / m);
    }
  }

  public struct Quaternion {
    public float x;
    public float y;
    public float z;
    public float w;

    private Quaternion(N.Quaternion aQ) {
      x = aQ.X;
      y = aQ.Y;
      z = aQ.Z;
      w = aQ.W;
    }

    private N.Quaternion n { get { return new N.Quaternion(x, y, z, w); } }

    public static Quaternion identity { get { return new Quaternion(N.Quaternion.Identity); } }

    public Quaternion normalized { get { return new Quaternion(N.Quaternion.Normalize(n)); } }

    /// <summary>
    /// Degrees; turns about z, then x, then y.
    /// </summary>
    public static Quaternion Euler(float aX, float aY, float aZ) {
      return new Quaternion(N.Quaternion.CreateFromYawPitchRoll(aY * Mathf.Deg2Rad,
          aX * Mathf.Deg2Rad, aZ * Mathf.Deg2Rad));
    }

    public static Quaternion Euler(Vector3 aAngles) {
      return Euler(aAngles.x, aAngles.y, aAngles.z);
    }

    public static Quaternion Inverse(Quaternion aQ) {
      return new Quaternion(N.Quaternion.Inverse(aQ.n));
    }

    public static Quaternion Lerp(Quaternion aA, Quaternion aB, float aT) {
      return new Quaternion(N.Quaternion.Lerp(aA.n, aB.n, Mathf.Clamp01(aT)));
    }

    public static Quaternion operator *(Quaternion aA, Quaternion aB) {
      return new Quaternion(aA.n * aB.n);
    }

    public static Vector3 operator *(Quaternion aQ, Vector3 aV) {
      N.Vector3 v = N.Vector3.Transform(new N.Vector3(aV.x, aV.y, aV.z), aQ.n);
      return new Vector3(v.X, v.Y, v.Z);
    }
  }

  public struct Color {
    public float r;
    public float g;
    public float b;
    public float a;

    public Color(float aR, float aG, float aB, float aA = 1) {
      r = aR;
      g = aG;
      b = aB;
      a = aA;
    }

    public static Color white { get { return new Color(1, 1, 1); } }

    public static Color Lerp(Color aA, Color aB, float aT) {
      aT = Mathf.Clamp01(aT);
      return new Color(aA.r + (aB.r - aA.r) * aT, aA.g + (aB.g - aA.g) * aT,
                       aA.b + (aB.b - aA.b) * aT, aA.a + (aB.a - aA.a) * aT);
    }
  }

  public static class Mathf {
    public const float PI = (float)System.Math.PI;
    public const float Infinity = float.PositiveInfinity;
    public const float Deg2Rad = PI / 180;
    public const float Rad2Deg = 180 / PI;

    public static float Max(float aA, float aB) { return System.Math.Max(aA, aB); }
    public static float Min(float aA, float aB) { return System.Math.Min(aA, aB); }
    public static float Abs(float aF) { return System.Math.Abs(aF); }
    public static float Sqrt(float aF) { return (float)System.Math.Sqrt(aF); }
    public static float Log(float aF) { return (float)System.Math.Log(aF); }
    public static float Cos(float aF) { return (float)System.Math.Cos(aF); }
    public static float Atan2(float aY, float aX) { return (float)System.Math.Atan2(aY, aX); }

    public static float Clamp(float aValue, float aMin, float aMax) {
      return aValue < aMin ? aMin : aValue > aMax ? aMax : aValue;
    }

    public static float Clamp01(float aValue) {
      return Clamp(aValue, 0, 1);
    }

    public static float Lerp(float aA, float aB, float aT) {
      return aA + (aB - aA) * Clamp01(aT);
    }
  }

  public static class Random {
    /// <summary>
    /// A fixed seed of 1 gives every run the same sequence, unlike Unity, which seeds its generator
    /// differently on each start.
    /// </summary>
    private static readonly System.Random random = new System.Random(1);

    /// <summary>
    /// aMin included, aMax excluded.
    /// </summary>
    public static int Range(int aMin, int aMax) {
      return random.Next(aMin, aMax);
    }
  }
}

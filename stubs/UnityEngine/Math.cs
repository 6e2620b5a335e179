// Stand-in for the Unity engine's math and time types: Vector2, Vector3, Quaternion, Color,
// Mathf, Random and Time, with only the members the scripts call.
using System;

namespace UnityEngine {
    public struct Vector2 {
        public float x;
        public float y;

        public Vector2(float x, float y) {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3 {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 down => new Vector3(0, -1, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);

        public float sqrMagnitude => x * x + y * y + z * z;
        public float magnitude => (float)Math.Sqrt(sqrMagnitude);

        public Vector3 normalized {
            get {
                float m = magnitude;
                return m > 1e-5f ? this / m : zero;
            }
        }

        public static float Distance(Vector3 a, Vector3 b) {
            return (a - b).magnitude;
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) {
            t = Mathf.Clamp01(t);
            return a + (b - a) * t;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        /// Equal when closer than 1e-5, as Unity compares vectors.
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

        public override bool Equals(object other) => other is Vector3 v && this == v;
        public override int GetHashCode() => (x, y, z).GetHashCode();
        public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
    }

    /// Rotations as unit quaternions; Euler angles in degrees, applied z, then x, then y.
    public struct Quaternion {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w) {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        private static Quaternion AngleAxis(float degrees, Vector3 axis) {
            double half = degrees * Math.PI / 360;
            float s = (float)Math.Sin(half);
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
        }

        public static Quaternion Euler(Vector3 euler) {
            return AngleAxis(euler.y, Vector3.up) * AngleAxis(euler.x, Vector3.right) * AngleAxis(euler.z, Vector3.forward);
        }

        public Vector3 eulerAngles {
            get {
                Vector3 f = this * Vector3.forward;
                Vector3 u = this * Vector3.up;
                Vector3 r = this * Vector3.right;
                float pitch = (float)(Math.Asin(Math.Clamp(-f.y, -1, 1)) * 180 / Math.PI);
                float yaw = (float)(Math.Atan2(f.x, f.z) * 180 / Math.PI);
                float roll = (float)(Math.Atan2(r.y, u.y) * 180 / Math.PI);
                return new Vector3(Wrap(pitch), Wrap(yaw), Wrap(roll));
            }
        }

        private static float Wrap(float degrees) {
            return (degrees % 360 + 360) % 360;
        }

        /// Turns to face forward with no roll; a zero direction gives no rotation.
        public static Quaternion LookRotation(Vector3 forward) {
            if (forward.sqrMagnitude < 1e-10f) {
                return identity;
            }
            Vector3 f = forward.normalized;
            float yaw = (float)(Math.Atan2(f.x, f.z) * 180 / Math.PI);
            float pitch = (float)(Math.Asin(Math.Clamp(-f.y, -1, 1)) * 180 / Math.PI);
            return Euler(new Vector3(pitch, yaw, 0));
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) {
            t = Mathf.Clamp01(t);
            float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
            if (dot < 0) {
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
                dot = -dot;
            }
            float wa = 1 - t, wb = t;
            if (dot < 0.9995f) {
                double theta = Math.Acos(dot);
                double sin = Math.Sin(theta);
                wa = (float)(Math.Sin((1 - t) * theta) / sin);
                wb = (float)(Math.Sin(t * theta) / sin);
            }
            var q = new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb);
            float n = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v) {
            var u = new Vector3(q.x, q.y, q.z);
            Vector3 t = Cross(u, v) * 2;
            return v + t * q.w + Cross(u, t);
        }

        private static Vector3 Cross(Vector3 a, Vector3 b) {
            return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }
    }

    public struct Color {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public override string ToString() => $"({r:0.##}, {g:0.##}, {b:0.##}, {a:0.##})";
    }

    public static class Mathf {
        public const float Infinity = float.PositiveInfinity;

        public static float Abs(float f) {
            return Math.Abs(f);
        }

        public static float Clamp01(float t) {
            return t < 0 ? 0 : t > 1 ? 1 : t;
        }

        /// Hermite easing between from and to, with t clamped to [0, 1].
        public static float SmoothStep(float from, float to, float t) {
            t = Clamp01(t);
            t = -2f * t * t * t + 3f * t * t;
            return to * t + from * (1f - t);
        }
    }

    public static class Random {
        private static System.Random generator = new System.Random();

        /// <summary>
        /// The same seed gives a different sequence than Unity's own generator, so seeded results
        /// repeat only across runs of this stub, not against Unity.
        /// </summary>
        public static void InitState(int seed) {
            generator = new System.Random(seed);
        }

        /// Excludes max, as Unity's int overload does.
        public static int Range(int min, int max) {
            return max <= min ? min : generator.Next(min, max);
        }

        /// Includes max, as Unity's float overload does.
        public static float Range(float min, float max) {
            return min + (float)generator.NextDouble() * (max - min);
        }

        public static Vector3 insideUnitSphere {
            get {
                Vector3 p;
                do {
                    p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                } while (p.sqrMagnitude > 1);
                return p;
            }
        }
    }

    /// Fixed frames: every frame and every physics step lasts 0.02 s.
    public static class Time {
        /// <summary>
        /// Unity measures deltaTime from each real frame; here it is always 0.02, the same as
        /// Unity's default fixedDeltaTime, so per-frame and per-step code advance by equal amounts.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float fixedDeltaTime => 0.02f;
        /// <summary>
        /// Read-only to scripts as in Unity, but it changes only when code in this assembly sets
        /// it, not with the passing of real time.
        /// </summary>
        public static float time { get; internal set; }
    }
}

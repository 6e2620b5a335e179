// Stand-in for the Unity engine's physics queries and camera: sphere and axis-aligned box
// colliders placed by their transform, overlaps, rays, and an orthographic camera looking
// straight down. No forces, no collisions, no picture.
using System;
using System.Linq;

namespace UnityEngine {
    public abstract class Collider : Behaviour {
        public bool isTrigger;

        internal abstract Vector3 ClosestPoint(Vector3 point);

        internal abstract float? Cast(Ray ray);

        internal bool Overlaps(Collider other) {
            if (other is SphereCollider sphere) {
                return OverlapsSphere(sphere.Center, sphere.Radius);
            }
            var box = (BoxCollider)other;
            if (this is BoxCollider mine) {
                Vector3 d = mine.Center - box.Center, s = (mine.Extents + box.Extents);
                return Math.Abs(d.x) <= s.x && Math.Abs(d.y) <= s.y && Math.Abs(d.z) <= s.z;
            }
            return other.Overlaps(this);
        }

        internal bool OverlapsSphere(Vector3 center, float radius) {
            return Vector3.Distance(ClosestPoint(center), center) <= radius;
        }
    }

    public class SphereCollider : Collider {
        public Vector3 center;
        public float radius = 0.5f;

        internal Vector3 Center => transform.position + center;

        internal float Radius {
            get {
                Vector3 s = transform.localScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        internal override Vector3 ClosestPoint(Vector3 point) {
            Vector3 offset = point - Center;
            return offset.magnitude <= Radius ? point : Center + offset.normalized * Radius;
        }

        internal override float? Cast(Ray ray) {
            Vector3 m = ray.origin - Center;
            float b = m.x * ray.direction.x + m.y * ray.direction.y + m.z * ray.direction.z;
            float c = m.sqrMagnitude - Radius * Radius;
            float discriminant = b * b - c;
            if (discriminant < 0 || (c > 0 && b > 0)) {
                return null;
            }
            // A ray that starts inside the sphere hits at distance 0; Unity's raycasts do not
            // detect a collider that contains the ray's origin.
            return Math.Max(0, -b - (float)Math.Sqrt(discriminant));
        }
    }

    /// Axis-aligned: the transform's rotation is not applied.
    public class BoxCollider : Collider {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal Vector3 Center => transform.position + center;

        internal Vector3 Extents {
            get {
                Vector3 s = transform.localScale;
                return new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) / 2;
            }
        }

        internal override Vector3 ClosestPoint(Vector3 point) {
            Vector3 c = Center, e = Extents;
            return new Vector3(Math.Clamp(point.x, c.x - e.x, c.x + e.x),
                Math.Clamp(point.y, c.y - e.y, c.y + e.y),
                Math.Clamp(point.z, c.z - e.z, c.z + e.z));
        }

        internal override float? Cast(Ray ray) {
            Vector3 c = Center, e = Extents;
            float near = 0, far = float.MaxValue;
            float[] origin = { ray.origin.x, ray.origin.y, ray.origin.z };
            float[] direction = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] low = { c.x - e.x, c.y - e.y, c.z - e.z };
            float[] high = { c.x + e.x, c.y + e.y, c.z + e.z };
            for (int i = 0; i < 3; i++) {
                if (Math.Abs(direction[i]) < 1e-8f) {
                    if (origin[i] < low[i] || origin[i] > high[i]) {
                        return null;
                    }
                    continue;
                }
                float t1 = (low[i] - origin[i]) / direction[i];
                float t2 = (high[i] - origin[i]) / direction[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
                if (near > far) {
                    return null;
                }
            }
            // Also 0 when the origin is inside the box, which Unity's raycasts would not report as
            // a hit.
            return near;
        }
    }

    /// <summary>
    /// No members: unlike Unity's Rigidbody it has no mass, velocity or forces, and adding it moves
    /// nothing.
    /// </summary>
    public class Rigidbody : Component {
    }

    public struct Ray {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction) {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit {
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    public static class Physics {
        /// Every active collider touching the sphere, triggers included.
        public static Collider[] OverlapSphere(Vector3 position, float radius) {
            return Engine.Live<Collider>().Where(c => c.OverlapsSphere(position, radius)).ToArray();
        }

        /// The nearest hit along the ray, triggers included.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) {
            hitInfo = new RaycastHit { distance = float.MaxValue };
            foreach (Collider collider in Engine.Live<Collider>()) {
                float? distance = collider.Cast(ray);
                if (distance.HasValue && distance.Value <= maxDistance && distance.Value < hitInfo.distance) {
                    hitInfo = new RaycastHit { distance = distance.Value, point = ray.origin + ray.direction * distance.Value, collider = collider };
                }
            }
            return hitInfo.collider != null;
        }
    }

    public static class Screen {
        /// <summary>
        /// Fixed at 640 by 480; Unity reports the size of the actual window or display.
        /// </summary>
        public static int width => 640;
        public static int height => 480;
    }

    /// An orthographic camera looking straight down: the screen's centre is under the camera,
    /// and screen x and y go along world x and z at 20 pixels a unit (orthographicSize 12).
    public class Camera : Behaviour {
        public float orthographicSize = 12;

        public static Camera main {
            get { return Engine.Live<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")); }
        }

        public Ray ScreenPointToRay(Vector3 position) {
            float unitsPerPixel = 2 * orthographicSize / Screen.height;
            Vector3 origin = transform.position + new Vector3((position.x - Screen.width / 2f) * unitsPerPixel, 0,
                (position.y - Screen.height / 2f) * unitsPerPixel);
            return new Ray(origin, Vector3.down);
        }
    }
}

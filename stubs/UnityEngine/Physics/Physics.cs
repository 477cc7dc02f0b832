// Stand-in of Unity's colliders, Rigidbody and physics queries: no simulation; `Physics.Raycast` is plain geometry (ray against oriented boxes and spheres placed
// by each collider's Transform) over the colliders of active live objects, answering the nearest hit whose layer is in the mask. As in Unity,
// a ray that starts inside a collider does not hit it.
using System;

namespace UnityEngine
{
    public partial class Collider : Component
    {
        // where the ray enters this collider from outside, within maxDistance
        internal virtual bool Cast(Ray ray, float maxDistance, out float distance)
        {
            // Here Raycast never hits a collider type that does not override Cast, while Unity
            // tests every collider against its own shape.
            distance = 0f;
            return false;
        }
    }

    public partial class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1f, 1f, 1f);

        internal override bool Cast(Ray ray, float maxDistance, out float distance)
        {
            // slabs in the box's rotated frame, scaled by the transform
            Transform t = transform;
            Quaternion inv = Quaternion.Inverse(t.rotation);
            Vector3 s = t.lossyScale;
            Vector3 o = inv * (ray.origin - t.position);
            Vector3 d = inv * ray.direction;
            float near = float.NegativeInfinity;
            float far = float.PositiveInfinity;
            distance = 0f;
            for (int i = 0; i < 3; i++)
            {
                float half = Mathf.Abs(size[i] * s[i]) * 0.5f;
                float c = center[i] * s[i];
                if (Mathf.Abs(d[i]) < 1e-7f)
                {
                    if (o[i] < c - half || o[i] > c + half)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (c - half - o[i]) / d[i];
                float t2 = (c + half - o[i]) / d[i];
                if (t1 > t2)
                {
                    float k = t1;
                    t1 = t2;
                    t2 = k;
                }
                near = Mathf.Max(near, t1);
                far = Mathf.Min(far, t2);
            }
            if (near > far || near < 0f || near > maxDistance)
            {
                return false;
            }
            distance = near;
            return true;
        }
    }

    public partial class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override bool Cast(Ray ray, float maxDistance, out float distance)
        {
            Vector3 s = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            Vector3 c = transform.TransformPoint(center);
            Vector3 oc = ray.origin - c;
            float b = Vector3.Dot(oc, ray.direction);
            float cc = Vector3.Dot(oc, oc) - r * r;
            float disc = b * b - cc;
            distance = cc > 0f && disc >= 0f ? -b - (float)Math.Sqrt(disc) : -1f;
            return distance >= 0f && distance <= maxDistance;
        }
    }

    public partial class Rigidbody : Component
    {
    }

    public partial class Collider2D : Behaviour
    {
    }

    public partial class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];

        // the world point inside the polygon, in the transform's local x/y plane
        public bool OverlapPoint(Vector2 point)
        {
            Vector3 p = transform.InverseTransformPoint(point);
            bool inside = false;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
            {
                Vector2 a = points[i];
                Vector2 b = points[j];
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x)
                {
                    inside = !inside;
                }
            }
            return inside && isActiveAndEnabled;
        }
    }

    public partial struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public partial struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    public static partial class Physics
    {
        // every layer but "Ignore Raycast" (2)
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray.origin, ray.direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) => Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            Ray ray = new Ray(origin, direction);
            hitInfo = new RaycastHit { distance = float.PositiveInfinity };
            foreach (GameObject go in Engine.LiveObjects())
            {
                if ((layerMask & (1 << go.layer)) == 0 || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.m_Components)
                {
                    float d;
                    if (c is Collider col && col.Cast(ray, maxDistance, out d) && d < hitInfo.distance)
                    {
                        hitInfo = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = col };
                    }
                }
            }
            if (hitInfo.collider == null)
            {
                hitInfo.distance = 0f;
                return false;
            }
            return true;
        }
    }
}

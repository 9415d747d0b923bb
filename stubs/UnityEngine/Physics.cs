// Stand-in for the Unity engine's colliders, line casts, layers and camera frustum test. Nothing is
// moved by physics here: colliders only have bounds, which the trigger calls, Linecast and the
// frustum test read.
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>
        /// The world axis-aligned box around the turned and scaled box.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                Quaternion rot = transform.rotation;
                Vector3 half = Vector3.Scale(size, transform.lossyScale) / 2;
                Vector3 ext = Vector3.zero;
                foreach (Vector3 axis in new[] { Vector3.right * half.x, Vector3.up * half.y, Vector3.forward * half.z })
                {
                    Vector3 a = rot * axis;
                    ext = ext + new Vector3(Mathf.Abs(a.x), Mathf.Abs(a.y), Mathf.Abs(a.z));
                }
                return new Bounds(transform.position + rot * Vector3.Scale(center, transform.lossyScale), ext * 2);
            }
        }
    }

    /// <summary>
    /// Its bounds are those of the engine's default capsule: radius 0.5, height 2, about its pivot.
    /// </summary>
    public class CharacterController : Collider
    {
        public override Bounds bounds { get { return new Bounds(transform.position, new Vector3(1, 2, 1)); } }
    }

    public static class Physics
    {
        /// <summary>
        /// True when the segment enters an enabled, solid collider on the mask's layers that it
        /// doesn't start inside.
        /// </summary>
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask)
        {
            return Engine.Scene().Where(go => (layerMask & 1 << go.layer) != 0).SelectMany(go => go.GetComponents<Collider>())
                .Any(c => c.enabled && !c.isTrigger && !c.bounds.Contains(start) && Enters(c.bounds, start, end));
        }

        private static bool Enters(Bounds b, Vector3 start, Vector3 end)
        {
            float near = 0, far = 1;
            float[] s = { start.x, start.y, start.z }, d = { end.x - start.x, end.y - start.y, end.z - start.z };
            float[] lo = { b.min.x, b.min.y, b.min.z }, hi = { b.max.x, b.max.y, b.max.z };
            for (int i = 0; i < 3; i++)
            {
                if (d[i] == 0)
                {
                    if (s[i] < lo[i] || s[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - s[i]) / d[i], t2 = (hi[i] - s[i]) / d[i];
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            return near <= far;
        }

        /// <summary>
        /// Nothing collides here, so there is nothing to switch off.
        /// </summary>
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore) { }
    }

    public static class LayerMask
    {
        /// <summary>
        /// The built-in "Default" layer and the project's own "Shadow" layer.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            return layerName == "Default" ? 0 : layerName == "Shadow" ? 8 : -1;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000;
    }

    public static class GeometryUtility
    {
        /// <summary>
        /// Left, right, bottom, top, near and far, each facing into the view.
        /// </summary>
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Transform t = camera.transform;
            Vector3 p = t.position, f = t.forward, u = t.up, r = t.right;
            float v = camera.fieldOfView / 2 * Mathf.Deg2Rad;
            float h = (float)System.Math.Atan(System.Math.Tan(v) * Screen.width / Screen.height);
            float cv = (float)System.Math.Cos(v), sv = (float)System.Math.Sin(v);
            float ch = (float)System.Math.Cos(h), sh = (float)System.Math.Sin(h);
            return new[]
            {
                new Plane(r * ch + f * sh, p), new Plane(-r * ch + f * sh, p),
                new Plane(u * cv + f * sv, p), new Plane(-u * cv + f * sv, p),
                new Plane(f, p + f * camera.nearClipPlane), new Plane(-f, p + f * camera.farClipPlane)
            };
        }

        /// <summary>
        /// False when the box lies wholly behind one of the planes.
        /// </summary>
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 e = bounds.size / 2;
            return planes.All(pl => Vector3.Dot(pl.normal, bounds.center) + pl.distance
                + Mathf.Abs(pl.normal.x) * e.x + Mathf.Abs(pl.normal.y) * e.y + Mathf.Abs(pl.normal.z) * e.z >= 0);
        }
    }
}

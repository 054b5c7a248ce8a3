// Stand-in for the Unity engine: colliders (box, sphere, capsule, mesh) with world bounds and ray tests, and PhysicMaterial.
namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
        public float dynamicFriction = 0.6f;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        /// <summary>
        /// This has no setter and nothing assigns it, so it stays null in this stub, unlike Unity,
        /// where sharedMaterial can be set.
        /// </summary>
        public PhysicMaterial sharedMaterial { get; }

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        /// <summary>
        /// The base ray test never hits. CapsuleCollider and MeshCollider don't override it, so a
        /// ray never hits them in this stub, unlike Unity, where Collider.Raycast tests every
        /// collider shape.
        /// </summary>
        internal virtual bool Raycast(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds => GeometryUtility.ToWorld(transform, new Bounds(center, size));

        internal override bool Raycast(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            Vector3 o = transform.InverseTransformPoint(ray.origin);
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < min[i] || o[i] > max[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                if (t1 > t2)
                {
                    float tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                }
                if (t1 > enter)
                {
                    enter = t1;
                    axis = i;
                }
                exit = Mathf.Min(exit, t2);
            }
            if (axis < 0 || enter > exit || enter < 0f || enter > maxDistance)
            {
                return false;
            }
            hit = new RaycastHit { point = ray.GetPoint(enter), distance = enter, collider = this };
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        private float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }

        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.one * (WorldRadius * 2f));

        internal override bool Raycast(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            Vector3 c = transform.TransformPoint(center);
            float r = WorldRadius;
            Vector3 oc = ray.origin - c;
            float b = Vector3.Dot(oc, ray.direction);
            float q = oc.sqrMagnitude - r * r;
            float disc = b * b - q;
            if (q < 0f || disc < 0f)
            {
                return false;
            }
            float t = -b - Mathf.Sqrt(disc);
            if (t < 0f || t > maxDistance)
            {
                return false;
            }
            Vector3 p = ray.GetPoint(t);
            hit = new RaycastHit { point = p, distance = t, collider = this };
            return true;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        public override Bounds bounds
        {
            get
            {
                Vector3 size = Vector3.one * (radius * 2f);
                size[direction] = Mathf.Max(height, radius * 2f);
                return GeometryUtility.ToWorld(transform, new Bounds(center, size));
            }
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        public override Bounds bounds => sharedMesh != null ? GeometryUtility.ToWorld(transform, sharedMesh.bounds) : base.bounds;
    }
}

// Stand-in for the Unity engine: Camera projections, Light, GeometryUtility, GUI and Gizmos (nothing is drawn).
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        /// <summary>
        /// Screen size is fixed at 1920 by 1080 and can be written here, unlike Unity, where
        /// pixelWidth and pixelHeight are read-only and follow the target display or render
        /// texture.
        /// </summary>
        public int pixelWidth = 1920;
        public int pixelHeight = 1080;

        public float aspect => pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight;

        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));

        private float TanHalfFov => Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = local.z * TanHalfFov;
            if (Mathf.Approximately(h, 0f))
            {
                return new Vector3(0.5f, 0.5f, local.z);
            }
            return new Vector3(0.5f + 0.5f * local.x / (h * aspect), 0.5f + 0.5f * local.y / h, local.z);
        }
    }

    public class Light : Behaviour
    {
    }

    public static class GeometryUtility
    {
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Transform t = camera.transform;
            Vector3 p = t.position, f = t.forward, r = t.right, u = t.up;
            float v = camera.fieldOfView * 0.5f * Mathf.Deg2Rad;
            float h = Mathf.Atan(Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad) * camera.aspect);
            float cv = Mathf.Cos(v), sv = Mathf.Sin(v), ch = Mathf.Cos(h), sh = Mathf.Sin(h);
            return new[]
            {
                new Plane(r * ch + f * sh, p),
                new Plane(-r * ch + f * sh, p),
                new Plane(u * cv + f * sv, p),
                new Plane(-u * cv + f * sv, p),
                new Plane(f, p + f * camera.nearClipPlane),
                new Plane(-f, p + f * camera.farClipPlane)
            };
        }

        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (Plane plane in planes)
            {
                Vector3 n = plane.normal, e = bounds.extents;
                float reach = Mathf.Abs(n.x) * e.x + Mathf.Abs(n.y) * e.y + Mathf.Abs(n.z) * e.z;
                if (plane.GetDistanceToPoint(bounds.center) + reach < 0f)
                {
                    return false;
                }
            }
            return true;
        }

        internal static Bounds ToWorld(Transform t, Bounds local)
        {
            Vector3 min = local.min, max = local.max;
            Bounds b = new Bounds(t.TransformPoint(min), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                b.Encapsulate(t.TransformPoint(new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z)));
            }
            return b;
        }
    }

    public static class GUI
    {
        public static void Box(Rect position, string text)
        {
        }
    }

    public static class Gizmos
    {
        public static void DrawSphere(Vector3 center, float radius)
        {
        }
    }
}

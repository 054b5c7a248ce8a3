// Stand-in for the Unity engine: Physics queries against colliders, the fixed-step simulation and RaycastHit.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static void ResetStandIn()
        {
            gravity = new Vector3(0f, -9.81f, 0f);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            Ray ray = new Ray(origin, direction);
            hitInfo = default(RaycastHit);
            bool found = false;
            foreach (Collider c in ActiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, maxDistance, out RaycastHit h) && (!found || h.distance < hitInfo.distance))
                {
                    hitInfo = h;
                    found = true;
                }
            }
            return found;
        }

        private static List<Collider> ActiveColliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c.enabled && c.gameObject.activeInHierarchy)
                {
                    list.Add(c);
                }
            }
            return list;
        }

        public static void Simulate(float step)
        {
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
            {
                if (rb.gameObject.activeInHierarchy)
                {
                    rb.Step(step);
                }
            }
            List<Collider> colliders = ActiveColliders();
            foreach (Collider trigger in colliders)
            {
                if (!trigger.isTrigger)
                {
                    continue;
                }
                foreach (Collider other in colliders)
                {
                    // The overlap test uses axis-aligned bounds boxes, unlike Unity, which tests
                    // the colliders' real shapes. Only OnTriggerStay is sent here, never the
                    // OnTriggerEnter or OnTriggerExit that Unity sends when an overlap begins or
                    // ends.
                    if (other != trigger && other.gameObject != trigger.gameObject && (trigger.attachedRigidbody != null || other.attachedRigidbody != null) && trigger.bounds.Intersects(other.bounds))
                    {
                        SendTriggerStay(trigger.gameObject, other);
                        if (!other.isTrigger)
                        {
                            SendTriggerStay(other.gameObject, trigger);
                        }
                    }
                }
            }
        }

        private static void SendTriggerStay(GameObject target, Collider other)
        {
            foreach (MonoBehaviour mb in target.GetComponents<MonoBehaviour>())
            {
                MethodInfo m = PlayerLoop.FindMethod(mb.GetType(), "OnTriggerStay", 1);
                if (m != null)
                {
                    try
                    {
                        m.Invoke(mb, new object[] { other });
                    }
                    catch (TargetInvocationException ex)
                    {
                        Debug.LogException(ex.InnerException);
                    }
                }
            }
        }
    }
}

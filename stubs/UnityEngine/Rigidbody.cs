// Stand-in for the Unity engine: Rigidbody, integrated by Physics.Simulate in each fixed step.
namespace UnityEngine
{
    public enum CollisionDetectionMode
    {
        Discrete = 0,
        ContinuousDynamic = 2
    }

    public enum ForceMode
    {
        Force = 0,
        VelocityChange = 2
    }

    public class Rigidbody : Component
    {
        private Vector3 m_Force;

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        /// <summary>
        /// Fixed at 1 and read-only here, unlike Unity's mass, which can be set.
        /// </summary>
        public float mass { get; } = 1f;
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public Vector3 centerOfMass { get; set; }
        public Vector3 inertiaTensor { get; set; } = Vector3.one;
        public Quaternion inertiaTensorRotation { get; set; } = Quaternion.identity;

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force:
                    m_Force += force / mass;
                    break;
                case ForceMode.VelocityChange:
                    velocity += force;
                    break;
            }
        }

        internal void Step(float dt)
        {
            if (!isKinematic)
            {
                velocity += (m_Force + (useGravity ? Physics.gravity : Vector3.zero)) * dt;
                transform.position += velocity * dt;
                // Angular velocity is neither damped nor capped here, unlike Unity, which defaults
                // to 0.05 angular drag and a 7 rad/s maximum.
                float angle = angularVelocity.magnitude * dt * Mathf.Rad2Deg;
                if (angle > 0f)
                {
                    transform.rotation = Quaternion.AngleAxis(angle, angularVelocity.normalized) * transform.rotation;
                }
            }
            m_Force = Vector3.zero;
        }
    }
}

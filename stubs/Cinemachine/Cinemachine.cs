// Stand-in for Cinemachine: virtual cameras with priority and lens; the brain puts the live one on its Unity camera.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Cinemachine
{
    public interface ICinemachineCamera
    {
        string Name { get; }
        int Priority { get; set; }
        GameObject VirtualCameraGameObject { get; }
    }

    public struct LensSettings
    {
        public static LensSettings Default => new LensSettings { FieldOfView = 40f, NearClipPlane = 0.1f, FarClipPlane = 5000f };
        public float FieldOfView;
        public float NearClipPlane;
        public float FarClipPlane;
    }

    public abstract class CinemachineVirtualCameraBase : MonoBehaviour, ICinemachineCamera
    {
        internal static readonly List<CinemachineVirtualCameraBase> Active = new List<CinemachineVirtualCameraBase>();

        public int m_Priority = 10;

        public string Name => name;
        public GameObject VirtualCameraGameObject => this == null ? null : gameObject;
        public int Priority
        {
            get { return m_Priority; }
            set { m_Priority = value; }
        }

        public abstract Transform Follow { get; set; }
        public abstract Transform LookAt { get; set; }

        public virtual void ForceCameraPosition(Vector3 pos, Quaternion rot)
        {
            transform.position = pos;
            transform.rotation = rot;
        }

        protected virtual void OnEnable()
        {
            Active.Remove(this);
            Active.Add(this);
        }

        protected virtual void OnDisable()
        {
            Active.Remove(this);
        }

        public static void ResetStandIn()
        {
            Active.Clear();
        }
    }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        public LensSettings m_Lens = LensSettings.Default;
        public Transform m_Follow;
        public Transform m_LookAt;

        public override Transform Follow
        {
            get { return m_Follow; }
            set { m_Follow = value; }
        }

        public override Transform LookAt
        {
            get { return m_LookAt; }
            set { m_LookAt = value; }
        }
    }

    public class CinemachineBrain : MonoBehaviour
    {
        public class BrainEvent : UnityEvent<CinemachineBrain>
        {
        }

        public BrainEvent m_CameraCutEvent = new BrainEvent();

        public ICinemachineCamera ActiveVirtualCamera { get; private set; }
        public Camera OutputCamera => GetComponent<Camera>();

        // The live camera is the enabled one with the highest priority (the latest enabled on a tie);
        // its pose and field of view go to the output camera, and a change of live camera is a cut.
        private void LateUpdate()
        {
            CinemachineVirtualCameraBase live = null;
            foreach (CinemachineVirtualCameraBase vcam in CinemachineVirtualCameraBase.Active)
            {
                if (vcam != null && (live == null || vcam.Priority >= live.Priority))
                {
                    live = vcam;
                }
            }
            if (!ReferenceEquals(live, ActiveVirtualCamera))
            {
                ActiveVirtualCamera = live;
                if (live != null)
                {
                    m_CameraCutEvent.Invoke(this);
                }
            }
            if (live == null)
            {
                return;
            }
            transform.position = live.transform.position;
            transform.rotation = live.transform.rotation;
            Camera output = OutputCamera;
            if (output != null && live is CinemachineVirtualCamera vc)
            {
                output.fieldOfView = vc.m_Lens.FieldOfView;
            }
        }
    }
}

// Stand-in for Cinemachine: virtual cameras with priority and lens; the brain puts the live one on its Unity camera.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Cinemachine
{
    public struct LensSettings
    {
        public static LensSettings Default => new LensSettings { FieldOfView = 40f };
        public float FieldOfView;
    }

    public abstract class CinemachineVirtualCameraBase : MonoBehaviour
    {
        internal static readonly List<CinemachineVirtualCameraBase> Active = new List<CinemachineVirtualCameraBase>();

        public int m_Priority = 10;

        public int Priority
        {
            get { return m_Priority; }
            set { m_Priority = value; }
        }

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
    }

    public class CinemachineBrain : MonoBehaviour
    {
        public class BrainEvent : UnityEvent<CinemachineBrain>
        {
        }

        public BrainEvent m_CameraCutEvent = new BrainEvent();

        public CinemachineVirtualCameraBase ActiveVirtualCamera { get; private set; }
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

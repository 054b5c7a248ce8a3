/*
 * One camera pose that can be written onto a Camera, a Cinemachine virtual camera or a Transform,
 * or blended from two poses by weight.
 */
using UnityEngine;

namespace ReplayEditor
{
    public class CameraCurveResult
    {
        public Vector3 position;
        public Quaternion rotation;
        public float fov;

        public void ApplyTo(Camera cam)
        {
            cam.transform.position = position;
            cam.transform.rotation = rotation;
            cam.fieldOfView = fov;
        }

        public void ApplyTo(Cinemachine.CinemachineVirtualCamera cam)
        {
            cam.transform.position = position;
            cam.transform.rotation = rotation;
            cam.m_Lens.FieldOfView = fov;
        }

        public void ApplyTo(Transform t)
        {
            t.position = position;
            t.rotation = rotation;
            // t must carry a Camera component, since the field of view is set through it.
            t.GetComponent<Camera>().fieldOfView = fov;
        }

        public static CameraCurveResult Combine(CameraCurveResult r1, CameraCurveResult r2, float w1, float w2)
        {
            float totalW = w1 + w2;
            // Only w2's share of the total is used: with w1 = 3 and w2 = 1, w2 becomes 0.25 and
            // the result lies a quarter of the way from r1 to r2; a zero total gives NaN.
            w2 /= totalW;
            Vector3 mPos = Vector3.Lerp(r1.position, r2.position, w2);
            Quaternion mRot = Quaternion.Lerp(r1.rotation, r2.rotation, w2);
            float mFov = Mathf.Lerp(r1.fov, r2.fov, w2);
            return new CameraCurveResult()
            {
                position = mPos,
                rotation = mRot,
                fov = mFov,
            };
        }
    }
}

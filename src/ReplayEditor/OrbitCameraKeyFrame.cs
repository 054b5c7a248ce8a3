/*
 * An orbit-mode replay camera keyframe. Besides position, rotation, fov and time, it stores the
 * camera's offset from a focus point, which is the replay editor's orbit centre raised by
 * focusOffsetY. AddKeyframes writes one key into every curve, setting the orbit weight to 1 and
 * the others to 0, then recomputes the control points. ApplyTo places a virtual camera from the
 * keyframe. The static Evaluate rebuilds the camera from the interpolated curves around the
 * current centre.
 */
using System;
using Cinemachine;
using UnityEngine;

namespace ReplayEditor
{
    [Serializable]
    public class OrbitCameraKeyFrame : KeyFrameWithYOffset
    {
        // Camera position relative to the focus point (orbit centre raised by focusOffsetY).
        public Vector3 radialPos;

        public OrbitCameraKeyFrame(Vector3 radialPos, Vector3 pos, Quaternion rot, float yOffset, float fov, float t)
        {
            this.radialPos = radialPos;
            this.position = pos;
            this.rotation = rot;
            this.focusOffsetY = yOffset;
            this.fov = fov;
            this.time = t;
        }

        private static Vector3 Focus(float yOffset)
        {
            // The centre is read on every call, so keyframes follow the orbit centre where it is
            // now, not where it was at record time.
            return MonoBehaviourSingleton<ReplayEditorController>.Instance.cameraController.OrbitCenter.position + yOffset * Vector3.up;
        }

        public override void AddKeyframes(CameraCurve cameraCurve)
        {
            cameraCurve.positionCurve.InsertCurveKey(position, time);
            cameraCurve.orientationCurve.InsertCurveKey(rotation, time);
            cameraCurve.radiusCurve.InsertCurveKey(radialPos.magnitude, time);
            cameraCurve.focusYOffsetCurve.InsertCurveKey(focusOffsetY, time);
            cameraCurve.fovCurve.InsertCurveKey(fov, time);
            cameraCurve.freeCamCurve.InsertCurveKey(0, time);
            cameraCurve.orbitCamCurve.InsertCurveKey(1, time);
            cameraCurve.tripodCamCurve.InsertCurveKey(0, time);
            cameraCurve.CalculateCurveControlPoints();
        }

        public override void ApplyTo(CinemachineVirtualCamera camera)
        {
            Vector3 focus = Focus(focusOffsetY);
            camera.transform.position = focus + radialPos;
            // The camera looks back along -radialPos, straight at the focus.
            camera.transform.rotation = Quaternion.LookRotation(-radialPos, Vector3.up);
            camera.m_Lens.FieldOfView = fov;
        }

        // Orbits the current focus point: the camera sits radius units behind the interpolated orientation.
        public static new CameraCurveResult Evaluate(float time, CameraCurve cameraCurve)
        {
            Quaternion rotation = cameraCurve.orientationCurve.Evaluate(time);
            Vector3 focus = Focus(cameraCurve.focusYOffsetCurve.Evaluate(time));
            // For example, identity rotation with radius 3 puts the camera 3 units along -Z from
            // the focus.
            Vector3 position = focus - rotation * Vector3.forward * cameraCurve.radiusCurve.Evaluate(time);
            return new CameraCurveResult() { position = position, rotation = rotation, fov = cameraCurve.fovCurve.Evaluate(time) };
        }
    }
}

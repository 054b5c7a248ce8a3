/*
 * Defines free and tripod camera keyframes for the replay editor. Each keyframe can write its pose
 * into the shared CameraCurve, apply itself to a Cinemachine virtual camera, and rebuild a pose
 * from the evaluated curves. AddKeyframes inserts one key per curve at the keyframe's time and
 * sets the mode weight curves so its own mode gets 1, then recalculates the control points. Tripod
 * rotations are derived by aiming at the controller's orbit center raised by the Y offset. The
 * extension class converts keyframes to and from SerializableKeyFrame by camera mode.
 */
using Cinemachine;
using SkaterXL.Data;
using SkaterXL.Map;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ReplayEditor
{
    /// <summary>
    /// Base keyframe holding pose, time and field of view. Its Update only stamps the new time, and
    /// ApplyTo and AddKeyframes do nothing, so subclasses supply the real behaviour.
    /// </summary>
    [Serializable]
    public class KeyFrame
    {
        public Vector3 position;
        public Quaternion rotation;
        public float time;
        public float fov;

        public virtual void Update(Transform cameraTransform, float t)
        {
            this.time = t;
        }

        public virtual void ApplyTo(CinemachineVirtualCamera camera)
        {
        }

        /// <summary>
        /// Static methods are not virtual, so subclasses hide this with new and a caller picks the
        /// variant by naming the class. This base version returns null.
        /// </summary>
        public static CameraCurveResult Evaluate(float time, CameraCurve cameraCurve) => null;
        public virtual void AddKeyframes(CameraCurve cameraCurve)
        {
        }
    }

    public abstract class KeyFrameWithYOffset : KeyFrame
    {
        /// <summary>
        /// Height along Vector3.up added to the orbit center to form the point a tripod keyframe
        /// looks at.
        /// </summary>
        public float focusOffsetY;
    }

    [Serializable]
    public class FreeCameraKeyFrame : KeyFrame
    {
        public FreeCameraKeyFrame(Transform cameraTransform, float fov, float time)
        {
            this.position = cameraTransform.position;
            this.rotation = cameraTransform.rotation;
            this.time = time;
            this.fov = fov;
        }

        public FreeCameraKeyFrame(Vector3 pos, Quaternion rot, float fov, float time)
        {
            this.position = pos;
            this.rotation = rot;
            this.time = time;
            this.fov = fov;
        }

        /// <summary>
        /// Derives a scalar from the direction to the orbit center and this keyframe's up vector.
        /// It returns the magnitude of a vertical projection, so the result is never negative.
        /// </summary>
        private float CalcFocusYOffset() 
        {
            var dir = (MonoBehaviourSingleton<ReplayEditorController>.Instance.cameraController.OrbitCenter.position - this.position);
            var rot = Quaternion.FromToRotation(Quaternion.LookRotation(dir, Vector3.up) * Vector3.up, rotation * Vector3.up);
            var projected1 = Vector3.ProjectOnPlane(this.position, rot * dir).normalized;
            var projected2 = position - MonoBehaviourSingleton<ReplayEditorController>.Instance.cameraController.OrbitCenter.position;
            var offset = Vector3.Project(projected1 * (dir.x / (projected1.x - projected2.normalized.x)), Vector3.up);

            return offset.magnitude;
        }

        public override void AddKeyframes(CameraCurve cameraCurve)
        {
            // Every curve gets a key at the same time, so all channels stay aligned when
            // evaluated.
            cameraCurve.positionCurve.InsertCurveKey(position, this.time);
            cameraCurve.orientationCurve.InsertCurveKey(rotation, this.time);
            cameraCurve.radiusCurve.InsertCurveKey((position - MonoBehaviourSingleton<ReplayEditorController>.Instance.cameraController.OrbitCenter.position).magnitude, time);
            cameraCurve.focusYOffsetCurve.InsertCurveKey(CalcFocusYOffset(), this.time);
            cameraCurve.fovCurve.InsertCurveKey(fov, this.time);
            // The mode weight curves form a one-hot set: free is 1 here while orbit and tripod are
            // 0.
            cameraCurve.freeCamCurve.InsertCurveKey(1, time);
            cameraCurve.orbitCamCurve.InsertCurveKey(0, time);
            cameraCurve.tripodCamCurve.InsertCurveKey(0, time);
            // Runs after all inserts, so the control points reflect the new keys on every curve.
            cameraCurve.CalculateCurveControlPoints();
        }

        public override void ApplyTo(CinemachineVirtualCamera camera)
        {
            camera.transform.position = this.position;
            camera.transform.rotation = this.rotation;
            camera.m_Lens.FieldOfView = this.fov;
        }

        /// <summary>
        /// Reads position, rotation and fov straight from their interpolated curves. The radius,
        /// offset and mode curves are not used here.
        /// </summary>
        public static new CameraCurveResult Evaluate(float time, CameraCurve cameraCurve)
        {
            var position = cameraCurve.positionCurve.Evaluate(time);
            var rotation = cameraCurve.orientationCurve.Evaluate(time);
            var fov = cameraCurve.fovCurve.Evaluate(time);

            return new CameraCurveResult() { position = position, rotation = rotation, fov = fov };
        }
    }

    [Serializable]
    public class TripodCameraKeyFrame : KeyFrameWithYOffset
    {
        public TripodCameraKeyFrame(Transform cameraTransform, float yOffset, float fov, float t)
        {
            this.position = cameraTransform.position;
            this.focusOffsetY = yOffset;
            // Rotation is not taken from the transform; the camera is aimed at the orbit center
            // plus focusOffsetY, with world up kept level.
            this.rotation = Quaternion.LookRotation(MonoBehaviourSingleton<ReplayEditorController>.Instance.cameraController.OrbitCenter.position + this.focusOffsetY * Vector3.up - this.position, Vector3.up);
            this.time = t;
            this.fov = fov;
        }

        /// <summary>
        /// Keeps the given rotation as is, which is how deserialized keyframes restore their stored
        /// pose.
        /// </summary>
        public TripodCameraKeyFrame(Vector3 pos, Quaternion rot, float yOffset, float fov, float t)
        {
            this.position = pos;
            this.rotation = rot;
            this.time = t;
            this.fov = fov;
            this.focusOffsetY = yOffset;
        }

        public override void AddKeyframes(CameraCurve cameraCurve)
        {
            cameraCurve.positionCurve.InsertCurveKey(this.position, this.time);
            cameraCurve.orientationCurve.InsertCurveKey(rotation, this.time);
            cameraCurve.radiusCurve.InsertCurveKey((position - MonoBehaviourSingleton<ReplayEditorController>.Instance.cameraController.OrbitCenter.position).magnitude, time);
            cameraCurve.focusYOffsetCurve.InsertCurveKey(focusOffsetY, this.time);
            cameraCurve.fovCurve.InsertCurveKey(fov, this.time);
            cameraCurve.freeCamCurve.InsertCurveKey(0, time);
            cameraCurve.orbitCamCurve.InsertCurveKey(0, time);
            cameraCurve.tripodCamCurve.InsertCurveKey(1, time);
            cameraCurve.CalculateCurveControlPoints();
        }

        public override void ApplyTo(CinemachineVirtualCamera camera)
        {
            camera.transform.position = this.position;
            // Recomputes the aim instead of using the stored rotation, so the camera follows the
            // orbit center if it has moved since the keyframe was made.
            camera.transform.rotation = Quaternion.LookRotation(MonoBehaviourSingleton<ReplayEditorController>.Instance.cameraController.OrbitCenter.position + focusOffsetY * Vector3.up - this.position, Vector3.up);
            camera.m_Lens.FieldOfView = this.fov;
        }

        public override void Update(Transform cameraTransform, float t)
        {
            // Refreshes the stored rotation against the current orbit center before the base class
            // stamps the time. The transform's pose is not copied.
            rotation = Quaternion.LookRotation(MonoBehaviourSingleton<ReplayEditorController>.Instance.cameraController.OrbitCenter.position + focusOffsetY * Vector3.up - this.position, Vector3.up);
            base.Update(cameraTransform, t);
        }

        public static new CameraCurveResult Evaluate(float time, CameraCurve cameraCurve)
        {
            var position = cameraCurve.positionCurve.Evaluate(time);
            // Rotation is rebuilt from the interpolated position and offset rather than from
            // orientationCurve. For example, with the center at (0,0,0), an offset of 1 and
            // position (0,1,-5), the aim vector is (0,0,5), a level look along +Z.
            var rotation = Quaternion.LookRotation(MonoBehaviourSingleton<ReplayEditorController>.Instance.cameraController.OrbitCenter.position + cameraCurve.focusYOffsetCurve.Evaluate(time) * Vector3.up - position, Vector3.up);
            var fov = cameraCurve.fovCurve.Evaluate(time);

            return new CameraCurveResult() { position = position, rotation = rotation, fov = fov };
        }
    }

    public static class ReplayCameraDataExtension
    {
        public static ReplayCameraData CreateFrom(IEnumerable<KeyFrame> keyFrames)
        {
            return new ReplayCameraData()
            {
                cameraKeyFrames = keyFrames.Select(k => ToSerializatbleKeyframe(k)).ToArray()
            };
        }

        public static SerializableKeyFrame ToSerializatbleKeyframe(this KeyFrame k)
        {
            // A keyframe of none of the three types yields null, which CreateFrom then stores as a
            // null entry in the array.
            if (k is TripodCameraKeyFrame tripodKf) return SerializableKeyFrame.Tripod(tripodKf.position, tripodKf.rotation, tripodKf.focusOffsetY, tripodKf.fov, tripodKf.time);
            if (k is OrbitCameraKeyFrame orbitKf) return SerializableKeyFrame.Orbit(orbitKf.position, orbitKf.rotation, orbitKf.radialPos, orbitKf.focusOffsetY, orbitKf.fov, orbitKf.time);
            if (k is FreeCameraKeyFrame freeKf) return SerializableKeyFrame.Free(freeKf.position, freeKf.rotation, freeKf.fov, freeKf.time);

            return null;
        }

        public static KeyFrame GetKeyFrame(this SerializableKeyFrame kf)
        {
            switch (kf.cameraMode)
            {
                case CameraMode.Free:
                    return new FreeCameraKeyFrame(kf.position.Value, kf.rotation.Value, kf.fov, kf.time);
                case CameraMode.Orbit:
                    // The orbit constructor takes radialPos first, unlike the argument order used
                    // by SerializableKeyFrame.Orbit.
                    return new OrbitCameraKeyFrame(kf.radialPos, kf.position.Value, kf.rotation.Value, kf.yOffset, kf.fov, kf.time);
                case CameraMode.Tripod:
                    return new TripodCameraKeyFrame(kf.position.Value, kf.rotation.Value, kf.yOffset, kf.fov, kf.time);
                default:
                    // Modes other than Free, Orbit and Tripod abort loading with an exception.
                    throw new Exception($"Unknown cameraMode: {kf.cameraMode}");
            }
        }
    }
}

/*
 * Holds a camera path as eight Unity AnimationCurves, one for each position axis, quaternion
 * component and field of view, all keyed at the same times. Every insert first matches the new
 * rotation's sign to the curve's current value at that time, then writes one key into each curve.
 * Evaluate samples each channel separately and renormalizes the rotation, so a pose can be read at
 * any time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SmoothKeyframeCurves
{
    using ReplayEditor;

    public class CameraAnimationCurve
    {
        private AnimationCurve _posX;
        private AnimationCurve _posY;
        private AnimationCurve _posZ;
        private AnimationCurve _rotX;
        private AnimationCurve _rotY;
        private AnimationCurve _rotZ;
        private AnimationCurve _rotW;
        private AnimationCurve _fov;

        /// <summary>
        /// Each tuple is (position, rotation, fov, time); frames are inserted in enumeration order,
        /// so each rotation's sign is matched against the curve built from the frames before it.
        /// </summary>
        public CameraAnimationCurve(IEnumerable<Tuple<Vector3, Quaternion, float, float>> frames)
        {
            _posX = new AnimationCurve();
            _posY = new AnimationCurve();
            _posZ = new AnimationCurve();
            _rotX = new AnimationCurve();
            _rotY = new AnimationCurve();
            _rotZ = new AnimationCurve();
            _rotW = new AnimationCurve();
            _fov = new AnimationCurve();

            foreach (Tuple<Vector3, Quaternion, float, float> frame in frames)
            {
                Vector3 pos = frame.Item1;
                Quaternion rot = frame.Item2;
                float fov = frame.Item3;
                float t = frame.Item4;
                InsertKey(pos, rot, fov, t);
            }
        }

        public void InsertKey(Camera cam, float t)
        {
            // Continuous samples the curve before any new key is added, so the comparison is
            // against the path as it stood.
            Quaternion rot = Continuous(cam.transform.rotation, t);
            _posX.AddKey(t, cam.transform.position.x);
            _posY.AddKey(t, cam.transform.position.y);
            _posZ.AddKey(t, cam.transform.position.z);
            _rotX.AddKey(t, rot.x);
            _rotY.AddKey(t, rot.y);
            _rotZ.AddKey(t, rot.z);
            _rotW.AddKey(t, rot.w);
            _fov.AddKey(t, cam.fieldOfView);
        }
        public void InsertKey(Vector3 pos, Quaternion rot, float fov, float t)
        {
            // Flipping the sign leaves the rotation unchanged but keeps the four component curves
            // near one another.
            rot = Continuous(rot, t);
            _posX.AddKey(t, pos.x);
            _posY.AddKey(t, pos.y);
            _posZ.AddKey(t, pos.z);
            _rotX.AddKey(t, rot.x);
            _rotY.AddKey(t, rot.y);
            _rotZ.AddKey(t, rot.z);
            _rotW.AddKey(t, rot.w);
            _fov.AddKey(t, fov);
        }

        /// <summary>
        /// q and -q are the same rotation: the key takes the sign nearer the curve at t, so that
        /// neighbouring keys never interpolate through a near-zero quaternion.
        /// </summary>
        private Quaternion Continuous(Quaternion rot, float t)
        {
            return Quaternion.Dot(rot, Evaluate(t).rotation) < 0f ? new Quaternion(-rot.x, -rot.y, -rot.z, -rot.w) : rot;
        }

        /// <summary>
        /// An index names the same key in every curve because all eight get keys at identical
        /// times; AddKey refuses a time that is already keyed, so a duplicate time is dropped by
        /// all curves alike.
        /// </summary>
        public void RemoveKey(int index)
        {
            _posX.RemoveKey(index);
            _posY.RemoveKey(index);
            _posZ.RemoveKey(index);
            _rotX.RemoveKey(index);
            _rotY.RemoveKey(index);
            _rotZ.RemoveKey(index);
            _rotW.RemoveKey(index);
            _fov.RemoveKey(index);
        }

        /// <summary>
        /// Each channel is sampled on its own at t, and the four rotation components are then
        /// rebuilt into one unit quaternion.
        /// </summary>
        public CameraCurveResult Evaluate(float t)
        {
            return new CameraCurveResult()
            {
                position = new Vector3(_posX.Evaluate(t), _posY.Evaluate(t), _posZ.Evaluate(t)),
                rotation = new Quaternion(_rotX.Evaluate(t), _rotY.Evaluate(t), _rotZ.Evaluate(t), _rotW.Evaluate(t)).normalized,
                fov = _fov.Evaluate(t),
            };
        }
    }
}

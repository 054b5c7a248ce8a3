/*
 * A flat, serializable form of a camera keyframe in any mode; ReplayCameraData holds an array of
 * them. The Free, Orbit and Tripod factories fill only the fields their mode uses, and the rest
 * keep their defaults, such as zero radialPos and yOffset for free keys. Position and rotation are
 * nullable, but every factory sets both.
 */
using System;
using UnityEngine;

namespace ReplayEditor
{
    [Serializable]
    public class SerializableKeyFrame
    {
        public CameraMode cameraMode;
        public Vector3? position;
        public Quaternion? rotation;
        public Vector3 radialPos;
        public float yOffset;
        public float fov;
        public float time;

        public static SerializableKeyFrame Free(Vector3 position, Quaternion rotation, float fov, float time)
        {
            return new SerializableKeyFrame() { cameraMode = CameraMode.Free, position = position, rotation = rotation, fov = fov, time = time };
        }

        public static SerializableKeyFrame Orbit(Vector3 position, Quaternion rotation, Vector3 radialPos, float yOffset, float fov, float time)
        {
            return new SerializableKeyFrame() { cameraMode = CameraMode.Orbit, position = position, rotation = rotation, radialPos = radialPos, yOffset = yOffset, fov = fov, time = time };
        }

        public static SerializableKeyFrame Tripod(Vector3 position, Quaternion rotation, float yOffset, float fov, float time)
        {
            return new SerializableKeyFrame() { cameraMode = CameraMode.Tripod, position = position, rotation = rotation, yOffset = yOffset, fov = fov, time = time };
        }
    }

    [Serializable]
    public class ReplayCameraData
    {
        public SerializableKeyFrame[] cameraKeyFrames;
    }
}

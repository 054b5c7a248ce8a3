/*
 * The replay camera modes that a keyframe can be recorded in.
 */
namespace ReplayEditor
{
    public enum CameraMode
    {
        Free,
        Orbit,
        Tripod,
        CMOrbit,
        CMTripod
    }
}

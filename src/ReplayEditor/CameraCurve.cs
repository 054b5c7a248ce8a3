/*
 * Bundles the eight keyframe curves of a replay camera path: position, orientation, orbit radius,
 * focus height offset, field of view, and free, orbit and tripod weights.
 * CalculateCurveControlPoints recomputes every curve's control points. OrbitCameraKeyFrame calls
 * it after inserting its keys.
 */
using SmoothKeyframeCurves;

namespace ReplayEditor
{
    public class CameraCurve
    {
        public Vector3Curve positionCurve = new Vector3Curve();
        public QuaternionCurve orientationCurve = new QuaternionCurve();
        public FloatCurve radiusCurve = new FloatCurve();
        public FloatCurve focusYOffsetCurve = new FloatCurve();
        public FloatCurve fovCurve = new FloatCurve();
        public FloatCurve freeCamCurve = new FloatCurve();
        public FloatCurve orbitCamCurve = new FloatCurve();
        public FloatCurve tripodCamCurve = new FloatCurve();

        public void CalculateCurveControlPoints()
        {
            positionCurve.CalculateCurveControlPoints();
            orientationCurve.CalculateCurveControlPoints();
            radiusCurve.CalculateCurveControlPoints();
            focusYOffsetCurve.CalculateCurveControlPoints();
            fovCurve.CalculateCurveControlPoints();
            freeCamCurve.CalculateCurveControlPoints();
            orbitCamCurve.CalculateCurveControlPoints();
            tripodCamCurve.CalculateCurveControlPoints();
        }
    }
}

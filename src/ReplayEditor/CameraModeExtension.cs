/*
 * Maps each CameraMode value to a display label through an extension method, so callers can write
 * mode.Text().
 */
namespace ReplayEditor
{
    public static class CameraModeExtension
    {
        public static string Text(this CameraMode mode) {
            switch (mode) {
                
                case CameraMode.Free:
                    return "Free";
                case CameraMode.Tripod:
                    return "Tripod";
                case CameraMode.Orbit:
                    return "Orbit";
                case CameraMode.CMOrbit:
                    return "CM-Orbit";
                case CameraMode.CMTripod:
                    return "CM-Tripod";
                // Any value outside the five handled cases, such as a cast integer, gets this
                // fallback label instead of throwing.
                default:
                    return "unknown Mode";
            }
        }
    }
}

/*
 * A singleton that exposes the replay editor's playback and camera controllers.
 */
namespace ReplayEditor
{
    public class ReplayEditorController : MonoBehaviourSingleton<ReplayEditorController>
    {
        public ReplayPlaybackController playbackController;
        public ReplayCameraController cameraController;
    }
}

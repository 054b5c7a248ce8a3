/*
 * Static, writable drag thresholds; a change affects all readers at once.
 */
namespace GUILayoutLib
{
    public static class GUIHelperSettings
    {
        public static float DragMoveThreshold = 3f;
        public static float DragTimeThreshold = 0.2f;
    }
}

/*
 * Holds the start and end times of the current replay clip.
 */
using UnityEngine;

namespace ReplayEditor
{
    public class ReplayPlaybackController : MonoBehaviour
    {
        public float ClipStartTime { get; set; }
        public float ClipEndTime { get; set; }
    }
}

/*
 * Keeps one slider per keyframe, set to the keyframe's time within the clip range from the
 * playback controller. Existing sliders are reused by index, new ones are instantiated from the
 * prefab as children, and surplus ones are destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ReplayEditor
{
    public class KeyframeUIController : MonoBehaviour
    {
        public Slider prefab;
        public List<Slider> keyframeSliders;

        /// <summary>
        /// For example, with 5 sliders and 3 keyframes, the first three are reused and the last two
        /// are destroyed from the end.
        /// </summary>
        public void UpdateKeyframes(IEnumerable<KeyFrame> keyframes)
        {
            int i = 0;
            foreach (var kf in keyframes)
            {
                if (i < keyframeSliders.Count)
                {
                    var slider = keyframeSliders[i];
                    // The range is set before the value so the time is clamped against the current
                    // clip bounds rather than stale ones.
                    slider.minValue = MonoBehaviourSingleton<ReplayEditorController>.Instance.playbackController.ClipStartTime;
                    slider.maxValue = MonoBehaviourSingleton<ReplayEditorController>.Instance.playbackController.ClipEndTime;
                    slider.value = kf.time;
                }
                else
                {
                    var slider = Instantiate(prefab.gameObject, this.transform).GetComponent<Slider>();
                    slider.minValue = MonoBehaviourSingleton<ReplayEditorController>.Instance.playbackController.ClipStartTime;
                    slider.maxValue = MonoBehaviourSingleton<ReplayEditorController>.Instance.playbackController.ClipEndTime;
                    slider.value = kf.time;
                    keyframeSliders.Add(slider);
                }
                i++;
            }

            // Removes sliders from the end so the list indices stay valid while it shrinks.
            while (keyframeSliders.Count > i)
            {
                Destroy(keyframeSliders[keyframeSliders.Count - 1].gameObject);
                keyframeSliders.RemoveAt(keyframeSliders.Count - 1);
            }
        }

        /// <summary>
        /// Refreshes only the ranges, for use after the clip bounds change; keyframe times are not
        /// reread.
        /// </summary>
        public void UpdateMinMaxValues()
        {
            foreach (var slider in keyframeSliders)
            {
                slider.minValue = MonoBehaviourSingleton<ReplayEditorController>.Instance.playbackController.ClipStartTime;
                slider.maxValue = MonoBehaviourSingleton<ReplayEditorController>.Instance.playbackController.ClipEndTime;
            }
        }
    }
}

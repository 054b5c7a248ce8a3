/*
 * Timestamped audio events for replay playback. Each one carries a single change: a one-shot, a
 * clip's play state, or a volume, pitch or cutoff value. Each Copy makes a shallow member-wise
 * clone. The extension methods shift every timestamp, trim old events while keeping a few before
 * the cut, and drop events after a given time.
 */
using System;
using System.Collections.Generic;

namespace ReplayEditor
{
    [Serializable]
    public abstract class AudioEvent
    {
        public float time;
    }

    [Serializable]
    public class AudioOneShotEvent : AudioEvent
    {
        public string clipName;
        public float volumeScale;

        public AudioOneShotEvent Copy() => (AudioOneShotEvent)MemberwiseClone();
    }

    [Serializable]
    public class AudioClipEvent : AudioEvent
    {
        public string clipName;
        public bool isPlaying;

        public AudioClipEvent Copy() => (AudioClipEvent)MemberwiseClone();
    }

    [Serializable]
    public class AudioVolumeEvent : AudioEvent
    {
        public float volume;

        public AudioVolumeEvent Copy() => (AudioVolumeEvent)MemberwiseClone();
    }

    [Serializable]
    public class AudioPitchEvent : AudioEvent
    {
        public float pitch;

        public AudioPitchEvent Copy() => (AudioPitchEvent)MemberwiseClone();
    }

    [Serializable]
    public class AudioCutoffEvent : AudioEvent
    {
        public float cutoff;

        public AudioCutoffEvent Copy() => (AudioCutoffEvent)MemberwiseClone();
    }

    // The lists are kept in time order.
    public static class AudioEventListExtensions
    {
        public static void SubtractTime<T>(this List<T> events, float time) where T : AudioEvent
        {
            foreach (T e in events)
            {
                e.time -= time;
            }
        }

        // Removes the events before time but keeps the newest `except` of them.
        public static void RemoveEventsOlderThanExcept<T>(this List<T> events, float time, int except) where T : AudioEvent
        {
            // The first event at or after time marks the boundary; if there is none, every event
            // is older. For example, times 1, 2, 3, 5 with time 4 and except 1 give boundary 3 and
            // remove 2 events, keeping 3 and 5.
            int older = events.FindIndex(e => e.time >= time);
            if (older < 0)
            {
                older = events.Count;
            }
            // Max prevents a negative count when fewer than except events are older.
            events.RemoveRange(0, Math.Max(0, older - except));
        }

        public static void RemoveEventsNewerThan<T>(this List<T> events, float time) where T : AudioEvent
        {
            events.RemoveAll(e => e.time > time);
        }
    }
}

/*
 * Replays recorded audio events on the AudioSource of its GameObject as a replay timeline is
 * played or scrubbed. Event lists are loaded as copies, can be rebased and trimmed to a time
 * range, and are then driven by SetPlaybackTime. Each call walks the one-shot, clip, volume, pitch
 * and cutoff lists forward from per-list cursor indices, and a backward seek or large forward jump
 * rebuilds those cursors by scanning from the start. Volume is forced to zero while muted, pitch
 * is scaled by playback speed, and events let listeners mirror each change onto other sources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SkaterXL.Data;
using UnityEngine;
using UnityEngine.Serialization;

namespace ReplayEditor
{
    /// <summary>
    /// RequireComponent makes Unity add an AudioSource, so the audioSource getter always finds one;
    /// the low-pass filter is not required and may be null.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class ReplayAudioEventPlayer : MonoBehaviour
    {
        /// <summary>
        /// Each is raised after the matching change is applied; OnPlayOneShot carries the clip and
        /// the volume actually used, OnCutOffChanged the cutoff frequency.
        /// </summary>
        public event Action<AudioSource, AudioClip, float> OnPlayOneShot;
        public event Action<AudioSource>                   OnClipChanged;
        public event Action<AudioSource>                   OnPitchChanged;
        public event Action<AudioSource>                   OnVolumeChanged;
        public event Action<AudioSource, float>            OnCutOffChanged;

        /// <summary>
        /// Looks the component up once and caches it; Unity's overloaded null check also makes it
        /// look again after the cached component is destroyed.
        /// </summary>
        protected AudioSource audioSource {
          get {
            if (m_AudioSource == null) {
              m_AudioSource = GetComponent<AudioSource>();
            }
            return m_AudioSource;
          }
        }

        protected AudioLowPassFilter audioLowPassFilter {
          get {
            if (m_AudioLowPassFilter == null) {
              m_AudioLowPassFilter = GetComponent<AudioLowPassFilter>();
            }
            return m_AudioLowPassFilter;
          }
        }

        /// <summary>
        /// Muting sets the volume to zero at once. Unmuting reapplies the volume event at the
        /// volume cursor, clamped into range, so a cursor of -1 uses the first event; with no
        /// volume events the volume stays at zero until something else sets it.
        /// </summary>
        public bool Muted {
          get => _muted;
          set {
            _muted = value;
            if (_muted) {
              audioSource.volume = 0.0f;
            }
            else {
              if (volumeEvents != null && volumeEvents.Count > 0) {
                DoVolumeEventAt(Mathf.Clamp(lastVolumeEventIndex, 0, volumeEvents.Count - 1));
              }
            }
          }
        }

        private AudioSource                 m_AudioSource;
        private AudioLowPassFilter          m_AudioLowPassFilter;
        /// <summary>
        /// Pitch from the latest pitch event before speed scaling; SetPlaybackTime multiplies it by
        /// the time scale.
        /// </summary>
        private float                       currentOriginalPitch = 1.0f;
        private bool                        _muted;
        /// <summary>
        /// For one-shots the cursor is the last event already played; for the four state lists it
        /// is the index the next forward scan starts after, and -1 means scan from the start.
        /// </summary>
        private int                         lastOneShotEventIndex;
        private int                         lastClipEventIndex;
        private int                         lastVolumeEventIndex;
        private int                         lastPitchEventIndex;
        private int                         lastCutoffEventIndex;
        /// <summary>
        /// Time passed to the previous SetPlaybackTime call, used to detect seeks.
        /// </summary>
        private float                       lastEvaluationTime;

        public List<AudioOneShotEvent> oneShotEvents { get; private set; }
        public List<AudioClipEvent>    clipEvents    { get; private set; }
        public List<AudioVolumeEvent>  volumeEvents  { get; private set; }
        public List<AudioPitchEvent>   pitchEvents   { get; private set; }
        public List<AudioCutoffEvent>  cutoffEvents  { get; private set; }

        /// <summary>
        /// Builds a new list from each event's Copy(), replacing any earlier list; the cursors are
        /// not reset here.
        /// </summary>
        public void LoadOneShotEvents(IEnumerable<AudioOneShotEvent> ose) {
            oneShotEvents = ose.Select(e => e.Copy()).ToList();
        }

        public void LoadClipEvents(IEnumerable<AudioClipEvent> ce) {
            clipEvents = ce.Select(e => e.Copy()).ToList();
        }
        public void LoadPitchEvents(IEnumerable<AudioPitchEvent> ve) {
            pitchEvents = ve.Select(e => e.Copy()).ToList();
        }
        
        public void LoadVolumeEvents(IEnumerable<AudioVolumeEvent> ve) {
            volumeEvents = ve.Select(e => e.Copy()).ToList();
        }

        public void LoadCutoffEvents(IEnumerable<AudioCutoffEvent> ce) {
            cutoffEvents = ce.Select(e => e.Copy()).ToList();
        }

        /// <summary>
        /// Rebases every loaded list so that startTime becomes zero, then trims events that now lie
        /// before zero. The one-shot list passes 0 and the four state lists pass 1 as the trimming
        /// call's second argument.
        /// </summary>
        public void SubstractStartTime(float startTime) {
            if (oneShotEvents != null) {
                oneShotEvents.SubtractTime(startTime);
                oneShotEvents.RemoveEventsOlderThanExcept(0.0f, 0);
            }

            if (clipEvents != null) {
                clipEvents.SubtractTime(startTime);
                clipEvents.RemoveEventsOlderThanExcept(0.0f, 1);
            }

            if (volumeEvents != null) {
                volumeEvents.SubtractTime(startTime);
                volumeEvents.RemoveEventsOlderThanExcept(0.0f, 1);
            }

            if (pitchEvents != null) {
                pitchEvents.SubtractTime(startTime);
                pitchEvents.RemoveEventsOlderThanExcept(0.0f, 1);
            }

            if (cutoffEvents != null) {
                cutoffEvents.SubtractTime(startTime);
                cutoffEvents.RemoveEventsOlderThanExcept(0.0f, 1);
            }
        }

        /// <summary>
        /// Drops events after endTime from every loaded list; null lists are skipped.
        /// </summary>
        public void RemoveEventsNewerThan(float endTime) {
            if (oneShotEvents != null) {
                oneShotEvents.RemoveEventsNewerThan(endTime);
            }

            if (clipEvents != null) {
                clipEvents.RemoveEventsNewerThan(endTime);
            }

            if (volumeEvents != null) {
                volumeEvents.RemoveEventsNewerThan(endTime);
            }

            if (pitchEvents != null) {
                pitchEvents.RemoveEventsNewerThan(endTime);
            }
            
            if (cutoffEvents != null) {
                cutoffEvents.RemoveEventsNewerThan(endTime);
            }
        }

        /// <summary>
        /// Afterwards every Set and Do method that reads a list returns early, and unmuting no
        /// longer restores a volume.
        /// </summary>
        internal void UnloadEvents() {
            oneShotEvents = null;
            clipEvents    = null;
            volumeEvents  = null;
            pitchEvents   = null;
            cutoffEvents  = null;
        }

        /// <summary>
        /// Seek test example: with lastEvaluationTime 10, timeScale 1 and unscaledDeltaTime 0.016,
        /// any time below 10 or above 10.216 rebuilds the cursors; smaller forward steps continue
        /// from the current ones.
        /// </summary>
        public void SetPlaybackTime(float time, float timeScale) {
       
            if (time < lastEvaluationTime || time > lastEvaluationTime + timeScale * Time.unscaledDeltaTime + 0.2f ) {
                RecalculateLastEventIndices(time);
            }
            
            // One-shots and clip starts run only while playing forward; at zero or negative speed
            // only volume, pitch and cutoff follow the timeline.
            if (timeScale > 0) {
                DoOneShotEvents(time);
                SetClipFor(time);
            }
            
            SetVolumeFor(time);
            SetPitchFor(time);
            SetCutoffFor(time);
            
            // Negative speeds give pitch zero; timeScale 0.5 with event pitch 1.2 gives 0.6, so
            // audio slows with the replay.
            audioSource.pitch = Mathf.Max(0, timeScale) * currentOriginalPitch;

            OnPitchChanged?.Invoke(audioSource);
            
            lastEvaluationTime = time;
        }

        /// <summary>
        /// Linear scan of each list for events strictly before time. For one-shots the cursor lands
        /// on the last such event, so events at or after time can still fire. For the state lists
        /// it lands one before that event, so the next Set call starts at it and reapplies the
        /// state active at time. Example: volume events at 0, 2 and 5 with time 3 give cursor 0, so
        /// the next scan starts at index 1, the event at 2.
        /// </summary>
        public void RecalculateLastEventIndices(float time) {

            if (oneShotEvents != null) {
                lastOneShotEventIndex = -1;
                for (int i = 0; i < oneShotEvents.Count; i++) {
                    if (oneShotEvents[i].time >= time) {
                        break;
                    }
                    
                    lastOneShotEventIndex = i;
                }
            }
            
            if (clipEvents != null) {
                lastClipEventIndex = -1;
                for (int i = 0; i < clipEvents.Count; i++) {
                    if (clipEvents[i].time >= time) {
                        break;
                    }
                    lastClipEventIndex = i-1;
                }

                // A cursor of -1 means at most one clip event lies before time; the source is
                // stopped and the next SetClipFor decides whether to start it again.
                if (lastClipEventIndex == -1) {
                    audioSource.Stop();
                }
            }
            
            if (volumeEvents != null) {
                lastVolumeEventIndex = -1;
                for (int i = 0; i < volumeEvents.Count; i++) {
                    if (volumeEvents[i].time >= time) {
                        break;
                    }
                    lastVolumeEventIndex = i-1;
                }
            }
            
            if (pitchEvents != null) {
                lastPitchEventIndex = -1;
                for (int i = 0; i < pitchEvents.Count; i++) {
                    if (pitchEvents[i].time >= time) {
                        break;
                    }
                    lastPitchEventIndex = i-1;
                }
            }
            
            if (cutoffEvents != null) {
                lastCutoffEventIndex = -1;
                for (int i = 0; i < cutoffEvents.Count; i++) {
                    if (cutoffEvents[i].time >= time) {
                        break;
                    }
                    lastCutoffEventIndex = i-1;
                }
            }
        }

        /// <summary>
        /// Plays each one-shot after the cursor whose time falls between half a second before time
        /// and a millisecond after it, stopping at the first later event. Older events are passed
        /// over silently: at time 4.0 an event at 3.6 plays and one at 3.4 is skipped.
        /// </summary>
        void DoOneShotEvents(float time) {
            if (oneShotEvents == null) {
                return;
            }
            for (int i = lastOneShotEventIndex+1; i < oneShotEvents.Count; i++) {
                if (oneShotEvents[i].time < time - .5f) {
                    continue;
                }
                if (oneShotEvents[i].time < time + 0.001f) {
                    DoOneShotEventAt(i);
                }
                else {
                    break;
                }
            }
        }


        /// <summary>
        /// Among events after the cursor, skips any whose successor is also due, so only the last
        /// clip event at or before time is applied; if none is due nothing changes.
        /// </summary>
        void SetClipFor(float time) {
            if (clipEvents == null) {
                return;
            }

            for (int i = lastClipEventIndex + 1 ; i < clipEvents.Count; i++) {
                if (i+1 < clipEvents.Count && clipEvents[i + 1].time <= time) {
                    continue;
                }
                if (clipEvents[i].time <= time) {
                    DoClipEventAt(i, time);
                    break;
                }
            }
        }


        /// <summary>
        /// Same search as SetClipFor, except the chosen event must lie strictly before time; once
        /// applied the cursor moves onto it, so later calls act only when a newer event becomes
        /// due.
        /// </summary>
        private void SetVolumeFor(float time) {
            if (volumeEvents == null) {
                return;
            }

            for (int i = lastVolumeEventIndex + 1; i < volumeEvents.Count; i++) {
                if (i+1 < volumeEvents.Count && volumeEvents[i + 1].time <= time) {
                    continue;
                }
                if (volumeEvents[i].time < time) {
                    DoVolumeEventAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Same search as SetVolumeFor, over the pitch list.
        /// </summary>
        void SetPitchFor(float time) {
            if (pitchEvents == null) {
                return;
            }

            for (int i = lastPitchEventIndex + 1; i < pitchEvents.Count; i++) {
                if (i+1 < pitchEvents.Count && pitchEvents[i + 1].time <= time) {
                    continue;
                }
                if (pitchEvents[i].time < time) {
                    DoPitchEventAt(i);
                    break;
                }
            }
        }
        
        /// <summary>
        /// Same search as SetVolumeFor, over the cutoff list.
        /// </summary>
        void SetCutoffFor(float time) {
            if (cutoffEvents == null) {
                return;
            }

            for (int i = lastCutoffEventIndex + 1; i < cutoffEvents.Count; i++) {
                if (i+1 < cutoffEvents.Count && cutoffEvents[i + 1].time <= time) {
                    continue;
                }
                if (cutoffEvents[i].time < time) {
                    DoCutoffEventAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// The cursor advances before the active check, so a one-shot due while the source is
        /// inactive is used up without sound.
        /// </summary>
        void DoOneShotEventAt(int index) {
            lastOneShotEventIndex = index;
            if (!audioSource.isActiveAndEnabled) {
                return;
            }
            var e = oneShotEvents[index];
            DoOneShotEvent(e);
        }
        
        /// <summary>
        /// Resolves the clip by name through the SoundManager singleton; an unknown name plays
        /// nothing and raises no event. While muted the clip still plays, at volume zero.
        /// </summary>
        public void DoOneShotEvent(AudioOneShotEvent e) {
            var clip = MonoBehaviourSingleton<SoundManager>.Instance.GetClipForName(e.clipName);
            if (clip == null) {
                return;
            }
            var volume = Muted ? 0 : e.volumeScale;
            audioSource.PlayOneShot(clip, volume);
            OnPlayOneShot?.Invoke(audioSource, clip, volume);
        }

        void DoVolumeEventAt(int index) {
            lastVolumeEventIndex = index;
            var e = volumeEvents[index];
            DoVolumeEvent(e);
        }

        /// <summary>
        /// Muting overrides the stored volume; listeners are notified either way.
        /// </summary>
        public void DoVolumeEvent(AudioVolumeEvent e) {
            audioSource.volume = Muted ? 0 : e.volume;
            OnVolumeChanged?.Invoke(audioSource);
        }
        
        void DoPitchEventAt(int index) {
            lastPitchEventIndex = index;
            var e = pitchEvents[index];
            DoPitchEvent(e);
        }

        /// <summary>
        /// Only stores the pitch; the source pitch changes on the next SetPlaybackTime.
        /// </summary>
        public void DoPitchEvent(AudioPitchEvent e) {
            currentOriginalPitch = e.pitch;
        }
        
        void DoCutoffEventAt(int index) {
            lastCutoffEventIndex = index;
            var e = cutoffEvents[index];
            DoCutoffEvent(e);
        }
        
        /// <summary>
        /// Without a low-pass filter on the object, only listeners receive the cutoff.
        /// </summary>
        public void DoCutoffEvent(AudioCutoffEvent e) {
            if (audioLowPassFilter != null) {
                audioLowPassFilter.cutoffFrequency = e.cutoff;
            }
            OnCutOffChanged?.Invoke(audioSource, e.cutoff);
            
        }


        /// <summary>
        /// Unlike one-shots, the cursor is left unchanged when the source is inactive, so the same
        /// clip event is found again on later calls.
        /// </summary>
        void DoClipEventAt(int index, float time) {
            if (!audioSource.isActiveAndEnabled) {
                return;
            }
            lastClipEventIndex = index;
            var e = clipEvents[index];
            DoAudioClipEvent(time, e);
        }

        /// <summary>
        /// A missing clip, from a null name or no match, skips clip setup but still applies the
        /// play or stop state. For a non-looping source whose elapsed time exceeds the clip length
        /// the method returns with no play, stop or event: a 2-second clip from an event at 5 is
        /// ignored at time 8. The clip is reassigned only when it differs, and playback jumps to
        /// the elapsed time.
        /// </summary>
        public void DoAudioClipEvent(float time, AudioClipEvent e) {
            
            AudioClip clip = e.clipName == null ? null : MonoBehaviourSingleton<SoundManager>.Instance.GetClipForName(e.clipName);

                
            if (clip != null) {
                if (!audioSource.loop && time - e.time > clip.length) {
                    return;
                }
                if (audioSource.clip != clip) {
                    audioSource.clip = clip;
                }
                audioSource.time = Mathf.Repeat(time - e.time, clip.length); // in looping AudioSources also the time wraps, so we need to use modulo here
            }

            if (e.isPlaying) {
                audioSource.Play();
            }
            else {
                audioSource.Stop();
            }

            OnClipChanged?.Invoke(audioSource);
        }
    }
}

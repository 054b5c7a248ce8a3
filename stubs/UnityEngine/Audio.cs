// Stand-in for the Unity engine: AudioSource, AudioClip, AudioListener and AudioLowPassFilter (state is stored, nothing is played).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioVelocityUpdateMode
    {
        Auto = 0,
        Dynamic = 2
    }

    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; }

        public float length => frequency == 0 ? 0f : (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        private float m_Time;

        public readonly List<KeyValuePair<AudioClip, float>> playedOneShots = new List<KeyValuePair<AudioClip, float>>();

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }

        public float time
        {
            get { return m_Time; }
            set { m_Time = clip == null ? 0f : Mathf.Clamp(value, 0f, clip.length); }
        }

        /// <summary>
        /// The time never advances, so isPlaying stays true until Stop, whereas Unity stops a
        /// non-looping clip when it reaches its end.
        /// </summary>
        public void Play()
        {
            isPlaying = clip != null;
        }

        public void Stop()
        {
            isPlaying = false;
            m_Time = 0f;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            playedOneShots.Add(new KeyValuePair<AudioClip, float>(clip, volumeScale));
        }

        // The mixer: once a frame each enabled source hands a stereo buffer (silence, nothing is played) to the scripts on its object.
        internal static void MixFrame()
        {
            // This runs on the frame loop with a fresh, silent 2048-sample buffer, while Unity
            // calls OnAudioFilterRead on its audio thread with the mixer's own data.
            foreach (AudioSource source in FindObjectsOfType<AudioSource>())
            {
                foreach (MonoBehaviour mb in source.GetComponents<MonoBehaviour>())
                {
                    System.Reflection.MethodInfo m = PlayerLoop.FindMethod(mb.GetType(), "OnAudioFilterRead", 2);
                    if (m != null && source.isActiveAndEnabled && mb.isActiveAndEnabled) m.Invoke(mb, new object[] { new float[2048], 2 });
                }
            }
        }
    }

    public class AudioListener : Behaviour
    {
        public AudioVelocityUpdateMode velocityUpdateMode { get; set; }
    }

    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency { get; set; } = 5000f;
    }
}

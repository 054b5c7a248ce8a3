using UnityEngine;

namespace ReplayEditor
{
    class AudioSourceDataForwarder : MonoBehaviour
    {
        public delegate void AudioSourceDataReceiver(float[] data, int channels, int timeSamples);

        public AudioSourceDataReceiver receiver;

        int id;

        private void Awake()
        {
            id = GetComponent<AudioSource>().GetInstanceID();
        }

        /// <summary>
        /// Unity calls this on the audio thread, so the receiver runs off the main thread.
        /// </summary>
        private void OnAudioFilterRead(float[] data, int channels)
        {
            // The receiver is checked on every buffer, so it can be attached or cleared at any
            // time; it is read once, so clearing it between the check and the call is safe.
            var receiver = this.receiver;
            if (receiver != null)
            {
                receiver(data, channels, id);
            }
        }
    }
}

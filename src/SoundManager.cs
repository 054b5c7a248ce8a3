/*
 * Singleton list of clips searched by name: the first match wins, null entries are skipped, and no
 * match gives null.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviourSingleton<SoundManager>
{
    public List<AudioClip> clips = new List<AudioClip>();

    public AudioClip GetClipForName(string clipName)
    {
        return clips.Find(c => c != null && c.name == clipName);
    }
}

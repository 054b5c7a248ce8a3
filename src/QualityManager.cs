/*
 * Holds references to post-processing, a volume and three volume profiles, plus a quality level
 * defaulting to 5.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class QualityManager : MonoBehaviour
{
    public GameObject postProcessing;
    public Volume volume;
    public VolumeProfile highQuality;
    public VolumeProfile mediumQuality;
    public VolumeProfile lowQuality;
    public int qualitySettings = 5;
}

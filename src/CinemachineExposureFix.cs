/*
 * On a Cinemachine camera cut, switches each scene Volume's HDRP Exposure override to Fixed
 * adaptation for three frames, then restores each one's previous mode.
 */
using System.Collections;
using Cinemachine;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;

public class CinemachineExposureFix : MonoBehaviour
{
    private bool isFixingAutoExposure;
    
    public void OnCameraCut(CinemachineBrain brain) {
        if (!isFixingAutoExposure) {
            StartCoroutine(InstantAutoExposure());
        }
    }
    
    private IEnumerator InstantAutoExposure() {
        // The flag keeps a cut that arrives during those frames from starting a second coroutine,
        // which would record Fixed as the mode to restore.
        isFixingAutoExposure = true;
        Volume[] volumes = FindObjectsOfType<Volume>();
        AdaptationMode[] prevAdaptationModes = new AdaptationMode[volumes.Length];
        Exposure hdExp;
        for (int i = 0; i < volumes.Length; i++) {
            if (volumes[i].profile.TryGet(out hdExp)) {
                prevAdaptationModes[i] = hdExp.adaptationMode.value;
                hdExp.adaptationMode.value = AdaptationMode.Fixed;
            }
        }
        yield return null;
        yield return null;
        yield return null;
        for (int i = 0; i < volumes.Length; i++) {
            if (volumes[i].profile.TryGet(out hdExp)) {
                hdExp.adaptationMode.value = prevAdaptationModes[i];
            }
        }
        isFixingAutoExposure = false;
    }
}

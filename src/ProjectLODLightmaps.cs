/*
 * Copies the lightmap index and scale-offset from m_Renderer onto this object's renderer, so both
 * sample the same lightmap region; nothing happens if either renderer is missing.
 */
using UnityEngine;

public class ProjectLODLightmaps : MonoBehaviour
{
    public void SetupRenderer()
    {
        Renderer r = GetComponent<Renderer>();
        if (r && m_Renderer)
        {
            r.lightmapScaleOffset = m_Renderer.lightmapScaleOffset;
            r.lightmapIndex = m_Renderer.lightmapIndex;
        }
    }

    public Renderer m_Renderer;
}

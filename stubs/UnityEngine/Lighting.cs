// Stand-in for the Unity engine: LightmapSettings and LightProbes (baked probe data).
using UnityEngine.Rendering;

namespace UnityEngine
{
    public sealed class LightProbes : Object
    {
        private SphericalHarmonicsL2[] m_Baked = new SphericalHarmonicsL2[0];

        public SphericalHarmonicsL2[] bakedProbes
        {
            get { return (SphericalHarmonicsL2[])m_Baked.Clone(); }
            set
            {
                if (value == null || value.Length != m_Baked.Length && m_Baked.Length != 0)
                {
                    Debug.LogWarning("Baked probes count does not match the light probe count.");
                    return;
                }
                m_Baked = (SphericalHarmonicsL2[])value.Clone();
            }
        }
    }

    public static class LightmapSettings
    {
        private static LightProbes s_Probes;

        public static LightProbes lightProbes
        {
            get { return s_Probes ?? (s_Probes = new LightProbes()); }
            set { s_Probes = value; }
        }

        public static void ResetStandIn()
        {
            s_Probes = null;
        }
    }
}

// Stand-in for the Unity engine: UnityEngine.Rendering enums, probe data and render pipeline assets.
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
        ShadowsOnly = 3
    }

    public struct SphericalHarmonicsL2
    {
        [InlineArray(27)]
        private struct Coefficients
        {
            private float m_Element;
        }

        private Coefficients m_Values;

        public float this[int rgb, int coefficient]
        {
            get { return m_Values[Index(rgb, coefficient)]; }
            set { m_Values[Index(rgb, coefficient)] = value; }
        }

        private static int Index(int rgb, int coefficient)
        {
            int i = rgb * 9 + coefficient;
            if (i < 0 || i >= 27)
            {
                throw new IndexOutOfRangeException("Invalid index " + i + " (rgb " + rgb + ", coefficient " + coefficient + ")");
            }
            return i;
        }
    }

    /// <summary>
    /// Not abstract in this stub, so it can be instantiated directly; Unity's RenderPipelineAsset
    /// is abstract.
    /// </summary>
    public class RenderPipelineAsset : ScriptableObject
    {
    }
}

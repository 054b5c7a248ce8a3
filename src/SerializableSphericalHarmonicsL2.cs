/*
 * Stores a light probe's spherical harmonics as a flat array of 27 floats that Unity can
 * serialize. It copies to and from SphericalHarmonicsL2 through the indexer at [0, i].
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

[Serializable]
public struct SerializableSphericalHarmonicsL2
{
	[SerializeField]
	private float[] rawValues;

	public SphericalHarmonicsL2 value
	{
		get
		{
			SphericalHarmonicsL2 result = default(SphericalHarmonicsL2);
			for (int i = 0; i < 27; i++)
			{
				result[0, i] = rawValues[i];
			}
			return result;
		}
	}

	public SerializableSphericalHarmonicsL2(SphericalHarmonicsL2 source)
	{
		rawValues = new float[27];
		for (int i = 0; i < 27; i++)
		{
			rawValues[i] = source[0, i];
		}
	}
}

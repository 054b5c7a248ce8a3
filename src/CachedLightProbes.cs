/*
 * Snapshots the scene's baked light probes into a serializable array and can later write them
 * back. GetBakedLightProbes must run before RestoreBakedLightProbes has any data to apply.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

public class CachedLightProbes : MonoBehaviour
{
	public SerializableSphericalHarmonicsL2[] bakedLightProbes;

	public void RestoreBakedLightProbes()
	{
		if (bakedLightProbes.Length != 0)
		{
			LightmapSettings.lightProbes.bakedProbes = bakedLightProbes.Select((SerializableSphericalHarmonicsL2 b) => b.value).ToArray();
		}
	}

	public void GetBakedLightProbes()
	{
		bakedLightProbes = LightmapSettings.lightProbes.bakedProbes.Select((SphericalHarmonicsL2 s) => new SerializableSphericalHarmonicsL2(s)).ToArray();
	}
}

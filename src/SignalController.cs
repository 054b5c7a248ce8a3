/*
 * Drives a four-cube signal meter for the NetworkPlayerSyncer above this object. It polls
 * networkStats about once per unscaled second and recolors the cubes by averageLatency against two
 * thresholds. signalCubes needs at least four entries.
 */
using UnityEngine;

public class SignalController : MonoBehaviour
{
    public Material redMaterial;
    public Material orangeMaterial;
    public Material greenMaterial;
    public Material greyMaterial;
    public MeshRenderer[] signalCubes;

    public int orangeLatencyValue;
    public int redLatencyValue;

    private NetworkPlayerSyncer localTransformSyncer;
    float lastPollTime;
    private void Awake()
    {
        localTransformSyncer = GetComponentInParent<NetworkPlayerSyncer>();
    }

    private void Update()
    {
        // Unscaled time keeps the poll rate independent of time scale.
        if (Time.unscaledTime - lastPollTime < 1f)
            return;
        
        lastPollTime = Time.unscaledTime;
        pollNetStats();
    }

    void pollNetStats()
    {
        NetworkStats stats = localTransformSyncer.networkStats;

        // Both comparisons are strict, and red is checked only above orange. Example: orange 100
        // and red 200 give low for 100, medium for 150 and high for 250.
        if (stats.averageLatency > orangeLatencyValue)
        {
            if (stats.averageLatency > redLatencyValue)
                onHighLatency();
            else
                onMediumLatency();
        }
        else
        {
            onLowLatency();
        }
    }

    /// <summary>
    /// High shows two red cubes and two grey ones; medium shows three orange and one grey; low
    /// shows all four green.
    /// </summary>
    void onHighLatency()
    {
        signalCubes[0].material = redMaterial;
        signalCubes[1].material = redMaterial;
        signalCubes[2].material = greyMaterial;
        signalCubes[3].material = greyMaterial;
    }

    void onMediumLatency()
    {
        signalCubes[0].material = orangeMaterial;
        signalCubes[1].material = orangeMaterial;
        signalCubes[2].material = orangeMaterial;
        signalCubes[3].material = greyMaterial;
    }

    void onLowLatency()
    {
        signalCubes[0].material = greenMaterial;
        signalCubes[1].material = greenMaterial;
        signalCubes[2].material = greenMaterial;
        signalCubes[3].material = greenMaterial;
    }

    void onHighJitter()
    {
    }
}

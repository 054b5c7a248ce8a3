/*
 * Animates a flag by driving two blend shapes with time-based Perlin noise. It also passes the
 * larger of the two blend factors and offsetFrequency to the material through a property block.
 * Awake caches the skinned renderer before Start reads the initial weights. OnValidate pushes the
 * same values when they are edited in the Inspector.
 */
using UnityEngine;

public class FlagData : MonoBehaviour
{
    public float factorBlend_1 = 0.7f;
    public float factorBlend_2 = 0.4f;
    static int _baseBlendID = Shader.PropertyToID("_blendValue");
    static int _offsetFrequencyID = Shader.PropertyToID("_offsetFrequency");

    SkinnedMeshRenderer _skinnedMeshRenderer;
    Mesh _skinnedMesh;

    private float _blendValue_1;
    private float _blendValue_2;
    public float offsetFrequency;

    /// <summary>
    /// Static, so every FlagData shares one block; each call overwrites its values right before
    /// applying them to its own renderer.
    /// </summary>
    static MaterialPropertyBlock _block;
    private void Start()
    {
        _blendValue_1 = _skinnedMeshRenderer.GetBlendShapeWeight(0);
        _blendValue_2 = _skinnedMeshRenderer.GetBlendShapeWeight(1);

    }
    private void Awake()
    {
        _skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
        _skinnedMesh = GetComponent<SkinnedMeshRenderer>().sharedMesh;
    }

    void OnValidate()
    {

        if (_block == null)
        {
            _block = new MaterialPropertyBlock();

        }

        // Stored weights are on a 0 to 100 scale, so dividing by 100 returns them to the factor
        // scale that Update sends to the shader.
        _block.SetFloat(_baseBlendID, Mathf.Max(_blendValue_1 / 100f, _blendValue_2 / 100f));
        _block.SetFloat(_offsetFrequencyID, offsetFrequency);
        GetComponent<Renderer>().SetPropertyBlock(_block);
    }


    void Update()
    {

        // Example: factorBlend_1 0.7 with noise 0.5 gives 0.35, which is written to the blend
        // shape as weight 35.
        float _blendValue_f1 = factorBlend_1 * Mathf.PerlinNoise(Time.time * 1f, 0);
        // Shifting time by 5 samples a different part of the noise curve, so the two shapes move
        // out of step.
        float _blendValue_f2 = factorBlend_2 * Mathf.PerlinNoise((Time.time + 5f) * 1f, 0);

        _blendValue_1 = _blendValue_f1 * 100f;
        _blendValue_2 = _blendValue_f2 * 100f;

        _skinnedMeshRenderer.SetBlendShapeWeight(0, _blendValue_1);
        _skinnedMeshRenderer.SetBlendShapeWeight(1, 0f + _blendValue_2);

        if (_block == null)
        {
            _block = new MaterialPropertyBlock();
        }

        _block.SetFloat(_baseBlendID, Mathf.Max(_blendValue_f1, _blendValue_f2));
        _block.SetFloat(_offsetFrequencyID, offsetFrequency);
        GetComponent<Renderer>().SetPropertyBlock(_block);

    }
}

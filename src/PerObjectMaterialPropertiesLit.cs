/*
 * Gives each object its own colour on a shared material by writing baseColor into the
 * "_UnlitColor" shader property through a MaterialPropertyBlock in Awake and on Inspector edits.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class PerObjectMaterialPropertiesLit : MonoBehaviour
{
    static int baseColorId = Shader.PropertyToID("_UnlitColor");
    static MaterialPropertyBlock block;

    [SerializeField]
    Color baseColor = Color.white;

    void Awake()
    {
        OnValidate();
    }

    void OnValidate()
    {
        if (block == null)
        {
            block = new MaterialPropertyBlock();

        }

        // The static block is shared by all instances, so the colour is set each time before it is
        // applied.
        block.SetColor(baseColorId, baseColor);
        GetComponent<Renderer>().SetPropertyBlock(block);
    }
}

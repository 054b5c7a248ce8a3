/*
 * Gives each object its own colour on a shared material by writing baseColor into a
 * MaterialPropertyBlock in Awake and whenever the value changes in the Inspector.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class PerObjectMaterialProperties : MonoBehaviour
{
    static int baseColorId = Shader.PropertyToID("Color_14257CDD");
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

        // The static block is reused across instances, so its colour is set again just before each
        // apply.
        block.SetColor(baseColorId, baseColor);
        GetComponent<Renderer>().SetPropertyBlock(block);
    }
}

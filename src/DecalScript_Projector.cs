/*
 * Selects one of up to twenty decal variants, each of which exists in two forms at the same index:
 * a mesh renderer in _ArrayGameObjects and an HDRP DecalProjector in _DecalsGameObjects.
 * _use_decalProjector chooses the form. A chosen projector takes its draw distance from
 * _drawDistance, and its size takes x and y from this object's local scale and its depth from
 * _depthDecal. OnValidate first disables both forms at every index, while Start only configures
 * the chosen one.
 */
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using UnityEngine;

[ExecuteInEditMode]
public class DecalScript_Projector : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        if (_use_decalProjector)
        {
            Vector3 scale = transform.localScale;

            _DecalsGameObjects[_Number_Decal - 1].GetComponent<DecalProjector>().enabled = _usePC;

            _DecalsGameObjects[_Number_Decal - 1].GetComponent<DecalProjector>().drawDistance = _drawDistance;

            // Example: a local scale of (2, 3, 1) with _depthDecal 0.1 gives a projector size of
            // (2, 3, 0.1); the scale's z is ignored.
            _DecalsGameObjects[_Number_Decal - 1].GetComponent<DecalProjector>().size = new Vector3(scale.x, scale.y, _depthDecal);
        }
        else
        {
            _ArrayGameObjects[_Number_Decal - 1].GetComponent<Renderer>().enabled = _usePC;
        }
    }

    void OnValidate()
    {
        // The loop is bounded by _ArrayGameObjects, so _DecalsGameObjects needs at least as many
        // entries, and every slot must hold objects with both components.
        for (int idx = 0; idx < _ArrayGameObjects.Length; idx++)
        {
            _ArrayGameObjects[idx].GetComponent<Renderer>().enabled = false;

            _DecalsGameObjects[idx].GetComponent<DecalProjector>().enabled = false;
        }
        if (_use_decalProjector)
        {
            Vector3 scale = transform.localScale;

            _DecalsGameObjects[_Number_Decal - 1].GetComponent<DecalProjector>().enabled = _usePC;
            _DecalsGameObjects[_Number_Decal - 1].GetComponent<DecalProjector>().drawDistance = _drawDistance;
            _DecalsGameObjects[_Number_Decal - 1].GetComponent<DecalProjector>().size = new Vector3(scale.x, scale.y, _depthDecal);
        }
        else
        {
            // Unlike Start, this enables the mesh form without reading _usePC.
            _ArrayGameObjects[_Number_Decal - 1].GetComponent<Renderer>().enabled = true;
        }

    }

    /// <summary>
    /// Used as a 1-based index with no Range attribute, so it must stay between 1 and the array
    /// lengths.
    /// </summary>
    public int _Number_Decal = 1;
    public bool _use_decalProjector = false;
    [Tooltip("Only Valid for Decal Projector")]
    public float _drawDistance = 1000f;
    [Tooltip("Depth Decal Projector")]
    public float _depthDecal = 0.1f;
    public bool _usePC = true;
    public bool _useXBox = true;
    public bool _usePS4 = true;
    public bool _useSwitch = true;

    public GameObject[] _ArrayGameObjects = new GameObject[20];
    public GameObject[] _DecalsGameObjects = new GameObject[20];
    private GameObject goDecalMesh;
}

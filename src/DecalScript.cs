/*
 * Shows one of up to twenty objects, chosen by the 1-based _Number_Decal, both in the editor and
 * at runtime. OnValidate hides every entry and then sets the chosen renderer from _usePC; Start
 * only sets the chosen one.
 */
using UnityEngine.Rendering.HighDefinition;

using UnityEngine;

[ExecuteInEditMode]
public class DecalScript : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        _ArrayGameObjects[_Number_Decal - 1].GetComponent<Renderer>().enabled = _usePC;
    }


    void OnValidate()
    {
        for (int idx = 0; idx < _ArrayGameObjects.Length; idx++)
        {
            _ArrayGameObjects[idx].GetComponent<Renderer>().enabled = false;
        }
        // The index is 1-based: _Number_Decal 3 selects element 2, and the Range attribute keeps
        // it within the 20 slots.
        _ArrayGameObjects[_Number_Decal - 1].GetComponent<Renderer>().enabled = _usePC;
    }

    public Camera cam
    {
        get
        {
            // Re-resolves the camera when the cached one was destroyed or disabled.
            if (_cam == null || !_cam.isActiveAndEnabled)
            {
                _cam = Camera.main;
            }

            return _cam;
        }
    }

    private Camera _cam;
    [Range(1, 20)]
    public int _Number_Decal = 1;

    public bool _usePC = true;
    public bool _useXBox = true;
    public bool _usePS4 = true;
    public bool _useSwitch = true;

    public GameObject[] _ArrayGameObjects = new GameObject[20];
}

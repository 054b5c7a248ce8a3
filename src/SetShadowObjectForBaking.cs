using UnityEngine;
using UnityEngine.Rendering;

public class SetShadowObjectForBaking : MonoBehaviour
{

     public bool _ShadowFake = true;
     public GameObject[] _ArrayGO = new GameObject[8];
    public GameObject _ShadowGO;


    void Start()
    {
    }

    private void OnValidate()
    {
        for (int i = 0; i < _ArrayGO.Length; i++)
        {
                // The array starts as eight empty slots, so unfilled entries are skipped rather
                // than dereferenced.
                if (_ArrayGO[i] == null) continue;

                if (_ShadowFake)
                {
                    _ArrayGO[i].GetComponent<Renderer>().shadowCastingMode = ShadowCastingMode.Off;
                }
                else
                {
                    _ArrayGO[i].GetComponent<Renderer>().shadowCastingMode = ShadowCastingMode.On;
                }

        }
        if (_ShadowFake)
        {
            _ShadowGO.GetComponent<Renderer>().shadowCastingMode = ShadowCastingMode.ShadowsOnly;
            _ShadowGO.GetComponent<Renderer>().enabled = true;
        }
        else
        {
            _ShadowGO.GetComponent<Renderer>().shadowCastingMode = ShadowCastingMode.Off;
            _ShadowGO.GetComponent<Renderer>().enabled = false;
        }
    }
}

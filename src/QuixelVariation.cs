/*
 * Shows one GameObject from _ArrayGameObjects chosen by 1-based _Number_Item; OnValidate first
 * deactivates every entry, then sets the chosen one from _usePC.
 */
using UnityEngine;
[ExecuteInEditMode]
public class QuixelVariation : MonoBehaviour
{
    [Range(1, 20)]
    public int _Number_Item = 1;
    public bool _usePC = true;
    public bool _useXBox = true;
    public bool _usePS4 = true;
    public bool _useSwitch = true;
    public GameObject[] _ArrayGameObjects = new GameObject[20];

    void Start()
    {
        // _Number_Item starts at 1, so item 1 maps to index 0.
        _ArrayGameObjects[_Number_Item - 1].SetActive(_usePC);
    }

    private void OnValidate()
    {
        for (int i = 0; i < _ArrayGameObjects.Length; i++)
        {
            _ArrayGameObjects[i].SetActive(false);
        }
        _ArrayGameObjects[_Number_Item - 1].SetActive(_usePC);
    }
}

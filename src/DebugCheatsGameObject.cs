/*
 * Switches off its own game object as soon as Unity wakes the component.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class DebugCheatsGameObject : MonoBehaviour
{
    private void Awake()
    {
        // Awake runs before Start, so the object is inactive from its first frame.
        gameObject.SetActive(false);
    }
}

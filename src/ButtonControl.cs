/*
 * Behaviour whose Start and Update are empty, so it does nothing.
 */
using UnityEngine;

public class ButtonControl : MonoBehaviour
{
	void Start () {
	
	}

	void Update () {
	
	}
}

/*
 * Loops a CanvasGroup's alpha back and forth toward 0.3 from Start, each leg lasting tweenSpeed
 * seconds.
 */
using UnityEngine;

public class CanvasAlphaTween : MonoBehaviour
{
	public CanvasGroup canv;
	public float tweenSpeed;
		
	void Start ()
	{
		if (canv != null) {
			LeanTween.alphaCanvas (canv, 0.3f, tweenSpeed).setLoopPingPong ();
		}
	}
		
	void Update () {
		
	}
}

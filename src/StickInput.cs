/*
 * Holds a stick's raw 2D input and reads it as pushed down or sideways past half deflection.
 */
using UnityEngine;

public class StickInput
{
	public Vector2 rawInput;

	public bool IsPushedDown => rawInput.y < -0.5f;

	public bool IsPushedSideways => Mathf.Abs(rawInput.x) > 0.5f;

	public void SetInput(Vector2 input)
	{
		rawInput = input;
	}
}

/*
 * A graphic that can be tinted with a given color.
 */
using UnityEngine;

public interface IPlayerColorGraphic
{
	void SetColor(Color color);
}

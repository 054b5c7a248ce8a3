/*
 * A graphic on a GameObject that can show a player name.
 */
using UnityEngine;

public interface IPlayerNameGraphic
{
	GameObject gameObject { get; }
	void SetName(string name);
}

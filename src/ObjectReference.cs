/*
 * A serializable pairing of a string key with a Unity object reference.
 */
using System;

[Serializable]
public class ObjectReference
{
	public string Key;
	public UnityEngine.Object Value;
}

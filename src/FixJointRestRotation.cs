/*
 * Puts the transform back at its starting local rotation while disabled, and restores the rotation
 * it had at disable time once re-enabled.
 */
using UnityEngine;

public class FixJointRestRotation : MonoBehaviour
{
	private Quaternion restRotation;

	private Quaternion lastRotation;

	private void Awake()
	{
		restRotation = lastRotation = base.transform.localRotation;
	}

	private void OnDisable()
	{
		lastRotation = base.transform.localRotation;
		base.transform.localRotation = restRotation;
	}

	private void OnEnable()
	{
		base.transform.localRotation = lastRotation;
	}
}

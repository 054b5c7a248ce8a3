/*
 * Each frame, copies the main camera's rotation and field of view onto a virtual camera. When the
 * cached main camera is missing or inactive, it looks Camera.main up again.
 */
using Cinemachine;
using UnityEngine;

[RequireComponent(typeof(CinemachineVirtualCamera))]
public class CinemachineFallbackCamera : MonoBehaviour
{
	private CinemachineVirtualCamera virtualCamera;

	private Quaternion rotation;

	private Camera mainCam;

	private void Awake()
	{
		virtualCamera = GetComponent<CinemachineVirtualCamera>();
		mainCam = Camera.main;
		base.transform.rotation = mainCam.transform.rotation;
	}

	private void Update()
	{
		if (mainCam == null || !mainCam.isActiveAndEnabled)
		{
			mainCam = Camera.main;
		}
		if (mainCam != null)
		{
			base.transform.rotation = mainCam.transform.rotation;
			virtualCamera.m_Lens.FieldOfView = mainCam.fieldOfView;
		}
	}
}

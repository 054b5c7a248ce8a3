using ReplayEditor;
using SkaterXL.Data;
using UnityEngine;

// Shows a network player from the states it receives; the player's renderers sit below it.
public class LivePlaybackController : MonoBehaviour
{
	public PlayerTransformReference transformReference;
	public ReplayPlaybackController playbackController;
	public Transform cameraTransform;
	public PlayerTransformStateHalf currentTransformState;
	public CameraState currentCameraState;
	public ControllerStateHalf currentControllerState;
	bool m_visible = true;

	// Takes effect on the renderers at once.
	public bool visible
	{
		get { return m_visible; }
		set
		{
			m_visible = value;
			UpdateRendererVisibility();
		}
	}

	public void UpdateRendererVisibility()
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
		{
			r.enabled = visible;
		}
	}

	public void ApplyTransformState(PlayerTransformStateHalf state, int LOD)
	{
		currentTransformState = state;
		// Lower detail levels move the root alone.
		if (LOD > 0)
		{
			transformReference.root.SetPositionAndRotation(state.groundPosition, state.groundRotation);
			return;
		}
		transformReference.ApplyState(state);
	}

	public void ApplyCameraState(CameraState state)
	{
		currentCameraState = state;
		if (cameraTransform != null)
		{
			cameraTransform.SetPositionAndRotation(state.position, state.rotation);
		}
	}
}

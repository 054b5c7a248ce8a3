/*
 * Captures and restores a player pose from a root transform and an ordered list of bone
 * transforms. RecordStateWithCamera stores the root's world pose plus each bone in root space.
 * ApplyState reverses this, so bones land correctly wherever the root is placed.
 */
using System.Linq;
using System.Threading.Tasks;
using SkaterXL.Data;
using UnityEngine;

// The transforms a player's pose is recorded from and applied to; positions and rotations are
// relative to the root.
public class PlayerTransformReference : MonoBehaviour
{
	public Transform root;
	public Transform[] transforms = new Transform[0];
	public Camera cameraReference;
	public PlayerTransformStateHalf? lastState;

	public Task<PlayerTransformStateHalf> RecordStateWithCamera()
	{
		PlayerTransformStateHalf state = new PlayerTransformStateHalf
		{
			groundPosition = root.position,
			groundRotation = root.rotation,
			positions = transforms.Select(t => root.InverseTransformPoint(t.position)).ToArray(),
			rotations = transforms.Select(t => Quaternion.Inverse(root.rotation) * t.rotation).ToArray()
		};
		if (cameraReference != null)
		{
			state.camera = new CameraState(cameraReference.transform.position, cameraReference.transform.rotation, cameraReference.fieldOfView);
		}
		return Task.FromResult(state);
	}

	public void ApplyState(PlayerTransformStateHalf state)
	{
		root.SetPositionAndRotation(state.groundPosition, state.groundRotation);
		// Stops at the shorter of the two arrays, so a state with a different bone count still
		// applies the overlapping prefix.
		for (int i = 0; i < transforms.Length && i < state.positions.Length; i++)
		{
			transforms[i].SetPositionAndRotation(root.TransformPoint(state.positions[i]), root.rotation * state.rotations[i]);
		}
	}
}

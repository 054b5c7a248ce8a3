/*
 * Small scene components that the player controller wires together: board and skater references,
 * bail and respawn handling, camera, animator access, spawn-pin ground finding and UI widgets.
 * Bail.OnBailed marks the bail, sets the shared Bailed state and notifies the event and trick
 * managers. Respawn keeps a spawn pose and mirrors it onto the pin. On respawn it moves skater and
 * board there and then tells the state machine.
 */
using System.Linq;
using RootMotion.Dynamics;
using SkaterXL.Data;
using TMPro;
using UnityEngine;

public class BoardController : MonoBehaviour
{
	public Transform boardTransform;

	public Transform boardMesh;

	public Transform[] wheels;

	public float wheelRayLength = 0.1f;

	/// <summary>
	/// True only when the ray from every wheel, cast along the board's own down axis, hits
	/// something within wheelRayLength. A null or empty wheel list gives false.
	/// </summary>
	public bool AllDown => wheels != null && wheels.Length > 0 && wheels.All(w => Physics.Raycast(new Ray(w.position, -boardTransform.up), out RaycastHit _, wheelRayLength));
}

public class SkaterController : MonoBehaviour
{
	public Transform skaterTransform;

	public Rigidbody skaterRigidbody;

	public Transform leftKneeGuide;

	public Transform rightKneeGuide;

	public Transform leftKneeTarget;

	public Transform rightKneeTarget;
}

public class Bail : MonoBehaviour
{
	public bool bailed;

	public void OnBailed()
	{
		bailed = true;
		PlayerController.Instance.currentStateEnum = PlayerController.CurrentState.Bailed;
		// Both managers are reached through null-conditional calls, so a bail still sets the state
		// when either singleton is absent.
		MonoBehaviourSingleton<EventManager>.Instance?.RaiseEvent(new BailEvent());
		MonoBehaviourSingleton<TrickManager>.Instance?.EndCombo(false);
	}
}

public class Respawn : MonoBehaviour
{
	public enum SpawnPointChangeMethod
	{
		Auto
	}

	public Bail bail;

	public BehaviourPuppet behaviourPuppet;

	public Transform pin;

	public bool allowSettingSpawnPoint = true;

	private Vector3 spawnPosition;

	private Quaternion spawnRotation = Quaternion.identity;

	public void SetSpawnPoint(Vector3 position, Quaternion rotation, bool showPin, SpawnPointChangeMethod method)
	{
		// When disabled, the call does nothing: the stored spawn and the pin's visibility both
		// stay as they were.
		if (!allowSettingSpawnPoint)
		{
			return;
		}
		SetSpawn(position, rotation);
		pin.gameObject.SetActive(showPin);
	}

	// The level marks its start point with the engine's "Respawn" tag.
	public void FindSpawnPoint()
	{
		GameObject spawn = GameObject.FindGameObjectWithTag("Respawn");
		if (spawn != null)
		{
			SetSpawn(spawn.transform.position, spawn.transform.rotation);
		}
	}

	public void DoRespawn()
	{
		PlaceAtSpawn();
		MonoBehaviourSingleton<EventManager>.Instance?.RaiseEvent(new RespawnEvent());
		PlayerController.Instance.playerSM.OnRespawnSM();
	}

	public void ForceTutorial()
	{
		PlaceAtSpawn();
		PlayerController.Instance.playerSM.OnTutorialEnterSM();
	}

	private void SetSpawn(Vector3 position, Quaternion rotation)
	{
		spawnPosition = position;
		spawnRotation = rotation;
		// The pin always follows the stored spawn pose, so it shows where the next respawn will
		// place the player.
		pin.position = position;
		pin.rotation = rotation;
	}

	private void PlaceAtSpawn()
	{
		PlayerController player = PlayerController.Instance;
		// Clears the bail flag, so the player is no longer marked bailed after the move.
		bail.bailed = false;
		player.skaterController.skaterRigidbody.velocity = Vector3.zero;
		// The rigidbody position is set as well as the transform, and the board takes exactly the
		// same pose as the skater.
		player.skaterController.skaterRigidbody.position = spawnPosition;
		player.skaterController.skaterTransform.SetPositionAndRotation(spawnPosition, spawnRotation);
		player.boardController.boardTransform.SetPositionAndRotation(spawnPosition, spawnRotation);
	}
}

public class CameraController : MonoBehaviour
{
	public Transform _actualCam;

	public bool rightSide;

	public void MoveCameraTo(Vector3 position, Quaternion rotation)
	{
		_actualCam.position = position;
		_actualCam.rotation = rotation;
	}

	public void SetCameraSide(bool right)
	{
		rightSide = right;
	}
}

public class AnimationController : MonoBehaviour
{
	public Animator skaterAnim;

	public GestureController gestureController;

	public void ResetAnimations()
	{
		skaterAnim.Rebind();
	}

	public void SetValue(string parameter, bool value)
	{
		skaterAnim.SetBool(parameter, value);
	}
}

public class GestureController : MonoBehaviour
{
	public Animator animator;

	public int gestureLayer;

	public void PlayAnimation(string animationName)
	{
		animator.Play(animationName, gestureLayer, 0f);
	}
}

// Finds the ground under the pin, where the player would spawn.
public class PinMovementController : MonoBehaviour
{
	public float maxGroundDistance = 100f;

	public bool hasGround;

	public Vector3 spawnPosition;

	public Quaternion spawnRotation = Quaternion.identity;

	private void Update()
	{
		// The ray goes straight down from the pin for up to maxGroundDistance. On a miss,
		// hasGround turns false and the last found spawn pose is kept.
		hasGround = Physics.Raycast(new Ray(transform.position, Vector3.down), out RaycastHit hit, maxGroundDistance);
		if (hasGround)
		{
			spawnPosition = hit.point;
			// The pin's facing is flattened onto the horizontal plane, so the spawn rotation only
			// yaws.
			spawnRotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(transform.forward, Vector3.up).normalized, Vector3.up);
		}
	}
}

public class TricksUI : MonoBehaviour
{
	public TMP_Text trickText;

	public void Clear()
	{
		trickText.text = "";
	}
}

public class TutorialControllerUI : MonoBehaviour
{
	public bool Frozen;

	public RectTransform leftStick;

	public RectTransform rightStick;

	public float stickRange = 20f;

	public void ShowSticks(Vector2 left, Vector2 right)
	{
		// While Frozen, the stick knobs keep their last positions.
		if (Frozen)
		{
			return;
		}
		// A stick value of (1, 0) with stickRange 20 moves the knob to (20, 0).
		leftStick.anchoredPosition = left * stickRange;
		rightStick.anchoredPosition = right * stickRange;
	}
}

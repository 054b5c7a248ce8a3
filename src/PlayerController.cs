/*
 * The central per-player component, which owns the player state machine and offers helpers that
 * the states call. Start creates a new PlayerStateMachine and enters riding. After that, Update
 * and FixedUpdate pass each frame to the machine, so a call into playerSM before Start runs finds
 * it null. States write currentStateEnum, and IsOnGroundState reads it back. Turning, camera
 * aiming, animator flags and switching gameplay on or off are thin wrappers over the referenced
 * sub-controllers.
 */
using UnityEngine;

public class PlayerController : MonoBehaviourSingleton<PlayerController>
{
	public enum CurrentState
	{
		Riding,
		Pushing,
		Braking,
		Powerslide,
		Manual,
		Setup,
		Grabs,
		Impact,
		Grinding,
		Bailed
	}

	public CurrentState currentStateEnum;

	public float kneeIkRotationLerpSpeed = 5f;

	public float turnSpeed = 180f;

	public float pushForce = 2f;

	public BoardController boardController;

	public SkaterController skaterController;

	public Respawn respawn;

	public CameraController cameraController;

	public CharacterCustomizer characterCustomizer;

	public InputController inputController;

	public AnimationController animationController;

	public PinMovementController pinMover;

	public TricksUI tricksUI;

	public GameObject testControllerUI;

	[System.NonSerialized]
	public PlayerStateMachine playerSM;

	/// <summary>
	/// Scales every Turn: 0 freezes turning and 1 leaves turnSpeed as it is. SetTurnMultiplier
	/// changes it.
	/// </summary>
	private float turnMultiplier = 1f;

	private void Start()
	{
		playerSM = new PlayerStateMachine();
		playerSM.DoTransition(typeof(PlayerState_Riding));
	}

	private void Update()
	{
		playerSM.UpdateSM();
	}

	private void FixedUpdate()
	{
		playerSM.FixedUpdateSM();
	}

	public bool IsOnGroundState()
	{
		// Grabs, Grinding and Bailed fall to the default, so they count as off the ground.
		switch (currentStateEnum)
		{
			case CurrentState.Riding:
			case CurrentState.Pushing:
			case CurrentState.Braking:
			case CurrentState.Powerslide:
			case CurrentState.Manual:
			case CurrentState.Setup:
			case CurrentState.Impact:
				return true;
			default:
				return false;
		}
	}

	// The board rides backwards when its nose points away from where the skater faces.
	public bool GetBoardBackwards()
	{
		return Vector3.Dot(boardController.boardTransform.forward, skaterController.skaterTransform.forward) < 0f;
	}

	public void SetTurnMultiplier(float multiplier)
	{
		turnMultiplier = multiplier;
	}

	public void Turn(float amount)
	{
		Transform skater = skaterController.skaterTransform;
		// Rotates about the skater's own up axis, scaled by frame time so the rate is per second.
		// For example, amount 1 with turnSpeed 180 and multiplier 1 turns 180 degrees a second,
		// about 3 degrees in a 60 Hz frame. Negative amounts turn the other way.
		skater.rotation = Quaternion.AngleAxis(amount * turnSpeed * turnMultiplier * Time.deltaTime, skater.up) * skater.rotation;
	}

	public void CameraLookAtPlayer()
	{
		Transform cam = cameraController._actualCam;
		Vector3 toPlayer = skaterController.skaterTransform.position - cam.position;
		// LookRotation cannot take a zero vector, so the camera keeps its rotation when it sits
		// exactly on the skater.
		if (toPlayer != Vector3.zero)
		{
			cam.rotation = Quaternion.LookRotation(toPlayer, Vector3.up);
		}
	}

	public void ResetAllAnimations()
	{
		animationController.ResetAnimations();
	}

	public void AnimGrindTransition(bool value)
	{
		animationController.SetValue("GrindTransition", value);
	}

	public void AnimOllieTransition(bool value)
	{
		animationController.SetValue("OllieTransition", value);
	}

	public void AnimSetupTransition(bool value)
	{
		animationController.SetValue("SetupTransition", value);
	}

	public void ForceAnimationInMenu()
	{
		// Rebind first clears the animator's state, then the riding clip restarts from time 0 on
		// layer 0.
		animationController.ResetAnimations();
		animationController.skaterAnim.Play("Riding", 0, 0f);
	}

	public void EnableGameplay()
	{
		inputController.controlsActive = true;
		skaterController.skaterRigidbody.isKinematic = false;
	}

	public void DisableGameplay()
	{
		inputController.controlsActive = false;
		// Velocity is cleared before the body goes kinematic, so EnableGameplay later resumes
		// physics from rest.
		skaterController.skaterRigidbody.velocity = Vector3.zero;
		skaterController.skaterRigidbody.isKinematic = true;
	}

	// In menus the puppet stays limp to the animation, so its reactions are switched off.
	public void EnablePuppetMaster(bool inMenu)
	{
		respawn.behaviourPuppet.enabled = !inMenu;
	}

	public void EnableTestControllerUI(bool forceShow)
	{
		testControllerUI.SetActive(forceShow);
	}
}

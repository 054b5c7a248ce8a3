/*
 * A riding state that makes the skater's rigidbody kinematic with discrete collision detection and
 * hides the board. It ignores push, brake, trigger-turn, manual, powerslide, setup, pumping and
 * coping input, and it sends the player to the tutorial respawn on a bail. Enter saves the
 * collision mode that Exit restores.
 */
using UnityEngine;
using Dreamteck.Splines;

public class PlayerState_Tutorial : PlayerState_Riding
{
	/// <summary>
	/// Captured in Enter before it is overwritten; Exit writes it back.
	/// </summary>
	private CollisionDetectionMode prevCollisionDetectionMode;
	public PlayerState_Tutorial()
	{
		// Runs when the state object is built, not on Enter, and nothing in this class resets it.
		MonoBehaviourSingleton<PlayerController>.Instance.SetTurnMultiplier(0);
	}

	public override void Enter()
	{
		prevCollisionDetectionMode = MonoBehaviourSingleton<PlayerController>.Instance.skaterController.skaterRigidbody.collisionDetectionMode;
		MonoBehaviourSingleton<PlayerController>.Instance.skaterController.skaterRigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
		MonoBehaviourSingleton<PlayerController>.Instance.skaterController.skaterRigidbody.isKinematic = true;
		MonoBehaviourSingleton<PlayerController>.Instance.characterCustomizer.SetBoardVisible(false);
		// Base setup runs only after the physics and board changes are in place.
		base.Enter();
	}

	public override void Exit()
	{
		MonoBehaviourSingleton<PlayerController>.Instance.skaterController.skaterRigidbody.isKinematic = false;
		MonoBehaviourSingleton<PlayerController>.Instance.skaterController.skaterRigidbody.collisionDetectionMode = prevCollisionDetectionMode;
		MonoBehaviourSingleton<PlayerController>.Instance.characterCustomizer.SetBoardVisible(true);
		base.Exit();
	}

	public override void Update()
	{
		base.Update();

		// Called after base.Update each frame, so it overrides any camera side the base set.
		MonoBehaviourSingleton<PlayerController>.Instance.cameraController.SetCameraSide(true);
	}

	/// <summary>
	/// Empty overrides drop these inputs instead of running the base riding behaviour.
	/// </summary>
	public override void OnPushButtonPressed(bool p_mongo)
	{
	}

	public override void OnPushButtonHeld(bool p_mongo)
	{
	}

	public override void OnBrakePressed()
	{
	}

	public override void OnBrakeHeld()
	{
	}

	public override void LeftTriggerHeld(float value, InputController.TurningMode turningMode)
	{
	}

	public override void RightTriggerHeld(float value, InputController.TurningMode turningMode)
	{
	}

	protected override void PowerslideCheck(StickInput l, StickInput r)
	{
	}

	protected override void SetupCheck(StickInput p_leftStick, StickInput p_rightStick)
	{
	}

	protected override void PumpingCheck(StickInput p_leftStick, StickInput p_rightStick)
	{
	}

	public override void OnManualEnter(StickInput p_popStick, StickInput p_flipStick)
	{
	}

	public override void OnNoseManualEnter(StickInput p_popStick, StickInput p_flipStick)
	{
	}

	public override void TransitionToEnterCopingState(Transform _targetPos, Quaternion _targetRot, SplineComputer _spline, Vector3 _grindDir)
	{
	}

	public override void OnBailed()
	{
		base.OnBailed();

		// Runs after the base bail handling.
		MonoBehaviourSingleton<PlayerController>.Instance.respawn.ForceTutorial();
	}
}

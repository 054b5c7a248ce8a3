/*
 * The riding state of the player state machine. Each frame it reads stick input to switch the
 * shared currentStateEnum between riding, powerslide and setup. Its push, brake, turn, manual,
 * grind-entry and bail callbacks act on PlayerController's sub-controllers. Most handlers only
 * relabel currentStateEnum. Only respawn, tutorial entry and bail call DoTransition. The handlers
 * are virtual so derived states can override them.
 */
using System;
using System.Collections.Generic;
using Dreamteck.Splines;
using SkaterXL.Data;
using UnityEngine;

public class PlayerState_Riding : FSMHelper.BaseFSMState
{
	public bool leftFootOff;

	public bool rightFootOff;

	public bool pumping;

	private PlayerController Player => MonoBehaviourSingleton<PlayerController>.Instance;

	public override void SetupDefinition(ref FSMHelper.FSMStateType stateType, ref List<Type> children)
	{
		stateType = FSMHelper.FSMStateType.Type_OR;
	}

	public override void Enter()
	{
		Player.currentStateEnum = PlayerController.CurrentState.Riding;
		// The tutorial's constructor sets the turn multiplier to 0; any other riding state turns again.
		if (!(this is PlayerState_Tutorial))
		{
			Player.SetTurnMultiplier(1f);
		}
	}

	public override void Update()
	{
		InputController input = Player.inputController;
		// The order matters: the powerslide check runs first, and SetupCheck may then overwrite
		// the state with Setup. A stick pushed down therefore replaces a powerslide set in the
		// same frame.
		PowerslideCheck(input.leftStick, input.rightStick);
		SetupCheck(input.leftStick, input.rightStick);
		PumpingCheck(input.leftStick, input.rightStick);
		// A backwards board puts the camera on the right side.
		Player.cameraController.SetCameraSide(Player.GetBoardBackwards());
	}

	// As off the board: the animations are reset and riding starts afresh at the spawn point.
	public override void OnRespawn()
	{
		Player.ResetAllAnimations();
		// The three transition flags are cleared after the rebind, so no grind, ollie or setup
		// flag stays set.
		Player.AnimGrindTransition(false);
		Player.AnimOllieTransition(false);
		Player.AnimSetupTransition(false);
		DoTransition(typeof(PlayerState_Riding));
	}

	public override void OnTutorialEnter()
	{
		DoTransition(typeof(PlayerState_Tutorial));
	}

	public virtual void OnPushButtonPressed(bool p_mongo)
	{
		Player.currentStateEnum = PlayerController.CurrentState.Pushing;
		MonoBehaviourSingleton<EventManager>.Instance.RaiseEvent(new PushEvent(p_mongo));
		// VelocityChange adds pushForce to the velocity along the skater's facing, whatever the
		// mass. With pushForce 2, each press adds 2 units per second.
		Player.skaterController.skaterRigidbody.AddForce(Player.skaterController.skaterTransform.forward * Player.pushForce, ForceMode.VelocityChange);
	}

	public virtual void OnPushButtonHeld(bool p_mongo)
	{
		Player.currentStateEnum = PlayerController.CurrentState.Pushing;
	}

	public virtual void OnBrakePressed()
	{
		Player.currentStateEnum = PlayerController.CurrentState.Braking;
	}

	public virtual void OnBrakeHeld()
	{
		Rigidbody body = Player.skaterController.skaterRigidbody;
		// Speed falls in a straight line toward zero by pushForce per second and never overshoots.
		// With pushForce 2, a speed of 10 stops in 5 seconds.
		body.velocity = Vector3.MoveTowards(body.velocity, Vector3.zero, Player.pushForce * Time.deltaTime);
	}

	public virtual void LeftTriggerHeld(float value, InputController.TurningMode turningMode)
	{
		Player.Turn(-value);
	}

	public virtual void RightTriggerHeld(float value, InputController.TurningMode turningMode)
	{
		Player.Turn(value);
	}

	// Both sticks pushed sideways the same way slide the board.
	protected virtual void PowerslideCheck(StickInput l, StickInput r)
	{
		// Both sticks must be pushed sideways with the same sign. Mathf.Sign treats 0 as positive.
		if (l.IsPushedSideways && r.IsPushedSideways && Mathf.Sign(l.rawInput.x) == Mathf.Sign(r.rawInput.x))
		{
			Player.currentStateEnum = PlayerController.CurrentState.Powerslide;
		}
		else if (Player.currentStateEnum == PlayerController.CurrentState.Powerslide)
		{
			// Returns to riding only while the state is still Powerslide, so states set elsewhere
			// are not overwritten.
			Player.currentStateEnum = PlayerController.CurrentState.Riding;
		}
	}

	// A stick pulled down sets up the pop.
	protected virtual void SetupCheck(StickInput p_leftStick, StickInput p_rightStick)
	{
		bool setup = p_leftStick.IsPushedDown || p_rightStick.IsPushedDown;
		// Acts only when the wanted setup flag differs from the current state, so the animator
		// flag changes once per switch rather than every frame. Leaving setup returns to Riding.
		if (setup != (Player.currentStateEnum == PlayerController.CurrentState.Setup))
		{
			Player.currentStateEnum = setup ? PlayerController.CurrentState.Setup : PlayerController.CurrentState.Riding;
			Player.AnimSetupTransition(setup);
		}
	}

	protected virtual void PumpingCheck(StickInput p_leftStick, StickInput p_rightStick)
	{
		// Pumping needs both sticks down, while setup needs only one.
		pumping = p_leftStick.IsPushedDown && p_rightStick.IsPushedDown;
	}

	public virtual void OnManualEnter(StickInput p_popStick, StickInput p_flipStick)
	{
		Player.currentStateEnum = PlayerController.CurrentState.Manual;
	}

	public virtual void OnNoseManualEnter(StickInput p_popStick, StickInput p_flipStick)
	{
		Player.currentStateEnum = PlayerController.CurrentState.Manual;
	}

	public virtual void TransitionToEnterCopingState(Transform _targetPos, Quaternion _targetRot, SplineComputer _spline, Vector3 _grindDir)
	{
		// The board snaps to the target's position but takes _targetRot rather than the target
		// transform's own rotation.
		Player.boardController.boardTransform.position = _targetPos.position;
		Player.boardController.boardTransform.rotation = _targetRot;
		Player.currentStateEnum = PlayerController.CurrentState.Grinding;
		Player.AnimGrindTransition(true);
	}

	// The rider comes off the board; the respawn brings them back.
	public virtual void OnBailed()
	{
		Player.respawn.bail.OnBailed();
		DoTransition(typeof(PlayerState_OffBoard));
	}
}

using RewiredConsts;
using UnityEngine;

public class InputController : MonoBehaviour
{
	public enum TurningMode
	{
		Grounded,
		InAir
	}

	public Rewired.Player player;

	public bool controlsActive = true;

	public TutorialControllerUI tutControllerUI;

	public StickInput leftStick = new StickInput();

	public StickInput rightStick = new StickInput();

	private void Start()
	{
		player = player ?? RewiredInput.PrimaryPlayer;
	}

	// Reads the controller and hands it to the riding state; the stick display follows while not frozen.
	private void Update()
	{
		// The tutorial swallows the riding actions, so its sticks are read and shown while controls are off.
		PlayerState_Riding riding = PlayerController.Instance.playerSM?.Riding;
		if (player == null || (!controlsActive && !(riding is PlayerState_Tutorial)))
		{
			return;
		}
		leftStick.SetInput(player.GetAxis2D("LeftStickX", "LeftStickY"));
		rightStick.SetInput(player.GetAxis2D("RightStickX", "RightStickY"));
		if (tutControllerUI != null)
		{
			tutControllerUI.ShowSticks(leftStick.rawInput, rightStick.rawInput);
		}
		if (riding == null || !controlsActive)
		{
			return;
		}
		bool mongo = player.GetButton(Action.LB);
		if (player.GetButtonDown(Action.A))
		{
			riding.OnPushButtonPressed(mongo);
		}
		else if (player.GetButton(Action.A))
		{
			riding.OnPushButtonHeld(mongo);
		}
		if (player.GetButtonDown(Action.B))
		{
			riding.OnBrakePressed();
		}
		else if (player.GetButton(Action.B))
		{
			riding.OnBrakeHeld();
		}
		TurningMode mode = PlayerController.Instance.IsOnGroundState() ? TurningMode.Grounded : TurningMode.InAir;
		float lt = player.GetAxis("LT");
		float rt = player.GetAxis("RT");
		if (lt > 0f)
		{
			riding.LeftTriggerHeld(lt, mode);
		}
		if (rt > 0f)
		{
			riding.RightTriggerHeld(rt, mode);
		}
	}
}

/*
 * Drives a FinalIK full-body biped rig so the skater's feet, knees and hands follow the board, the
 * animation and grab targets. Each FixedUpdate moves a separate IK rigidbody onto the physics
 * board, eases the per-foot blend values toward targets that callers set, mixes in steeze foot
 * targets, keeps each foot within reach of its hip, and then writes the foot effectors.
 * OnAnimatorIK snaps the skater foot target parents onto the animated feet and aims the knee
 * targets. Most public setters only change targets that the frame loop eases toward, while
 * ForceUpdateIK snaps the pose and clears the blend state. The stance in SettingsManager picks
 * which offset transforms and grab references are used.
 */
using System;
using System.Collections.Generic;
using RootMotion.FinalIK;
using SkaterXL.Core;
using UnityEngine;

/// <summary>
/// Holds all blend state as fields shared between the physics-step methods, the animator IK
/// callback and the public setters, so a setter's effect shows up only on the next pass of the
/// method that reads that field.
/// </summary>
public class IKController : MonoBehaviour
{
	private void Start() {
	}

	/// <summary>
	/// The order matters: the lerps must advance before SetSteezeWeight and PrepIK read them, and
	/// PrepIK must produce _finalLeftPos and _finalRightPos before SetIK writes them. Inside
	/// FixedUpdate, Time.deltaTime returns the fixed step.
	/// </summary>
	private void FixedUpdate() {
        MoveAndRotateIKGameObject();
        LerpToTarget();
        SetSteezeWeight();
        PrepIK();
        SetIK();
    }

    private void LateUpdate()
    {
    }

    /// <summary>
    /// Snaps the rig into place at once, then zeroes the blend values and their targets together so
    /// LerpToTarget has nothing to ease back. PrepIK is not called here, so SetIK writes the foot
    /// positions from the last PrepIK result.
    /// </summary>
    public void ForceUpdateIK()
	{
        // Both the body and its transform are set, so the new position is visible now and not just
        // after the next simulation step.
        _ikAnim.position = physicsBoard.position;
        _ikAnim.transform.position = physicsBoard.transform.position;

        MoveAndRotateIKGameObject();
        MoveAndRotateSkaterIKTargets();
        UpdateKneeTargets();

        SetIK();

        _ikLeftPosLerp = 0f;
        _ikLeftLerpPosTarget = 0f;
        _ikRightPosLerp = 0f;
        _ikRightLerpPosTarget = 0f;
        _ikLeftRotLerp = 0f;
        _ikLeftLerpRotTarget = 0f;
        _ikRightRotLerp = 0f;
        _ikRightLerpRotTarget = 0f;

        // A catch of 1 means MoveAndRotateIKGameObject adds no lift offset until the state calls
        // for one.
        _catchLerp = 1f;
        _catchTarget = 1f;

        // With both the max and the target at 0, SetSteezeWeight eases the steeze weights back to
        // 0, unless a foot-off state forces them to 1.
        _leftSteezeMax = 0f;
        _leftSteezeTarget = 0f;
        _leftSteezeWeight = 0f;
        _rightSteezeMax = 0f;
        _rightSteezeTarget = 0f;
        _rightSteezeWeight = 0f;
    }

    /// <summary>
    /// Runs during the animator's IK pass, so the foot target parents pick up the animated foot
    /// pose of the current frame. The layer index is ignored.
    /// </summary>
    private void OnAnimatorIK(int layer)
	{
            UpdateHandIK();
            MoveAndRotateSkaterIKTargets();
            UpdateKneeTargets();
    }

    /// <summary>
    /// Knee aiming only blends in while grinding; elsewhere the clamp and the lerp drop to 0,
    /// so the knee target falls back to the plain guide direction.
    /// </summary>
    private void UpdateKneeTargets()
    {
        _kneeIkLerpTarget = PlayerController.Instance.currentStateEnum == PlayerController.CurrentState.Grinding
            ? 1f
            : 0;

        // The speed comes from PlayerController, while the clamp below uses a fixed 3 per second,
        // so a clamp falls from 1 to 0 in about a third of a second.
        _kneeIkLerp = Mathf.MoveTowards(_kneeIkLerp, _kneeIkLerpTarget, Time.deltaTime * PlayerController.Instance.kneeIkRotationLerpSpeed);

        _kneeIkClampTarget = PlayerController.Instance.currentStateEnum == PlayerController.CurrentState.Grinding
            ? 1f
            : 0f;

        _kneeIkClamp = Mathf.MoveTowards(_kneeIkClamp, _kneeIkClampTarget, Time.deltaTime * 3f);

        _kneeIkLerpOverride = _kneeIkLerp;

        // The yaw offset changes only while grinding. Afterwards it keeps its last angle, which
        // fades out as the override drops.
        if (PlayerController.Instance.currentStateEnum == PlayerController.CurrentState.Grinding)
        {
            // The board direction is negated when GetBoardBackwards is true, and it is then
            // flattened onto the skater's horizontal plane so that SignedAngle measures a pure yaw
            // in degrees around the skater's up.
            var forward = PlayerController.Instance.GetBoardBackwards() ? -PlayerController.Instance.boardController.boardTransform.forward : PlayerController.Instance.boardController.boardTransform.forward;
            forward = Vector3.ProjectOnPlane(forward, PlayerController.Instance.skaterController.skaterTransform.up);
            var angle = Vector3.SignedAngle(PlayerController.Instance.skaterController.skaterTransform.forward,
                forward, PlayerController.Instance.skaterController.skaterTransform.up);
            
            _kneeIkRotationOffset = angle;
        }

        // After grinding the clamp eases toward 0, so this cap pulls the knee offset back down once
        // grinding ends; at a clamp of 0.4 a lerp of 0.9 is held to 0.4.
        _kneeIkLerpOverride = Mathf.Clamp(_kneeIkLerpOverride, 0f, _kneeIkClamp);

        // A weight of 0 gives the plain guide direction, and a weight of 1 gives the guide
        // direction fully turned by the yaw offset.
        var lerpedVector = Vector3.Lerp(
            PlayerController.Instance.skaterController.leftKneeGuide.up,
            Quaternion.AngleAxis(_kneeIkRotationOffset, PlayerController.Instance.skaterController.skaterTransform.up) * PlayerController.Instance.skaterController.leftKneeGuide.up,
            _kneeIkLerpOverride);
        var lerpedVectorRight = Vector3.Lerp(
            PlayerController.Instance.skaterController.rightKneeGuide.up,
            Quaternion.AngleAxis(_kneeIkRotationOffset, PlayerController.Instance.skaterController.skaterTransform.up) * PlayerController.Instance.skaterController.rightKneeGuide.up,
            _kneeIkLerpOverride);

        // The projection keeps the knee target moving only sideways and forward relative to the
        // skater.
        lerpedVector = Vector3.ProjectOnPlane(lerpedVector, PlayerController.Instance.skaterController.skaterTransform.up);
        lerpedVectorRight = Vector3.ProjectOnPlane(lerpedVectorRight, PlayerController.Instance.skaterController.skaterTransform.up);

        // A lerp between unit vectors followed by a projection has a length of at most 1, so each
        // knee target sits no more than 0.5 units from its guide.
        var posL = PlayerController.Instance.skaterController.leftKneeGuide.position + lerpedVector * .5f;
        var posR = PlayerController.Instance.skaterController.rightKneeGuide.position + lerpedVectorRight * .5f;

        PlayerController.Instance.skaterController.leftKneeTarget.position = posL;
        PlayerController.Instance.skaterController.rightKneeTarget.position = posR;
    }

    private void UpdateHandIK()
    {
    }

    /// <summary>
    /// The rate is in blend units per second. At the default of 10, a blend goes from 0 to 1 in 0.1
    /// s.
    /// </summary>
    public void SetIKLerpSpeed(float p_speed)
	{
        _lerpSpeed = p_speed;
	}

    /// <summary>
    /// MoveTowards moves linearly and never overshoots, so each blend value stays between its old
    /// value and its target, and all four share _lerpSpeed.
    /// </summary>
    private void LerpToTarget()
    {
        _ikLeftPosLerp = Mathf.MoveTowards(_ikLeftPosLerp, _ikLeftLerpPosTarget, Time.deltaTime * _lerpSpeed);
        _ikRightPosLerp = Mathf.MoveTowards(_ikRightPosLerp, _ikRightLerpPosTarget, Time.deltaTime * _lerpSpeed);

        _ikLeftRotLerp = Mathf.MoveTowards(_ikLeftRotLerp, _ikLeftLerpRotTarget, Time.deltaTime * _lerpSpeed);
        _ikRightRotLerp = Mathf.MoveTowards(_ikRightRotLerp, _ikRightLerpRotTarget, Time.deltaTime * _lerpSpeed);
    }

    /// <summary>
    /// Each steeze target is capped to the range 0 to its max, so a max of 0 keeps steeze off
    /// whatever weight is set. A foot-off state forces the target to 1 and ignores the max.
    /// </summary>
    private void SetSteezeWeight()
    {
        var leftTarget = Mathf.Clamp(_leftSteezeTarget, 0f, _leftSteezeMax);
        var rightTarget = Mathf.Clamp(_rightSteezeTarget, 0f, _rightSteezeMax);

        if (PlayerController.Instance.playerSM.LeftFootOffSM())
            leftTarget = 1f;
        if (PlayerController.Instance.playerSM.RightFootOffSM())
            rightTarget = 1f;

        // At the default _steezeLerpSpeed of 2.5, a full 0 to 1 blend takes 0.4 s.
        _leftSteezeWeight = Mathf.MoveTowards(_leftSteezeWeight, leftTarget, Time.deltaTime * _steezeLerpSpeed);
        _rightSteezeWeight = Mathf.MoveTowards(_rightSteezeWeight, rightTarget, Time.deltaTime * _steezeLerpSpeed);

        // The blended pose feeds PrepIK as the skater end of the position blend and feeds SetIK as
        // the skater end of the rotation blend.
        _skaterLeftFootPos = Vector3.Lerp(skaterLeftFootTarget.position, steezeLeftFootTarget.position, _leftSteezeWeight);
        _skaterLeftFootRot = Quaternion.Slerp(skaterLeftFootTarget.rotation, steezeLeftFootTarget.rotation, _leftSteezeWeight);

        _skaterRightFootPos = Vector3.Lerp(skaterRightFootTarget.position, steezeRightFootTarget.position, _rightSteezeWeight);
        _skaterRightFootRot = Quaternion.Slerp(skaterRightFootTarget.rotation, steezeRightFootTarget.rotation, _rightSteezeWeight);
    }

    private void PrepIK()
    {
        ikLeftFootPosition.position = ikAnimLeftFootTarget.position;
        ikRightFootPosition.position = ikAnimRightFootTarget.position;

        ikLeftFootPosition.position = ikAnimLeftFootTarget.position;
        ikRightFootPosition.position = ikAnimRightFootTarget.position;

        // A blend of 0 puts the foot on the stance-specific offset transform, and 1 puts it on the
        // steeze-mixed skater foot.
        _leftPos = Vector3.Lerp(MonoBehaviourSingleton<SettingsManager>.Instance.stance == Stance.Regular ? ikLeftFootPositionOffset.position : ikLeftFootPositionOffsetGoofy.position, _skaterLeftFootPos, _ikLeftPosLerp);
        _rightPos = Vector3.Lerp(MonoBehaviourSingleton<SettingsManager>.Instance.stance == Stance.Regular ? ikRightFootPositionOffset.position : ikRightFootPositionOffsetGoofy.position, _skaterRightFootPos, _ikRightPosLerp);
        
        
        _finalLeftPos = _leftPos;
        _finalRightPos = _rightPos;

        // Each foot is held within 0.7 units of its hip by pulling it back along the hip-to-foot
        // line. For example, a foot 1.0 away is moved to 0.7 in the same direction.
        if ((rightHip.position - _rightPos).magnitude > 0.7f)
        {
            _finalRightPos = rightHip.position + (_rightPos - rightHip.position).normalized * 0.7f;
        }
        if ((leftHip.position - _leftPos).magnitude > 0.7f)
        {
            _finalLeftPos = leftHip.position + (_leftPos - leftHip.position).normalized * 0.7f;
        }
    }

    /// <summary>
    /// Positions are set directly, and rotations blend from the animation target to the skater foot
    /// by the rotation lerp.
    /// </summary>
    public void SetIK()
    {
        _finalIk.solver.leftFootEffector.position = _finalLeftPos;
        _finalIk.solver.rightFootEffector.position = _finalRightPos;

        _finalIk.solver.leftFootEffector.rotation = Quaternion.Slerp(ikAnimLeftFootTarget.rotation, _skaterLeftFootRot, _ikLeftRotLerp);

        _finalIk.solver.rightFootEffector.rotation = Quaternion.Slerp(ikAnimRightFootTarget.rotation, _skaterRightFootRot, _ikRightRotLerp);
        
        // The weights are eased and not set. Position weights move at 10 per second and rotation
        // weights at 5, so going from 0 to 1 takes 0.1 s and 0.2 s.
        _finalIk.solver.leftFootEffector.positionWeight = Mathf.MoveTowards(_finalIk.solver.leftFootEffector.positionWeight, _leftPositionWeight, Time.deltaTime * 10f);
        _finalIk.solver.rightFootEffector.positionWeight = Mathf.MoveTowards(_finalIk.solver.rightFootEffector.positionWeight, _rightPositionWeight, Time.deltaTime * 10f);

        

        _finalIk.solver.rightFootEffector.rotationWeight = Mathf.MoveTowards(_finalIk.solver.rightFootEffector.rotationWeight, _rightRotationWeight, Time.deltaTime * 5f);
        _finalIk.solver.leftFootEffector.rotationWeight = Mathf.MoveTowards(_finalIk.solver.leftFootEffector.rotationWeight, _leftRotationWeight, Time.deltaTime * 5f);
    }

    /// <summary>
    /// Builds the local foot offset from stick input. The x offset is the toe axis times a scaler,
    /// so 0.6 gives 0.03 with the default offsetScaler and 0.3 when popping with popOffsetScaler.
    /// On a pop stick, z keeps its previous value.
    /// </summary>
    public void SetLeftIKOffset(float p_toeAxis, float p_forwardDir, float p_popDir, bool p_isPopStick, bool p_lockHorizontal, bool p_popping)
	{
        var offsetcal = MonoBehaviourSingleton<SettingsManager>.Instance.stance == Stance.Regular ? ikLeftFootPositionOffset.localPosition : ikLeftFootPositionOffsetGoofy.localPosition;

        if (!p_lockHorizontal)
        {
            offsetcal.x = p_toeAxis * (p_popping ? popOffsetScaler : offsetScaler);
            if (!p_isPopStick)
                offsetcal.z = p_forwardDir * offsetScaler;
            offsetcal.y = 0;
        }
        else
        {
            offsetcal.y = 0;
            offsetcal.x = 0;
            offsetcal.z = p_forwardDir * offsetScaler;
        }

        // Goofy mirrors the sideways offset.
        if(MonoBehaviourSingleton<SettingsManager>.Instance.stance == Stance.Goofy)
		{
            offsetcal.x = -offsetcal.x;
		}

        // On the ground or in Setup, the offset closes a fraction of 10 times deltaTime of the gap
        // on each call, which is an exponential ease and not a fixed rate. In any other state,
        // both stance offsets are zeroed at once.
        if (PlayerController.Instance.IsOnGroundState() || PlayerController.Instance.currentStateEnum == PlayerController.CurrentState.Setup)
        {
            if (MonoBehaviourSingleton<SettingsManager>.Instance.stance == Stance.Regular)
            {
                ikLeftFootPositionOffset.localPosition = Vector3.Lerp(ikLeftFootPositionOffset.localPosition, offsetcal, Time.deltaTime * 10f);
            }
            else
            {
                ikLeftFootPositionOffsetGoofy.localPosition = Vector3.Lerp(ikLeftFootPositionOffsetGoofy.localPosition, offsetcal, Time.deltaTime * 10f);
            }
        }
        else
        {
            ikLeftFootPositionOffset.localPosition = Vector3.zero;
            ikLeftFootPositionOffsetGoofy.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Works like SetLeftIKOffset for the right foot's offset transforms.
    /// </summary>
    public void SetRightIKOffset(float p_toeAxis, float p_forwardDir, float p_popDir, bool p_isPopStick, bool p_lockHorizontal, bool p_popping)
    {
        var offsetcal = MonoBehaviourSingleton<SettingsManager>.Instance.stance == Stance.Regular ? ikRightFootPositionOffset.localPosition : ikRightFootPositionOffsetGoofy.localPosition;

        if (!p_lockHorizontal)
        {
            offsetcal.x = p_toeAxis * (p_popping ? popOffsetScaler : offsetScaler);
            if (!p_isPopStick)
                offsetcal.z = p_forwardDir * offsetScaler;
            offsetcal.y = 0;
        }
        else
        {
            offsetcal.y = 0;
            offsetcal.x = 0;
            offsetcal.z = p_forwardDir * offsetScaler;
        }

        if (MonoBehaviourSingleton<SettingsManager>.Instance.stance == Stance.Goofy)
        {
            offsetcal.x = -offsetcal.x;
        }

        if (PlayerController.Instance.IsOnGroundState() || PlayerController.Instance.currentStateEnum == PlayerController.CurrentState.Setup)
        {
            if (MonoBehaviourSingleton<SettingsManager>.Instance.stance == Stance.Regular)
            {
                ikRightFootPositionOffset.localPosition = Vector3.Lerp(ikRightFootPositionOffset.localPosition, offsetcal, Time.deltaTime * 10f);
            }
            else
            {
                ikRightFootPositionOffsetGoofy.localPosition = Vector3.Lerp(ikRightFootPositionOffsetGoofy.localPosition, offsetcal, Time.deltaTime * 10f);
            }
        }
        else
        {
            ikRightFootPositionOffset.localPosition = Vector3.zero;
            ikRightFootPositionOffsetGoofy.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Zeroes x and z of the current stance's offsets at once with no easing, keeps y, and leaves
    /// the other stance's offsets unchanged.
    /// </summary>
    public void ResetIKOffsets()
    {
        var offsetcal = MonoBehaviourSingleton<SettingsManager>.Instance.stance == Stance.Regular ? ikRightFootPositionOffset.localPosition : ikRightFootPositionOffsetGoofy.localPosition;

        offsetcal.x = 0f;
        offsetcal.z = 0f;

        if (MonoBehaviourSingleton<SettingsManager>.Instance.stance == Stance.Regular)
        {
            ikRightFootPositionOffset.localPosition = offsetcal;
        }
        else
        {
            ikRightFootPositionOffsetGoofy.localPosition = offsetcal;
        }

        var offsetcal2 = MonoBehaviourSingleton<SettingsManager>.Instance.stance == Stance.Regular ? ikLeftFootPositionOffset.localPosition : ikLeftFootPositionOffsetGoofy.localPosition;

        offsetcal2.x = 0f;
        offsetcal2.z = 0f;

        if (MonoBehaviourSingleton<SettingsManager>.Instance.stance == Stance.Regular)
        {
            ikLeftFootPositionOffset.localPosition = offsetcal2;
        }
        else
        {
            ikLeftFootPositionOffsetGoofy.localPosition = offsetcal2;
        }
    }

    public IEnumerable<IK> IKComponents { get; private set; }

    /// <summary>
    /// Moves the IK rigidbody onto the physics board, lifts it along the skater's up while
    /// airborne, and rotates it between an upright pose and the board's actual rotation.
    /// </summary>
    private void MoveAndRotateIKGameObject()
    {
        if (PlayerController.Instance.currentStateEnum == PlayerController.CurrentState.Impact)
        {
            // The immunity boost happens once on entering Impact. Clearing the flag when the state
            // changes lets the next impact boost again.
            if (!_impactSet)
            {
                PlayerController.Instance.respawn.behaviourPuppet.BoostImmunity(1000f);
                _impactSet = true;
            }
        }
        else
        {
            if (_impactSet)
            {
                _impactSet = false;
            }
        }

        _ikAnim.velocity = physicsBoard.velocity;

        // The angle between the skater's flattened up and the board's up is clamped to 0 to 90
        // degrees and scaled to 0 to 0.13. For example, 45 degrees gives 0.065.
        Vector3 proj = Vector3.ProjectOnPlane(PlayerController.Instance.skaterController.skaterTransform.up, PlayerController.Instance.boardController.boardTransform.forward);
        float projMag = Mathf.Clamp(Vector3.Angle(proj, PlayerController.Instance.boardController.boardTransform.up), 0f, 90f) / 90 * 0.13f;

        // The catch target is 1 on the ground outside Impact, or in Impact when
        // boardController.AllDown is true. Otherwise it is 0.
        if ((PlayerController.Instance.IsOnGroundState() && PlayerController.Instance.currentStateEnum != PlayerController.CurrentState.Impact) || PlayerController.Instance.currentStateEnum == PlayerController.CurrentState.Impact && PlayerController.Instance.boardController.AllDown)
        {
            _catchTarget = 1f;
        }
        else
        {
            _catchTarget = 0f;
        }

        // This is an exponential ease. With a 0.02 s step, each call closes 40% of the gap.
        _catchLerp = Mathf.Lerp(_catchLerp, _catchTarget, Time.fixedDeltaTime * 20f);

        // The full lift applies while airborne, where the catch is 0, and no lift applies once the
        // board is caught.
        var mag = Mathf.Lerp(projMag, 0f, _catchLerp);

        // proj is not normalized, so the lift also shrinks as the skater's up lines up with the
        // board's forward.
        _ikAnim.position = physicsBoard.position + proj * mag;
        _ikAnim.transform.position = physicsBoard.position + proj * mag;

        
        var boardRotation = PlayerController.Instance.boardController.boardMesh.rotation;

        // A backwards board is turned 180 degrees about its own up, matching the negated forward
        // below.
        if (PlayerController.Instance.GetBoardBackwards())
        {
            boardRotation = Quaternion.AngleAxis(180f,
                PlayerController.Instance.boardController.boardMesh.up) * boardRotation;
        }

        var boardForward = PlayerController.Instance.GetBoardBackwards() ? -PlayerController.Instance.boardController.boardMesh.forward : PlayerController.Instance.boardController.boardMesh.forward;

        Vector3 up = Vector3.up;

        // During grabs the board's own up is used. Otherwise the skater's up is flattened against
        // the board's forward.
        if (PlayerController.Instance.currentStateEnum == PlayerController.CurrentState.Grabs)
        {
            up = PlayerController.Instance.boardController.boardMesh.up;
        }
        else
        {
           up = Vector3.ProjectOnPlane(PlayerController.Instance.skaterController.skaterTransform.up, boardForward).normalized;
        }

        // The same condition as the catch target, but eased linearly at 10 per second.
        _rotTarget = (PlayerController.Instance.IsOnGroundState() && PlayerController.Instance.currentStateEnum != PlayerController.CurrentState.Impact) || PlayerController.Instance.currentStateEnum == PlayerController.CurrentState.Impact && PlayerController.Instance.boardController.AllDown ? 1f : 0f;

        _rotLerp = Mathf.MoveTowards(_rotLerp, _rotTarget, Time.fixedDeltaTime * 10f);

        // Slerps from the upright look rotation while airborne to the board's real rotation on the
        // ground.
        var rot = Quaternion.Slerp(Quaternion.LookRotation(boardForward, up), boardRotation, _rotLerp);

        // The gap from ikAnimBoard's current rotation to rot is right-multiplied onto the body.
        // When ikAnimBoard has the body's rotation, this sets the body to exactly rot.
        var rotationDifference = Quaternion.Inverse(ikAnimBoard.rotation) * rot;

        _ikAnim.rotation *= rotationDifference;

        _ikAnim.angularVelocity = physicsBoard.angularVelocity;

        _boardLastPos = physicsBoard.position;
    }

    /// <summary>
    /// Copies the animated foot poses onto the target parents, so skaterLeftFootTarget and
    /// skaterRightFootTarget, which SetSteezeWeight reads, move with them.
    /// </summary>
    private void MoveAndRotateSkaterIKTargets()
    {
        skaterLeftFootTargetParent.position = skaterLeftFoot.position;
        skaterLeftFootTargetParent.rotation = skaterLeftFoot.rotation;

        skaterRightFootTargetParent.position = skaterRightFoot.position;
        skaterRightFootTargetParent.rotation = skaterRightFoot.rotation;
    }

    public void SetIKRigidbodyKinematic(bool p_value)
    {
        _ikAnim.isKinematic = p_value;
    }

    /// <summary>
    /// Sets only the targets, and LerpToTarget eases toward them. A value of 1 means fully on the
    /// skater foot, and 0 means on the offset or animation target.
    /// </summary>
    public void SetLeftLerpTarget(float pos, float rot)
	{
        _ikLeftLerpPosTarget = pos;
        _ikLeftLerpRotTarget = rot;
	}

    public void SetRightLerpTarget(float pos, float rot)
    {
        _ikRightLerpPosTarget = pos;
        _ikRightLerpRotTarget = rot;
    }

    /// <summary>
    /// Sets the cap that SetSteezeWeight applies to both steeze targets.
    /// </summary>
    public void SetMaxSteeze(float p_value)
    {
        _leftSteezeMax = p_value;
        _rightSteezeMax = p_value;
    }

    public void SetMaxSteezeLeft(float p_value)
    {
        _leftSteezeMax = p_value;
    }

    public void SetMaxSteezeRight(float p_value)
    {
        _rightSteezeMax = p_value;
    }

    /// <summary>
    /// The value is capped by _leftSteezeMax when SetSteezeWeight reads it.
    /// </summary>
    public void SetLeftSteezeWeight(float p_value)
    {
        _leftSteezeTarget = p_value;
    }

    public void SetRightSteezeWeight(float p_value)
    {
        _rightSteezeTarget = p_value;
    }

    /// <summary>
    /// Setting both the value and its target skips the easing. The rotation blend is left
    /// unchanged.
    /// </summary>
    public void ForceLeftLerpValue(float p_value)
	{
        _ikLeftPosLerp = p_value;
        _ikLeftLerpPosTarget = p_value;
    }

    public void ForceRightLerpValue(float p_value)
    {
        _ikRightPosLerp = p_value;
        _ikRightLerpPosTarget = p_value;
    }

    /// <summary>
    /// Writes both the target weights and the live effector weights, so the change takes effect at
    /// once instead of being eased in SetIK.
    /// </summary>
    public void OnOffIK(float p_value)
    {
        _leftPositionWeight = p_value;
        _rightPositionWeight = p_value;
        _rightRotationWeight = p_value;
        _leftRotationWeight = p_value;

        _finalIk.solver.leftFootEffector.positionWeight = p_value;
        _finalIk.solver.rightFootEffector.positionWeight = p_value;
        _finalIk.solver.rightFootEffector.rotationWeight = p_value;
        _finalIk.solver.leftFootEffector.rotationWeight = p_value;
    }

    public void CorrectHandIKBoardDirection(bool p_backwards)
    {
        if (p_backwards)
            ikBoardCorrection.rotation = ikBoardBackward.rotation;
        else
            ikBoardCorrection.rotation = ikBoardForward.rotation;
    }

    /// <summary>
    /// Points the hand effectors at the current grab targets and applies the weights at once, with
    /// no easing.
    /// </summary>
    public void SetHandIKWeight(float p_left, float p_right)
    {
        leftHandWeight = p_left;
        rightHandWeight = p_right;

        _finalIk.solver.leftHandEffector.target = currentLeftGrabTarget;
        _finalIk.solver.rightHandEffector.target = currentRightGrabTarget;

        _finalIk.solver.leftHandEffector.positionWeight = p_left;
        _finalIk.solver.leftHandEffector.rotationWeight = p_left;

        _finalIk.solver.rightHandEffector.positionWeight = p_right;
        _finalIk.solver.rightHandEffector.rotationWeight = p_right;
    }

    /// <summary>
    /// Copies the pose of a stance-specific grab reference into one hand's grab target. The goofy
    /// cases use the other hand for each grab, and any GrabType not listed leaves both targets as
    /// they were.
    /// </summary>
    public void SetHandIKTarget(GrabType grab)
    {
        if (MonoBehaviourSingleton<SettingsManager>.Instance.stance == Stance.Regular)
        {
            switch (grab)
            {
                case GrabType.Indy:
                    currentRightGrabTarget.position = RIndy.position;
                    currentRightGrabTarget.rotation = RIndy.rotation;

                    break;
                case GrabType.Melon:
                    currentLeftGrabTarget.position = RMelon.position;
                    currentLeftGrabTarget.rotation = RMelon.rotation;

                    break;
                case GrabType.Mute:
                    currentLeftGrabTarget.position = RMute.position;
                    currentLeftGrabTarget.rotation = RMute.rotation;
                    break;
                case GrabType.Nose:
                    currentLeftGrabTarget.position = RNose.position;
                    currentLeftGrabTarget.rotation = RNose.rotation;

                    break;
                case GrabType.Stalefish:
                    currentRightGrabTarget.position = RStale.position;
                    currentRightGrabTarget.rotation = RStale.rotation;

                    break;
                case GrabType.Tail:
                    currentRightGrabTarget.position = RTail.position;
                    currentRightGrabTarget.rotation = RTail.rotation;

                    break;
            }
        }
        else
        {
            switch (grab)
            {
                case GrabType.Indy:
                    currentLeftGrabTarget.position = GIndy.position;
                    currentLeftGrabTarget.rotation = GIndy.rotation;

                    break;
                case GrabType.Melon:
                    currentRightGrabTarget.position = GMelon.position;
                    currentRightGrabTarget.rotation = GMelon.rotation;

                    break;
                case GrabType.Mute:
                    currentRightGrabTarget.position = GMute.position;
                    currentRightGrabTarget.rotation = GMute.rotation;
                    break;
                case GrabType.Nose:
                    currentRightGrabTarget.position = GNose.position;
                    currentRightGrabTarget.rotation = GNose.rotation;

                    break;
                case GrabType.Stalefish:
                    currentLeftGrabTarget.position = GStale.position;
                    currentLeftGrabTarget.rotation = GStale.rotation;

                    break;
                case GrabType.Tail:
                    currentLeftGrabTarget.position = GTail.position;
                    currentLeftGrabTarget.rotation = GTail.rotation;

                    break;
            }
        }
    }

    /// <summary>
    /// Sets only targets, which SetIK eases toward at 10 per second for position and 5 per second
    /// for rotation.
    /// </summary>
    public void LeftIKWeight(float p_value)
	{
        _leftPositionWeight = p_value;
        _leftRotationWeight = p_value;
    }

    public void RightIKWeight(float p_value)
    {
        _rightPositionWeight = p_value;
        _rightRotationWeight = p_value;
    }

    public void SetLeftIKRotationWeight(float p_value)
	{
    }

    public void SetRightIKRotationWeight(float p_value)
	{
    }

    /// <summary>
    /// Sets both leg chains. The per-side setters below can make the two sides differ.
    /// </summary>
    public void SetKneeBendWeight(float p_value)
	{
        _finalIk.solver.leftLegChain.bendConstraint.weight = p_value;
        _finalIk.solver.rightLegChain.bendConstraint.weight = p_value;
    }

    public void SetLeftKneeBendWeight(float p_value)
    {
        _finalIk.solver.leftLegChain.bendConstraint.weight = p_value;
    }

    public void SetRightKneeBendWeight(float p_value)
    {
        _finalIk.solver.rightLegChain.bendConstraint.weight = p_value;
    }

    /// <summary>
    /// Reads only the left chain, which matches the right only after SetKneeBendWeight or equal
    /// per-side values.
    /// </summary>
    public float GetKneeBendWeight()
	{
        return _finalIk.solver.leftLegChain.bendConstraint.weight;
	}

    /// <summary>
    /// The blend rate per second used by LerpToTarget, which SetIKLerpSpeed overrides.
    /// </summary>
    [SerializeField]
    private float _lerpSpeed = 10f;

    [SerializeField]
    private float _steezeLerpSpeed = 2.5f;

    [SerializeField]
    private AnimationCurve _animCurve;

    [SerializeField]
    private Transform skaterLeftFoot;
    [SerializeField]
    private Transform skaterRightFoot;

    [SerializeField]
    private Transform skaterLeftFootTargetParent;
    [SerializeField]
    private Transform skaterRightFootTargetParent;

    [SerializeField]
    private Transform skaterLeftFootTarget;
    [SerializeField]
    private Transform skaterRightFootTarget;

    [SerializeField]
    private Transform steezeLeftFootTarget;
    [SerializeField]
    private Transform steezeRightFootTarget;

    /// <summary>
    /// The steeze-mixed skater foot poses written by SetSteezeWeight and read by PrepIK and SetIK.
    /// </summary>
    private Vector3 _skaterLeftFootPos = Vector3.zero;
    private Quaternion _skaterLeftFootRot = Quaternion.identity;
    private Vector3 _skaterRightFootPos = Vector3.zero;
    private Quaternion _skaterRightFootRot = Quaternion.identity;


    [SerializeField]
    private Transform ikAnimLeftFootTarget;
    [SerializeField]
    private Transform ikAnimRightFootTarget;

    [SerializeField]
    private Transform ikLeftFootPosition;
    [SerializeField]
    private Transform ikRightFootPosition;
    [SerializeField]
    private Transform ikLeftFootPositionOffset;
    [SerializeField]
    private Transform ikRightFootPositionOffset;

    [SerializeField]
    private Transform ikLeftFootPositionOffsetGoofy;
    [SerializeField]
    private Transform ikRightFootPositionOffsetGoofy;

    /// <summary>
    /// The foot positions blended by PrepIK before the hip-reach clamp.
    /// </summary>
    private Vector3 _leftPos = Vector3.zero;
    private Vector3 _rightPos = Vector3.zero;

    /// <summary>
    /// The foot positions after the clamp, which SetIK writes to the effectors.
    /// </summary>
    private Vector3 _finalLeftPos = Vector3.zero;
    private Vector3 _finalRightPos = Vector3.zero;

    /// <summary>
    /// Scales stick input into local foot offsets, with popOffsetScaler used for x while popping.
    /// </summary>
    public float offsetScaler = 0.05f;
    public float popOffsetScaler = 0.5f;

    [SerializeField]
    private Transform ikAnimBoard;

    /// <summary>
    /// The board whose position, velocity and angular velocity the IK body copies.
    /// </summary>
    public Rigidbody physicsBoard;

    [SerializeField]
    private Transform physicsBoardBackwards;
    
    /// <summary>
    /// The IK body that MoveAndRotateIKGameObject moves and rotates.
    /// </summary>
    public Rigidbody _ikAnim;

    //Used to rotate the hands to the board
    public Transform ikBoardCorrection;
    public Transform ikBoardForward;
    public Transform ikBoardBackward;
    public Transform currentLeftGrabTarget;
    public Transform currentRightGrabTarget;

    //Regular
    public Transform RIndy;
    public Transform RMelon;
    public Transform RMute;
    public Transform RNose;
    public Transform RTail;
    public Transform RStale;

    //Goofy
    public Transform GIndy;
    public Transform GMelon;
    public Transform GMute;
    public Transform GNose;
    public Transform GTail;
    public Transform GStale;

    /// <summary>
    /// Blend values from 0 to 1, where 0 stays on the offset or animation target and 1 goes fully
    /// to the skater foot.
    /// </summary>
    [SerializeField][Range(0f, 1f)]
    private float _ikLeftPosLerp;
    [SerializeField][Range(0f, 1f)]
    private float _ikLeftRotLerp;
    [SerializeField][Range(0f, 1f)]
    private float _ikLeftLerpPosTarget;
    [SerializeField][Range(0f, 1f)]
    private float _ikLeftLerpRotTarget;

    [SerializeField][Range(0f, 1f)]
    private float _ikRightPosLerp;
    [SerializeField][Range(0f, 1f)]
    private float _ikRightRotLerp;
    [SerializeField][Range(0f, 1f)]
    private float _ikRightLerpPosTarget;
    [SerializeField][Range(0f, 1f)]
    private float _ikRightLerpRotTarget;

    /// <summary>
    /// Caps on the steeze targets. A max of 0 disables steeze unless a foot-off state forces it.
    /// </summary>
    [SerializeField]
    private float _leftSteezeMax;
    [SerializeField]
    private float _rightSteezeMax;
    private float _leftSteezeTarget = 0f;
    [SerializeField]
    private float _leftSteezeWeight = 0f;
    private float _rightSteezeTarget = 0f;
    [SerializeField]
    private float _rightSteezeWeight = 0f;

    /// <summary>
    /// Target effector weights that SetIK eases toward. They start at 1, which is full IK.
    /// </summary>
    private float _rightPositionWeight = 1f;
    private float _leftPositionWeight = 1f;
    private float _rightRotationWeight = 1f;
    private float _leftRotationWeight = 1f;

    private Vector3 _boardPrevPos = Vector3.zero;
    private Vector3 _boardLastPos = Vector3.zero;

    public float leftHandWeight;
    public float rightHandWeight;

    public Transform rightHip;
    public Transform leftHip;

    public FullBodyBipedIK _finalIk;
    public Animator _anim;

    /// <summary>
    /// Keeps the immunity boost to once per Impact state.
    /// </summary>
    private bool _impactSet = false;

    /// <summary>
    /// Blend from the upright rotation at 0 to the board's real rotation at 1.
    /// </summary>
    private float _rotTarget = 0f;
    private float _rotLerp = 0f;

    /// <summary>
    /// Blend that removes the airborne lift as it nears 1.
    /// </summary>
    private float _catchTarget = 0f;
    private float _catchLerp = 0f;

    private float _kneeIkLerp = 0f;
    private float _kneeIkLerpTarget = 0f;

    /// <summary>
    /// The ceiling for the knee override, which eases at 3 per second.
    /// </summary>
    private float _kneeIkClamp = 0f;
    private float _kneeIkClampTarget = 0f;

    private float _kneeIkLerpOverride = 0f;

    /// <summary>
    /// The yaw in degrees between the skater's forward and the board's forward, last set while
    /// grinding.
    /// </summary>
    private float _kneeIkRotationOffset = 0f;
}

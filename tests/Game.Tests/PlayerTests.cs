/*
 * Tests for player behaviour that build a skater rig out of bare GameObjects and drive it a set
 * number of frames at a time through the inherited Add and Frames helpers. Player assembles the
 * controller graph and Ik adds a separate IK rig. F reads the rig's private transforms by name so
 * tests can place targets and check solver effectors, feet, knees and hands. The later tests sign
 * in a console user, count achievement titles in the completed list, and read per-id progress
 * after combos built from Flip, Grind and Manual values.
 */
using System.Collections.Generic;
using System.Reflection;
using BFS.ConsoleManagers.Achievements;
using BFS.ConsoleManagers.User;
using RootMotion.Dynamics;
using RootMotion.FinalIK;
using SkaterXL.Core;
using SkaterXL.Data;
using UnityEngine;
using Xunit;
using Action = RewiredConsts.Action;

namespace Game.Tests
{
    /// <summary>
    /// Each test adds components to a fresh scene; completed is an instance field, so each test
    /// starts with an empty list of achievement titles.
    /// </summary>
    public class PlayerTests : EngineTest
    {
        readonly List<string> completed = new List<string>();

        /// <summary>
        /// Makes a bare named transform at the given position; with no position it sits at the
        /// origin.
        /// </summary>
        static Transform T(string name, Vector3 position = default)
        {
            var t = new GameObject(name).transform;
            t.position = position;
            return t;
        }

        /// <summary>
        /// Compares vectors by the length of their difference, within 0.001, so float drift after
        /// several frames still passes.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, $"{expected} != {actual}");

        /// <summary>
        /// Builds a controller with one bool parameter per name and a base layer, so SetBool and
        /// GetBool on the player's animator refer to parameters that exist.
        /// </summary>
        static RuntimeAnimatorController Controller(params string[] bools)
        {
            var c = new RuntimeAnimatorController();
            foreach (string b in bools)
            {
                c.AddParameter(b, AnimatorControllerParameterType.Bool);
            }
            c.AddLayer("Base", true);
            return c;
        }

        /// <summary>
        /// The three managers are added before the player so their instances already exist when the
        /// player and its parts start in the first frame.
        /// </summary>
        static PlayerController Player()
        {
            Add<SettingsManager>();
            Add<EventManager>();
            Add<TrickManager>();
            var p = Add<PlayerController>();
            GameObject go = p.gameObject;
            p.inputController = go.AddComponent<InputController>();
            p.cameraController = go.AddComponent<CameraController>();
            // The camera sits 5 units along +x, so after a bail its forward can be checked against
            // a known direction.
            p.cameraController._actualCam = T("Camera", new Vector3(5f, 0f, 0f));
            var s = p.skaterController = Add<SkaterController>("Skater", go);
            s.skaterTransform = s.transform;
            s.skaterRigidbody = s.gameObject.AddComponent<Rigidbody>();
            s.skaterRigidbody.useGravity = false;
            // The left knee guide is half a unit up and pitched 90 degrees about x, which turns
            // its up axis to +z; the knee tests depend on both values.
            s.leftKneeGuide = T("Left Knee Guide", new Vector3(0f, 0.5f, 0f));
            s.leftKneeGuide.rotation = Quaternion.Euler(90f, 0f, 0f);
            (s.rightKneeGuide, s.leftKneeTarget, s.rightKneeTarget) = (T("Right Knee Guide"), T("Left Knee"), T("Right Knee"));
            p.boardController = Add<BoardController>("Board", go);
            p.boardController.boardTransform = p.boardController.boardMesh = p.boardController.transform;
            p.characterCustomizer = go.AddComponent<CharacterCustomizer>();
            p.characterCustomizer.boardParent = p.boardController.transform;
            p.animationController = go.AddComponent<AnimationController>();
            p.animationController.skaterAnim = s.gameObject.AddComponent<Animator>();
            // These three bools are the parameters the player's animator is given, so the tests
            // can set one and check that a respawn clears it.
            p.animationController.skaterAnim.runtimeAnimatorController = Controller("GrindTransition", "OllieTransition", "SetupTransition");
            p.respawn = go.AddComponent<Respawn>();
            p.respawn.bail = go.AddComponent<Bail>();
            p.respawn.behaviourPuppet = go.AddComponent<BehaviourPuppet>();
            p.respawn.pin = T("Pin");
            // One frame lets every added component start before a test uses the rig.
            Frames();
            return p;
        }

        // The IK rig: every transform slot gets its own object; boards are kinematic bodies.
        static IKController Ik()
        {
            var ik = Add<IKController>();
            // Walks every instance Transform field, public or not, and gives each one its own
            // object, so no slot is left null and no two slots share a transform.
            foreach (FieldInfo f in typeof(IKController).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (f.FieldType == typeof(Transform))
                {
                    f.SetValue(ik, T(f.Name));
                }
            }
            // The left foot target is parented with its world pose kept off, so it takes on the
            // pose of its parent.
            F(ik, "skaterLeftFootTarget").SetParent(F(ik, "skaterLeftFootTargetParent"), false);
            ik.physicsBoard = Add<Rigidbody>("Physics Board");
            ik._ikAnim = Add<Rigidbody>("IK Board");
            // Both boards are kinematic so no physics step moves them while the tests read
            // positions.
            ik.physicsBoard.isKinematic = ik._ikAnim.isKinematic = true;
            F(ik, "ikAnimBoard").SetParent(ik._ikAnim.transform, false);
            ik._finalIk = ik.gameObject.AddComponent<FullBodyBipedIK>();
            ik._anim = ik.gameObject.AddComponent<Animator>();
            ik._anim.runtimeAnimatorController = Controller();
            // Both hips sit one unit up; the reach checks in the first test measure foot distances
            // from this point.
            ik.leftHip.position = ik.rightHip.position = Vector3.up;
            return ik;
        }

        /// <summary>
        /// Reads a non-public field by name; if the name matches no field, GetField returns null
        /// and the call throws.
        /// </summary>
        static Transform F(IKController ik, string name) => (Transform)typeof(IKController).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ik);

        [Fact]
        public void IkFeetBlendStanceAnimatedAndSteezeTargetsWithinHipReach()
        {
            PlayerController p = Player();
            IKController ik = Ik();
            IKSolverFullBodyBiped solver = ik._finalIk.solver;
            // The right foot offset sits 1.5 below the hips at (0,1,0); the effector is expected
            // at (0,0.3,0), the point 0.7 below the hips on the same line, while the left offset
            // is about 0.54 away and is used unchanged.
            F(ik, "ikLeftFootPositionOffset").position = new Vector3(0.2f, 0.5f, 0f);
            F(ik, "ikRightFootPositionOffset").position = new Vector3(0f, -0.5f, 0f);
            F(ik, "ikLeftFootPositionOffsetGoofy").position = new Vector3(-0.2f, 0.5f, 0f);
            F(ik, "skaterLeftFoot").position = new Vector3(0.1f, 0.8f, 0.1f);
            F(ik, "steezeLeftFootTarget").position = new Vector3(0.3f, 0.9f, 0f);
            Frames(3);
            Near(new Vector3(0.2f, 0.5f, 0f), solver.leftFootEffector.position);
            Near(new Vector3(0f, 0.3f, 0f), solver.rightFootEffector.position);
            // In the riding state the expected knee target is the guide at (0,0.5,0) plus half a
            // unit along +z.
            Near(new Vector3(0f, 0.5f, 0.5f), p.skaterController.leftKneeTarget.position);
            SettingsManager.Instance.stance = Stance.Goofy;
            Frames(2);
            Near(new Vector3(-0.2f, 0.5f, 0f), solver.leftFootEffector.position);
            // After the left lerp target is set to full, the left effector is expected to reach
            // the animated foot at (0.1,0.8,0.1) within ten frames.
            ik.SetLeftLerpTarget(1f, 1f);
            Frames(10);
            Near(new Vector3(0.1f, 0.8f, 0.1f), solver.leftFootEffector.position);
            // The maximum steeze and its weight are both set to 1, and after 30 frames the
            // effector should sit on the steeze target, which is about 0.32 from the hips and
            // needs no clamping.
            ik.SetMaxSteezeLeft(1f);
            ik.SetLeftSteezeWeight(1f);
            Frames(30);
            Near(new Vector3(0.3f, 0.9f, 0f), solver.leftFootEffector.position);
            p.currentStateEnum = PlayerController.CurrentState.Grinding;
            // While grinding with the board yawed 60 degrees, the knee target is expected at the
            // guide plus 0.5 × (sin 60°, 0, cos 60°) = (0.433, 0, 0.25).
            p.boardController.boardTransform.rotation = Quaternion.Euler(0f, 60f, 0f);
            Frames(30);
            Near(new Vector3(0.433f, 0.5f, 0.25f), p.skaterController.leftKneeTarget.position);
        }

        /// <summary>
        /// Rounds to four places so weights stepped in float arithmetic compare exactly with the
        /// decimal literals.
        /// </summary>
        static (double, double) W(IKEffector e) => (System.Math.Round(e.positionWeight, 4), System.Math.Round(e.rotationWeight, 4));

        [Fact]
        public void IkWeightsEaseAtTenAndFivePerSecondButOnOffIsAtOnce()
        {
            Player();
            IKController ik = Ik();
            IKEffector foot = ik._finalIk.solver.leftFootEffector;
            Frames(3);
            // Position weight 0.6 against rotation weight 0.3 after the same three frames shows
            // the 2:1 ratio between the two easing rates.
            Assert.Equal((0.6, 0.3), W(foot));
            // OnOffIK zeroes both weights at once with no frame in between, and the two frames
            // after it show they stay at zero.
            ik.OnOffIK(0f);
            Assert.Equal((0.0, 0.0), W(foot));
            Frames(2);
            Assert.Equal((0.0, 0.0), W(foot));
            ik.LeftIKWeight(1f);
            Frames(2);
            // From zero, two frames give 0.2 and 0.1, the same 2:1 ratio as before.
            Assert.Equal((0.2, 0.1), W(foot));
        }

        [Fact]
        public void GrabTargetsUseOppositeHandsPerStance()
        {
            Player();
            IKController ik = Ik();
            // The regular and goofy Indy targets are placed on opposite sides so the assertions
            // can tell which one was chosen.
            ik.RIndy.position = Vector3.right;
            ik.GIndy.position = Vector3.left;
            // The right hand effector needs a bone transform, so the test can read where the
            // solver moved it.
            ik._finalIk.solver.rightHandEffector.bone = T("Right Hand");
            ik.SetHandIKTarget(GrabType.Indy);
            ik.SetHandIKWeight(0f, 1f);
            Frames();
            Near(Vector3.right, ik._finalIk.solver.rightHandEffector.bone.position);
            // The left grab target is its own object at the origin, so in regular stance the left
            // hand is not sent to either Indy point.
            Near(Vector3.zero, ik.currentLeftGrabTarget.position);
            SettingsManager.Instance.stance = Stance.Goofy;
            // The target is chosen again after the stance change, and the assertion follows at
            // once with no frame, so the goofy choice is made by the call itself.
            ik.SetHandIKTarget(GrabType.Indy);
            Near(Vector3.left, ik.currentLeftGrabTarget.position);
        }

        [Fact]
        public void BailGoesOffBoardAndRespawnResetsAnimationsAndRides()
        {
            PlayerController p = Player();
            Animator anim = p.animationController.skaterAnim;
            anim.SetBool("GrindTransition", true);
            // The Grind state is played halfway through and the GrindTransition bool is set, so
            // the reset checked after the respawn can be seen.
            anim.Play("Grind", 0, 0.5f);
            p.playerSM.Riding.OnBailed();
            Frames(2);
            Assert.IsType<PlayerState_OffBoard>(p.playerSM.CurrentState);
            Assert.True(p.respawn.bail.bailed);
            // A forward of -x points from the camera at x=5 back toward the origin.
            Near(Vector3.left, p.cameraController._actualCam.forward);
            p.respawn.DoRespawn();
            Assert.IsType<PlayerState_Riding>(p.playerSM.CurrentState);
            Assert.Equal(PlayerController.CurrentState.Riding, p.currentStateEnum);
            Assert.False(anim.GetBool("GrindTransition") || p.respawn.bail.bailed);
            // A full path hash of 0 after the respawn is the expected state for the player's
            // animator.
            Assert.Equal(0, anim.GetCurrentAnimatorStateInfo(0).fullPathHash);
        }

        [Fact]
        public void TutorialIsKinematicWithDiscreteCollisionAndRestoresBoth()
        {
            PlayerController p = Player();
            Rigidbody body = p.skaterController.skaterRigidbody;
            // A non-default mode is set first, so the later restore can be told apart from the
            // default.
            body.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
            p.respawn.ForceTutorial();
            Assert.IsType<PlayerState_Tutorial>(p.playerSM.CurrentState);
            Assert.Equal((true, CollisionDetectionMode.Discrete, false), (body.isKinematic, body.collisionDetectionMode, p.boardController.gameObject.activeSelf));
            // Pressing push during the tutorial sets the state enum back to Riding.
            p.playerSM.Riding.OnPushButtonPressed(false);
            Assert.Equal(PlayerController.CurrentState.Riding, p.currentStateEnum);
            p.playerSM.Riding.OnBailed();
            // A bail during the tutorial leaves the machine in the tutorial state, and discrete
            // collision stays set.
            Assert.IsType<PlayerState_Tutorial>(p.playerSM.CurrentState);
            Assert.Equal(CollisionDetectionMode.Discrete, body.collisionDetectionMode);
            // Leaving the tutorial for riding brings back the saved collision mode, turns off
            // kinematic and shows the board again.
            p.playerSM.DoTransition(typeof(PlayerState_Riding));
            Assert.Equal((false, CollisionDetectionMode.ContinuousDynamic, true), (body.isKinematic, body.collisionDetectionMode, p.boardController.gameObject.activeSelf));
        }

        [Fact]
        public void PhysicsAndPoseHelpers()
        {
            PlayerController p = Player();
            var body = Add<BoxCollider>("Body");
            body.transform.position = new Vector3(0f, 0f, 20f);
            body.enabled = false;
            var activator = Add<ColliderActivator>();
            activator.GetComponent<CapsuleCollider>().isTrigger = true;
            activator.colliders = new List<Collider> { body };
            // With one height reference at 0.6, the capsule is expected to become 1.2 tall, twice
            // that height.
            activator.HeightReferences = new[] { T("Head", new Vector3(0f, 0.6f, 0f)) };
            var other = Add<BoxCollider>("Other");
            // A kinematic body on the other collider lets trigger contacts with the activator's
            // capsule register.
            other.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            Frames(5);
            Assert.Equal(1.2f, activator.GetComponent<CapsuleCollider>().height, 3);
            Assert.True(body.enabled);
            // Moving the other collider 10 units away is expected to turn the far body off again.
            other.transform.position = new Vector3(0f, 0f, 10f);
            Frames(5);
            Assert.False(body.enabled);
            // Setting bailed is expected to switch the body on again, even with nothing
            // overlapping.
            p.respawn.bail.bailed = true;
            Frames(3);
            Assert.True(body.enabled);

            var moon = Add<Rigidbody>("Moon");
            moon.useGravity = false;
            moon.position = new Vector3(10f, 0f, 0f);
            // The moon lies on +x with its own gravity off, so after three frames its velocity is
            // expected to point along -x, toward the origin.
            Add<LocalGravity>().gravityForce = 5f;
            Frames(3);
            Near(Vector3.left, moon.velocity.normalized);
            // The skater's body, whose gravity is off, is expected to stay at zero velocity.
            Assert.Equal(Vector3.zero, p.skaterController.skaterRigidbody.velocity);

            var bent = T("Bent");
            bent.localRotation = Quaternion.Euler(0f, 90f, 0f);
            bent.gameObject.AddComponent<FixJointRestRotation>();
            // A rotation set before the component is added is expected to stay as it is.
            Near(Vector3.right, bent.forward);
            var joint = Add<FixJointRestRotation>();
            joint.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
            joint.enabled = false;
            // Disabling the component is expected to put back the rotation it had when added, and
            // enabling it again brings back the 90-degree turn.
            Near(Vector3.forward, joint.transform.forward);
            joint.enabled = true;
            Near(Vector3.right, joint.transform.forward);

            var c = Controller("Grounded");
            c.AddParameter("Speed", AnimatorControllerParameterType.Float);
            c.AddParameter("Count", AnimatorControllerParameterType.Int);
            c.AddParameter("Pop", AnimatorControllerParameterType.Trigger);
            c.AddLayer("Arms");
            var anim = Add<Animator>();
            anim.runtimeAnimatorController = c;
            anim.SetBool("Grounded", true);
            anim.SetFloat("Speed", 2f);
            anim.SetInteger("Count", 3);
            // Layer 1 is played at normalized time 2.3; after the restore the expected time is its
            // fractional part, 0.3.
            anim.Play("Wave", 1, 2.3f);
            var state = new AnimatorState(anim);
            // Rebind and the Idle play clear the animator, so every value checked after ApplyTo
            // comes from the captured state.
            anim.Rebind();
            anim.Play("Idle", 1, 0f);
            state.ApplyTo(anim);
            Assert.Equal((true, 2f, 3), (anim.GetBool("Grounded"), anim.GetFloat("Speed"), anim.GetInteger("Count")));
            Assert.True(anim.GetCurrentAnimatorStateInfo(1).IsName("Wave"));
            Assert.Equal(0.3f, anim.GetCurrentAnimatorStateInfo(1).normalizedTime, 3);
        }

        /// <summary>
        /// The primary user is signed in and the handler attached before the achievements manager
        /// is added, so the first completion is recorded.
        /// </summary>
        PlayerController Achievements(PlayerController p)
        {
            ConsoleUserManager.Instance.SignInPrimaryUser();
            AchievementsManager.OnAchievementCompleted += a => completed.Add(a.m_Title);
            Add<SkaterXLAchievementsManager>();
            return p;
        }

        /// <summary>
        /// Only the id differs between queries; the progress returned is for the signed-in primary
        /// user.
        /// </summary>
        static int Progress(int id) => AchievementsManager.Instance.GetAchievementProgress(ConsoleUserManager.Instance.PrimaryUser, new AchievementData(id, "", "", "", 1, "", "", ""));

        static void Combo(bool landed, params Trick[] tricks)
        {
            // The tricks are appended to the current combo and then EndCombo is called with the
            // landed flag.
            TrickManager.Instance.currentCombo.Tricks.AddRange(tricks);
            TrickManager.Instance.EndCombo(landed);
        }

        /// <summary>
        /// Spins are in degrees and negative values give the opposite direction; with popped false
        /// the flip does not count as popped.
        /// </summary>
        static AirTrick Flip(int flip, int spin = 0, bool popped = true) => new AirTrick { boardFlip = flip, bodySpin = spin, HasPopped = popped };

        static Grind Grind(float distance) => new Grind { distance = distance };

        [Fact]
        public void WorldPushesBailsAndLandedCombosReachThePlatform()
        {
            // Boot starts the whole program and returns a virtual joystick, so input goes through
            // the real bindings.
            var joystick = Program.Boot();
            PlayerController p = Achievements(PlayerController.Instance);
            joystick.PressButton(Action.LB);
            joystick.TapButton(Action.A);
            Frames(2);
            Assert.Equal(PlayerController.CurrentState.Pushing, p.currentStateEnum);
            // One tap of A with LB held is expected to leave the skater moving forward at exactly
            // pushForce.
            Assert.Equal(p.pushForce, p.skaterController.skaterRigidbody.velocity.z, 3);
            TrickManager.Instance.currentCombo.Tricks.Add(Flip(1));
            // A kickflip is added to the combo before the bail, and no title is completed.
            p.playerSM.Riding.OnBailed();
            Assert.Empty(completed);
            p.respawn.DoRespawn();
            Combo(true, Flip(1));
            // The landed kickflip after the respawn advances each of these four ids by exactly
            // one.
            Assert.Equal((1, 1, 1, 1), (Progress(11), Progress(16), Progress(22), Progress(1)));
            Assert.Equal(new[] { "Do a Kickflip" }, completed);
        }

        [Fact]
        public void TrickAchievementsFollowTheirRules()
        {
            Achievements(Player());
            // None of these five combos is expected to complete any title: one is not landed, and
            // the others each differ from the later combos by spin, grind length, pop or spin
            // direction.
            Combo(false, Flip(1));
            Combo(true, Flip(1, 360));
            Combo(true, Flip(1), Grind(0.2f));
            Combo(true, Grind(0.3f), Flip(0, 0, false), Grind(0.3f));
            Combo(true, Flip(-1, 720), Flip(2, -1080));
            Assert.Empty(completed);
            // The achievements manager is destroyed, and after one frame a new one is added,
            // before the next combos.
            Object.Destroy(SkaterXLAchievementsManager.Instance.gameObject);
            Frames();
            Add<SkaterXLAchievementsManager>();
            Combo(true, Flip(1));
            Combo(true, Flip(-1, -900), Grind(0.3f));
            Combo(true, Grind(1f), Flip(0), Grind(1f));
            Combo(true, Flip(1));
            // The titles are expected in this order, one for each of the four combos after the
            // manager was added again.
            Assert.Equal(new[] { "Do a Kickflip", "Flip in...", "Birbman", "Grind to Grind" }, completed);
            Assert.Equal(4, Progress(1));
        }

        [Fact]
        public void DistancesSendWholeUnitsCarryTheRestAndSkipBails()
        {
            PlayerController p = Achievements(Player());
            // Grinds of 2.5 and 0.6 total 3.1, so 3 whole units are sent and 0.1 is carried; the
            // 1.5 manual sends 1.
            Combo(true, Grind(2.5f), new Manual { duration = 1.5f });
            Combo(true, Grind(0.6f));
            Assert.Equal((3, 1), (Progress(2), Progress(3)));
            Transform board = p.boardController.boardTransform;
            // Moving the board to z=150.5 sends 150, with 0.5 still held.
            board.position = new Vector3(0f, 0f, 150.5f);
            Frames(4);
            Assert.Equal(150, Progress(7));
            // The move to z=400 happens while bailed and the respawn happens before the next move,
            // so the total is expected to stay at 150.
            p.respawn.bail.OnBailed();
            board.position = new Vector3(0f, 0f, 400f);
            Frames(4);
            p.respawn.DoRespawn();
            Frames(4);
            board.position = new Vector3(0f, 0f, 0.7f);
            Frames(4);
            Assert.Equal(150, Progress(7));
            SkaterXLAchievementsManager.Instance.enabled = false;
            // Once the manager is disabled the total is expected to read 151, one more whole unit
            // than before.
            Assert.Equal(151, Progress(7));
        }

        [Fact]
        public void RunManagerGivesAnEmptyJumpEvent()
        {
            // With no jumps recorded, the last jump event is expected to have no pop type, a zero
            // position and isSwitch false.
            JumpEvent jump = RunManager.Instance.GetLastJumpEvent();
            Assert.Same(RunManager.Instance, RunManager.Instance);
            Assert.Equal((PopType.None, Vector3.zero, false), (jump.popType, jump.position, jump.isSwitch));
        }
    }
}

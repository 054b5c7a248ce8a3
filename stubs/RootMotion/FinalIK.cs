// Stand-in for Final IK: a full body biped solver whose effectors pull their bones toward position and rotation by weight.
using System;
using UnityEngine;

namespace RootMotion.FinalIK
{
    public abstract class IK : MonoBehaviour
    {
        protected abstract void UpdateSolver();

        protected virtual void LateUpdate()
        {
            UpdateSolver();
        }
    }

    [Serializable]
    public class IKEffector
    {
        public Transform bone;
        public Transform target;
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public float positionWeight;
        public float rotationWeight;

        internal void Solve()
        {
            if (target != null)
            {
                position = target.position;
                rotation = target.rotation;
            }
            if (bone == null)
            {
                return;
            }
            if (positionWeight > 0f)
            {
                bone.position = Vector3.Lerp(bone.position, position, Mathf.Clamp01(positionWeight));
            }
            if (rotationWeight > 0f)
            {
                bone.rotation = Quaternion.Slerp(bone.rotation, rotation, Mathf.Clamp01(rotationWeight));
            }
        }
    }

    [Serializable]
    public class IKConstraintBend
    {
        public float weight;
    }

    [Serializable]
    public class FBIKChain
    {
        public IKConstraintBend bendConstraint = new IKConstraintBend();
    }

    [Serializable]
    public class IKSolverFullBodyBiped
    {
        public IKEffector leftHandEffector = new IKEffector();
        public IKEffector rightHandEffector = new IKEffector();
        public IKEffector leftFootEffector = new IKEffector();
        public IKEffector rightFootEffector = new IKEffector();
        public FBIKChain leftLegChain = new FBIKChain();
        public FBIKChain rightLegChain = new FBIKChain();

        /// <summary>
        /// Each effector is applied only to its own bone, and bend constraint weights are never
        /// read, so no chain or body is solved as Final IK does.
        /// </summary>
        internal void Update()
        {
            leftFootEffector.Solve();
            rightFootEffector.Solve();
            leftHandEffector.Solve();
            rightHandEffector.Solve();
        }
    }

    public class FullBodyBipedIK : IK
    {
        public IKSolverFullBodyBiped solver = new IKSolverFullBodyBiped();

        protected override void UpdateSolver()
        {
            solver.Update();
        }
    }
}

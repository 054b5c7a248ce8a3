// Stand-in for PuppetMaster's puppet behaviour (RootMotion.Dynamics): collision immunity that can be boosted and falls off.
using UnityEngine;

namespace RootMotion.Dynamics
{
    public class BehaviourPuppet : MonoBehaviour
    {
        public float boostFalloff = 1f;

        public float immunity { get; private set; }

        public void BoostImmunity(float immunity)
        {
            this.immunity = Mathf.Clamp01(Mathf.Max(this.immunity, immunity));
        }

        private void Update()
        {
            immunity = Mathf.MoveTowards(immunity, 0f, boostFalloff * Time.deltaTime);
        }
    }
}

// Stand-in for the Graphy performance overlay package: GraphyManager's module enums.
using UnityEngine;

namespace Tayx.Graphy
{
    public class GraphyManager : MonoBehaviour
    {
        public enum ModuleState
        {
        }

        public enum ModulePosition
        {
        }
    }
}

// Stand-in for the PoolManager package: its spawn pool component.
using UnityEngine;

namespace PathologicalGames
{
    public class SpawnPool : MonoBehaviour
    {
    }
}

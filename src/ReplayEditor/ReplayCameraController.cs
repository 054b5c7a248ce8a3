/*
 * Holds the transform that replay orbit cameras circle around.
 */
using UnityEngine;

namespace ReplayEditor
{
    public class ReplayCameraController : MonoBehaviour
    {
        public Transform OrbitCenter;
    }
}

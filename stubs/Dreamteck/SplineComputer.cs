// Stand-in for Dreamteck Splines: the spline component that grind code passes around.
using UnityEngine;

namespace Dreamteck.Splines
{
    public class SplineComputer : MonoBehaviour
    {
    }
}

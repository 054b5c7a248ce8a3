// Stand-in for the Simple Progress Bar package: its progress bar component.
using UnityEngine;

namespace SimpleProgressBar
{
    public class ProgressBar : MonoBehaviour
    {
    }
}

using UnityEngine;

namespace MapEditor
{
    // The quick selection wheel: open while its object is active.
    public class QuickSelectionController : MonoBehaviour
    {
        public static bool IsOpen { get; private set; }

        private void OnEnable()
        {
            IsOpen = true;
        }

        private void OnDisable()
        {
            IsOpen = false;
        }
    }
}

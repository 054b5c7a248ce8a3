// Stand-in for the Unity engine: UI ScrollRect.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private float m_VerticalNormalizedPosition = 1f;

        public float verticalNormalizedPosition
        {
            // Stored here; Unity computes it from content bounds.
            get => m_VerticalNormalizedPosition;
            set => m_VerticalNormalizedPosition = Mathf.Clamp01(value);
        }
    }
}

using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class PlayerColorLineRenderer : MonoBehaviour, IPlayerColorGraphic
{
    [SerializeField] private LineRenderer m_line;

    private void OnValidate()
    {
        m_line = GetComponent<LineRenderer>();
    }

    public void SetColor(Color color)
    {
        // Changes only RGB and keeps each key's alpha, so the gradient's fade survives
        // recolouring.
        Gradient gradient = m_line.colorGradient;
        GradientColorKey[] colors = gradient.colorKeys;
        for (int i = 0; i < colors.Length; i++)
        {
            colors[i].color = new Color(color.r, color.g, color.b, colors[i].color.a);
        }

        // colorGradient returns a copy, so the keys and the copy must be written back for the
        // change to take effect.
        gradient.colorKeys = colors;
        m_line.colorGradient = gradient;

        m_line.startColor = new Color(color.r, color.g, color.b, m_line.startColor.a);
        m_line.endColor = new Color(color.r, color.g, color.b, m_line.endColor.a);

        m_line.colorGradient = gradient;
    }
}

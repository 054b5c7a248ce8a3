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
        GradientColorKey[] colors = m_line.colorGradient.colorKeys;
        for (int i = 0; i < colors.Length; i++)
        {
            colors[i].color = new Color(color.r, color.g, color.b, colors[i].color.a);
        }

        // colorGradient returns a copy, so keys must be written back for the change to take
        // effect.
        m_line.colorGradient.colorKeys = colors;

        m_line.startColor = new Color(color.r, color.g, color.b, m_line.startColor.a);
        m_line.endColor = new Color(color.r, color.g, color.b, m_line.endColor.a);

        m_line.colorGradient.colorKeys = colors;
    }
}

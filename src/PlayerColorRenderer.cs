/*
 * Tints this object's renderer material with the player color unless applyPlayerColor is off;
 * OnValidate fills the renderer reference in the editor.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class PlayerColorRenderer : MonoBehaviour, IPlayerColorGraphic
{
    [SerializeField] private Renderer m_Renderer;
    public bool applyPlayerColor = true;

    private void OnValidate()
    {
        m_Renderer = GetComponent<Renderer>();
    }

    public void SetColor(Color color)
    {
        if (!applyPlayerColor)
            return;

        m_Renderer.material.color = color;
    }
}

/*
 * Shows a player name in a TextMesh and sets its color only while applyPlayerColor is on; the name
 * is always set.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class PlayerNameTextMesh : MonoBehaviour, IPlayerNameGraphic, IPlayerColorGraphic
{
    [SerializeField] private TextMesh m_text;

    public bool applyPlayerColor = true;

    GameObject IPlayerNameGraphic.gameObject => gameObject;

    private void OnValidate()
    {
        m_text = GetComponent<TextMesh>();
    }

    public void SetName(string name)
    {
        m_text.text = name;
    }

    public void SetColor(Color color)
    {
        if (!applyPlayerColor)
            return;

        m_text.color = color;
    }
}

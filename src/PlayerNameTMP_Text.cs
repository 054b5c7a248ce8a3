/*
 * Shows a player name in a TextMeshPro text. When applyPlayerColor is on, the name goes through
 * AddTMPColorChange with the last color received.
 */
using SkaterXL.Core;
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TMP_Text))]
public class PlayerNameTMP_Text : MonoBehaviour, IPlayerNameGraphic, IPlayerColorGraphic
{
    [SerializeField] private TMP_Text m_text;

    public bool applyPlayerColor = true;

    GameObject IPlayerNameGraphic.gameObject => gameObject;
    private string m_name;
    private Color m_color;

    private void OnValidate()
    {
        m_text = GetComponent<TMP_Text>();
    }

    public void SetName(string name)
    {
        this.m_name = name;

        if (applyPlayerColor)
            m_text.text = name.AddTMPColorChange(m_color);
        else
            m_text.text = name;
    }

    public void SetColor(Color color)
    {
        // The color is stored even when it is not applied, so a later SetName can still use it.
        this.m_color = color;

        if (!applyPlayerColor)
            return;

        m_text.text = m_name.AddTMPColorChange(color);
    }
}

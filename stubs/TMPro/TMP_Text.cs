// Stand-in for TextMesh Pro: text components, font assets and alignment options.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257,
        Top = 258,
        Center = 514
    }

    public class TMP_FontAsset : ScriptableObject
    {
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";

        public TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft;

        /// <summary>
        /// The text is only stored and no mesh is built, unlike TextMesh Pro.
        /// </summary>
        public virtual string text
        {
            get => m_text;
            set => m_text = value;
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}

// Stand-in for TextMesh Pro (TMPro): TMP_Text, TextMeshProUGUI (a UI label) and TextMeshPro (a label drawn
// by a MeshRenderer), with the members the game calls. Nothing is drawn; the labels keep what is set.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] Color m_GlowColor = new Color(0f, 1f, 0f, 0.5f);

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value ?? ""; }
        }

        /// <summary>The color of the glow around the letters.</summary>
        public Color glowColor
        {
            get { return m_GlowColor; }
            set { m_GlowColor = value; }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMeshPro : TMP_Text
    {
        /// <summary>The MeshRenderer that draws the label.</summary>
        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public int sortingOrder
        {
            get { return renderer.sortingOrder; }
            set { renderer.sortingOrder = value; }
        }
    }
}

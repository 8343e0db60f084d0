// Stand-in for the Unity engine's UI package (UnityEngine.UI): graphics as plain components; nothing is drawn.
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public Material material { get; set; }
        public RectTransform rectTransform => transform as RectTransform;
    }
    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }
    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get => m_Override ?? sprite; set => m_Override = value; }
        Sprite m_Override;
        public Type type { get; set; }
        public float fillAmount { get; set; } = 1f;
        public bool preserveAspect { get; set; }
    }
    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }
    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; }
    }
}

// Stand-in for the Unity engine's UI package (UnityEngine.UI): graphics as plain components; nothing is drawn.
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
    }
    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }
}

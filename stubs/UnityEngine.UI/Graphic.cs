// Stand-in for the engine's UI graphics: Graphic, Text, Image and RawImage.
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }

        // Sizes the object's rectangle to the texture.
        public void SetNativeSize()
        {
            if (texture != null)
                ((RectTransform)transform).sizeDelta = new Vector2(texture.width, texture.height);
        }
    }
}

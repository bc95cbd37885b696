// Stand-in for the engine's UI controls: InputField, Button and Slider.
namespace UnityEngine.UI
{
    public class InputField : MonoBehaviour
    {
        public string text { get; set; } = "";
    }

    public class Button : MonoBehaviour
    {
        // The Image on the same object, which the button tints.
        public Image image => GetComponent<Image>();
    }

    public class Slider : MonoBehaviour
    {
        float current;

        // Kept within the default range 0 to 1.
        public float value
        {
            get => current;
            set => current = Mathf.Clamp01(value);
        }
    }
}

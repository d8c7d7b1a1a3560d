// Stand-in for Unity's UI (UnityEngine.UI) and UnityEngine.Events: no drawing; the elements keep the
// values the scripts set. The host presses a button by the name of the method it calls.
namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
        public Color color = new Color(0.2f, 0.2f, 0.2f);
    }

    public class Image : Component
    {
        public Color color = new Color(1, 1, 1);
    }

    public struct ColorBlock
    {
        public Color disabledColor;
    }

    public class Button : Component
    {
        public bool interactable = true;
        public ColorBlock colors;
    }

    public class Slider : Component
    {
        public float minValue;
        public float maxValue = 1f;
        float current;

        // Kept between minValue and maxValue, as a slider does.
        public float value
        {
            get { return current; }
            set { current = value < minValue ? minValue : value > maxValue ? maxValue : value; }
        }
    }
}

namespace UnityEngine.Events
{
    // AdMngr imports this namespace; nothing in it is called.
    public class UnityEvent
    {
    }
}

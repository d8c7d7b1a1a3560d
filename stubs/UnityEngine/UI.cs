// Stand-in for Unity's UI (UnityEngine.UI) and UnityEngine.Events: no drawing; the elements keep the
// values the scripts set. The host presses a button that is shown: its onClick runs what the scene wired.
using System.Collections.Generic;
using UnityEngine.Events;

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
        public UnityEvent onClick = new UnityEvent();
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
    public delegate void UnityAction();

    // What a button calls when pressed, as the scene wires it.
    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            calls.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in calls) call();
        }
    }
}

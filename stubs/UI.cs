// Stand-in for the Unity engine (not Unity itself): Canvas and the UI components Image, Button and Slider (no geometry).
using UnityEngine.Events;

namespace UnityEngine
{
    public class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        public bool interactable { get; set; } = true;
    }

    public class Slider : MonoBehaviour
    {
        float current, min, max = 1f;

        public UnityEvent<float> onValueChanged { get; set; } = new UnityEvent<float>();

        public float minValue { get => min; set { min = value; this.value = current; } }
        public float maxValue { get => max; set { max = value; this.value = current; } }

        // Clamped to minValue..maxValue; a change fires onValueChanged.
        public float value
        {
            get => current;
            set
            {
                float v = Mathf.Clamp(value, min, max);
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}

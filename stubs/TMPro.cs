// Stand-in for the Unity engine (not Unity itself): TextMesh Pro text and dropdown components.
using UnityEngine;
using UnityEngine.Events;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        public string text { get; set; } = "";
        public int maxVisibleCharacters { get; set; } = 99999;
        public Color color { get; set; } = Color.white;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_Dropdown : MonoBehaviour
    {
        int current;

        public UnityEvent<int> onValueChanged { get; set; } = new UnityEvent<int>();

        // A change fires onValueChanged.
        public int value
        {
            get => current;
            set
            {
                if (value == current) return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}

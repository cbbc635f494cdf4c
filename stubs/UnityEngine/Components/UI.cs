// Stand-in for the Unity engine: the UI components the scripts use (Text, Button, Slider).
using UnityEngine.Events;

namespace UnityEngine.UI {
    public class Text : MonoBehaviour {
        public string text { get; set; } = "";
    }

    public class Selectable : MonoBehaviour {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Slider : Selectable {
        public class SliderEvent : UnityEvent<float> { }
        float min, max = 1, current;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float minValue { get => min; set { min = value; this.value = current; } }
        public float maxValue { get => max; set { max = value; this.value = current; } }
        // Clamped to minValue..maxValue; onValueChanged is raised when the value changes.
        public float value {
            get => current;
            set {
                float v = Mathf.Clamp(value, min, max);
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}

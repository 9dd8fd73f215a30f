// Stand-in for the Unity engine's UI controls (UnityEngine.UI). Setting a value raises
// onValueChanged only when the value changes, as in Unity.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    /// <summary>
    /// Has no allowSwitchOff: a grouped toggle can always be set off, while Unity with its default
    /// keeps one toggle of an active group on.
    /// </summary>
    public class ToggleGroup : MonoBehaviour
    {
    }

    public class Toggle : Selectable
    {
        bool on;

        public ToggleGroup group;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        /// <summary>
        /// Turning a grouped toggle on turns the others of its group off first.
        /// </summary>
        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (on && group)
                {
                    foreach (var other in FindToggles(group))
                    {
                        if (other != this) other.isOn = false;
                    }
                }
                onValueChanged.Invoke(on);
            }
        }

        static IEnumerable<Toggle> FindToggles(ToggleGroup group)
        {
            foreach (var go in Engine.objects.ToArray())
            {
                foreach (var t in go.GetComponents<Toggle>())
                {
                    if (t.group == group) yield return t;
                }
            }
        }
    }

    public class Slider : Selectable
    {
        float current;

        public float minValue;
        public float maxValue = 1;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float value
        {
            get => current;
            set
            {
                float clamped = Mathf.Clamp(value, minValue, maxValue);
                if (current == clamped) return;
                current = clamped;
                onValueChanged.Invoke(current);
            }
        }
    }

    public class Dropdown : Selectable
    {
        int current;

        public List<OptionData> options = new List<OptionData>();
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();

        public int value
        {
            get => current;
            set
            {
                if (current == value || options.Count == 0) return;
                current = System.Math.Clamp(value, 0, options.Count - 1);
                onValueChanged.Invoke(current);
            }
        }

        public class OptionData
        {
            public string text;

            public OptionData(string text)
            {
                this.text = text;
            }
        }
    }

    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public float fillAmount = 1;
        public bool fillClockwise = true;
    }
}

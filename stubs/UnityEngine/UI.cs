// Stand-in for Unity's UI (UnityEngine.UI, Canvas, UnityEngine.Events): the members the scripts
// call and the host wires, plus what each shows on the text screen.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        internal override string describe() { return enabled ? null : "canvas off"; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T>(T arg);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { listeners.ToList().ForEach(l => l()); }
    }

    public class UnityEvent<T>
    {
        readonly List<UnityAction<T>> listeners = new List<UnityAction<T>>();
        public void AddListener(UnityAction<T> call) { listeners.Add(call); }
        public void Invoke(T arg) { listeners.ToList().ForEach(l => l(arg)); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        internal string alpha() { return color.a < 1 ? " alpha " + color.a.ToString(CultureInfo.InvariantCulture) : string.Empty; }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }

        internal override string describe()
        {
            return enabled && sprite != null ? "image " + sprite.name + alpha() : null;
        }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }

        internal override string describe() { return texture == null ? null : "texture " + texture.name; }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = string.Empty;

        internal override string describe() { return enabled ? "\"" + text.Replace("\n", "\\n") + "\"" : null; }
    }

    public class Slider : MonoBehaviour
    {
        float current;
        /// <summary>
        /// Changing minValue or maxValue does not re-clamp the current value in this stub, unlike
        /// Unity, which clamps it again to the new range.
        /// </summary>
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1;
        public float value { get { return current; } set { current = System.Math.Max(minValue, System.Math.Min(maxValue, value)); } }

        internal override string describe() { return "slider " + value.ToString(CultureInfo.InvariantCulture); }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;

        internal string state() { return !enabled ? " (off)" : !interactable ? " (locked)" : string.Empty; }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        internal override string describe() { return "button" + state(); }
    }

    public class ToggleGroup : MonoBehaviour
    {
        /// <summary>
        /// This stub never reads allowSwitchOff, so turning off the only toggle that is on always
        /// succeeds, unlike Unity, which keeps it on when the group does not allow switching off.
        /// </summary>
        public bool allowSwitchOff { get; set; }
    }

    // Setting isOn, by code or by the user, raises onValueChanged when the value changes; in a
    // group, turning one on turns the others off.
    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        bool on;
        public ToggleGroup group { get; set; }
        public ToggleEvent onValueChanged { get; } = new ToggleEvent();

        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                if (on && group != null)
                {
                    foreach (Toggle t in Object.FindObjectsOfType<Toggle>().Where(t => t != this && t.group == group)) t.isOn = false;
                }
                onValueChanged.Invoke(on);
            }
        }

        internal override string describe() { return "toggle " + (on ? "on" : "off") + state(); }
    }
}

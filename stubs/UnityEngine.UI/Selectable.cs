// Stands in for UnityEngine.UI controls: Selectable, SpriteState, Button, Toggle, Slider, Dropdown, InputField.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        private Image _image;

        public bool interactable { get; set; } = true;
        public SpriteState spriteState { get; set; }

        /// <summary>Unwired, it is the Image on its own object, as the editor wires a new control.</summary>
        public Image image { get { return _image ? _image : GetComponent<Image>(); } set { _image = value; } }

        public Selectable FindSelectableOnUp() { return FindSelectable(Vector3.up); }
        public Selectable FindSelectableOnDown() { return FindSelectable(Vector3.down); }

        // Automatic navigation: of the active interactable controls lying that way, the one with the
        // best ratio of distance along the direction to squared distance (near and straight ahead wins).
        private Selectable FindSelectable(Vector3 dir)
        {
            Selectable best = null;
            float bestScore = 0f;
            foreach (Selectable s in FindObjectsOfType<Selectable>())
            {
                if (s == this || !s.IsActive() || !s.interactable) continue;
                Vector3 v = s.transform.position - transform.position;
                float along = Vector3.Dot(dir, v);
                if (along <= 0f) continue;
                float score = along / v.sqrMagnitude;
                if (score > bestScore)
                {
                    bestScore = score;
                    best = s;
                }
            }
            return best;
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        private float _value;

        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float value
        {
            get { return _value; }
            set
            {
                value = Mathf.Clamp(value, minValue, maxValue);
                if (_value == value) return;
                _value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData(string text) { this.text = text; }

            public string text { get; set; }
        }

        public class DropdownEvent : UnityEvent<int> { }

        private int _value;

        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        /// <summary>Index of the chosen option; kept within the options, unchanged while there are none.</summary>
        public int value
        {
            get { return _value; }
            set
            {
                if (options.Count == 0) return;
                value = Mathf.Clamp(value, 0, options.Count - 1);
                if (_value == value) return;
                _value = value;
                onValueChanged.Invoke(value);
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            _value = 0;
        }

        public void AddOptions(List<string> texts)
        {
            foreach (string t in texts) options.Add(new OptionData(t));
        }
    }

    public class InputField : Selectable
    {
        /// <summary>Clicking the field selects it for typing.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && interactable && EventSystem.current) EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }
}

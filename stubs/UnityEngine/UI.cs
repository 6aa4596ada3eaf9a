// Stand-in for UnityEngine.UI (the Unity engine does not run here): the widgets' state, no drawing;
// a Text's new content is handed to the frame loop's renderer, which prints it while it is shown.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        private string _text = string.Empty;
        internal string shown = string.Empty;
        public int fontSize = 14;

        public string text
        {
            get => _text;
            set
            {
                _text = value ?? string.Empty;
                Engine.changed.Add(this);
            }
        }

        internal override void OnEnterEnabled() => Engine.changed.Add(this);
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        private bool _is_on;
        public bool isOn
        {
            get => _is_on;
            set { if (_is_on != value) { _is_on = value; onValueChanged.Invoke(value); } }
        }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }
        public SubmitEvent onEndEdit = new SubmitEvent();
        /// <summary>玩家输入的内容</summary>
        public string text = string.Empty;
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public Sprite image;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }

        public class DropdownEvent : UnityEvent<int> { }

        public Text captionText;
        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        private int _value;

        // 设定选项时显示其文字并触发 onValueChanged，如 Unity
        public int value
        {
            get => _value;
            set
            {
                if (options.Count > 0) value = System.Math.Clamp(value, 0, options.Count - 1);
                if (_value == value) return;
                _value = value;
                RefreshShownValue();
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
            foreach (var t in texts) options.Add(new OptionData(t));
            RefreshShownValue();
        }

        public void AddOptions(List<OptionData> datas)
        {
            options.AddRange(datas);
            RefreshShownValue();
        }

        public void RefreshShownValue()
        {
            if (captionText != null && _value < options.Count) captionText.text = options[_value].text;
        }
    }
}

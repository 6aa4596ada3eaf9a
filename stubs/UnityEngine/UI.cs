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
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class InputField : MonoBehaviour
    {
        /// <summary>玩家输入的内容</summary>
        public string text = string.Empty;
    }

    public class Dropdown : MonoBehaviour
    {
        public class OptionData
        {
            public string text;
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
                // In this stub, with no options the value is stored unclamped and onValueChanged
                // still fires; Unity's Dropdown instead ignores the assignment when the option
                // list is empty.
                if (options.Count > 0) value = System.Math.Clamp(value, 0, options.Count - 1);
                if (_value == value) return;
                _value = value;
                RefreshShownValue();
                onValueChanged.Invoke(value);
            }
        }

        private void RefreshShownValue()
        {
            if (captionText != null && _value < options.Count) captionText.text = options[_value].text;
        }
    }
}

/*
 * A popup with a title, content, an optional prompt line and up to three buttons. Callers call
 * ResetButton, then SetButton for each button they need. Awake resets first, so all buttons and
 * the prompt start hidden.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PopupControl : MonoBehaviour {
	// 标题
    public Text TitleText;
	// 内容
	public Text ContentText;
	public Text PromptText;
	// 左边按钮
	public Button LeftButton;
	// 右边按钮
	public Button RightButton;
	// 中间按钮
	public Button MiddleButton;

	#region unity method

	public void PlaySound(string sound) {
		SoundControl.Instance.PlayEffect(sound);
	}

	public void SetTitle(string info) {
		TitleText.text = info;
	}

	public void SetContent(string info) {
		// The content is prefixed with a fixed greeting line and an indent before the given text.
		ContentText.text = $"校长大人:\n　　{info}";
	}

	public void SetPrompt(string info) {
		PromptText.text = info;
		PromptText.gameObject.SetActive(true);
	}

	public void SetButton(PopupButton button, string name, UnityAction call) {
        Button show_button;
        switch(button) {
            case PopupButton.Left: {
                show_button = LeftButton;
            } break;
            case PopupButton.Right: {
                show_button = RightButton;
            } break;
            // Any value other than Left or Right selects the middle button.
            default: {
                show_button = MiddleButton;
            } break;
        }
        show_button.gameObject.SetActive(true);
		show_button.transform.GetChild(0).GetComponent<Text>().text = name;
        // Listeners accumulate until ResetButton is called, so setting the same button twice makes
        // a click run both callbacks.
        show_button.onClick.AddListener(call);
    }

    public void ResetButton() {
        LeftButton.onClick.RemoveAllListeners();
        RightButton.onClick.RemoveAllListeners();
        MiddleButton.onClick.RemoveAllListeners();
        LeftButton.gameObject.SetActive(false);
        RightButton.gameObject.SetActive(false);
        MiddleButton.gameObject.SetActive(false);
		PromptText.gameObject.SetActive(false);
    }

	private void Awake() {
        ResetButton();
    }

	#endregion
}

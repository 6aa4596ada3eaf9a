/*
 * A confirm dialog with a title, content, an error prompt, and either one middle button or a pair
 * of cancel and confirm buttons. Show picks the layout and attaches the callbacks, and Hide clears
 * every callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PromptControl : MonoBehaviour {
	// 标题
    public Text TitleText;
	// 内容
	public Text ContentText;
	// 提示信息
	public Text PromptText;
	// 取消按钮
	public Button CancelButton;
	// 中间按钮
	public Button MiddleButton;
	// 确认按钮
	public Button ConfirmButton;

	private void Awake() {
		PromptText.gameObject.SetActive(false);
	}

	#region unity method

	public void SetTitle(string info) {
		TitleText.text = info;
	}

	public void SetContent(string info) {
		ContentText.text = info;
	}

	/// <summary>
	/// Shows the prompt line without closing the dialog, so callers can report an error while the
	/// buttons stay live.
	/// </summary>
	public void SetPrompt(string info) {
		PromptText.text = info;
		PromptText.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Listeners are removed only by Hide, so each Show must be followed by Hide before the next
	/// Show; otherwise earlier callbacks also fire.
	/// </summary>
	public void Show(UnityAction ok_event) {
        this.gameObject.SetActive(true);
		PromptText.gameObject.SetActive(false);
		MiddleButton.gameObject.SetActive(true);
		CancelButton.gameObject.SetActive(false);
		ConfirmButton.gameObject.SetActive(false);
		MiddleButton.onClick.AddListener(ok_event);
    }

	public void Show(UnityAction cancel_event, UnityAction confirm_event) {
        this.gameObject.SetActive(true);
		PromptText.gameObject.SetActive(false);
		MiddleButton.gameObject.SetActive(false);
		CancelButton.gameObject.SetActive(true);
		ConfirmButton.gameObject.SetActive(true);
		CancelButton.onClick.AddListener(cancel_event);
		ConfirmButton.onClick.AddListener(confirm_event);
	}

	public void Hide() {
		this.gameObject.SetActive(false);
		PromptText.gameObject.SetActive(false);
		MiddleButton.onClick.RemoveAllListeners();
		CancelButton.onClick.RemoveAllListeners();
		ConfirmButton.onClick.RemoveAllListeners();
	}

	#endregion
}

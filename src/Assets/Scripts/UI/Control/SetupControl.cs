using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 设置面板控制类
/// </summary>
public class SetupControl : MonoBehaviour
{
	/// <summary>
	/// Set by Show. Hide alone never calls it; only OnCloseClick does.
	/// </summary>
	UnityAction _close_event;

	// Use this for initialization
	void Awake() {
		_close_event = null;
	}

	/// <summary>
	/// 显示设置面板
	/// </summary>
	/// <param name="close_event">设置面板关闭时调用的事件</param>
	public void Show(UnityAction close_event) {
		gameObject.SetActive(true);
		_close_event = close_event;
	}

	/// <summary>
	/// 隐藏设置面板
	/// </summary>
	public void Hide() {
		gameObject.SetActive(false);
	}

	/// <summary>
	/// 点击确认按钮时调用
	/// </summary>
	public void OnCloseClick() {
		Hide();
		if(_close_event != null) {
			_close_event();
		}
	}
}

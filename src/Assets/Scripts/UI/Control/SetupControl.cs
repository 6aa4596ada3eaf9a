using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 설정창 조작 클래스.
/// </summary>
public class SetupControl : MonoBehaviour
{
	UnityAction _close_event;

	// Use this for initialization
	void Awake() {
		_close_event = null;
	}

	/// <summary>
	/// 설정창 보임.
	/// </summary>
	/// <param name="close_event">설정창이 닫힐 때 호출할 이벤트</param>
	public void Show(UnityAction close_event) {
		gameObject.SetActive(true);
		_close_event = close_event;
	}

	/// <summary>
	/// 설정창 숨김.
	/// </summary>
	public void Hide() {
		gameObject.SetActive(false);
	}

	/// <summary>
	/// 확인 버튼이 클릭되면 호출.
	/// </summary>
	public void OnCloseClick() {
		Hide();
		if(_close_event != null) {
			_close_event();
		}
	}
}

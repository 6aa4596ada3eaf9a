/*
 * Shows a sponsor message with one button whose action comes from the caller, and pauses normal
 * play while open: Show moves StageManager from Work to Special, and Hide restores the state
 * recorded by Show.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// 赞助界面
/// </summary>
public class SponsorControl : MonoBehaviour {
    /// <summary>
    /// 内容显示组件
    /// </summary>
    public Text ContentText;
    /// <summary>
    /// 中间按钮
    /// </summary>
    public Button MiddleButton;

    private StageState _state;

    private void Awake() {
        _state = StageManager.Instance.State;
    }

    /// <summary>
    /// 设置显示内容
    /// </summary>
    public void SetContent(string info) {
        ContentText.text = info;
    }

    /// <summary>
    /// 显示界面
    /// </summary>
    public void Show(UnityAction ok_event) {
        gameObject.SetActive(true);
        MiddleButton.gameObject.SetActive(true);
        // Hide removes this listener again, so each Show/Hide pair adds and clears one handler.
        MiddleButton.onClick.AddListener(ok_event);
        _state = StageManager.Instance.State;
        if (_state == StageState.Work) {
            StageManager.Instance.State = StageState.Special;
        }
    }

    /// <summary>
    /// 隐藏界面
    /// </summary>
    public void Hide() {
        gameObject.SetActive(false);
        // Restores the state saved by Show, or by Awake if Show never ran.
        StageManager.Instance.State = _state;
        MiddleButton.onClick.RemoveAllListeners();
    }
}

/*
 * Save slot screen with an auto-save entry plus one fixed slot per child of ListPanel; each slot
 * can continue, restart, delete or create a game. Slot position index maps to save ident index+1
 * in DataManager. Restart and delete go through NextPanel, whose shared Cancel and Confirm buttons
 * are rebound for each request. Continue and create run the close callback first and then hand off
 * to GameControl.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using HeadMaster.Conf;
using HeadMaster.Data;

public class SaveControl : MonoBehaviour {
	// 主面板 
	public GameObject ListPanel;
	// 次一级面板
	public GameObject NextPanel;
	// 自动存档面板
	public GameObject AutoPanel;
	// 信息
	public Text ContentText;
	// 取消按钮
	public Button CancelButton;
	// 确认按钮
	public Button ConfirmButton;
	// 返回事件
	private UnityAction _close_event;

	#region unity method

	private void Awake() {
		_close_event = null;
	}

	public void Show(UnityAction close_event) {
		// NextPanel is hidden first so that a confirmation left open on an earlier visit doesn't
		// reappear.
		NextPanel.SetActive(false);
		this.gameObject.SetActive(true);
		_close_event = close_event;
		ShowAutoData();
		ShowListData();
	}

	public void Hide() {
		this.gameObject.SetActive(false);
	}

    public void OnCloseClick() {
		Hide();
		if(_close_event != null) {
			_close_event();
		}
    }

	#endregion

	#region private

	private void ShowAutoData() {
		var title = AutoPanel.transform.GetChild(0).GetComponent<Text>();
		var name = AutoPanel.transform.GetChild(1).GetComponent<Text>();
		var time = AutoPanel.transform.GetChild(2).GetComponent<Text>();
        var continue_button = AutoPanel.transform.GetChild(3).GetComponent<Button>();
        // The button's listeners are cleared on every Show, so repeated opens don't stack handlers
        // on the reused button.
        continue_button.onClick.RemoveAllListeners();
        var item = GameControl.Instance.DataManager.GetAuto();
		// With no auto-save only the title shows; with one, the title is replaced by the name, the
		// date and a continue button.
		if(item == null) {
			title.gameObject.SetActive(true);
			name.gameObject.SetActive(false);
			time.gameObject.SetActive(false);
			continue_button.gameObject.SetActive(false);
		}else {
			name.text = item.Name;
			time.text = $"{item.Year}年{item.Month}月{item.Day}日";
			title.gameObject.SetActive(false);
			name.gameObject.SetActive(true);
			time.gameObject.SetActive(true);
			continue_button.gameObject.SetActive(true);
			continue_button.onClick.AddListener(OnContinueAutoClick);
		}
	}

	private void ShowListData() {
		for(var index=0; index<ListPanel.transform.childCount; ++index) {
			SetListItem(index, ListPanel.transform.GetChild(index));
		}
	}

	/// <summary>
	/// Slot children must be ordered as name, date, empty prompt, continue, restart, delete,
	/// create.
	/// </summary>
	private bool SetListItem(int index, Transform slot) {
		var name = slot.GetChild(0).GetComponent<Text>();
		var time = slot.GetChild(1).GetComponent<Text>();
		var prompt = slot.GetChild(2).GetComponent<Text>();
		var continue_button = slot.GetChild(3).GetComponent<Button>();
		var reopen_button = slot.GetChild(4).GetComponent<Button>();
		var delete_button = slot.GetChild(5).GetComponent<Button>();
		var create_button = slot.GetChild(6).GetComponent<Button>();
        continue_button.onClick.RemoveAllListeners();
        reopen_button.onClick.RemoveAllListeners();
        delete_button.onClick.RemoveAllListeners();
        create_button.onClick.RemoveAllListeners();

		// Idents are one-based, so the first slot, index 0, reads save 1.
		var item = GameControl.Instance.DataManager.Get(index+1);
		if(item == null) {
			name.gameObject.SetActive(false);
			time.gameObject.SetActive(false);
			prompt.gameObject.SetActive(true);
			continue_button.gameObject.SetActive(false);
			reopen_button.gameObject.SetActive(false);
			delete_button.gameObject.SetActive(false);
			create_button.gameObject.SetActive(true);
			// The lambda captures this call's index parameter, so each slot's button carries its
			// own ident.
			create_button.onClick.AddListener(()=> {
				OnCreateClick(index+1);
			});
		}else {
			name.text = item.Name;
			time.text = $"{item.Year}年{item.Month}月{item.Day}日";
			name.gameObject.SetActive(true);
			time.gameObject.SetActive(true);
			prompt.gameObject.SetActive(false);
			continue_button.gameObject.SetActive(true);
			reopen_button.gameObject.SetActive(true);
			delete_button.gameObject.SetActive(true);
			create_button.gameObject.SetActive(false);
			continue_button.onClick.AddListener(()=> {
				OnContinueClick(index+1);
			});
			reopen_button.onClick.AddListener(()=> {
				OnReopenClick(index+1);
			});
			delete_button.onClick.AddListener(()=> {
				OnDeleteClick(index+1);
			});
		}
		
		slot.gameObject.SetActive(true);
		return true;
	}

	// 继续游戏
	private void OnContinueClick(int ident) {
		// Closing runs the close callback before loading, so whatever that callback triggers
		// happens before the load.
		OnCloseClick();
		GameControl.Instance.Load(ident);
	}

	private void OnContinueAutoClick() {
		OnCloseClick();
		GameControl.Instance.LoadAuto();
	}

	// 重启游戏
	private void OnReopenClick(int ident) {
        // This handler is bound only on slots that held a save when they were drawn, so item is
        // expected to be present.
        var item = GameControl.Instance.DataManager.Get(ident);
		ContentText.text = string.Format("确认重开{0}存档吗？", item.Name);
        CancelButton.onClick.RemoveAllListeners();
		ConfirmButton.onClick.RemoveAllListeners();
		// Cancel and Confirm are shared with delete, so both are cleared and rebound for this
		// request.
		CancelButton.onClick.AddListener(OnNextCancel);
		ConfirmButton.onClick.AddListener(()=> {
			OnNextConfirm(ident, true);
		});
		NextPanel.SetActive(true);
	}

	// 删除存档
	private void OnDeleteClick(int ident) {
        var item = GameControl.Instance.DataManager.Get(ident);
		ContentText.text = string.Format("确认删除{0}存档吗？", item.Name);
        CancelButton.onClick.RemoveAllListeners();
		ConfirmButton.onClick.RemoveAllListeners();
		CancelButton.onClick.AddListener(OnNextCancel);
		ConfirmButton.onClick.AddListener(()=> {
			OnNextConfirm(ident, false);
		});
		NextPanel.SetActive(true);
	}

	// 创建存档
	private void OnCreateClick(int ident) {
		OnCloseClick();
        GameControl.Instance.Create(ident);
	}

	private void OnNextCancel() {
		NextPanel.SetActive(false);
	}

	private void OnNextConfirm(int ident, bool flag) {
		if(flag) {
			// Restart deletes the save, then creates a fresh one in the same slot, which also
			// closes this screen.
			GameControl.Instance.DataManager.Del(ident);
			OnCreateClick(ident);
			NextPanel.SetActive(false);
		}else {
			// Delete redraws only the affected slot; ident 3 redraws child 2 as an empty slot.
			var index = ident - 1;
			GameControl.Instance.DataManager.Del(ident);
			SetListItem(index, ListPanel.transform.GetChild(index));
			NextPanel.SetActive(false);
		}
	}
	#endregion
}

/*
 * Lists school policies that can be enabled or cancelled, and applies the player's choice. Show
 * stores a close callback and fills the shared list through ShowList. Enabling goes through a
 * PromptControl confirm dialog that charges the cost, while cancelling removes the policy at once.
 * Each change rebuilds the list.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using HeadMaster.Conf;
using HeadMaster.Data;

public class PolicyControl : MonoBehaviour {
	// 列表
	public ListControl ListControl;
	// 提示
	public PromptControl PromptControl;
	/// 返回事件
	private UnityAction _close_event;

	#region unity method

	private void Awake() {
		_close_event = null;
	}

	public void Show(UnityAction close_event) {
		this.gameObject.SetActive(true);
		_close_event = close_event;
		ListControl.LoadData(ShowList);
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

	/// <summary>
	/// Policies with show equal to 0 are skipped. Within each group, an active policy is listed
	/// alone with a cancel button; if none is active, every shown policy in the group is listed
	/// with an enable button. A group of three whose second policy is active gives one row.
	/// </summary>
	private void ShowData(ref int index, ref float height) {
		var exist_policy = false;
		foreach(var policys in ConfManager.Instance.SchoolPolicys.Values) {
			exist_policy = false;
			foreach(var policy in policys.Values) {
				if(policy.show == 0) { continue; }
				if(StageManager.Instance.SchoolInfo.PolicyInfo.HasExist(policy.id)) {
					ShowItem(index, policy, true, ref height);
					index = index + 1;
					exist_policy = true;
					break;
				}
			}
			if(!exist_policy) {
				foreach(var policy in policys.Values) {
					if(policy.show == 0) { continue; }
					ShowItem(index, policy, false, ref height);
					index = index + 1;
				}
			}
		}
	}

	/// <summary>
	/// Row layout: child 0 holds the id, child 1 the name, and child 2 the button, whose first
	/// child is its label.
	/// </summary>
	private void ShowItem(int index, SchoolPolicy conf, bool exist, ref float height) {
		var item = ListControl.GetChild(index, "Prefab/PolicyItem");
		item.GetChild(0).GetComponent<Text>().text = conf.id.ToString();
		item.GetChild(1).GetComponent<Text>().text = conf.name;
		var button = item.GetChild(2).GetComponent<Button>();
		// Rows are reused across rebuilds, so old click handlers must be cleared before the new
		// one is added.
		button.onClick.RemoveAllListeners();
		if(exist) {
			button.transform.GetChild(0).GetComponent<Text>().text = conf.unuse;
			button.onClick.AddListener(()=> {
				OnCancelClick(conf);
			});
		}else {
			button.transform.GetChild(0).GetComponent<Text>().text = conf.use;
			button.onClick.AddListener(()=> {
				OnHandleClick(conf);
			});
		}
		item.gameObject.SetActive(true);
		height = height + item.GetComponent<RectTransform>().sizeDelta.y;
	}
	
	private void OnCancelClick(SchoolPolicy conf) {
		StageManager.Instance.SchoolInfo.PolicyInfo.DelPolicy(conf.id);
		ListControl.LoadData(ShowList);
	}
	private void OnHandleClick(SchoolPolicy conf) {
		PromptControl.SetTitle("政策");
		PromptControl.SetContent(ConfManager.Instance.PromptKeys[conf.prompt]);
		PromptControl.Show(OnHandleCancel, ()=> {
			OnHandleConfirm(conf);
		});
	}

	private void OnHandleCancel() {
		PromptControl.Hide();
	}
	private void OnHandleConfirm(SchoolPolicy conf) {
		// When the cost can't be paid, the dialog stays open with a prompt and no policy is set.
		if(!StageManager.Instance.SchoolInfo.DecreaseMoney(conf.cost)) {
			PromptControl.SetPrompt(ConfManager.Instance.PromptKeys["MoneyLess"]);
			return;
		}
		PromptControl.Hide();
		StageManager.Instance.SchoolInfo.PolicyInfo.SetPolicy(conf.id, conf.day);
		ListControl.LoadData(ShowList);
	}

	private void ShowList(ref int index, ref float height) {
		ShowData(ref index, ref height);
	}
}

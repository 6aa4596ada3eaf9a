/*
 * Fetches the ranking from a remote HTTP service and shows it in a list. Show stores the close
 * callback and sends a GET that carries the school's name and prestige. Callback either fills
 * ListControl with ranked rows or, on any failure, hides the list, shows PromptText and displays
 * the rank as "--".
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using System.Collections;
using UnityEngine.Events;

using HeadMaster.Conf;

public class RankControl : MonoBehaviour {
	public Text PromptText;
	// 当前排行
	public Text RankText;
	// 列表
	public ListControl ListControl;
	private UnityAction _close_event;

	#region unity method

	private void Awake() {
		_close_event = null;
	}

	public void Show(UnityAction close_event) {
		this.gameObject.SetActive(true);
		_close_event = close_event;
		ServerRank();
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

	#region 服务器

	private void ServerRank() {
		var sb = new StringBuilder();
		sb.Append("http://ranking.example:8080/rank.php");
        sb.Append("?plat_id=");
        sb.Append(GameConfig.PlatID);
        sb.Append("&game_id=");
        sb.Append(GameConfig.GameID);
        sb.Append("&user_name=");
        // The school name is escaped because it may contain characters that a query string can't
        // carry raw.
        sb.Append(WWW.EscapeURL(StageManager.Instance.SchoolInfo.Name));
        sb.Append("&record=");
        sb.Append(StageManager.Instance.SchoolInfo.Prestige);
        sb.Append("&user_key=");
        // The user key joins the device identifier and the DataManager ident with a hyphen.
        sb.Append(SystemInfo.deviceUniqueIdentifier);
        sb.Append("-");
        sb.Append(GameControl.Instance.DataManager.GetIdent());
        HttpService.Instance.AsyncGet(sb.ToString(), Callback);
	}

	private void Callback(bool flag, string data) {
		if(flag) {
			// A non-JSON body, a missing field or a non-integer code throws into the empty catch,
			// which falls through to the failure display.
			try {
				var response = MiniJson.jsonDecode(data) as Hashtable;
				if(int.Parse(response["code"].ToString()) == 0) {
					var list = response["rank_list"] as ArrayList;
					if(list.Count > 0) {
						var rank = int.Parse(response["rank"].ToString());
						ListControl.gameObject.SetActive(true);
						PromptText.gameObject.SetActive(false);
						RankText.text = string.Format(ConfManager.Instance.PromptKeys["RankShow"], rank);
						ListControl.LoadData((ref int index, ref float height)=> {
							ShowData(list, ref index, ref height);
						});
						// Returning here skips the failure display below.
						return;
					}
				}
			}catch {
			}
		}
		RankText.text = string.Format(ConfManager.Instance.PromptKeys["RankShow"], "--");
		ListControl.gameObject.SetActive(false);
		PromptText.gameObject.SetActive(true);
	}

	private void ShowData(ArrayList list, ref int index, ref float height) {
		foreach(var l in list) {
			ShowItem(index, l as Hashtable, ref height);
			index = index + 1;
		}
	}

	private void ShowItem(int index, Hashtable table, ref float height) {
		var record = int.Parse(table["record"].ToString());
		// The record value is mapped to a school level name through GetSchoolLevel.
		var levelname = ConfManager.Instance.GetSchoolLevel(record).name;
		var item = ListControl.GetChild(index, "Prefab/RankItem");
		// The shown position is index plus one, so the first row reads 1, and rows follow the
		// order of the server's list.
		item.GetChild(0).GetComponent<Text>().text = (index+1).ToString();
		item.GetChild(1).GetComponent<Text>().text = table["name"].ToString();
		item.GetChild(2).GetComponent<Text>().text = levelname;
		item.GetChild(3).GetComponent<Text>().text = table["time"].ToString();
		item.gameObject.SetActive(true);
		height = height + item.GetComponent<RectTransform>().sizeDelta.y;
	}
	
	#endregion
}

/*
 * Handles the in-stage menu. Side-panel buttons toggle one of four panels and set the stage to
 * Pause or Work, depending on whether the menu panel is open. Detail buttons record which panels
 * were showing, hide them all, and restore them when the opened control closes. It also locks the
 * menu button in blocking states, uploads save records and pays sponsor money after an ad.
 */
using System.Text;
using System.Collections;
using System.Collections.Generic;
using HeadMaster.Conf;
using HeadMaster.Data;
using UnityEngine;
using UnityEngine.UI;

public class HandleControl : MonoBehaviour
{
	public GameObject ShareObj;
	public GameObject MenuObj;
	public GameObject MenuPanel;
	public GameObject SchoolPanel;
	public GameObject TeacherPanel;
	public GameObject StudentPanel;
	public GameObject SystemPanel;
	public BuildControl BuildControl;
	public TdetailControl TdetailControl;
	public SdetailControl SdetailControl;
	public SetupControl SetupControl;
	public StatusControl StatusControl;
	public PolicyControl PolicyControl;
	public CorporControl CorporControl;
	public RankControl RankControl;
	public SponsorControl SponsorControl;
	public AchieveControl AchieveControl;
	/// <summary>
	/// Each main panel's visibility as last recorded by HidePanel; ShowPanel replays it.
	/// </summary>
	private Dictionary<GameObject, bool> _panel_record;
	
	void Awake ()
	{
		_panel_record = new Dictionary<GameObject, bool> ();
		// Applies the current stage state at once instead of waiting for the next change.
		StageManager.Instance.OnStateChange += OnStateChange;
		OnStateChange ();
		ShareObj.SetActive (false);
	}
	
	void Start ()
	{
		HidePanel ();
	}
	
	private void OnStateChange ()
	{
		switch (StageManager.Instance.State) {
		case StageState.Guide:
		case StageState.Popup:
		case StageState.Special:
			// In Guide, Popup and Special states the menu button is hidden and unclickable.
			MenuObj.transform.GetChild (0).gameObject.SetActive (false);
			MenuObj.GetComponent<Button> ().enabled = false;
			break;
		case StageState.Init:
			// Init also drops the record and closes every panel, so a later ShowPanel reopens
			// nothing.
			_panel_record.Clear ();
			MenuPanel.SetActive (false);
			SchoolPanel.SetActive (false);
			TeacherPanel.SetActive (false);
			StudentPanel.SetActive (false);
			SystemPanel.SetActive (false);
			MenuObj.transform.GetChild (0).gameObject.SetActive (false);
			MenuObj.GetComponent<Button> ().enabled = false;
			break;
		default:
			MenuObj.transform.GetChild (0).gameObject.SetActive (true);
			MenuObj.GetComponent<Button> ().enabled = true;
			break;
		}
	}
	
	/// <summary>
	/// 隐藏全部界面
	/// </summary>
	private void HidePanel ()
	{
		_panel_record.Clear ();
		_panel_record.Add (MenuPanel, MenuPanel.activeSelf);
		_panel_record.Add (SchoolPanel, SchoolPanel.activeSelf);
		_panel_record.Add (TeacherPanel, TeacherPanel.activeSelf);
		_panel_record.Add (StudentPanel, StudentPanel.activeSelf);
		_panel_record.Add (SystemPanel, SystemPanel.activeSelf);
		MenuPanel.SetActive (false);
		SchoolPanel.SetActive (false);
		TeacherPanel.SetActive (false);
		StudentPanel.SetActive (false);
		SystemPanel.SetActive (false);
	}
	
	/// <summary>
	/// 显示记录的界面
	/// </summary>
	private void ShowPanel ()
	{
		foreach (KeyValuePair<GameObject, bool> entry in _panel_record) {
			entry.Key.SetActive (entry.Value);
		}
	}
	
	/// <summary>
	/// 设置界面 
	/// </summary>
	private void SetPanel (GameObject panel)
	{
		// Visibility is read before the side panels close. A click on the open panel therefore
		// closes it, and a click on any other panel opens that one alone.
		bool flag = panel.activeSelf;
		SchoolPanel.SetActive (false);
		TeacherPanel.SetActive (false);
		StudentPanel.SetActive (false);
		SystemPanel.SetActive (false);
		if (flag == true) {
			panel.SetActive (false);
		} else {
			panel.SetActive (true);
		}
		// MenuPanel is not closed above, and its state alone decides the stage state. Clicking the
		// menu while it is closed opens it and pauses; clicking again closes it and resumes Work.
		if (MenuPanel.activeSelf == true) {
			StageManager.Instance.State = StageState.Pause;	
		} else {
			StageManager.Instance.State = StageState.Work;
		}
	}
	
	/// <summary>
	/// 保存按钮
	/// </summary>
	public void OnSaveClick ()
	{
		// The local save runs first. The server result arrives later through OnSaveCall.
		StageManager.Instance.SaveData (false);
		ServerSave ();
	}
	
	/// <summary>
	/// 菜单按钮
	/// </summary>
	public void OnMenuClick ()
	{
		SetPanel (MenuPanel);
	}
	
	/// <summary>
	/// 分享按钮
	/// </summary>
	public void OnShareClick ()
	{
	}
	
	/// <summary>
	/// 学校按钮
	/// </summary>
	public void OnSchoolClick ()
	{
		SetPanel (SchoolPanel);
	}
	
	/// <summary>
	/// 师资按钮
	/// </summary>
	public void OnTeacherClick ()
	{
		SetPanel (TeacherPanel);
	}
	
	/// <summary>
	/// 学生按钮
	/// </summary>
	public void OnStudentClick ()
	{
		SetPanel (StudentPanel);
	}
	
	/// <summary>
	/// 系统按钮
	/// </summary>
	public void OnSystemClick ()
	{
		SetPanel (SystemPanel);
	}
	
	/// <summary>
	/// 总览按钮
	/// </summary>
	public void OnDetailClick ()
	{
		// Every detail button follows this pattern. HidePanel records what was open, and
		// OnPanelClose reopens exactly those panels.
		HidePanel ();
		StatusControl.Show (OnPanelClose);
	}
	
	/// <summary>
	/// 建设按钮
	/// </summary>
	public void OnBuildClick ()
	{
		HidePanel ();
		BuildControl.Show (OnPanelClose);
	}
	
	/// <summary>
	/// 企业按钮
	/// </summary>
	public void OnCorporClick ()
	{
		HidePanel ();
		CorporControl.Show (OnPanelClose);
	}
	
	/// <summary>
	/// 政策按钮
	/// </summary>
	public void OnPolicyClick ()
	{
		HidePanel ();
		PolicyControl.Show (OnPanelClose);
	}
	
	/// <summary>
	/// 成就按钮
	/// </summary>
	public void OnAchieveClick ()
	{
		HidePanel ();
		AchieveControl.Show (OnPanelClose);
	}
	
	/// <summary>
	/// 教师按钮
	/// </summary>
	public void OnTDetailClick ()
	{
		HidePanel ();
		TdetailControl.Show (OnPanelClose);
	}
	
	/// <summary>
	/// 学生按钮
	/// </summary>
	public void OnSDetailClick ()
	{
		HidePanel ();
		SdetailControl.Show (OnPanelClose);
	}
	
	/// <summary>
	/// 设置按钮
	/// </summary>
	public void OnSetupClick ()
	{
		HidePanel ();
		SetupControl.Show (OnPanelClose);
	}
	
	/// <summary>
	/// 排名按钮
	/// </summary>
	public void OnRankClick ()
	{
		HidePanel ();
		RankControl.Show (OnPanelClose);
	}
	
	/// <summary>
	/// 退出按钮
	/// </summary>
	public void OnExitClick ()
	{
		StageManager.Instance.State = StageState.Init;
		CallAdmob.Instance.hideBannerRelative ();
		GameControl.Instance.Home ();
	}
	
	/// <summary>
	/// 加分按钮
	/// </summary>
	public void OnAddClick ()
	{
		// An ad is shown only while sponsoring is allowed, and its callback pays the money.
		// Otherwise the sponsor panel shows the refusal text.
		if (StageManager.Instance.SchoolInfo.ActivityInfo.CanSponsor () == true) {
			CallAdmob.Instance.ShowFullAd (OnAdmobShown);
		} else {
			SponsorControl.SetContent (ConfManager.Instance.PromptKeys ["DisableSponsor"]);
			SponsorControl.Show (OnSponsorClose);
		}
	}
	
	public void OnPanelClose ()
	{
		ShowPanel ();
	}
	
	private void OnShareCall ()
	{
		int amount = ConfManager.Instance.SchoolLevels [StageManager.Instance.SchoolInfo.Level].share_add;
		StageManager.Instance.SchoolInfo.ActivityInfo.AddPublicCost (amount);
	}
	
	private void ServerSave ()
	{
		// The date is written unpadded, so year 3, month 9, day 1 gives 3-9-1. The user key joins
		// the device identifier to the save slot ident, so each slot sends a different key.
		StringBuilder builder = new StringBuilder ();
		builder.Append (GameConfig.RecordUrl);
		builder.Append ("?plat_id=");
		builder.Append (GameConfig.PlatID);
		builder.Append ("&game_id=");
		builder.Append (GameConfig.GameID);
		builder.Append ("&user_name=");
		// The school name is the only free-text field, so it is the only one escaped.
		builder.Append (WWW.EscapeURL (StageManager.Instance.SchoolInfo.Name));
		builder.Append ("&user_time=");
		builder.Append (StageManager.Instance.TimeManager.CurrentYear);
		builder.Append ("-");
		builder.Append (StageManager.Instance.TimeManager.CurrentMonth);
		builder.Append ("-");
		builder.Append (StageManager.Instance.TimeManager.CurrentDay);
		builder.Append ("&record=");
		builder.Append (StageManager.Instance.SchoolInfo.Prestige);
		builder.Append ("&user_key=");
		builder.Append (SystemInfo.deviceUniqueIdentifier);
		builder.Append ("-");
		builder.Append (GameControl.Instance.DataManager.GetIdent ());
		HttpService.Instance.AsyncGet (builder.ToString (), OnSaveCall);
	}
	
	private void OnSaveCall (bool flag, string data)
	{
		if (flag == true) {
			// A nonzero code shows nothing. Exceptions from bad JSON or a missing rank or win
			// field are swallowed, so the player just sees no prompt.
			try {
				Hashtable table = MiniJson.jsonDecode (data) as Hashtable;
				if (int.Parse (table ["code"].ToString ()) == 0) {
					// 存储成功
					string name = StageManager.Instance.SchoolInfo.Name;
					int rank = int.Parse (table ["rank"].ToString ());
					int win_count = int.Parse (table ["win"].ToString ());
					StageManager.Instance.ShowControl.AppendPrompt (string.Format (
						ConfManager.Instance.PromptKeys ["RankPrompt"], name, rank, win_count), 1);
				}
			} catch {
				// 不做处理	
			}
		}
	}
	
	private void OnSponsorClose ()
	{
		SponsorControl.Hide ();
	}
	
	private void OnAdmobShown (AdmobType type)
	{
		// Ad type maps to sponsor level: interstitial gives 2, rewarded video gives 3, and any
		// other type keeps 1.
		int level = 1;
		switch (type) {
		case AdmobType.Interstitial:
			level = 2;
			break;
		case AdmobType.RewardedVideo:
			level = 3;
			break;
		}
		StringBuilder builder = new StringBuilder ();
		builder.Append (GameConfig.SponsorUrl);
		builder.Append ("?level=");
		builder.Append (level);
		OnSponsorCall (level, false, string.Empty);
	}
	
	private void OnSponsorCall (int level, bool flag, string data)
	{
		// Settings are indexed by school level and then by sponsor level, so both must exist in
		// the configuration or the lookup throws.
		SchoolSponsor msg = ConfManager.Instance.SchoolSponsors [StageManager.Instance.SchoolInfo.Level] [level];
		if (flag == true) {
			// The prompt's first slot takes data when flag is set, or a fixed name otherwise; the
			// second slot takes the money amount.
			SponsorControl.SetContent (string.Format (msg.prompt, data, msg.money));
		} else {
			SponsorControl.SetContent (string.Format (msg.prompt, "星辰游戏", msg.money));
		}
		StageManager.Instance.SchoolInfo.ActivityInfo.SponsorFlag = true;
		StageManager.Instance.SchoolInfo.IncreaseMoney (msg.money);
		SponsorControl.Show (OnSponsorClose);
	}
}

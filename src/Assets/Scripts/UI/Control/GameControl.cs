using System.Text;
using System.Collections;
using UnityEngine;
using HeadMaster.Conf;

/// <summary>
/// 整体游戏
/// </summary>
public class GameControl : MonoBehaviour
{
	public static GameControl Instance;
	
	public GameObject StartPanel;
	public GameObject CreatePanel;
	public GameObject StagePanel;
	
	private DataManager _data_manager;
	public DataManager DataManager {
		get {
			return _data_manager;
		}
	}
	
	void Awake ()
	{
		Instance = this;
		_data_manager = new DataManager ();
		#if UNITY_EDITOR
		#else
		if (PlatformTool.IsiOS && System.IntPtr.Size == 4) {
			// 32位设备不带友盟统计
		} else {
			gameObject.AddComponent<UmengManager> ();	
		}
		#endif
	}
	
	void Start ()
	{
		SoundControl.Instance.OrderMusic ();
		ConfManager.Instance.Init ();
		SetPanel (StartPanel);
		ServerLogin ();
	}
	
	private void SetPanel (GameObject panel)
	{
		StartPanel.SetActive (false);
		CreatePanel.SetActive (false);
		StagePanel.SetActive (false);
		panel.SetActive (true);
	}
	
	/// <summary>
	/// 按钮调用：公开方法
	/// </summary>
	public void Home ()
	{
		SetPanel (StartPanel);
	}
	
	/// <summary>
	/// 按钮调用：公开方法
	/// </summary>
	public void Load (int ident)
	{
		_data_manager.SetIdent (ident);
		SetPanel (StagePanel);
		StageManager.Instance.StartOld (_data_manager.Get (ident), false);
	}
	
	/// <summary>
	/// 按钮调用：公开方法
	/// </summary>
	public void LoadAuto ()
	{
		SetPanel (StagePanel);
		StageManager.Instance.StartOld (_data_manager.GetAuto (), true);
	}
	
	/// <summary>
	/// 按钮调用：公开方法
	/// </summary>
	public void Create (int ident)
	{
		_data_manager.SetIdent (ident);
		SetPanel (CreatePanel);
		CreatePanel.GetComponent<CreateManager> ().Start ();
	}
	
	/// <summary>
	/// 按钮调用：公开方法
	/// </summary>
	public void Join (string name)
	{
		SetPanel (StagePanel);
		StageManager.Instance.StartNew (name);
	}
	
	/// <summary>
	/// 服务器相关
	/// </summary>
	private void ServerLogin ()
	{
		StringBuilder builder = new StringBuilder ();
		builder.Append (GameConfig.LoginUrl);
		builder.Append ("?plat_id=");
		builder.Append (GameConfig.PlatID);
		builder.Append ("&game_id=");
		builder.Append (GameConfig.GameID);
		builder.Append ("&login_ip=");
		builder.Append (Network.player.ipAddress);
		builder.Append ("&user_key=");
		builder.Append (SystemInfo.deviceUniqueIdentifier);
		HttpService.Instance.AsyncGet (builder.ToString (), Callback);
	}
	
	private void Callback (bool flag, string data)
	{
		if (flag == true) {
			try {
				Hashtable table = MiniJson.jsonDecode (data) as Hashtable;
				if (int.Parse (table ["code"].ToString ()) == 0) {
					// 登陆成功

				}
			} catch {
				// 不做处理	
			}
		}
	}
}

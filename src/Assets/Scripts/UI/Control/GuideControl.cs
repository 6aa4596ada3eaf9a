/*
 * Plays the guide dialogue line by line. Lines come from guide messages keyed 1, 2, 3 and so on,
 * each formatted with the school name and typed out one character at a time. A click either
 * completes the current line or moves on to the next one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HeadMaster.Conf;

/// <summary>
/// 对话引导类
/// </summary>
public class GuideControl : MonoBehaviour
{
	public float TalkSpeed;
	public Text TalkText;
	
	private int _talk_index;
	private string _talk_msg;
	private Coroutine _talk_coroutine;
	private UnityEngine.Events.UnityAction _close_event;
	
	private void Awake ()
	{
		_talk_msg = string.Empty;
		_talk_index = 0;
		_close_event = null;
		_talk_coroutine = null;
	}
	
	public void Show (UnityEngine.Events.UnityAction close_event)
	{
		gameObject.SetActive (true);
		_close_event = close_event;
		_talk_index = 0;
		_talk_msg = string.Empty;
		ShowText ();
	}
	
	public void Hide ()
	{
		gameObject.SetActive (false);
	}
	
	/// <summary>
	/// 按钮调用
	/// </summary>
	public void OnButtonClick ()
	{
		if (_talk_coroutine != null) {
			StopCoroutine (_talk_coroutine);
			TalkText.text = _talk_msg;
			_talk_coroutine = null;
		} else {
			ShowText ();
		}
	}
	
	/// <summary>
	/// 对话展示
	/// </summary>
	private void ShowText ()
	{
		// Show resets the index to 0, so key 1 comes first. The first missing key hides the panel
		// and runs the close callback.
		_talk_index++;
		if (ConfManager.Instance.GuideMsgs.ContainsKey (_talk_index) == false) {
			Hide ();
			if (_close_event != null) {
				_close_event.Invoke ();
			}
			return;
		}
		_talk_msg = string.Format (ConfManager.Instance.GuideMsgs [_talk_index].msg, StageManager.Instance.SchoolInfo.Name);
		_talk_coroutine = StartCoroutine (LittleShow ());
	}
	
	private IEnumerator LittleShow ()
	{
		int index = 0;
		string show_msg = string.Empty;
		while (index < _talk_msg.Length) {
			show_msg += _talk_msg [index].ToString ();
			TalkText.text  = show_msg;
			yield return new WaitForSeconds (TalkSpeed);
			index++;
		}
		// Clearing the handle marks the line as fully typed, so the next click advances instead of
		// completing it.
		_talk_coroutine = null;
	}
}

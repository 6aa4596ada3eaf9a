/*
 * Drives event triggers from the game calendar and from active policies. Each Work call checks
 * three configuration lists against the current date or the school's policies. It then calls
 * Start, Work or Stop on triggers looked up by key. Only the triggers' IsWork flags are saved and
 * restored, through Pack and Init.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HeadMaster.Event;
using HeadMaster.Conf;
using HeadMaster.Data;

public class EventProducer : IEventProducer
{
	private StageManager _stage_manager;
	private Dictionary<string,EventTrigger> _trigger_dict;
	
	public EventProducer (StageManager manager)
	{
		_stage_manager = manager;
		_trigger_dict = new Dictionary<string, EventTrigger> ();
	}
	
	public void Work ()
	{
		// Point entries run first, then fixed spans, then policies, so events queued on the same
		// day arrive in that order.
		WorkPoint ();
		WorkFixed ();
		WorkPolicy ();
	}
	
	private void WorkFixed ()
	{
		int month = _stage_manager.SchoolInfo.TimeManager.CurrentMonth;
		int day = _stage_manager.SchoolInfo.TimeManager.CurrentDay;
		EventTrigger trigger;
		foreach (TriggerFixed fixed_msg in ConfManager.Instance.TriggerFixeds) {
			// A configured key with no registered trigger is logged and skipped instead of
			// throwing.
			if (_trigger_dict.ContainsKey (fixed_msg.key) == false) {
				Debug.LogError (fixed_msg.key);
				continue;
			}
			// Start fires on the begin date and Stop on the end date. Work runs only on days
			// strictly between the two, never on either date itself.
			if (month == fixed_msg.begin_month && day == fixed_msg.begin_day) {
				// 触发开始
				trigger = _trigger_dict [fixed_msg.key];
				trigger.Start ();
			} else if (month == fixed_msg.end_month && day == fixed_msg.end_day) {
				// 触发结束
				trigger = _trigger_dict [fixed_msg.key];
				trigger.Stop ();
			} else {
				int now_month = month;
				int over_month = fixed_msg.end_month;
				// A span that crosses the new year is unrolled. Example: begin 11/15, end 2/10,
				// today 1/5. The end month becomes 14 and today's month becomes 13, which falls
				// inside the span, so Work runs.
				if (fixed_msg.begin_month > fixed_msg.end_month) {
					over_month += 12;
					if (now_month < fixed_msg.begin_month) {
						now_month += 12;
					}
				}
				if ((now_month == fixed_msg.begin_month && day > fixed_msg.begin_day) || now_month > fixed_msg.begin_month) {
					// 触发进行中
					if ((now_month == over_month && day < fixed_msg.end_day) || now_month < over_month) {
						trigger = _trigger_dict [fixed_msg.key];
						trigger.Work ();
					}
				}
			}
		}
	}
	
	private void WorkPoint ()
	{
		int year = _stage_manager.SchoolInfo.TimeManager.CurrentYear;
		int month = _stage_manager.SchoolInfo.TimeManager.CurrentMonth;
		int day = _stage_manager.SchoolInfo.TimeManager.CurrentDay;
		EventTrigger trigger;
		foreach (TriggerPoint point_msg in ConfManager.Instance.TriggerPoints) {
			if (_trigger_dict.ContainsKey (point_msg.key) == false) {
				Debug.LogError (point_msg.key);
				continue;
			}
			// A positive year acts as a period: 4 fires only in years divisible by 4, while 0 or
			// less means every year.
			if (point_msg.year > 0 && year % point_msg.year != 0) {
				continue;
			}
			if (month == point_msg.month && day == point_msg.day) {
				// 触发事件
				trigger = _trigger_dict [point_msg.key];
				// Start, Work and Stop run back to back, so a point trigger is active for this one
				// call only.
				trigger.Start ();
				trigger.Work ();
				trigger.Stop ();
			} else if (0 > point_msg.month && day == point_msg.day) {
				// 触发事件
				trigger = _trigger_dict [point_msg.key];
				// An entry with a negative month fires on its day in every month.
				trigger.Start ();
				trigger.Work ();
				trigger.Stop ();
			}
		}
	}
	
	private void WorkPolicy ()
	{
		EventTrigger trigger;
		foreach (SchoolPolicy policy_msg in ConfManager.Instance.SchoolPolicy2s.Values) {
			// Only policies that name a registered trigger and that the school currently holds are
			// considered.
			if (policy_msg.trigger == null || _trigger_dict.ContainsKey (policy_msg.trigger) == false || _stage_manager.SchoolInfo.PolicyInfo.HasExist (policy_msg.id) == false) {
				continue;
			}
			trigger = _trigger_dict [policy_msg.trigger];
			// A pass that finds the trigger idle only starts it. Later passes, once IsWork reads
			// true, call Work.
			if (trigger.IsWork == false) {
				trigger.Start ();
			} else {
				trigger.Work ();
			}
		}
	}
	
	/// <summary>
	/// 清空内容
	/// </summary>
	public void Reset ()
	{
		foreach (EventTrigger obj in _trigger_dict.Values) {
			obj.IsWork = false;
		}
	}
	
	/// <summary>
	/// 装载存储数据
	/// </summary>
	public void Init (Hashtable table)
	{
		// After Reset, triggers missing from the save stay idle, and saved keys with no registered
		// trigger are ignored.
		Reset ();
		if (table == null) {
			return;
		}
		if (table.ContainsKey ("flags") == true) {
			string key;
			foreach (DictionaryEntry entry in table["flags"] as Hashtable) {
				key = entry.Key.ToString ();
				if (_trigger_dict.ContainsKey (key) == true) {
					// Pack stores the flags as strings such as "True", which bool.Parse reads
					// back.
					_trigger_dict [key].IsWork = bool.Parse (entry.Value.ToString ());
				}
			}
		}
	}
	
	/// <summary>
	/// 生成存储数据
	/// </summary>
	public Hashtable Pack ()
	{
		Hashtable table = new Hashtable ();
		Hashtable tmp = new Hashtable ();
		foreach (KeyValuePair<string,EventTrigger> entry in _trigger_dict) {
			tmp [entry.Key] = entry.Value.IsWork.ToString ();
		}
		table ["flags"] = tmp;
		return table;
	}
	
	public EventTrigger GetEventTrigger (string name)
	{
		if (_trigger_dict.ContainsKey (name) == false) {
			return null;
		}
		return _trigger_dict [name];
	}
	
	public void RegisterTrigger (string name, EventTrigger trigger)
	{
		_trigger_dict [name] = trigger;
	}
	
	public void UnRegisterTrigger (string name)
	{
		_trigger_dict.Remove (name);
	}
}

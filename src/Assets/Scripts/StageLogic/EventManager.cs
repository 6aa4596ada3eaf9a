/*
 * Runs named events one at a time. Triggers take EventInfo objects from a free pool and append
 * them. Work dequeues the next event, finds its handler by name and hands the event over. The
 * stage then stays in Popup until DeallocEvent recycles the object and HandleOver clears the busy
 * flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HeadMaster.Event;
using HeadMaster.Conf;
using HeadMaster.Data;

public class EventManager : IEventManager
{
	// Handle Logic
	private bool _handle_flag;
	/// <summary>
	/// This is the event now with its handler; it is off the queue but still saved by Pack.
	/// </summary>
	private EventInfo _handle_event;
	
	// References
	private StageManager _stage_manager;
	/// <summary>
	/// Pending events, kept in arrival order; the free queue holds reset objects for reuse.
	/// </summary>
	private Queue<EventInfo> _use_event_queue;
	private Queue<EventInfo> _free_event_queue;
	private Dictionary<string,EventHandler> _handler_dict;
	
	public EventManager (StageManager manager)
	{
		_handle_flag = false;
		_handle_event = null;
		_stage_manager = manager;
		_use_event_queue = new Queue<EventInfo> ();
		_free_event_queue = new Queue<EventInfo> ();
		_handler_dict = new Dictionary<string, EventHandler> ();
	}
	
	public void Work ()
	{
		// In any other stage state, the queue and the state are left untouched.
		if (_stage_manager.State != StageState.Popup && _stage_manager.State != StageState.Work) {
			return;
		}
		if (HandleStart () == true) {
			_stage_manager.State = StageState.Popup;
		} else {
			_stage_manager.State = StageState.Work;
		}
	}
	
	/// <summary>
	/// 处理事件开始
	/// </summary>
	private bool HandleStart ()
	{
		// While a handler is still busy, nothing new is dequeued, so popups never overlap.
		if (_handle_flag == true) {
			return true;
		}
		while (_use_event_queue.Count > 0) {
			_handle_event = _use_event_queue.Dequeue ();
			EventHandler handler = GetEventHandler (_handle_event._name);
			// An event with no registered handler is logged, reset and recycled, and the loop
			// tries the next one.
			if (handler == null) {
				Debug.LogWarning ("MsgManager:没有找到事件" + _handle_event._name + "对应处理函数");
				_handle_event.Reset ();
				_free_event_queue.Enqueue (_handle_event);
				_handle_event = null;
				continue;
			}
			_handle_flag = true;
			handler.Handle (_handle_event);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// 处理完成
	/// </summary>
	private IEnumerator HandleOver ()
	{
		// If more events wait, the busy flag stays set for PopupInter seconds to space the popups
		// out. With an empty queue it clears at once.
		if (_use_event_queue.Count > 0) {
			yield return new WaitForSeconds (StageManager.Instance.PopupInter);
		}
		_handle_flag = false;
		_handle_event = null;
	}
	
	/// <summary>
	/// 清空内容
	/// </summary>
	public void Reset ()
	{
		_handle_flag = false;
		_handle_event = null;
		while (_use_event_queue.Count > 0) {
			EventInfo info = _use_event_queue.Dequeue ();
			info.Reset ();
			_free_event_queue.Enqueue (info);
		}
	}
	
	/// <summary>
	/// 装载存储数据
	/// </summary>
	public void Init (Hashtable table)
	{
		// The saved list is reloaded through the pool in saved order, so a previously in-progress
		// event comes first.
		Reset ();
		if (table == null) {
			return;
		}
		if (table.ContainsKey ("uselist") == true) {
			foreach (Hashtable tb in table["uselist"] as ArrayList) {
				EventInfo info = AllocEvent ();
				info.Init (tb);
				AppendEvent (info);
			}
		}
	}
	
	/// <summary>
	/// 生成存储数据
	/// </summary>
	public Hashtable Pack ()
	{
		ArrayList ls = new ArrayList ();
		Hashtable tb = new Hashtable ();
		// 事件内容
		if (_handle_event != null) {
			ls.Add (_handle_event.Pack ());
		}
		foreach (EventInfo info in _use_event_queue) {
			ls.Add (info.Pack ());
		}
		tb ["uselist"] = ls;
		return tb;
	}
	
	public EventInfo AllocEvent ()
	{
		if (_free_event_queue.Count > 0) {
			return _free_event_queue.Dequeue ();
		} else {
			return new EventInfo ();
		}
	}
	
	/// <summary>
	/// Besides recycling the object, this starts HandleOver. Until HandleOver clears the busy flag,
	/// HandleStart dequeues nothing.
	/// </summary>
	public void DeallocEvent (EventInfo info)
	{
		info.Reset ();
		_free_event_queue.Enqueue (info);
		// 切换提示
		_stage_manager.StartCoroutine (HandleOver ());
	}
	
	public void AppendEvent (EventInfo info)
	{
		_use_event_queue.Enqueue (info);
	}
	
	public EventInfo RemoveEvent ()
	{
		if (_use_event_queue.Count > 0) {
			return _use_event_queue.Dequeue ();
		} else {
			return null;
		}
	}
	
	public EventHandler GetEventHandler (string name)
	{
		if (_handler_dict.ContainsKey (name) == false) {
			return null;
		}
		return _handler_dict [name];
	}
	
	public void RegisterHandler (string name, EventHandler handler)
	{
		_handler_dict [name] = handler;
	}
	
	public void UnRegisterHandler (string name)
	{
		_handler_dict.Remove (name);
	}
}

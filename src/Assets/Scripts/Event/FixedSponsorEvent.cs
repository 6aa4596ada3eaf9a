/*
 * Drives the yearly sponsorship popup and the spring and autumn sports-meet popups, each split
 * into a trigger that queues an EventInfo by name and a handler that shows and resolves it. Every
 * trigger's OnCheck returns true. The ask triggers queue their event whenever OnWork runs, while
 * the hold triggers queue theirs only when ActivityInfo.SportsFlag is set. That flag is the state
 * shared across each pair: an ask handler sets it after the sports fee is paid, and a hold handler
 * clears it once its popup is confirmed. Handlers act on the game by changing money, emotion or
 * the flag on SchoolInfo and then calling Finish.
 */
using UnityEngine;
using HeadMaster.Data;
using HeadMaster.Conf;

namespace HeadMaster.Event {
	/// <summary>
	/// 固定赞助事件处理器
	/// </summary>
	public class FixedSponsorHandler : CommonHandler {
		public FixedSponsorHandler(
			GameObject panel, 
			SchoolInfo school, 
			IEventManager manager) : base(panel, school, manager) {
			// The message template is fetched once at construction and reused for every occurrence
			// of this event.
			_popup_msg = ConfManager.Instance.PopupMsgs["FixedSponsor"];
		}

		protected override void OnHandle (EventInfo info) {
			// 获取赞助金额
			int sponsor = ConfManager.Instance.SchoolLevels[_school_info.Level].fixed_sponsor;
			int year = _school_info.TimeManager.CurrentYear;
			int last_year = year - 1;
			_popup_control.SetTitle(_popup_msg.title);
			// The template receives three arguments in order: previous year, current year, amount.
			// For example, in year 5 with fixed_sponsor 3000 it is formatted with 4, 5 and 3000.
			_popup_control.SetContent(string.Format(_popup_msg.content, last_year, year, sponsor));
			// 只有确定按钮
			_popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnClick);
		}

		protected override void OnClick () {
			// 增加赞助金额
			int sponsor = ConfManager.Instance.SchoolLevels[_school_info.Level].fixed_sponsor;
			// Credits the full amount with no condition, then finishes the event, so one
			// confirmation pays the grant once.
			_school_info.IncreaseMoney(sponsor);
			// 触发下一个事件
			Finish();
		}
	}

	/// <summary>
	/// 固定赞助事件触发器
	/// </summary>
	public class FixedSponsorTrigger : CommonTrigger {
		public FixedSponsorTrigger(SchoolInfo school, IEventManager manager) : base(school, manager) {}

		protected override void OnWork () {
			// Only _name is filled in and no arguments are attached; the sponsor handler reads
			// everything it needs from SchoolInfo and config.
			EventInfo info = _event_manager.AllocEvent();
			info._name = "FixedSponsor";
			_event_manager.AppendEvent(info);
		}

		protected override bool OnCheck () {
			return true;
		}
	}

	/// <summary>
	/// 春季运动会询问事件处理器
	/// </summary>
	public class SpringSportsAskHandler : CommonHandler {
		public SpringSportsAskHandler(
			GameObject panel, 
			SchoolInfo school, 
			IEventManager manager) : base(panel, school, manager) {
			_popup_msg = ConfManager.Instance.PopupMsgs["SpringSportsAsk"];
		}

		protected override void OnHandle (EventInfo info) {
			// The fee scales with head count: SchoolParams["Sports"] per active student and per
			// teacher. For example, a rate of 10 with 200 active students and 20 teachers gives 10
			// * 220 = 2200.
			int money = ConfManager.Instance.SchoolParams["Sports"] * (_school_info.StudentInfo.ActiveCount + _school_info.TeacherInfo.TotalCount);
			int year = _school_info.TimeManager.CurrentYear;
			int last_year = year - 1;
			_popup_control.SetTitle(_popup_msg.title);
			// Spring events span last year to this year, so the template gets previous year,
			// current year and the fee.
			_popup_control.SetContent(string.Format(_popup_msg.content, last_year, year, money));
			// 左按钮继续推进、右按钮出资举办运动会
			_popup_control.SetButton(PopupButton.Left, _popup_msg.left, OnClick);
			// The left button goes to the inherited OnClick, which this class does not override;
			// only the right button spends money.
			_popup_control.SetButton(PopupButton.Right, _popup_msg.right, OnHoldClick);
		}

		/// <summary>
		/// Spring and autumn share one SportsFlag, so a paid ask is consumed by whichever hold
		/// trigger next runs and sees it set.
		/// </summary>
		protected void OnHoldClick() {
			// The fee is recomputed from live counts instead of reusing the figure from OnHandle.
			// It matches the displayed figure only if student and teacher counts have not changed
			// in between.
			int money = ConfManager.Instance.SchoolParams["Sports"] * (_school_info.StudentInfo.ActiveCount + _school_info.TeacherInfo.TotalCount);
			// DecreaseMoney reports failure with false. In that case the MoneyLess prompt is set
			// and the method returns before Finish, so the event is left unfinished and SportsFlag
			// is not set.
			if(!_school_info.DecreaseMoney(money)) {
				_popup_control.SetPrompt(ConfManager.Instance.PromptKeys["MoneyLess"]);
				return;
			}
			// 运动会
			_school_info.ActivityInfo.SportsFlag = true;
			// 触发下一个事件
			Finish();
		}
	}

	/// <summary>
	/// 春季运动会举办事件处理器
	/// </summary>
	public class SpringSportsHoldHandler : CommonHandler {
		public SpringSportsHoldHandler(
			GameObject panel, 
			SchoolInfo school, 
			IEventManager manager) : base(panel, school, manager) {
			_popup_msg = ConfManager.Instance.PopupMsgs["SpringSportsHold"];
		}

		protected override void OnHandle (EventInfo info) {
			// Shows the same head-count fee as the ask popup, recomputed from current counts, for
			// display only; the money was already taken in the ask handler's OnHoldClick.
			int money = ConfManager.Instance.SchoolParams["Sports"] * (_school_info.StudentInfo.ActiveCount + _school_info.TeacherInfo.TotalCount);
			int year = _school_info.TimeManager.CurrentYear;
			int last_year = year - 1;
			_popup_control.SetTitle(_popup_msg.title);
			_popup_control.SetContent(string.Format(_popup_msg.content, last_year, year, money));
			// 只有确定按钮
			_popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnClick);
		}

		/// <summary>
		/// Clearing the flag here is what stops the next hold trigger from queuing this event
		/// again; a new paid ask is needed to set it.
		/// </summary>
		protected override void OnClick () {
			// 只影响情绪、不扣除金额
			_school_info.StudentInfo.ReduceEmotion(ConfManager.Instance.SchoolParams["SportsEmotn"]);
			// 重置运动会标记
			_school_info.ActivityInfo.SportsFlag = false;
			// 触发下一个事件
			Finish();
		}
	}

	/// <summary>
	/// 秋季运动会询问事件处理器
	/// </summary>
	public class AutumnSportsAskHandler : CommonHandler {
		public AutumnSportsAskHandler(
			GameObject panel, 
			SchoolInfo school, 
			IEventManager manager) : base(panel, school, manager) {
			_popup_msg = ConfManager.Instance.PopupMsgs["AutumnSportsAsk"];
		}

		protected override void OnHandle (EventInfo info) {
			int money = ConfManager.Instance.SchoolParams["Sports"] * (_school_info.StudentInfo.ActiveCount + _school_info.TeacherInfo.TotalCount);
			int year = _school_info.TimeManager.CurrentYear;
			int next_year = year + 1;
			_popup_control.SetTitle(_popup_msg.title);
			// Autumn events span this year to next year, unlike spring, which uses last year to
			// this year; the fee rule is the same head-count product.
			_popup_control.SetContent(string.Format(_popup_msg.content, year, next_year, money));
			// 左按钮继续推进、右按钮出资举办运动会
			_popup_control.SetButton(PopupButton.Left, _popup_msg.left, OnClick);
			_popup_control.SetButton(PopupButton.Right, _popup_msg.right, OnHoldClick);
		}

		protected void OnHoldClick() {
			// Same fee rule and failure path as the spring ask: an unpaid fee leaves SportsFlag
			// false and the event unfinished.
			int money = ConfManager.Instance.SchoolParams["Sports"] * (_school_info.StudentInfo.ActiveCount + _school_info.TeacherInfo.TotalCount);
			if(!_school_info.DecreaseMoney(money)) {
				_popup_control.SetPrompt(ConfManager.Instance.PromptKeys["MoneyLess"]);
				return;
			}
			// 运动会
			_school_info.ActivityInfo.SportsFlag = true;
			// 触发下一个事件
			Finish();
		}
	}

	/// <summary>
	/// 秋季运动会举办事件处理器
	/// </summary>
	public class AutumnSportsHoldHandler : CommonHandler {
		public AutumnSportsHoldHandler(
			GameObject panel, 
			SchoolInfo school, 
			IEventManager manager) : base(panel, school, manager) {
			_popup_msg = ConfManager.Instance.PopupMsgs["AutumnSportsHold"];
		}

		protected override void OnHandle (EventInfo info) {
			int money = ConfManager.Instance.SchoolParams["Sports"] * (_school_info.StudentInfo.ActiveCount + _school_info.TeacherInfo.TotalCount);
			int year = _school_info.TimeManager.CurrentYear;
			int next_year = year + 1;
			_popup_control.SetTitle(_popup_msg.title);
			_popup_control.SetContent(string.Format(_popup_msg.content, year, next_year, money));
			// 只有确定按钮
			_popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnClick);
		}

		/// <summary>
		/// Mirrors the spring hold confirmation: emotion change, flag cleared, then Finish.
		/// </summary>
		protected override void OnClick () {
			// 只影响情绪、不扣除金额
			_school_info.StudentInfo.ReduceEmotion(ConfManager.Instance.SchoolParams["SportsEmotn"]);
			// 重置运动会标记
			_school_info.ActivityInfo.SportsFlag = false;
			// 触发下一个事件
			Finish();
		}
	}

	/// <summary>
	/// 春季运动会询问事件触发器
	/// </summary>
	public class SpringSportsAskTrigger : CommonTrigger {
		public SpringSportsAskTrigger(SchoolInfo school, IEventManager manager) : base(school, manager) {}

		protected override void OnWork () {
			EventInfo info = _event_manager.AllocEvent();
			info._name = "SpringSportsAsk";
			_event_manager.AppendEvent(info);
		}

		protected override bool OnCheck () {
			return true;
		}
	}

	/// <summary>
	/// 春季运动会举办事件触发器
	/// </summary>
	public class SpringSportsHoldTrigger : CommonTrigger {
		public SpringSportsHoldTrigger(SchoolInfo school, IEventManager manager) : base(school, manager) {}

		protected override void OnWork () {
			// The decision is made here, not in OnCheck, which returns true regardless; an unset
			// flag simply queues nothing.
			if(!_school_info.ActivityInfo.SportsFlag) {
				// 没有选择举办，不触发
				return;
			}
			EventInfo info = _event_manager.AllocEvent();
			info._name = "SpringSportsHold";
			_event_manager.AppendEvent(info);
		}

		protected override bool OnCheck () {
			return true;
		}
	}

	/// <summary>
	/// 秋季运动会询问事件触发器
	/// </summary>
	public class AutumnSportsAskTrigger : CommonTrigger {
		public AutumnSportsAskTrigger(SchoolInfo school, IEventManager manager) : base(school, manager) {}

		protected override void OnWork () {
			EventInfo info = _event_manager.AllocEvent();
			info._name = "AutumnSportsAsk";
			_event_manager.AppendEvent(info);
		}

		protected override bool OnCheck () {
			return true;
		}
	}

	/// <summary>
	/// 秋季运动会举办事件触发器
	/// </summary>
	public class AutumnSportsHoldTrigger : CommonTrigger {
		public AutumnSportsHoldTrigger(SchoolInfo school, IEventManager manager) : base(school, manager) {}

		protected override void OnWork () {
			// Reads the same SportsFlag as the spring hold trigger.
			if(!_school_info.ActivityInfo.SportsFlag) {
				// 没有选择举办，不触发
				return;
			}
			EventInfo info = _event_manager.AllocEvent();
			info._name = "AutumnSportsHold";
			_event_manager.AppendEvent(info);
		}

		protected override bool OnCheck () {
			return true;
		}
	}

}

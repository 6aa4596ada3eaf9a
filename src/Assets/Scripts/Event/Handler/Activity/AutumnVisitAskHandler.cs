/*
 * Shows the autumn visit offer as a two-button popup. The left button goes to the base OnClick.
 * The right button charges the visit cost and sets VisitFlag, which the autumn hold trigger checks
 * before it queues the follow-up event.
 */
using UnityEngine;
using HeadMaster.Conf;
using HeadMaster.Data;

namespace HeadMaster.Event
{
	public class AutumnVisitAskHandler : CommonHandler
	{
		public AutumnVisitAskHandler (GameObject panel, SchoolInfo school, IEventManager manager)
			: base(panel, school, manager)
		{
			_popup_msg = ConfManager.Instance.PopupMsgs ["AutumnVisitAsk"];
		}
		
		protected override void OnHandle (EventInfo info)
		{
			// Cost scales with head count: a Visit value of 10 with 200 active students and 10
			// teachers gives 2100.
			int cost = ConfManager.Instance.SchoolParams ["Visit"] * (_school_info.StudentInfo.ActiveCount + _school_info.TeacherInfo.TotalCount);
			int bf_year = _school_info.TimeManager.CurrentYear;
			int af_year = bf_year + 1;
			_popup_control.SetTitle (_popup_msg.title);
			_popup_control.SetContent (string.Format (_popup_msg.content, bf_year, af_year, cost));
			_popup_control.SetButton (PopupButton.Left, _popup_msg.left, OnClick);
			_popup_control.SetButton (PopupButton.Right, _popup_msg.right, OnHoldClick);
		}		
		
		protected void OnHoldClick ()
		{
			// The cost is recomputed rather than stored, so the charge uses the counts at click
			// time.
			int cost = ConfManager.Instance.SchoolParams ["Visit"] * (_school_info.StudentInfo.ActiveCount + _school_info.TeacherInfo.TotalCount);
			if (_school_info.DecreaseMoney (cost) == false) {
				// On a shortage the popup stays open with a prompt, and VisitFlag is left
				// unchanged.
				_popup_control.SetPrompt (ConfManager.Instance.PromptKeys ["MoneyLess"]);
				return;
			}
			_school_info.ActivityInfo.VisitFlag = true;
			Finish ();
		}
	}
}

/*
 * Shows the autumn visit outcome as a one-button popup. Confirming lowers student emotion by the
 * VisitEmotn parameter, clears VisitFlag so no further hold event is queued until another offer is
 * paid for, and then calls Finish.
 */
using UnityEngine;
using HeadMaster.Conf;
using HeadMaster.Data;

namespace HeadMaster.Event
{
	public class AutumnVisitHoldHandler : CommonHandler
	{
		public AutumnVisitHoldHandler (GameObject panel, SchoolInfo school, IEventManager manager)
			: base(panel, school, manager)
		{
			_popup_msg = ConfManager.Instance.PopupMsgs ["AutumnVisitHold"];
		}
		
		protected override void OnHandle (EventInfo info)
		{
			// The cost here only fills the message text; no money is taken.
			int cost = ConfManager.Instance.SchoolParams ["Visit"] * (_school_info.StudentInfo.ActiveCount + _school_info.TeacherInfo.TotalCount);
			int bf_year = _school_info.TimeManager.CurrentYear;
			int af_year = bf_year + 1;
			_popup_control.SetTitle (_popup_msg.title);
			_popup_control.SetContent (string.Format (_popup_msg.content, bf_year, af_year, cost));
			_popup_control.SetButton (PopupButton.Middle, _popup_msg.middle, OnClick);
		}
		
		protected override void OnClick ()
		{
			_school_info.StudentInfo.ReduceEmotion (ConfManager.Instance.SchoolParams ["VisitEmotn"]);
			_school_info.ActivityInfo.VisitFlag = false;
			Finish ();
		}
	}
}

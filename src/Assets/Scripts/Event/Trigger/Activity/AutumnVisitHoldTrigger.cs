/*
 * Queues an AutumnVisitHold event on OnWork only while VisitFlag is set, that is, after the autumn
 * offer was paid. The hold handler clears the flag again.
 */
using UnityEngine;
using HeadMaster.Conf;
using HeadMaster.Data;

namespace HeadMaster.Event
{
	public class AutumnVisitHoldTrigger : CommonTrigger
	{
		public AutumnVisitHoldTrigger (SchoolInfo school, IEventManager manager)
			: base(school, manager)
		{
		}
		
		protected override void OnWork ()
		{
			if (_school_info.ActivityInfo.VisitFlag == false) {
				return;
			}
			EventInfo info = _event_manager.AllocEvent ();
			info._name = "AutumnVisitHold";
			_event_manager.AppendEvent (info);
		}
		
		protected override bool OnCheck ()
		{
			return true;
		}
	}
}

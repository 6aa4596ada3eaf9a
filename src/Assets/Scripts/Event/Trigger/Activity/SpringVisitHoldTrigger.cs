/*
 * Queues a SpringVisitHold event on OnWork only while VisitFlag is set, that is, after the spring
 * offer was paid. The hold handler clears the flag again.
 */
using UnityEngine;
using HeadMaster.Conf;
using HeadMaster.Data;

namespace HeadMaster.Event
{
	public class SpringVisitHoldTrigger : CommonTrigger
	{
		public SpringVisitHoldTrigger (SchoolInfo school, IEventManager manager)
			: base(school, manager)
		{
		}
		
		protected override void OnWork ()
		{
			if (_school_info.ActivityInfo.VisitFlag == false) {
				return;
			}
			EventInfo info = _event_manager.AllocEvent ();
			info._name = "SpringVisitHold";
			_event_manager.AppendEvent (info);
		}
		
		protected override bool OnCheck ()
		{
			return true;
		}
	}
}

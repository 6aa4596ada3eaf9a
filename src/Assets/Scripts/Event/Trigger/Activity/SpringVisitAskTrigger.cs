/*
 * Queues a pooled EventInfo named SpringVisitAsk on every OnWork call. The name must match a
 * registered handler key, or the event manager discards the event.
 */
using UnityEngine;
using HeadMaster.Conf;
using HeadMaster.Data;

namespace HeadMaster.Event
{
	public class SpringVisitAskTrigger : CommonTrigger
	{
		public SpringVisitAskTrigger (SchoolInfo school, IEventManager manager)
			: base(school, manager)
		{
		}
		
		protected override void OnWork ()
		{
			EventInfo info = _event_manager.AllocEvent ();
			info._name = "SpringVisitAsk";
			_event_manager.AppendEvent (info);
		}
		
		protected override bool OnCheck ()
		{
			return true;
		}
	}
}

/*
 * A trigger whose start, work and stop steps do nothing; its check depends only on the current
 * month and day.
 */
using HeadMaster.Data;
using HeadMaster.Conf;

namespace HeadMaster.Event
{
	public class CommonTrigger : EventTrigger
	{
		public CommonTrigger(SchoolInfo school, IEventManager manager) : base(school, manager)
		{

		}

		protected override void OnStart()
		{
			
		}

		protected override void OnWork()
		{
			
		}

		protected override void OnStop()
		{
			
		}

		/// <summary>
		/// Returns false on any month and day listed in TriggerPoints, and true on every other day.
		/// </summary>
		protected override bool OnCheck()
		{
			int month = _school_info.TimeManager.CurrentMonth;
			int day = _school_info.TimeManager.CurrentDay;
			foreach (var info in ConfManager.Instance.TriggerPoints)
			{
				if (info.month == month && info.day == day)
				{
					return false;
				}
			}
			return true;
		}
	}
}

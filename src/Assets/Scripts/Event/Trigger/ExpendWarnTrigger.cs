/*
 * Queues an ExpendWarn event on every Work call, since OnCheck always returns true.
 * ExpendWarnHandler then sets the flag that ExpendPayTrigger checks.
 */
using HeadMaster.Data;

namespace HeadMaster.Event
{
    /// <summary>
    /// 巨额开支预警触发器
    /// </summary>
    public class ExpendWarnTrigger : CommonTrigger
    {
        public ExpendWarnTrigger(SchoolInfo school, IEventManager manager) :
            base(school, manager)
        {

        }

        protected override void OnWork()
        {
            EventInfo expend_warn = _event_manager.AllocEvent();
            expend_warn._name = "ExpendWarn";
            _event_manager.AppendEvent(expend_warn);
        }

        protected override bool OnCheck()
        {
            return true;
        }
    }
}

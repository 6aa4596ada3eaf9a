/*
 * On every Work call, queues ExpendPay while ActivityInfo.ExpendFlag is set. The flag is set by
 * ExpendWarnHandler and cleared by ExpendPayHandler when the bill is paid or the school closes.
 */
using HeadMaster.Data;

namespace HeadMaster.Event
{
    /// <summary>
    /// 巨额开支触发器
    /// </summary>
    public class ExpendPayTrigger : CommonTrigger
    {
        public ExpendPayTrigger(SchoolInfo school, IEventManager manager) :
            base(school, manager)
        {

        }

        protected override void OnWork()
        {
            if (_school_info.ActivityInfo.ExpendFlag == true)
            {
                EventInfo expend_pay = _event_manager.AllocEvent();
                expend_pay._name = "ExpendPay";
                _event_manager.AppendEvent(expend_pay);
            }
        }

        protected override bool OnCheck()
        {
            return true;
        }
    }
}

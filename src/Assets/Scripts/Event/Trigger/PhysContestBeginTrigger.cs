/*
 * Queues a "PhysContestBegin" event carrying only its name each time OnWork runs. OnCheck returns
 * true unconditionally, so this trigger adds no condition. AllocEvent supplies the object and
 * AppendEvent queues it.
 */
using HeadMaster.Data;
using HeadMaster.Conf;

namespace HeadMaster.Event
{
    /////////////////////////////////////////////////////
    //
    // 物理奥赛开始事件触发器
    //
    /////////////////////////////////////////////////////
    public class PhysContestBeginTrigger : CommonTrigger
    {
        // 构造函数
        public PhysContestBeginTrigger(SchoolInfo school, IEventManager manager) : base(school, manager)
        {
        }
        
        // 工作
        protected override void OnWork()
        {
            // 发送事件数据
            EventInfo sendinfo = _event_manager.AllocEvent();
            sendinfo._name = "PhysContestBegin";
            _event_manager.AppendEvent(sendinfo);
        }
        
        // 检测
        protected override bool OnCheck()
        {
            return true;
        }
    }
}

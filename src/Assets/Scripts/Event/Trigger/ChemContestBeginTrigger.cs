/*
 * Queues an argument-free "ChemContestBegin" event whenever OnWork runs, and OnCheck imposes no
 * condition. ChemContestBeginHandler counts the chemistry students itself, so no figures are
 * passed here.
 */
using HeadMaster.Data;
using HeadMaster.Conf;

namespace HeadMaster.Event
{
    /////////////////////////////////////////////////////
    //
    // 化学奥赛开始事件触发器
    //
    /////////////////////////////////////////////////////
    public class ChemContestBeginTrigger : CommonTrigger
    {
        // 构造函数
        public ChemContestBeginTrigger(SchoolInfo school, IEventManager manager) : base(school, manager)
        {
        }
        
        // 工作
        protected override void OnWork()
        {
            // 发送事件数据
            EventInfo sendinfo = _event_manager.AllocEvent();
            sendinfo._name = "ChemContestBegin";
            _event_manager.AppendEvent(sendinfo);
        }
        
        // 检测
        protected override bool OnCheck()
        {
            return true;
        }
    }
}

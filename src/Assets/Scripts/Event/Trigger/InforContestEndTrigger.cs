/*
 * Generates informatics contest awards for grades 1, 2 and 3 and queues an "InforContestEnd" event
 * with the per-grade counts and their total when at least one award exists. InforContestEndHandler
 * reads the per-grade keys back, so they must stay "1", "2" and "3".
 */
using HeadMaster.Data;
using HeadMaster.Conf;

namespace HeadMaster.Event
{
    /////////////////////////////////////////////////////
    //
    // 信息学奥赛结束事件触发器
    //
    /////////////////////////////////////////////////////
    public class InforContestEndTrigger : CommonTrigger
    {
        // 构造函数
        public InforContestEndTrigger(SchoolInfo school, IEventManager manager) : base(school, manager)
        {
        }
        
        // 工作
        protected override void OnWork()
        {
            // 生成得奖数据
            int count1 = _school_info.StudentInfo.GenerateCtest(1, StudentSkill.Informatics);
            int count2 = _school_info.StudentInfo.GenerateCtest(2, StudentSkill.Informatics);
            int count3 = _school_info.StudentInfo.GenerateCtest(3, StudentSkill.Informatics);
            int count_total = count1 + count2 + count3;

            // 发送事件数据
            if(count_total > 0)
            {
                // The start trigger counts only grades 1 and 2, but awards here are generated for
                // all three grades; for example, 1, 1, 0 gives a total of 2.
                EventInfo sendinfo = _event_manager.AllocEvent();
                sendinfo._name = "InforContestEnd";
                sendinfo._args["total"] = count_total;
                sendinfo._args["1"] = count1;
                sendinfo._args["2"] = count2;
                sendinfo._args["3"] = count3;
                _event_manager.AppendEvent(sendinfo);
            }
        }
        
        // 检测
        protected override bool OnCheck()
        {
            return true;
        }
    }
}

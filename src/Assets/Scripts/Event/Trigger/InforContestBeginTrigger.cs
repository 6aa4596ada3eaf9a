/*
 * Queues an "InforContestBegin" event with no arguments, and OnCheck adds no condition of its own.
 */
using HeadMaster.Data;
using HeadMaster.Conf;

namespace HeadMaster.Event
{
    /////////////////////////////////////////////////////
    //
    // 信息学奥赛开始事件触发器
    //
    /////////////////////////////////////////////////////
    public class InforContestBeginTrigger : CommonTrigger
    {
        // 构造函数
        public InforContestBeginTrigger(SchoolInfo school, IEventManager manager) : base(school, manager)
        {
        }
        
        // 工作
        protected override void OnWork()
        {
            // 统计1，2年级计算机特长学生数量，报名人数为零则不发事件
            int count1 = _school_info.StudentInfo.GradeSkillCount(1, StudentSkill.Informatics, true);
            int count2 = _school_info.StudentInfo.GradeSkillCount(2, StudentSkill.Informatics, true);
            if(count1 + count2 <= 0)
                return;

            // 发送事件数据
            EventInfo sendinfo = _event_manager.AllocEvent();
            // The event carries no counts; InforContestBeginHandler repeats the same two
            // GradeSkillCount calls when building its text.
            sendinfo._name = "InforContestBegin";
            _event_manager.AppendEvent(sendinfo);
        }
        
        // 检测
        protected override bool OnCheck()
        {
            return true;
        }
    }
}

/*
 * Three triggers for yearly activities. Teachers' Day is queued on every Work call. The
 * anniversary question is queued only from year 10 on, and the anniversary itself only after the
 * question has been paid for.
 */
using HeadMaster.Data;
using HeadMaster.Conf;

namespace HeadMaster.Event
{
    /// <summary>
    /// 教师节触发器
    /// </summary>
    public class TeacherDayTrigger : CommonTrigger
    {
        public TeacherDayTrigger(SchoolInfo school, IEventManager manager) :
            base(school, manager)
        {

        }

        protected override void OnWork()
        {
            EventInfo evt = _event_manager.AllocEvent();
            evt._name = "TeacherDayWork";
            _event_manager.AppendEvent(evt);
        }

        protected override bool OnCheck()
        {
            return true;
        }
    }

    /// <summary>
    /// 校庆询问触发器
    /// </summary>
    public class SchoolDayAskTrigger : CommonTrigger
    {
        public SchoolDayAskTrigger(SchoolInfo school, IEventManager manager) :
            base(school, manager)
        {

        }

        protected override void OnWork()
        {
            // Years below 10 queue nothing: year 9 skips, and year 10 queues SchoolDayAsk.
            if (_school_info.TimeManager.CurrentYear < 10)
                return;

            EventInfo evt = _event_manager.AllocEvent();
            evt._name = "SchoolDayAsk";
            _event_manager.AppendEvent(evt);
        }

        protected override bool OnCheck()
        {
            return true;
        }
    }

    /// <summary>
    /// 校庆提示触发器
    /// </summary>
    public class SchoolDayHoldTrigger : CommonTrigger
    {
        public SchoolDayHoldTrigger(SchoolInfo school, IEventManager manager) :
            base(school, manager)
        {

        }

        protected override void OnWork()
        {
            // SchoolDayFlag is set when SchoolDayAskHandler's fee is paid and is cleared by
            // SchoolDayHoldHandler.
            if (_school_info.ActivityInfo.SchoolDayFlag == false)
                return;

            EventInfo evt = _event_manager.AllocEvent();
            evt._name = "SchoolDayHold";
            // The donation is drawn here, once, so the popup text and the money added both use the
            // same value.
            evt._args["money"] = _school_info.StudentInfo.GenerateDonate();
            _event_manager.AppendEvent(evt);
        }

        protected override bool OnCheck()
        {
            return true;
        }
    }
}

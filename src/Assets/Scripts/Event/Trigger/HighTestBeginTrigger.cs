/*
 * Triggers for the exam season, each queuing the event of its matching handler on Work. Begin
 * always queues its event. End, Score and Result do nothing when grade 3 is missing. Score first
 * generates the scores for the previous year, and Result first generates the university results.
 * Each of those two may queue an extra event ahead of its main one.
 */
using HeadMaster.Data;
using HeadMaster.Conf;

namespace HeadMaster.Event
{
    /// <summary>
    /// 中考开始触发器
    /// </summary>
    public class HighTestBeginTrigger : CommonTrigger
    {
        public HighTestBeginTrigger(SchoolInfo school, IEventManager manager) :
            base(school, manager)
        {

        }

        protected override void OnWork()
        {
            EventInfo begin = _event_manager.AllocEvent();
            begin._name = "HighTestBegin";
            _event_manager.AppendEvent(begin);
        }

        protected override bool OnCheck()
        {
            return true;
        }
    }

    /// <summary>
    /// 中考结束触发器
    /// </summary>
    public class HighTestEndTrigger : CommonTrigger
    {
        public HighTestEndTrigger(SchoolInfo school, IEventManager manager) :
            base(school, manager)
        {

        }

        protected override void OnWork()
        {
            // Uses GetGradeInfo(3, false), the same call that HighTestEndHandler makes.
            GradeInfo info = _school_info.StudentInfo.GetGradeInfo(3, false);
            if (info == null)
                return;

            EventInfo end = _event_manager.AllocEvent();
            end._name = "HighTestEnd";
            _event_manager.AppendEvent(end);
        }

        protected override bool OnCheck()
        {
            return true;
        }
    }

    public class HighTestScoreTrigger : CommonTrigger
    {
        public HighTestScoreTrigger(SchoolInfo school, IEventManager manager) :
            base(school, manager)
        {

        }

        protected override void OnWork()
        {
            // Uses GetGradeInfo(3, true), as HighTestFirstHandler and HighTestEliteHandler do when
            // they read HTestData.
            GradeInfo info = _school_info.StudentInfo.GetGradeInfo(3, true);
            if (info == null)
                return;

            // Scores are generated for CurrentYear - 1, e.g. year 3 gives 2, which matches the
            // year span shown by the handlers.
            info.GenerateScore(_school_info.TimeManager.CurrentYear - 1);

            EventInfo first;
            // HighTestFirst is appended before HighTestScore, so the top-score popup is queued
            // first.
            if (info.HTestData.First == true)
            {
                first = _event_manager.AllocEvent();
                first._name = "HighTestFirst";
                _event_manager.AppendEvent(first);
            }

            EventInfo evt = _event_manager.AllocEvent();
            evt._name = "HighTestScore";
            _event_manager.AppendEvent(evt);
        }

        protected override bool OnCheck()
        {
            return true;
        }
    }

    public class HighTestResultTrigger : CommonTrigger
    {
        public HighTestResultTrigger(SchoolInfo school, IEventManager manager) :
            base(school, manager)
        {

        }

        protected override void OnWork()
        {
            GradeInfo info = _school_info.StudentInfo.GetGradeInfo(3, true);
            if (info == null)
                return;

            EventInfo elite;
            // GenerateUniv's result decides whether HighTestElite is queued ahead of
            // HighTestResult. HighTestEliteHandler then lists the counts from HTestData.UnivDict.
            if (info.GenerateUniv() == true)
            {
                elite = _event_manager.AllocEvent();
                elite._name = "HighTestElite";
                _event_manager.AppendEvent(elite);
            }

            EventInfo evt = _event_manager.AllocEvent();
            evt._name = "HighTestResult";
            _event_manager.AppendEvent(evt);
        }

        protected override bool OnCheck()
        {
            return true;
        }
    }
}

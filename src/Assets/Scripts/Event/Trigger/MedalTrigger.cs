/*
 * Six triggers, one for each medal kind. On every Work call, each asks StudentInfo.GenerateMedal
 * about one student skill and queues the event of the same name only when it returns true. The
 * event names match the PopupMsgs keys used by the handlers in OlympicMedalHandler, which add the
 * medal and recalculate prestige. OnCheck always returns true, so only the working flag gates the
 * draw.
 */
using HeadMaster.Data;

namespace HeadMaster.Event
{
    /// <summary>
    /// 奥运奖牌触发器
    /// </summary>
    public class OlympicMedalTrigger : CommonTrigger
    {
        public OlympicMedalTrigger(SchoolInfo school, IEventManager manager) :
            base(school, manager)
        {

        }

        protected override void OnWork()
        {
            // Tries the Sport skill. A success queues OlympicMedal, which OlympicMedalHandler
            // counts under MedalType.Sports.
            if (_school_info.StudentInfo.GenerateMedal(StudentSkill.Sport) == true)
            {
                EventInfo evt = _event_manager.AllocEvent();
                evt._name = "OlympicMedal";
                _event_manager.AppendEvent(evt);
            }
        }

        protected override bool OnCheck()
        {
            return true;
        }
    }

    /// <summary>
    /// 菲尔兹奖章触发器
    /// </summary>
    public class MathFieldsMedalTrigger : CommonTrigger
    {
        public MathFieldsMedalTrigger(SchoolInfo school, IEventManager manager) :
            base(school, manager)
        {

        }

        protected override void OnWork()
        {
            // Tries the Math skill. A success queues MathFieldsMedal, which MathFieldsMedalHandler
            // counts under MedalType.Mathematics.
            if (_school_info.StudentInfo.GenerateMedal(StudentSkill.Math) == true)
            {
                EventInfo evt = _event_manager.AllocEvent();
                evt._name = "MathFieldsMedal";
                _event_manager.AppendEvent(evt);
            }
        }

        protected override bool OnCheck()
        {
            return true;
        }
    }

    /// <summary>
    /// 诺奖物理触发器
    /// </summary>
    public class PhysNobelMedalTrigger : CommonTrigger
    {
        public PhysNobelMedalTrigger(SchoolInfo school, IEventManager manager) :
            base(school, manager)
        {

        }

        protected override void OnWork()
        {
            // Tries the Physics skill. A success queues PhysNobelMedal, which
            // PhysNobelMedalHandler counts under MedalType.Physics.
            if (_school_info.StudentInfo.GenerateMedal(StudentSkill.Physics) == true)
            {
                EventInfo evt = _event_manager.AllocEvent();
                evt._name = "PhysNobelMedal";
                _event_manager.AppendEvent(evt);
            }
        }

        protected override bool OnCheck()
        {
            return true;
        }
    }

    /// <summary>
    /// 诺奖生物触发器
    /// </summary>
    public class BoigNobelMedalTrigger : CommonTrigger
    {
        public BoigNobelMedalTrigger(SchoolInfo school, IEventManager manager) :
            base(school, manager)
        {

        }

        protected override void OnWork()
        {
            // Tries the Biology skill. A success queues BoigNobelMedal, which
            // BoigNobelMedalHandler counts under MedalType.Biology.
            if (_school_info.StudentInfo.GenerateMedal(StudentSkill.Biology) == true)
            {
                EventInfo evt = _event_manager.AllocEvent();
                evt._name = "BoigNobelMedal";
                _event_manager.AppendEvent(evt);
            }
        }

        protected override bool OnCheck()
        {
            return true;
        }
    }

    /// <summary>
    /// 诺奖化学触发器
    /// </summary>
    public class ChemNobelMedalTrigger : CommonTrigger
    {
        public ChemNobelMedalTrigger(SchoolInfo school, IEventManager manager) :
            base(school, manager)
        {

        }

        protected override void OnWork()
        {
            // Tries the Chemistry skill. A success queues ChemNobelMedal, which
            // ChemNobelMedalHandler counts under MedalType.Chemistry.
            if (_school_info.StudentInfo.GenerateMedal(StudentSkill.Chemistry) == true)
            {
                EventInfo evt = _event_manager.AllocEvent();
                evt._name = "ChemNobelMedal";
                _event_manager.AppendEvent(evt);
            }
        }

        protected override bool OnCheck()
        {
            return true;
        }
    }

    /// <summary>
    /// 诺奖文学触发器
    /// </summary>
    public class LiterNobelMedalTrigger : CommonTrigger
    {
        public LiterNobelMedalTrigger(SchoolInfo school, IEventManager manager) :
            base(school, manager)
        {

        }

        protected override void OnWork()
        {
            // Tries the Chinese skill. A success queues LiterNobelMedal, which
            // LiterNobelMedalHandler counts under type value 1.
            if (_school_info.StudentInfo.GenerateMedal(StudentSkill.Chinese) == true)
            {
                EventInfo evt = _event_manager.AllocEvent();
                evt._name = "LiterNobelMedal";
                _event_manager.AppendEvent(evt);
            }
        }

        protected override bool OnCheck()
        {
            return true;
        }
    }
}

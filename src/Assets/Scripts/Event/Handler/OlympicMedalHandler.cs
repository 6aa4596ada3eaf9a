/*
 * Six handlers for prizes won by students, one for each medal kind. Each loads its own PopupMsgs
 * entry. On its button, each adds one medal of its kind to StudentInfo.MedalData, recalculates the
 * school's prestige and finishes. The matching triggers in MedalTrigger raise these events when
 * GenerateMedal succeeds.
 */
using HeadMaster.Data;
using HeadMaster.Conf;
using UnityEngine.Events;
using UnityEngine;

namespace HeadMaster.Event
{
    /// <summary>
    /// 奥运奖牌处理器
    /// </summary>
    public class OlympicMedalHandler : CommonHandler
    {
        public OlympicMedalHandler(GameObject panel, SchoolInfo school, IEventManager manager) :
            base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["OlympicMedal"];
        }

        protected override void OnClick()
        {
            // Counts one medal under MedalType.Sports; this event is raised when the Sport skill
            // draw succeeds.
            _school_info.StudentInfo.MedalData.AddCount(MedalType.Sports, 1);
            // Prestige is recalculated after the count changes, so it includes the new medal.
            _school_info.CalcPrestige();
            Finish();
        }
    }

    /// <summary>
    /// 菲尔兹奖章处理器
    /// </summary>
    public class MathFieldsMedalHandler : CommonHandler
    {
        public MathFieldsMedalHandler(GameObject panel, SchoolInfo school, IEventManager manager) :
            base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["MathFieldsMedal"];
        }

        protected override void OnClick()
        {
            // Counts one medal under MedalType.Mathematics; this event is raised when the Math
            // skill draw succeeds.
            _school_info.StudentInfo.MedalData.AddCount(MedalType.Mathematics, 1);
            _school_info.CalcPrestige();
            Finish();
        }
    }

    /// <summary>
    /// 诺奖物理处理器
    /// </summary>
    public class PhysNobelMedalHandler : CommonHandler
    {
        public PhysNobelMedalHandler(GameObject panel, SchoolInfo school, IEventManager manager) :
            base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["PhysNobelMedal"];
        }

        protected override void OnClick()
        {
            // Counts one medal under MedalType.Physics; this event is raised when the Physics
            // skill draw succeeds.
            _school_info.StudentInfo.MedalData.AddCount(MedalType.Physics, 1);
            _school_info.CalcPrestige();
            Finish();
        }
    }

    /// <summary>
    /// 诺奖生物处理器
    /// </summary>
    public class BoigNobelMedalHandler : CommonHandler
    {
        public BoigNobelMedalHandler(GameObject panel, SchoolInfo school, IEventManager manager) :
            base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["BoigNobelMedal"];
        }

        protected override void OnClick()
        {
            // Counts one medal under MedalType.Biology; this event is raised when the Biology
            // skill draw succeeds.
            _school_info.StudentInfo.MedalData.AddCount(MedalType.Biology, 1);
            _school_info.CalcPrestige();
            Finish();
        }
    }

    /// <summary>
    /// 诺奖化学处理器
    /// </summary>
    public class ChemNobelMedalHandler : CommonHandler
    {
        public ChemNobelMedalHandler(GameObject panel, SchoolInfo school, IEventManager manager) :
            base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["ChemNobelMedal"];
        }

        protected override void OnClick()
        {
            // Counts one medal under MedalType.Chemistry; this event is raised when the Chemistry
            // skill draw succeeds.
            _school_info.StudentInfo.MedalData.AddCount(MedalType.Chemistry, 1);
            _school_info.CalcPrestige();
            Finish();
        }
    }

    /// <summary>
    /// 诺奖文学处理器
    /// </summary>
    public class LiterNobelMedalHandler : CommonHandler
    {
        public LiterNobelMedalHandler(GameObject panel, SchoolInfo school, IEventManager manager) :
            base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["LiterNobelMedal"];
        }

        protected override void OnClick()
        {
            // Passes the medal type as the number 1; this event is raised when the Chinese skill
            // draw succeeds.
            _school_info.StudentInfo.MedalData.AddCount(1, 1);
            _school_info.CalcPrestige();
            Finish();
        }
    }
}

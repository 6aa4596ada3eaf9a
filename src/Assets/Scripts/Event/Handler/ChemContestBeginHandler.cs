/*
 * Fills the chemistry contest start popup with the number of chemistry students in each of the
 * three grades. The counts are taken through GradeSkillCount when the popup is shown, and the
 * single middle button is bound to the inherited OnClick.
 */
using UnityEngine;
using UnityEngine.Events;
using HeadMaster.Base;
using HeadMaster.Data;
using HeadMaster.Conf;

namespace HeadMaster.Event
{
    /////////////////////////////////////////////////////
    //
    // 化学奥赛事件处理器
    //
    /////////////////////////////////////////////////////
    public class ChemContestBeginHandler : CommonHandler
    {
        // 构造函数
        public ChemContestBeginHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["ChemContestBegin"];
        }
        
        // 结果显示
        protected override void OnHandle(EventInfo info)
        {
            int this_year = _school_info.TimeManager.CurrentYear;
            int next_year = this_year + 1;
            int count1 = _school_info.StudentInfo.GradeSkillCount(1, StudentSkill.Chemistry, true);
            int count2 = _school_info.StudentInfo.GradeSkillCount(2, StudentSkill.Chemistry, true);
            int count3 = _school_info.StudentInfo.GradeSkillCount(3, StudentSkill.Chemistry, true);
            int count_total = count1 + count2 + count3;
            _popup_control.SetTitle(_popup_msg.title);
            // The format slots are {0} this year, {1} next year and {2} total, then the grades in
            // reverse: {3} grade 3, {4} grade 2, {5} grade 1. The configured content text must
            // follow that order.
            _popup_control.SetContent(string.Format(_popup_msg.content, 
                this_year, next_year, count_total, count3, count2, count1));
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnClick);
        }
    }
}

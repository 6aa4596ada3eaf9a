/*
 * Builds the informatics contest start popup from live counts of informatics students in grades 1
 * and 2 only. The popup is labelled with last year and this year, and the middle button is bound
 * to the inherited OnClick.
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
    // 信息学奥赛事件处理器
    //
    /////////////////////////////////////////////////////
    public class InforContestBeginHandler : CommonHandler
    {
        // 构造函数
        public InforContestBeginHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["InforContestBegin"];
        }
        
        // 结果显示
        protected override void OnHandle(EventInfo info)
        {
            int this_year = _school_info.TimeManager.CurrentYear;
            int last_year = this_year - 1;
            int count1 = _school_info.StudentInfo.GradeSkillCount(1, StudentSkill.Informatics, true);
            int count2 = _school_info.StudentInfo.GradeSkillCount(2, StudentSkill.Informatics, true);
            int count_total = count1 + count2;
            _popup_control.SetTitle(_popup_msg.title);
            // The slots are {0} last year, {1} this year, {2} total, {3} grade 2 and {4} grade 1;
            // for example, grade 1 with 3 students and grade 2 with 1 student gives a total of 4.
            _popup_control.SetContent(string.Format(_popup_msg.content, 
                last_year, this_year, count_total, count2, count1));
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnClick);
        }
    }
}

/*
 * Shows the informatics contest results and, on confirm, adds each grade's award count from the
 * "1", "2" and "3" arguments to that grade's contest data under Informatics. It then recalculates
 * prestige and finishes. The start popup counts only grades 1 and 2, but these results cover all
 * three grades as produced by InforContestEndTrigger.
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
    // 信息学奥赛结束处理器
    //
    /////////////////////////////////////////////////////
    public class InforContestEndHandler : CommonHandler
    {
        // 构造函数
        public InforContestEndHandler(
            GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["InforContestEnd"];
        }
        
        // 结果显示
        protected override void OnHandle(EventInfo info)
        {
            int this_year = _school_info.TimeManager.CurrentYear;
            // This contest is labelled from last year to this year, whereas the biology and
            // chemistry results run from this year to next year.
            int last_year = this_year - 1;
            int count1 = int.Parse(info._args["1"].ToString());
            int count2 = int.Parse(info._args["2"].ToString());
            int count3 = int.Parse(info._args["3"].ToString());
            int count_total = count1 + count2 + count3;
            _popup_control.SetTitle(_popup_msg.title);
            _popup_control.SetContent(string.Format(_popup_msg.content, last_year, this_year, count_total));
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnClick);
        }
        
        // 处理点击事件
        protected override void OnClick()
        {
            // 生成得奖数据
            for(int gid = 1; gid <= 3; ++gid)
            {
                GradeInfo grade_info = _school_info.StudentInfo.GetGradeInfo(gid, false);
                int count = int.Parse(_event_info._args[gid.ToString()].ToString());
                // 生成得奖数据
                if(count > 0 && grade_info != null)
                {
                    // Zero counts and grades without GradeInfo are skipped, and CalcPrestige runs
                    // once after the loop.
                    grade_info.CTestData.AddCount((int)StudentSkill.Informatics, count);
                }
            }
            // 等级评价
            _school_info.CalcPrestige();
            // 结束
            Finish();
        }
    }
}

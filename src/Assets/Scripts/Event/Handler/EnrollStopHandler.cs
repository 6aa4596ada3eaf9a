/*
 * Summarises the finished enrollment round in a popup and closes enrollment when the player
 * confirms. It reads the totals already held in EnrollInfo rather than event arguments. It also
 * looks up two configured student levels to show their names and counts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using HeadMaster.Base;
using HeadMaster.Data;
using HeadMaster.Conf;

namespace HeadMaster.Event
{
    /////////////////////////////////////////////////////
    //
    // 学生招生结束事件处理器
    //
    /////////////////////////////////////////////////////
    public class EnrollStopHandler : CommonHandler
    {
        // 构造函数
        public EnrollStopHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["EnrollStop"];
        }
        
        // 结果显示
        protected override void OnHandle(EventInfo info)
        {
            int fees = _school_info.EnrollInfo.EnrollFee;
            int count = _school_info.EnrollInfo.EnrollCount;
            int s_level = ConfManager.Instance.SchoolParams["StudentSLevel"];
            int a_level = ConfManager.Instance.SchoolParams["StudentALevel"];
            Dictionary<int, int> enroll_info = _school_info.EnrollInfo.Students;
            int s_count = 0;
            // A level absent from the Students map counts as zero; for example, a map holding only
            // s_level shows 0 for a_level.
            if(enroll_info.ContainsKey(s_level))
                s_count = enroll_info[s_level];
            int a_count = 0;
            if(enroll_info.ContainsKey(a_level))
                a_count = enroll_info[a_level];
            _popup_control.SetTitle(_popup_msg.title);
            // The slots are {0} total count, {1} and {2} the name and count for s_level, {3} and
            // {4} the name and count for a_level, and {5} fees. Both levels must be keys in
            // StudentLevels.
            _popup_control.SetContent(string.Format(_popup_msg.content, 
                count, ConfManager.Instance.StudentLevels[s_level].name, s_count, 
                ConfManager.Instance.StudentLevels[a_level].name, a_count, fees));
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnClick);
        }
        
        // 处理点击事件
        protected override void OnClick()
        {
            _school_info.EnrollInfo.StopEnroll();
            Finish();    
        }
    }
}

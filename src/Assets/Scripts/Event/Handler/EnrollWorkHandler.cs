/*
 * Presents one enrollment offer carried in the event's "fees", "count" and "info" arguments and
 * lets the player decline or accept it. HashCodeTool decodes the "info" Hashtable into a
 * level-to-count map for display. On accept, OnEnrollClick decodes the same arguments again from
 * _event_info, records the statistics, adds the fees to the school's money and appends students
 * per level before Finish. The decline button uses the inherited OnClick.
 */
using System.Collections;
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
    // 学生招生工作事件处理器
    //
    /////////////////////////////////////////////////////
    public class EnrollWorkHandler : CommonHandler
    {
        // 构造函数
        public EnrollWorkHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["EnrollWork"];
        }
        
        // 结果显示
        protected override void OnHandle(EventInfo info)
        {
            int fees = int.Parse(info._args["fees"].ToString());
            int count = int.Parse(info._args["count"].ToString());
            int s_level = ConfManager.Instance.SchoolParams["StudentSLevel"];
            int a_level = ConfManager.Instance.SchoolParams["StudentALevel"];
            // 对招生信息解码
            Dictionary<int, int> enroll_info = HashCodeTool.Decode(info._args["info"] as Hashtable);
            int s_count = 0;
            if(enroll_info.ContainsKey(s_level))
                s_count = enroll_info[s_level];
            int a_count = 0;
            if(enroll_info.ContainsKey(a_level))
                a_count = enroll_info[a_level];
            _popup_control.SetTitle(_popup_msg.title);
            _popup_control.SetContent(string.Format(_popup_msg.content, 
                count, ConfManager.Instance.StudentLevels[s_level].name, s_count, 
                ConfManager.Instance.StudentLevels[a_level].name, a_count, fees));
            _popup_control.SetButton(PopupButton.Left, _popup_msg.left, OnClick);
            _popup_control.SetButton(PopupButton.Right, _popup_msg.right, OnEnrollClick);
        }
        
        // 处理招生事件
        protected void OnEnrollClick()
        {
            // 数值初始化
            int fees = int.Parse(_event_info._args["fees"].ToString());
            int count = int.Parse(_event_info._args["count"].ToString());
            Dictionary<int, int> enroll_info = HashCodeTool.Decode(_event_info._args["info"] as Hashtable);
            // 招生数据设置
            _school_info.EnrollInfo.EnrollStat(enroll_info, fees, count);
            // 更新资金状态
            _school_info.IncreaseMoney(fees);
            // 更新学生队列
            foreach(KeyValuePair<int, int> one in enroll_info)
            {
                // There is one AppendStudent call per decoded level, passing the level key and its
                // count with a first argument of 0 and StudentSkill.None; a map of two levels
                // gives two calls.
                _school_info.StudentInfo.AppendStudent(0, one.Key, StudentSkill.None, one.Value);
            }
            // 结束
            Finish();
        }
    }
}

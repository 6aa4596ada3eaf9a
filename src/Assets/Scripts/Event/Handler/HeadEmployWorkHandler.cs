/*
 * Shows one head-hired teacher offer with its level, subject, wage and cost, and lets the player
 * refuse or hire. OnHandle parses the event arguments into the four fields so the button callbacks
 * act on the offer that was displayed. Hiring first tries to pay the cost and only then adds the
 * teacher. Both buttons call EmployHandle before Finish.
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
    // 校长招聘工作事件处理器
    //
    /////////////////////////////////////////////////////
    public class HeadEmployWorkHandler : CommonHandler
    {
        /// <summary>
        /// These are cached by OnHandle for OnEmployClick. _wage is only displayed, while _cost is
        /// the amount charged.
        /// </summary>
        private int _level;         // 员工等级
        private int _subject;       // 员工科目
        private int _wage;          // 员工工资
        private int _cost;          // 员工费用
        
        // 构造函数
        public HeadEmployWorkHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager)
        {
            _level = 0;
            _subject = 0;
            _wage = 0;
            _cost = 0;
            _popup_msg = ConfManager.Instance.PopupMsgs["HeadEmployWork"];
        }
        
        // 结果显示
        protected override void OnHandle(EventInfo info)
        {
            _level = int.Parse(info._args["level"].ToString());
            _subject = int.Parse(info._args["subject"].ToString());
            _wage = int.Parse(info._args["wage"].ToString());
            _cost = int.Parse(info._args["cost"].ToString());
            _popup_control.SetTitle(_popup_msg.title);
            // The slots are {0} teacher level name, {1} subject name, {2} wage and {3} cost. The
            // level and subject must be keys in TeacherLevels and TeachSubjects.
            _popup_control.SetContent(string.Format(_popup_msg.content, 
                ConfManager.Instance.TeacherLevels[_level].name, 
                ConfManager.Instance.TeachSubjects[_subject].name, 
                _wage, _cost));
            _popup_control.SetButton(PopupButton.Left, _popup_msg.left, OnClick);
            _popup_control.SetButton(PopupButton.Right, _popup_msg.right, OnEmployClick);
        }
        
        // 处理点击事件
        protected override void OnClick()
        {
            // 拒绝聘请
            _school_info.ActivityInfo.EmployHandle();
            // 结束
            Finish();
        }
        
        // 处理聘请事件
        protected void OnEmployClick()
        {
            // 检测是否能够支付聘请费用
            if(!_school_info.DecreaseMoney(_cost))
            {
                // Without enough money the popup stays open with a prompt, and neither
                // EmployHandle nor Finish runs for this click.
                _popup_control.SetPrompt(ConfManager.Instance.PromptKeys["MoneyLess"]);
                return;
            }
            // 增加聘请次数
            _school_info.ActivityInfo.EmployHandle();
            // 增加老师
            _school_info.TeacherInfo.AppendTeacher(_level, _subject, 1);
            // 结束
            Finish();
        }
    }
}

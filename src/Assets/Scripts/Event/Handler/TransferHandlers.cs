/*
 * Shows the popup for a queued transfer event and applies the player's choice to the school. Each
 * handler loads its popup text in the constructor and fills the title, content and buttons from
 * the event's args in OnHandle. The state change happens in a button callback that ends with
 * Finish. The "info" arg is the level-to-count map that the transfer triggers build with
 * HashCodeTool.Encode; here it is decoded back into a dictionary. Every button path calls
 * EnrollInfo.TransferStat before Finish, whether or not students are added or removed.
 */
using System.Collections;
using System.Collections.Generic;
using HeadMaster.Base;
using HeadMaster.Conf;
using HeadMaster.Data;
using UnityEngine;
using UnityEngine.Events;

namespace HeadMaster.Event
{
    // 第一学期招生处理
    public class FirstTransferInHandler : CommonHandler
    {
        /// <summary>
        /// The popup text is fixed per handler type when it is constructed, taken from the config
        /// entry with the same name as the event.
        /// </summary>
        public FirstTransferInHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["FirstTransferIn"];
        }

        protected override void OnHandle(EventInfo info)
        {
            // Args are stored as objects, so each one is turned into a string and parsed. A value
            // that is not an integer string makes int.Parse throw.
            int grade = int.Parse(info._args["grade"].ToString());
            int fees = int.Parse(info._args["fees"].ToString());
            int count = int.Parse(info._args["count"].ToString());
            // Only the two level ids configured as StudentSLevel and StudentALevel appear in the
            // text. Other levels in the map still count toward count and fees but are not listed
            // by name.
            int s_level = ConfManager.Instance.SchoolParams["StudentSLevel"];
            int a_level = ConfManager.Instance.SchoolParams["StudentALevel"];
            Dictionary<int, int> levels = HashCodeTool.Decode(info._args["info"] as Hashtable);
            int s_count = 0;
            // A level missing from the decoded map is shown as 0 instead of failing the lookup.
            if (levels.ContainsKey(s_level)) s_count = levels[s_level];
            int a_count = 0;
            if (levels.ContainsKey(a_level)) a_count = levels[a_level];

            _popup_control.SetTitle(_popup_msg.title);
            // The configured format string must use placeholders in this order: {0} total count,
            // {1} grade + 1, {2} S-level name, {3} its count, {4} A-level name, {5} its count, {6}
            // fees.
            _popup_control.SetContent(string.Format(_popup_msg.content, count, grade + 1, ConfManager.Instance.StudentLevels[s_level].name,
                s_count, ConfManager.Instance.StudentLevels[a_level].name, a_count, fees));
            // The left button only updates the transfer status and closes the event. The right
            // button collects the fees and adds the students.
            _popup_control.SetButton(PopupButton.Left, _popup_msg.left, OnClick);
            _popup_control.SetButton(PopupButton.Right, _popup_msg.right, OnEnrollClick);
        }

        protected override void OnClick()
        {
            _school_info.EnrollInfo.TransferStat();
            Finish();
        }

        /// <summary>
        /// The callback takes no parameters, so the args are read again from the stored
        /// _event_info.
        /// </summary>
        protected void OnEnrollClick()
        {
            int grade = int.Parse(_event_info._args["grade"].ToString());
            int fees = int.Parse(_event_info._args["fees"].ToString());
            Dictionary<int, int> levels = HashCodeTool.Decode(_event_info._args["info"] as Hashtable);
            // fees is the sum of per-student level fees computed by the trigger, credited once for
            // the whole group.
            _school_info.IncreaseMoney(fees);
            _school_info.EnrollInfo.TransferStat();
            // Each decoded entry adds pair.Value students of level pair.Key, with no skill, to the
            // event's grade. For example, {S: 2, A: 5} appends 2 and then 5.
            foreach (KeyValuePair<int, int> pair in levels)
            {
                _school_info.StudentInfo.AppendStudent(grade, pair.Key, HeadMaster.Data.StudentSkill.None, pair.Value);
            }
            Finish();
        }
    }

    // 第一学期退学处理
    public class FirstTransferOutHandler : CommonHandler
    {
        public FirstTransferOutHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["FirstTransferOut"];
        }

        /// <summary>
        /// Same parsing and display as the transfer-in popup, but without fees, so the content
        /// format ends at {5}.
        /// </summary>
        protected override void OnHandle(EventInfo info)
        {
            int grade = int.Parse(info._args["grade"].ToString());
            int count = int.Parse(info._args["count"].ToString());
            int s_level = ConfManager.Instance.SchoolParams["StudentSLevel"];
            int a_level = ConfManager.Instance.SchoolParams["StudentALevel"];
            Dictionary<int, int> levels = HashCodeTool.Decode(info._args["info"] as Hashtable);
            int s_count = 0;
            if (levels.ContainsKey(s_level)) s_count = levels[s_level];
            int a_count = 0;
            if (levels.ContainsKey(a_level)) a_count = levels[a_level];

            _popup_control.SetTitle(_popup_msg.title);
            _popup_control.SetContent(string.Format(_popup_msg.content, count, grade + 1, ConfManager.Instance.StudentLevels[s_level].name,
                s_count, ConfManager.Instance.StudentLevels[a_level].name, a_count));
            // Only a middle button is offered, so the player cannot decline the departures.
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnClick);
        }

        protected override void OnClick()
        {
            // Removal uses StudentSkill.None because the trigger counted only students without a
            // skill when choosing who leaves.
            int grade = int.Parse(_event_info._args["grade"].ToString());
            Dictionary<int, int> levels = HashCodeTool.Decode(_event_info._args["info"] as Hashtable);
            _school_info.EnrollInfo.TransferStat();
            foreach (KeyValuePair<int, int> pair in levels)
            {
                _school_info.StudentInfo.RemoveStudent(grade, pair.Key, HeadMaster.Data.StudentSkill.None, pair.Value);
            }
            Finish();
        }
    }

    // 第二学期招生处理
    public class SecondTransferInHandler : CommonHandler
    {
        public SecondTransferInHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["SecondTransferIn"];
        }

        /// <summary>
        /// Same layout as the first-term transfer-in popup, except that {1} is the grade itself.
        /// The format also takes {6} fees and {7} charge.
        /// </summary>
        protected override void OnHandle(EventInfo info)
        {
            int grade = int.Parse(info._args["grade"].ToString());
            int count = int.Parse(info._args["count"].ToString());
            int fees = int.Parse(info._args["fees"].ToString());
            int charge = int.Parse(info._args["charge"].ToString());
            int s_level = ConfManager.Instance.SchoolParams["StudentSLevel"];
            int a_level = ConfManager.Instance.SchoolParams["StudentALevel"];
            Dictionary<int, int> levels = HashCodeTool.Decode(info._args["info"] as Hashtable);
            int s_count = 0;
            if (levels.ContainsKey(s_level)) s_count = levels[s_level];
            int a_count = 0;
            if (levels.ContainsKey(a_level)) a_count = levels[a_level];

            _popup_control.SetTitle(_popup_msg.title);
            _popup_control.SetContent(string.Format(_popup_msg.content, count, grade, ConfManager.Instance.StudentLevels[s_level].name,
                s_count, ConfManager.Instance.StudentLevels[a_level].name, a_count, fees, charge));
            _popup_control.SetButton(PopupButton.Left, _popup_msg.left, OnClick);
            _popup_control.SetButton(PopupButton.Right, _popup_msg.right, OnEnrollClick);
        }

        protected override void OnClick()
        {
            // The transfer status is updated, but no money or students change.
            _school_info.EnrollInfo.TransferStat();
            Finish();
        }

        protected void OnEnrollClick()
        {
            int grade = int.Parse(_event_info._args["grade"].ToString());
            int fees = int.Parse(_event_info._args["fees"].ToString());
            int charge = int.Parse(_event_info._args["charge"].ToString());
            Dictionary<int, int> levels = HashCodeTool.Decode(_event_info._args["info"] as Hashtable);
            // The credited amount is fees plus the extra charge computed by
            // SecondTransferTrigger.TransferIn. For example, fees 300 and charge 250 add 550.
            _school_info.IncreaseMoney(fees + charge);
            _school_info.EnrollInfo.TransferStat();
            foreach (KeyValuePair<int, int> pair in levels)
            {
                _school_info.StudentInfo.AppendStudent(grade, pair.Key, HeadMaster.Data.StudentSkill.None, pair.Value);
            }
            Finish();
        }
    }

    // 第二学期退学处理
    public class SecondTransferOutHandler : CommonHandler
    {
        public SecondTransferOutHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["SecondTransferOut"];
        }

        protected override void OnHandle(EventInfo info)
        {
            int grade = int.Parse(info._args["grade"].ToString());
            int count = int.Parse(info._args["count"].ToString());
            int s_level = ConfManager.Instance.SchoolParams["StudentSLevel"];
            int a_level = ConfManager.Instance.SchoolParams["StudentALevel"];
            Dictionary<int, int> levels = HashCodeTool.Decode(info._args["info"] as Hashtable);
            int s_count = 0;
            if (levels.ContainsKey(s_level)) s_count = levels[s_level];
            int a_count = 0;
            if (levels.ContainsKey(a_level)) a_count = levels[a_level];

            _popup_control.SetTitle(_popup_msg.title);
            // The content args end at {5}. Unlike the first-term version, the grade is passed
            // without adding 1.
            _popup_control.SetContent(string.Format(_popup_msg.content, count, grade, ConfManager.Instance.StudentLevels[s_level].name,
                s_count, ConfManager.Instance.StudentLevels[a_level].name, a_count));
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnClick);
        }

        protected override void OnClick()
        {
            int grade = int.Parse(_event_info._args["grade"].ToString());
            Dictionary<int, int> levels = HashCodeTool.Decode(_event_info._args["info"] as Hashtable);
            // The status is updated before the students are removed, in the same order as
            // FirstTransferOutHandler.OnClick.
            _school_info.EnrollInfo.TransferStat();
            foreach (KeyValuePair<int, int> pair in levels)
            {
                _school_info.StudentInfo.RemoveStudent(grade, pair.Key, HeadMaster.Data.StudentSkill.None, pair.Value);
            }
            Finish();
        }
    }
}

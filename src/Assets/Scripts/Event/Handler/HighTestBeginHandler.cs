/*
 * Handlers for the grade-3 exam season, each filling the shared popup with the previous and
 * current year and finishing from its button. Begin reports the grade's head count and how many
 * students are at the S and A levels set in SchoolParams, then calls HighTestBegin on the grade.
 * End calls HighTestEnd. Score and Result open a further panel and finish only when that panel
 * calls back, and Result also runs GraduateHandle. First shows the top score, and Elite lists
 * university admissions. The matching triggers queue First before Score and Elite before Result.
 */
using HeadMaster.Data;
using HeadMaster.Conf;
using UnityEngine.Events;
using UnityEngine;

namespace HeadMaster.Event
{
    /// <summary>
    /// 中考开始提示处理器
    /// </summary>
    public class HighTestBeginHandler : CommonHandler
    {
        public HighTestBeginHandler(GameObject panel, SchoolInfo school, IEventManager manager) :
            base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["HighTestBegin"];
        }

        protected override void OnHandle(EventInfo info)
        {
            int s_count, a_count;
            int count  = CalcCount(3, out s_count, out a_count);

            int current = _school_info.TimeManager.CurrentYear;
            // The text covers the span from last year to the current one, e.g. 2 and 3 when
            // CurrentYear is 3.
            int last    = current - 1;

            _popup_control.SetTitle(_popup_msg.title);
            // The format slots are, in order: last year, current year, head count, S level name, S
            // count, A level name and A count.
            _popup_control.SetContent(string.Format(_popup_msg.content,
                last, current, count,
                ConfManager.Instance.StudentLevels[ConfManager.Instance.SchoolParams["StudentSLevel"]].name, s_count,
                ConfManager.Instance.StudentLevels[ConfManager.Instance.SchoolParams["StudentALevel"]].name, a_count));
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle,
                OnClick);
        }

        /// <summary>
        /// Returns the grade's total student count and reports the S and A level counts through the
        /// out parameters. When GetGradeInfo returns null, all three are 0. For example, a grade of
        /// 120 with 10 students at S and 30 at A returns 120, with scount 10 and acount 30.
        /// </summary>
        private int CalcCount(int grade, out int scount, out int acount)
        {
            scount = 0;
            acount = 0;
            GradeInfo grade_info = _school_info.StudentInfo.GetGradeInfo(grade, false);
            if (grade_info == null)
                return 0;

            scount = grade_info.GetLevelCount(
                ConfManager.Instance.SchoolParams["StudentSLevel"]);
            acount = grade_info.GetLevelCount(
                ConfManager.Instance.SchoolParams["StudentALevel"]);
            return grade_info.TotalCount;
        }

        protected override void OnClick()
        {
            GradeInfo info = _school_info.StudentInfo.GetGradeInfo(3, false);
            // The null check lets the popup close even when grade 3 does not exist.
            if (info != null)
                info.HighTestBegin();
            Finish();
        }
    }

    /// <summary>
    /// 中考结束处理器
    /// </summary>
    public class HighTestEndHandler : CommonHandler
    {
        public HighTestEndHandler(GameObject panel, SchoolInfo school, IEventManager manager) :
            base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["HighTestEnd"];
        }

        protected override void OnHandle(EventInfo info)
        {
            int current = _school_info.TimeManager.CurrentYear;
            int last = current - 1;

            _popup_control.SetTitle(_popup_msg.title);
            _popup_control.SetContent(string.Format(_popup_msg.content,
                last, current));
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle,
                OnClick);
        }

        protected override void OnClick()
        {
            GradeInfo info = _school_info.StudentInfo.GetGradeInfo(3, false);
            if (info != null)
                info.HighTestEnd();
            Finish();
        }
    }

    public class HighTestScoreHandler : CommonHandler
    {
        protected ScoreControl  _score_control;

        public HighTestScoreHandler(GameObject panel, SchoolInfo school, IEventManager manager, GameObject score_panel) :
            base(panel, school, manager)
        {
            _popup_msg    = ConfManager.Instance.PopupMsgs["HighTestScore"];
            _score_control = score_panel.GetComponent<ScoreControl>();
        }

        protected override void OnHandle(EventInfo info)
        {
            int current = _school_info.TimeManager.CurrentYear;
            int last = current - 1;

            _popup_control.SetTitle(_popup_msg.title);
            _popup_control.SetContent(string.Format(_popup_msg.content,
                last, current));
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle,
                OnClick);
        }

        protected override void OnClick()
        {
            // Finish is passed as the score panel's callback, so the event stays open until that
            // panel calls it.
            _score_control.Show(true, Finish);
        }
    }

    public class HighTestResultHandler : CommonHandler
    {
        protected AdmitControl _admit_control;

        public HighTestResultHandler(GameObject panel, SchoolInfo school, IEventManager manager, GameObject admit_panel) :
            base(panel, school, manager)
        {
            _popup_msg     = ConfManager.Instance.PopupMsgs["HighTestResult"];
            _admit_control = admit_panel.GetComponent<AdmitControl>();
        }

        protected override void OnHandle(EventInfo info)
        {
            int current = _school_info.TimeManager.CurrentYear;
            int last = current - 1;

            _popup_control.SetTitle(_popup_msg.title);
            _popup_control.SetContent(string.Format(_popup_msg.content,
                last, current));
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle,
                OnClick);
        }

        protected override void OnClick()
        {
            // Finishing waits until the admit panel calls Callback.
            _admit_control.Show(Callback);
        }

        protected void Callback()
        {
            // GraduateHandle runs only after the admit panel is done, and before the event is
            // finished.
            _school_info.StudentInfo.GraduateHandle();
            Finish();
        }
    }

    public class HighTestFirstHandler : CommonHandler
    {
        public HighTestFirstHandler(GameObject panel, SchoolInfo school, IEventManager manager) :
            base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["HighTestFirst"];
        }

        protected override void OnHandle(EventInfo info)
        {
            int current = _school_info.TimeManager.CurrentYear;
            int last    = current - 1;
            // ScoreRank[0] is read without a null check on the grade. HighTestScoreTrigger queues
            // this event only after it gets a non-null grade with First set.
            int score   = _school_info.StudentInfo.
                GetGradeInfo(3, true).HTestData.ScoreRank[0];

            _popup_control.SetTitle(_popup_msg.title);
            _popup_control.SetContent(string.Format(_popup_msg.content,
                last, current, score));
            // There is no OnClick override here, so the button uses the inherited one.
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle,
                OnClick);
        }
    }

    public class HighTestEliteHandler : CommonHandler
    {
        public HighTestEliteHandler(GameObject panel, SchoolInfo school, IEventManager manager) :
            base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["HighTestElite"];
        }

        protected override void OnHandle(EventInfo info)
        {
            int current = _school_info.TimeManager.CurrentYear;
            int last = current - 1;

            _popup_control.SetTitle(_popup_msg.title);
            _popup_control.SetContent(string.Format(_popup_msg.content,
                last, current, GetAdmitMsg()));
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle,
                OnClick);
        }

        /// <summary>
        /// Writes one entry for each university with a positive count in UnivDict. Each entry is
        /// the configured university name, the count and a suffix that ends in a separator, and the
        /// final separator character is then removed. For {0: 2, 1: 0, 2: 5}, entries 0 and 2 are
        /// written and entry 1 is skipped.
        /// </summary>
        private string GetAdmitMsg()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            System.Collections.Generic.Dictionary<int, int> dict =
                _school_info.StudentInfo.GetGradeInfo(3, true).HTestData.UnivDict;

            foreach (System.Collections.Generic.KeyValuePair<int, int> pair in dict)
            {
                if (pair.Value > 0)
                {
                    builder.Append(ConfManager.Instance.StudentUnivs[pair.Key].name);
                    builder.Append(pair.Value);
                    builder.Append("人，");
                }
            }

            builder.Remove(builder.Length - 1, 1);
            return builder.ToString();
        }
    }
}

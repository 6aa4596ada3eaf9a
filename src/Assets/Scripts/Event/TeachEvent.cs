/*
 * Runs the term-boundary popups: two term starts and two term stops. A start handler summarises
 * student and teacher counts in its popup, opens the course panel on confirm and, when that panel
 * calls back, starts teaching through SchoolInfo.TeachStart. The first-term start also computes
 * and credits the term's charge. A stop handler shows a short popup, opens the score panel and
 * stops teaching on its callback. In every handler Finish is called only from the panel callback,
 * so the event completes after the second panel, not when the popup button is pressed.
 */
using UnityEngine;
using HeadMaster.Conf;
using HeadMaster.Data;

namespace HeadMaster.Event {
	/// <summary>
	/// 第一学期开始事件处理器
	/// </summary>
	public class FirstTeachStartHandler : CommonHandler {
		protected CourseControl _course_control; // 课程控制组件
		// 总收费
		private int _total_charge;

		public FirstTeachStartHandler(
			GameObject panel, 
			SchoolInfo school, 
			IEventManager manager, 
			GameObject course_panel) : base(panel, school, manager) {
			_total_charge = 0;
			_popup_msg = ConfManager.Instance.PopupMsgs["FirstTeachStart"];
			// course_panel must carry a CourseControl component; it is fetched once here and
			// reused.
			_course_control = course_panel.GetComponent<CourseControl>();
		}

		protected override void OnHandle (EventInfo info) {
			// 获取班级体数据
			int charge;
			int s_count;
			int a_count;
			// Grade 0's total is kept separately as new_count. Grades 0, 1 and 2 are then summed
			// into the overall, StudentSLevel, StudentALevel and charge totals.
			int new_count = CalcCharge(0, out charge, out s_count, out a_count);
			int total_count = new_count;
			int total_s_count = s_count;
			int total_a_count = a_count;
			_total_charge = charge;
			total_count += CalcCharge(1, out charge, out s_count, out a_count);
			_total_charge += charge;
			total_s_count += s_count;
			total_a_count += a_count;
			total_count += CalcCharge(2, out charge, out s_count, out a_count);
			_total_charge += charge;
			total_s_count += s_count;
			total_a_count += a_count;
			// 获取教师的数据
			int t_total = _school_info.TeacherInfo.TotalCount;
			// Teacher counts use the TeacherSLevel and TeacherALevel parameters, and the same
			// parameters select the level names passed to the template.
			int t_s_count = _school_info.TeacherInfo.LevelCount(ConfManager.Instance.SchoolParams["TeacherSLevel"]);
			int t_a_count = _school_info.TeacherInfo.LevelCount(ConfManager.Instance.SchoolParams["TeacherALevel"]);
			int year = _school_info.TimeManager.CurrentYear;
			int next_year = year + 1;
			_popup_control.SetTitle(_popup_msg.title);
			// The template gets fourteen arguments: two years, new and total students, the teacher
			// total, then name and count pairs for two student and two teacher levels, and finally
			// the charge.
			_popup_control.SetContent(string.Format(_popup_msg.content, year, 
			                                        next_year, new_count, 
			                                        total_count, t_total, 
			                                        ConfManager.Instance.StudentLevels[ConfManager.Instance.SchoolParams["StudentSLevel"]].name, total_s_count, 
			                                        ConfManager.Instance.StudentLevels[ConfManager.Instance.SchoolParams["StudentALevel"]].name, total_a_count, 
			                                        ConfManager.Instance.TeacherLevels[ConfManager.Instance.SchoolParams["TeacherSLevel"]].name, t_s_count, 
			                                        ConfManager.Instance.TeacherLevels[ConfManager.Instance.SchoolParams["TeacherALevel"]].name, t_a_count, 
			                                        _total_charge));
			_popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnClick);
		}

		protected override void OnClick () {
			// The popup button does not finish the event; it opens the course panel and hands it
			// Callback to run later.
			_course_control.Show(Callback);
		}

		/// <summary>
		/// Order is money first, then TeachStart(true), then Finish; the second-term start calls
		/// TeachStart with false.
		/// </summary>
		protected virtual void Callback() {
			// 增加开学收费
			_school_info.IncreaseMoney(_total_charge);
			// 开启开学教学
			_school_info.TeachStart(true);
			// 触发下一个事件
			Finish();
		}

		/// <summary>
		/// Returns 0 with zeroed outputs for a grade that does not exist, so missing grades add
		/// nothing.
		/// </summary>
		private int CalcCharge(int grade, out int charge, out int scount, out int acount) {
			charge = 0;
			scount = 0;
			acount = 0;
			GradeInfo gi = _school_info.StudentInfo.GetGradeInfo(grade, false);
			if(gi == null) {
				return 0;
			}
			int count = 0;
			int total = 0;
			// The student total is summed over the configured levels rather than taken from
			// gi.TotalCount, so students at a level absent from StudentLevels are neither counted
			// nor charged.
			foreach(StudentLevel s_level in ConfManager.Instance.StudentLevels.Values) {
				count = gi.GetLevelCount(s_level.level);
				total += count;
				// Per level, charge is count * EnrollCharge * charge_radio / 100 in integer
				// arithmetic, truncated per level. For example, 3 students, EnrollCharge 1000 and
				// charge_radio 80 give 2400, while 1 student, 333 and 50 give 166.
				charge += count * _school_info.EnrollInfo.EnrollCharge * s_level.charge_radio / 100;
			}
			scount = gi.GetLevelCount(ConfManager.Instance.SchoolParams["StudentSLevel"]);
			acount = gi.GetLevelCount(ConfManager.Instance.SchoolParams["StudentALevel"]);
			return total;
		}
	}

	/// <summary>
	/// 第一学期停课事件处理器
	/// </summary>
	public class FirstTeachStopHandler : CommonHandler {
		protected ScoreControl _score_control;
		public FirstTeachStopHandler(
			GameObject panel, 
			SchoolInfo school, 
			IEventManager manager, 
			GameObject score_panel) : base(panel, school, manager) {
			_popup_msg = ConfManager.Instance.PopupMsgs["FirstTeachStop"];
			// score_panel must carry a ScoreControl component.
			_score_control = score_panel.GetComponent<ScoreControl>();
		}
		
		protected override void OnHandle (EventInfo info) {
			int year = _school_info.TimeManager.CurrentYear;
			int last_year = year - 1;
			_popup_control.SetTitle(_popup_msg.title);
			_popup_control.SetContent(string.Format(_popup_msg.content, last_year, 
			                                        year));
			_popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnClick);
		}
		
		protected override void OnClick () {
			// Show is passed false and Callback; teaching stops only when the score panel calls
			// back.
			_score_control.Show(false, Callback);
		}
		
		protected virtual void Callback () {
			// 停止教学
			_school_info.TeachStop();
			// 触发下一个事件
			Finish();
		}
	}


	/// <summary>
	/// 第二学期开始事件处理器
	/// </summary>
	public class SecondTeachStartHandler : CommonHandler {
		protected CourseControl _course_control; // 课程控制组件

		public SecondTeachStartHandler(
			GameObject panel, 
			SchoolInfo school, 
			IEventManager manager, 
			GameObject course_panel) : base(panel, school, manager) {
			_popup_msg = ConfManager.Instance.PopupMsgs["SecondTeachStart"];
			_course_control = course_panel.GetComponent<CourseControl>();
		}

		protected override void OnHandle (EventInfo info) {
			int s_count;
			int a_count;
			// Counts grades 1, 2 and 3, not 0 to 2 as the first-term start does, and computes no
			// charge; CalcCount takes the total from gi.TotalCount.
			int total_count = CalcCount(1, out s_count, out a_count);
			int total_s_count = s_count;
			int total_a_count = a_count;
			total_count += CalcCount(2, out s_count, out a_count);
			total_s_count += s_count;
			total_a_count += a_count;
			total_count += CalcCount(3, out s_count, out a_count);
			total_s_count += s_count;
			total_a_count += a_count;
			// 获取教师的数据
			int t_total = _school_info.TeacherInfo.TotalCount;
			int t_s_count = _school_info.TeacherInfo.LevelCount(ConfManager.Instance.SchoolParams["TeacherSLevel"]);
			int t_a_count = _school_info.TeacherInfo.LevelCount(ConfManager.Instance.SchoolParams["TeacherALevel"]);
			int year = _school_info.TimeManager.CurrentYear;
			int last_year = year - 1;
			_popup_control.SetTitle(_popup_msg.title);
			// The second term spans last year to this year, so the template starts with previous
			// and current year; it has no charge argument.
			_popup_control.SetContent(string.Format(_popup_msg.content, last_year, 
			                                        year, total_count, 
			                                        t_total, 
			                                        ConfManager.Instance.StudentLevels[ConfManager.Instance.SchoolParams["StudentSLevel"]].name, total_s_count, 
			                                        ConfManager.Instance.StudentLevels[ConfManager.Instance.SchoolParams["StudentALevel"]].name, total_a_count, 
			                                        ConfManager.Instance.TeacherLevels[ConfManager.Instance.SchoolParams["TeacherSLevel"]].name, t_s_count, 
			                                        ConfManager.Instance.TeacherLevels[ConfManager.Instance.SchoolParams["TeacherALevel"]].name, t_a_count));
			_popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnClick);
		}
		
		protected override void OnClick () {
			_course_control.Show(Callback);
		}
		
		protected virtual void Callback() {
			// 开启开学教学
			_school_info.TeachStart(false);
			// 触发下一个事件
			Finish();
		}

		/// <summary>
		/// 获取年级的人数
		/// </summary>
		private int CalcCount(int grade, out int scount, out int acount) {
			// A missing grade yields zero for all three counts.
			scount = 0;
			acount = 0;
			GradeInfo gi = _school_info.StudentInfo.GetGradeInfo(grade, false);
			if(gi == null) {
				return 0;
			}
			scount = gi.GetLevelCount(ConfManager.Instance.SchoolParams["StudentSLevel"]);
			acount = gi.GetLevelCount(ConfManager.Instance.SchoolParams["StudentALevel"]);
			return gi.TotalCount;
		}
	}

	/// <summary>
	/// 第二学期停课事件处理器
	/// </summary>
	public class SecondTeachStopHandler : CommonHandler {
		protected ScoreControl _score_control;
		
		public SecondTeachStopHandler(
			GameObject panel, 
			SchoolInfo school, 
			IEventManager manager, 
			GameObject score_panel) : base(panel, school, manager) {
			_popup_msg = ConfManager.Instance.PopupMsgs["SecondTeachStop"];
			_score_control = score_panel.GetComponent<ScoreControl>();
		}
		
		protected override void OnHandle (EventInfo info) {
			int year = _school_info.TimeManager.CurrentYear;
			int last_year = year - 1;
			_popup_control.SetTitle(_popup_msg.title);
			_popup_control.SetContent(string.Format(_popup_msg.content, last_year, 
			                                        year));
			_popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnClick);
		}
		
		protected override void OnClick () {
			// Same flow as the first-term stop: score panel first, then TeachStop and Finish in
			// Callback.
			_score_control.Show(false, Callback);
		}
		
		protected virtual void Callback() {
			// 停止教学
			_school_info.TeachStop();
			// 触发下一个事件
			Finish();
		}
	}

}

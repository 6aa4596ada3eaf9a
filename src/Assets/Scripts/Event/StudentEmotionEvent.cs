/*
 * Handles student-behaviour and study-progress popups. EmotionEvHandler applies a configured
 * EmotionEinfo, chosen by the event's id argument, to public cost and to one grade's study and
 * quality points. Of the named behaviour handlers, only the in-love one inherits that effect; the
 * others set just a message on CommonHandler. The study-up and study-down handlers read a list of
 * records from the event's info argument twice: OnHandle totals counts per level to build the
 * popup text, and OnClick moves those students between levels and deducts study points. Both
 * stages log exceptions and carry on, and their OnClick reaches Finish either way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HeadMaster.Conf;
using HeadMaster.Data;

namespace HeadMaster.Event {
	/// <summary>
	/// 学生情绪事件处理器
	/// </summary>
	public class EmotionEvHandler : CommonHandler {
		public EmotionEvHandler(
			GameObject panel, 
			SchoolInfo school, 
			IEventManager manager) : base(panel, school, manager) {}

		protected override void OnClick () {
			// 解析id和年级
			int id = int.Parse(_event_info._args["id"].ToString());
			int grade = int.Parse(_event_info._args["grade"].ToString());
			// The id selects the EmotionEinfo record whose pub_change, std_change and qua_change
			// are applied below; the two point changes go to the single grade named by the grade
			// argument.
			EmotionEinfo einfo = ConfManager.Instance.EmotionEinfos[id];
			// 修改公共经费
			_school_info.ActivityInfo.AddPublicCost(einfo.pub_change);
			// 修改学习点数和素质点数
			GradeInfo gi = _school_info.StudentInfo.GetGradeInfo(grade, false);
			gi.UpdStudyPoint(einfo.std_change);
			gi.UpdQualtPoint(einfo.qua_change);
			// 事件结束
			Finish();
		}
	}

	/// <summary>
	/// 学生恋爱事件处理器
	/// </summary>
	public class InLoveWorkHandler : EmotionEvHandler {
		/// <summary>
		/// Derives from EmotionEvHandler, so clicking applies the id and grade effect above; its
		/// event arguments must therefore carry id and grade.
		/// </summary>
		public InLoveWorkHandler(
			GameObject panel, 
			SchoolInfo school, 
			IEventManager manager) : base(panel, school, manager) {
			_popup_msg = ConfManager.Instance.PopupMsgs["InLoveWork"];
		}
	}

	/// <summary>
	/// 学生逃课事件处理器
	/// </summary>
	public class CutClassWorkHandler : CommonHandler {
		/// <summary>
		/// Only the popup message is set; OnHandle and OnClick come from CommonHandler, unlike the
		/// in-love handler.
		/// </summary>
		public CutClassWorkHandler(
			GameObject panel, 
			SchoolInfo school, 
			IEventManager manager) : base(panel, school, manager) {
			_popup_msg = ConfManager.Instance.PopupMsgs["CutClassWork"];
		}
	}

	/// <summary>
	/// 学生打架一般事件处理器
	/// </summary>
	public class DoFight1WorkHandler : CommonHandler {
		/// <summary>
		/// Message only; behaviour is inherited from CommonHandler.
		/// </summary>
		public DoFight1WorkHandler(
			GameObject panel, 
			SchoolInfo school, 
			IEventManager manager) : base(panel, school, manager) {
			_popup_msg = ConfManager.Instance.PopupMsgs["DoFight1Work"];
		}
	}

	/// <summary>
	/// 学生打架严重事件处理器
	/// </summary>
	public class DoFight2WorkHandler : CommonHandler {
		/// <summary>
		/// Message only; behaviour is inherited from CommonHandler.
		/// </summary>
		public DoFight2WorkHandler(
			GameObject panel, 
			SchoolInfo school, 
			IEventManager manager) : base(panel, school, manager) {
			_popup_msg = ConfManager.Instance.PopupMsgs["DoFight2Work"];
		}
	}

	/// <summary>
	/// 学生学业进步事件处理器
	/// </summary>
	public class StudyUpWorkHandler : CommonHandler {
		public StudyUpWorkHandler(
			GameObject panel, 
			SchoolInfo school, 
			IEventManager manager) : base(panel, school, manager) {
			_popup_msg = ConfManager.Instance.PopupMsgs["StudyUpWork"];
		}

		protected override void OnHandle (EventInfo info) {
			System.Text.StringBuilder content = new System.Text.StringBuilder();
			try {
				// 解析获取要提升的人数
				int level;
				int count;
				Hashtable item;
				Dictionary<int, int> result = new Dictionary<int, int>();
				// info is read as an ArrayList of Hashtables, each with level, grade, skill and an
				// optional count that defaults to 1. A missing or non-list value leaves the text
				// empty.
				ArrayList list = info._args["info"] as ArrayList;
				if(list != null) {
					foreach(object o in list) {
						item = o as Hashtable;
						level = int.Parse(item["level"].ToString());
						count = item.ContainsKey("count") ? int.Parse(item["count"].ToString()) : 1;
						// 增加这个级别进步学生的数量
						if(result.ContainsKey(level)) {
							result[level] += count;
						}
						else {
							result[level] = count;
						}
					}
				}
				// 拼接文本
				StudentLevel s_level;
				foreach(KeyValuePair<int, int> pair in result) {
					s_level = ConfManager.Instance.StudentLevels[pair.Key];
					content.Append(pair.Value);
					content.Append("名");
					content.Append(s_level.name);
					content.Append("学生上升到");
					// The target name is looked up through up_next, so each phrase reads count,
					// current level name, then the next level's name.
					content.Append(ConfManager.Instance.StudentLevels[s_level.up_next].name);
					content.Append("、");
				}
				// Turns the trailing separator into a full stop. With no entries the builder is
				// empty, the start index is -1 and Replace throws, so the catch leaves an empty
				// string for the template.
				content.Replace('、', '。', content.Length - 1, 1);
			}
			catch(System.Exception e) {
				// Any parse or lookup failure is only logged; the popup is still shown with
				// whatever text was built before it.
				Debug.LogError(e.Message);
			}
			_popup_control.SetTitle(_popup_msg.title);
			_popup_control.SetContent(string.Format(_popup_msg.content, content.ToString()));
			_popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnClick);
		}

		protected override void OnClick () {
			try {
				GradeInfo gi;
				Hashtable item;
				StudentLevel s_level;
				int level;
				int skill;
				int grade;
				int count;
				ArrayList list = _event_info._args["info"] as ArrayList;
				if(list != null) {
					foreach(object o in list) {
						item = o as Hashtable;
						// Unlike OnHandle, each entry is applied to its own grade and skill, so
						// records that were merged for display are processed one by one here.
						grade = int.Parse(item["grade"].ToString());
						level = int.Parse(item["level"].ToString());
						skill = int.Parse(item["skill"].ToString());
						count = item.ContainsKey("count") ? int.Parse(item["count"].ToString()) : 1;
						s_level = ConfManager.Instance.StudentLevels[level];
						gi = _school_info.StudentInfo.GetGradeInfo(grade, false);
						// Entries naming a grade that GetGradeInfo does not return are skipped
						// without effect.
						if(gi != null) {
							// 提升进步学生
							gi.RemoveStudent(level, (StudentSkill)skill, count);
							// Students keep their skill and move from level to up_next in the same
							// grade. The old level's study points then drop by up_limit per
							// student; for example, up_limit 100 and count 2 turn 350 into 150.
							gi.AppendStudent(s_level.up_next, (StudentSkill)skill, count);
							// 扣除学习点数（原级别上限 * 提升的人数）
							gi.SetStudyPoint(level, gi.GetStudyPoint(level) - s_level.up_limit * count);
						}
					}
				}
			}
			catch(System.Exception e) {
				// A failure stops the remaining entries, but entries already applied stay applied
				// and Finish still runs.
				Debug.LogError(e.Message);
			}
			// 事件结束
			Finish();
		}
	}

	/// <summary>
	/// 学生学业不佳事件处理器
	/// </summary>
	public class StudyDownWorkHandler : CommonHandler {
		public StudyDownWorkHandler(
			GameObject panel, 
			SchoolInfo school, 
			IEventManager manager) : base(panel, school, manager) {
			_popup_msg = ConfManager.Instance.PopupMsgs["StudyDownWork"];
		}

		protected override void OnHandle (EventInfo info) {
			System.Text.StringBuilder content = new System.Text.StringBuilder();
			try {
				// 解析获取要下降的人数
				int level;
				int count;
				Hashtable item;
				Dictionary<int, int> result = new Dictionary<int, int>();
				ArrayList list = info._args["info"] as ArrayList;
				if(list != null) {
					foreach(object o in list) {
						item = o as Hashtable;
						level = int.Parse(item["level"].ToString());
						count = item.ContainsKey("count") ? int.Parse(item["count"].ToString()) : 1;
						// 增加这个级别退步学生的数量
						if(result.ContainsKey(level)) {
							result[level] += count;
						}
						else {
							result[level] = count;
						}
					}
				}
				// 拼接文本
				StudentLevel s_level;
				foreach(KeyValuePair<int, int> pair in result) {
					s_level = ConfManager.Instance.StudentLevels[pair.Key];
					content.Append(pair.Value);
					content.Append("名");
					content.Append(s_level.name);
					content.Append("学生下降到");
					// Same aggregation, text and empty-list behaviour as the study-up handler, but
					// the target name comes from down_next.
					content.Append(ConfManager.Instance.StudentLevels[s_level.down_next].name);
					content.Append("、");
				}
				content.Replace('、', '。', content.Length - 1, 1);
			}
			catch(System.Exception e) {
				Debug.LogError(e.Message);
			}
			_popup_control.SetTitle(_popup_msg.title);
			_popup_control.SetContent(string.Format(_popup_msg.content, content.ToString()));
			_popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnClick);
		}

		protected override void OnClick () {
			try {
				GradeInfo gi;
				Hashtable item;
				StudentLevel s_level;
				int level;
				int skill;
				int grade;
				int count;
				ArrayList list = _event_info._args["info"] as ArrayList;
				if(list != null) {
					foreach(object o in list) {
						item = o as Hashtable;
						grade = int.Parse(item["grade"].ToString());
						level = int.Parse(item["level"].ToString());
						skill = int.Parse(item["skill"].ToString());
						count = item.ContainsKey("count") ? int.Parse(item["count"].ToString()) : 1;
						s_level = ConfManager.Instance.StudentLevels[level];
						gi = _school_info.StudentInfo.GetGradeInfo(grade, false);
						if(gi != null) {
							// 降级退步学生
							gi.RemoveStudent(level, (StudentSkill)skill, count);
							// Mirror of the study-up move: students go to down_next with the same
							// skill, and the old level's study points fall by down_limit per
							// student. For example, down_limit 20 and count 3 subtract 60.
							gi.AppendStudent(s_level.down_next, (StudentSkill)skill, count);
							// 调整学习点数（原级别下限 * 下降的人数）
							gi.SetStudyPoint(level, gi.GetStudyPoint(level) - s_level.down_limit * count);
						}
					}
				}
			}
			catch(System.Exception e) {
				// Same partial-apply behaviour as study-up: the failure is logged, remaining
				// entries are skipped, and Finish is still called.
				Debug.LogError(e.Message);
			}
			// 事件结束
			Finish();
		}
	}
}

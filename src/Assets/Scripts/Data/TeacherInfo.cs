/*
 * Tracks the school's teachers as TeacherData groups, one per level and subject pair. From them it
 * derives headcount, wages, prestige, teaching effects and subject coverage, using the configured
 * levels and subjects. The same TeacherData object sits in a flat list and in two nested maps
 * (level to subject, and subject to level), so a Count change made through either map shows
 * everywhere. Adding or removing teachers raises OnCountChange with the new total and asks the
 * school to recompute prestige. Init or Init(table) must run first, because Reset seeds the
 * per-subject grow values that the grow accessors read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using HeadMaster.Base;
using HeadMaster.Conf;

namespace HeadMaster.Data
{
	public class TeacherInfo : CommonInfo
	{
		private List<TeacherData> _teacher_list;
		/// <summary>
		/// Teaching growth per subject id. Reset seeds these keys to zero, and GetTeachGrow and
		/// UpdTeachGrow throw for a subject without a key.
		/// </summary>
		private Dictionary<int, float> _grow_dict;
		private Dictionary<int, Dictionary<int, TeacherData>> _level_dict;
		/// <summary>
		/// Subject to level to group; it holds the same objects as _level_dict, whose keys run
		/// level then subject.
		/// </summary>
		private Dictionary<int, Dictionary<int, TeacherData>> _subject_dict;

		public event ChangeEvent OnCountChange;
		public event PromptEvent OnTeacherPrompt;

		public TeacherInfo(SchoolInfo school) : base(school)
		{
			_teacher_list = new List<TeacherData>();
			_grow_dict = new Dictionary<int, float>();
			_level_dict = new Dictionary<int, Dictionary<int, TeacherData>>();
			_subject_dict = new Dictionary<int, Dictionary<int, TeacherData>>();
		}

		public int TotalCount
		{
			get
			{
				int count = 0;
				foreach (TeacherData info in _teacher_list)
				{
					count += info.Count;
				}
				return count;
			}
		}

		public float GetTeachGrow(int subject)
		{
			return _grow_dict[subject];
		}

		public void SetTeachGrow(int subject, float value)
		{
			_grow_dict[subject] = value;
		}

		public void UpdTeachGrow(int subject, float value)
		{
			_grow_dict[subject] += value;
		}

		/// <summary>
		/// A new level/subject pair gets one shared TeacherData in the list and in both maps; an
		/// existing pair only has its Count raised. A count of zero or less returns false with no
		/// change.
		/// </summary>
		public bool AppendTeacher(int level, int subject, int count = 1)
		{
			if (count <= 0)
			{
				return false;
			}
			if (!_level_dict.ContainsKey(level))
			{
				_level_dict[level] = new Dictionary<int, TeacherData>();
			}
			if (!_subject_dict.ContainsKey(subject))
			{
				_subject_dict[subject] = new Dictionary<int, TeacherData>();
			}
			if (!_level_dict[level].ContainsKey(subject))
			{
				TeacherData info = new TeacherData(level, subject, count);
				_teacher_list.Add(info);
				_level_dict[level][subject] = info;
				_subject_dict[subject][level] = info;
			}
			else
			{
				_level_dict[level][subject].Count += count;
			}
			DoChangeEvent(OnCountChange, TotalCount);
			_school_info.CalcPrestige();
			return true;
		}

		/// <summary>
		/// Fails without change when the pair is unknown or has fewer teachers than requested. A
		/// group that drops to zero keeps its entry in the list and in both maps.
		/// </summary>
		public bool RemoveTeacher(int level, int subject, int count = 1)
		{
			if (count <= 0)
			{
				return false;
			}
			if (!_level_dict.ContainsKey(level))
			{
				return false;
			}
			if (!_level_dict[level].ContainsKey(subject))
			{
				return false;
			}
			if (_level_dict[level][subject].Count < count)
			{
				return false;
			}
			_level_dict[level][subject].Count -= count;
			DoChangeEvent(OnCountChange, TotalCount);
			_school_info.CalcPrestige();
			return true;
		}

		/// <summary>
		/// A subject's capacity is the sum over levels of stu_count * stu_ratio * teachers at that
		/// level, and it must reach the active student count. For example, one level with stu_count
		/// 20, stu_ratio 2 and 3 teachers covers 120 students.
		/// </summary>
		public bool CheckTeacher(int subject)
		{
			int stu_count = 0;
			int stu_total = _school_info.StudentInfo.ActiveCount;
			TeachSubject info = ConfManager.Instance.TeachSubjects[subject];
			foreach (TeacherLevel level_info in ConfManager.Instance.TeacherLevels.Values)
			{
				stu_count += level_info.stu_count*info.stu_ratio*SubjectLevelCount(info.id, level_info.level);
			}
			if (stu_count < stu_total)
			{
				return false;
			}
			return true;
		}

		public int TotalWage()
		{
			int price = 0;
			foreach (TeacherData info in _teacher_list)
			{
				price += ConfManager.Instance.TeacherLevels[info.Level].wage*info.Count;
			}
			return price;
		}
	
		/// <summary>
		/// Builds cumulative level counts in the order TeacherLevels yields its values: each
		/// level's own count plus twice the previous value. If levels yield counts 3 and then 2,
		/// the values are 3 and 2 + 3*2 = 8. The first PrestigeTeachers entry whose every required
		/// count is met gives its prestige; if none is met the result is 0.
		/// </summary>
		public int CalcPrestige()
		{
			int count = 0;
			Dictionary<int, int> dict = new Dictionary<int, int>();
			foreach (TeacherLevel info in ConfManager.Instance.TeacherLevels.Values)
			{
				dict[info.level] = LevelCount(info.level) + count*2;
				count = dict[info.level];
			}
			int index = 0;
			foreach (PrestigeTeacher info in ConfManager.Instance.PrestigeTeachers)
			{
				for (index = 0; index < info.levels.Count; index++)
				{
					if (info.counts[index] > dict[info.levels[index]])
					{
						break;
					}
				}
				// The inner loop stops at the first unmet requirement, so index reaches
				// levels.Count only when all requirements are met.
				if (index == info.levels.Count)
				{
					return info.prestige;
				}
			}
			return 0;
		}

		/// <summary>
		/// Each subject's grow value rises by the school's TeachGrow0R effect times the subject's
		/// stu_ratio times its TeachTime effect, divided by 70.
		/// </summary>
		public void CalcTeachGrow()
		{
			int subject;
			float school_value = _school_info.GetEffect((int)EffectType.TeachGrow0R);
			for (EffectType type = EffectType.TeachTime1; type <= EffectType.TeachTime13; type++)
			{
				// The enum value modulo 100 is the subject id, so a value of 103 would name
				// subject 3.
				subject = (int)type % 100;
				_grow_dict[subject] += school_value*
				                       ConfManager.Instance.TeachSubjects[subject].stu_ratio*
				                       _school_info.GetEffect((int)type)/70f;

			}
		}

		/// <summary>
		/// For each subject that has teachers, active students are covered level by level in
		/// TeacherLevels order, and each level adds its effect scaled by its share. For example,
		/// with 100 students and two levels covering 60 each, the first adds effect*60/100 and the
		/// second adds effect*40/100, then the loop stops.
		/// </summary>
		public float GetEffect(int id)
		{
			float value = 0;
			TeacherData info;
			TeachSubject teach_info;
			TeacherEffect teach_effect;
			int teach_count = 0;
			int stu_count = 0;
			int stu_total = _school_info.StudentInfo.ActiveCount;
			foreach (var ar in _subject_dict)
			{
				teach_count = stu_total;
				teach_info = ConfManager.Instance.TeachSubjects[ar.Key];
				foreach (var level_info in ConfManager.Instance.TeacherLevels.Values)
				{
					if (ar.Value.ContainsKey(level_info.level))
					{
						info = ar.Value[level_info.level];
						teach_effect = level_info.TeacherEffects[info.Subject];
						stu_count = level_info.stu_count*teach_info.stu_ratio*info.Count;
						// teach_count can only be zero here when there are no active students. In
						// that case the first level found adds its full effect, and no division by
						// zero occurs.
						if (teach_count == 0)
						{
							value += teach_effect.GetEffect(id);
							break;
						}
						if (stu_count >= teach_count)
						{
							value += teach_effect.GetEffect(id)*teach_count/stu_total;
							break;
						}
						value += teach_effect.GetEffect(id)*stu_count/stu_total;
						teach_count -= stu_count;
					}
				}
			}

			return value;
		}

		public int LevelCount(int level)
		{
			int count = 0;
			if (!_level_dict.ContainsKey(level))
			{
				_level_dict[level] = new Dictionary<int, TeacherData>();
			}
			foreach (TeacherData info in _level_dict[level].Values)
			{
				count += info.Count;
			}
			return count;
		}

		public int SubjectCount(int subject)
		{
			int count = 0;
			if (!_subject_dict.ContainsKey(subject))
			{
				_subject_dict[subject] = new Dictionary<int, TeacherData>();
			}
			foreach (TeacherData info in _subject_dict[subject].Values)
			{
				count += info.Count;
			}
			return count;
		}

		/// <summary>
		/// Returns the live inner map and creates an empty one for an unknown level, so changes
		/// made by the caller alter this object. LevelCount, SubjectCount and SubjectInfo add empty
		/// entries the same way.
		/// </summary>
		public Dictionary<int, TeacherData> LevelInfo(int level)
		{
			if (!_level_dict.ContainsKey(level))
			{
				_level_dict[level] = new Dictionary<int, TeacherData>();
			}
			return _level_dict[level];
		}

		public Dictionary<int, TeacherData> SubjectInfo(int subject)
		{
			if (!_subject_dict.ContainsKey(subject))
			{
				_subject_dict[subject] = new Dictionary<int, TeacherData>();
			}
			return _subject_dict[subject];
		}

		/// <summary>
		/// Unlike the lookups above, this one adds no empty entries.
		/// </summary>
		public int SubjectLevelCount(int subject, int level)
		{
			if (!_subject_dict.ContainsKey(subject))
			{
				return 0;
			}
			if (!_subject_dict[subject].ContainsKey(level))
			{
				return 0;
			}
			return _subject_dict[subject][level].Count;
		}

		/// <summary>
		/// Every month, raises OnTeacherPrompt with the TeacherWarn text for each configured
		/// subject whose capacity, computed as in CheckTeacher, is below the active student count.
		/// </summary>
		protected override void MonthHandle()
		{
			int teach_count = 0;
			int stu_total = _school_info.StudentInfo.ActiveCount;
			foreach (TeachSubject teach_info in ConfManager.Instance.TeachSubjects.Values)
			{
				teach_count = 0;
				foreach (TeacherLevel level_info in ConfManager.Instance.TeacherLevels.Values)
				{
					teach_count += level_info.stu_count*teach_info.stu_ratio*SubjectLevelCount(teach_info.id, level_info.level);
				}
				if (teach_count < stu_total)
				{
					DoPromptEvent(OnTeacherPrompt, 
						          string.Format(ConfManager.Instance.PromptKeys["TeacherWarn"], teach_info.name));
				}
			}
		}

		/// <summary>
		/// Clears all teachers and seeds a zero grow value for each subject named by TeachTime1 to
		/// TeachTime13, so the grow accessors and CalcTeachGrow find every key.
		/// </summary>
		private void Reset()
		{
			_grow_dict.Clear();
			_teacher_list.Clear();
			_level_dict.Clear();
			_subject_dict.Clear();
			for (EffectType type = EffectType.TeachTime1; type <= EffectType.TeachTime13; type++)
			{
				_grow_dict[(int)type % 100] = 0;
			}
		}

		/// <summary>
		/// Starts a new game from the configured TeacherInits. It fills the list and both maps with
		/// shared objects as AppendTeacher does, but raises no event and recalculates no prestige.
		/// </summary>
		public override void Init()
		{
			Reset();
			TeacherData info;
			foreach (var init_info in ConfManager.Instance.TeacherInits)
			{
				info = new TeacherData(init_info.level, init_info.subject, init_info.count);
				_teacher_list.Add(info);
				if (!_level_dict.ContainsKey(info.Level))
				{
					_level_dict[info.Level] = new Dictionary<int, TeacherData>();
				}
				if (!_subject_dict.ContainsKey(info.Subject))
				{
					_subject_dict[info.Subject] = new Dictionary<int, TeacherData>();
				}
				_level_dict[info.Level][info.Subject] = info;
				_subject_dict[info.Subject][info.Level] = info;
			}
		}

		/// <summary>
		/// Restores from a table made by Pack, where teacher is a list of TeacherData tables and
		/// grow holds the encoded grow values. Reset runs first, so a null table still leaves an
		/// empty state with zeroed grow values.
		/// </summary>
		public override void Init(Hashtable table)
		{
			Reset();
			if (table == null)
			{
				return;
			}
			if (table.ContainsKey("teacher"))
			{
				TeacherData info;
				ArrayList list = table["teacher"] as ArrayList;
				foreach (object sub_table in list)
				{
					info = new TeacherData();
					info.Init(sub_table as Hashtable);
					_teacher_list.Add(info);
					if (!_level_dict.ContainsKey(info.Level))
					{
						_level_dict[info.Level] = new Dictionary<int, TeacherData>();
					}
					if (!_subject_dict.ContainsKey(info.Subject))
					{
						_subject_dict[info.Subject] = new Dictionary<int, TeacherData>();
					}
					_level_dict[info.Level][info.Subject] = info;
					_subject_dict[info.Subject][info.Level] = info;
				}
			}
			if (table.ContainsKey("grow"))
			{
				HashCodeTool.Decode(table["grow"] as Hashtable, _grow_dict);
			}
		}

		public override Hashtable Pack()
		{
			ArrayList list = new ArrayList();
			Hashtable table = new Hashtable();
			foreach (TeacherData info in _teacher_list)
			{
				list.Add(info.Pack());
			}
			table["teacher"] = list;
			table["grow"] = HashCodeTool.Encode(_grow_dict);
			return table;
		}
	}
}

/*
 * Runs the per-call student simulation for a school term and turns the results into queued events.
 * On each work call, TeachTrigger first may convert one unskilled student into a skilled one. On
 * day 5 it then checks every grade for study-level promotions or demotions, and only if none were
 * queued may it roll one emotion event. Each step reads grades 1 to 3 through StudentInfo and the
 * tables in ConfManager, and queues events with AllocEvent followed by AppendEvent. The two term
 * subclasses queue a start event and, on stop, generate end-of-term scores before queuing the stop
 * event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using HeadMaster.Base;
using HeadMaster.Conf;
using HeadMaster.Data;
using UnityEngine;

namespace HeadMaster.Event
{
    // 学习事件
    public class TeachTrigger : CommonTrigger
    {
        public TeachTrigger(SchoolInfo school, IEventManager manager) : base(school, manager) { }

        /// <summary>
        /// The result of CalcSkillGrow is ignored, so a skill change never blocks the later checks.
        /// A queued study event does skip the emotion roll for this call.
        /// </summary>
        protected override void OnWork()
        {
            // 技能升级 
            CalcSkillGrow();
            // 学习成绩计算
            if (_school_info.TimeManager.CurrentDay == 5 && CalcStudyGrow())
                return;
            // 情绪事件处理
            if (CalcEmotnEvent())
                return;
        }

        // 计算情绪事件
        protected virtual bool CalcEmotnEvent()
        {
            // At most one emotion event is queued per call: the first grade and event id that pass
            // their roll return immediately.
            int point = 0;
            GradeInfo grade_info = null;
            for (int i = 1; i <= 3; i++)
            {
                grade_info = _school_info.StudentInfo.GetGradeInfo(i);
                if (grade_info == null) continue;
                // The point is cast to int before the range test, which drops any fraction.
                point = (int)grade_info.GetEmotnPoint();
                foreach (KeyValuePair<int, List<EmotionEcalc>> p_list in ConfManager.Instance.EmotionEcalcs)
                {
                    // An id whose keep counter for this grade is still above zero is skipped, so a
                    // running event cannot be rolled again for that grade.
                    if (grade_info.GetEventKeep(p_list.Key) > 0) continue;
                    foreach (EmotionEcalc conf in p_list.Value)
                    {
                        // Each config row gives a point band from down_limit to up_limit,
                        // inclusive at both ends, plus a chance out of 100. For example, point 35
                        // in the band 30–40 with rate 20 fires when the roll is below 20.
                        if (conf.down_limit <= point && conf.up_limit >= point && ConfManager.Instance.Random(0, 100) < conf.rate)
                        {
                            // The keep length is drawn between keep_down and keep_up + 1 and is
                            // set before the event is queued. This blocks the id for this grade on
                            // later calls.
                            grade_info.SetEventKeep(p_list.Key, ConfManager.Instance.Random(conf.keep_down, conf.keep_up + 1));
                            EventInfo info = _event_manager.AllocEvent();
                            info._name = ConfManager.Instance.EmotionEinfos[p_list.Key].name;
                            info._args["id"] = p_list.Key;
                            info._args["grade"] = i;
                            _event_manager.AppendEvent(info);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        // 学生等级升降事件
        protected virtual bool CalcStudyGrow()
        {
            // Collects promotions and demotions across all grades into two lists of tables holding
            // grade, level, skill and count, then queues at most one event.
            float point = 0;
            int count = 0;
            Hashtable table;
            GradeInfo grade_info = null;
            ArrayList up_infos = new ArrayList();
            ArrayList down_infos = new ArrayList();
            for (int i = 1; i <= 3; i++)
            {
                grade_info = _school_info.StudentInfo.GetGradeInfo(i);
                if (grade_info == null) continue;
                foreach (StudentLevel conf in ConfManager.Instance.StudentLevels.Values)
                {
                    point = grade_info.GetStudyPoint(conf.level);
                    // Promotion is tested first, so a level whose point meets both limits is
                    // treated only as a promotion. A level with up_next below zero never promotes.
                    if (conf.up_next >= 0 && point >= conf.up_limit)
                    {
                        // The number of students moving is how many whole up_limits the point
                        // holds. For example, point 250 with up_limit 100 gives 2.
                        count = (int)(point / conf.up_limit);
                        // Students are taken skill by skill in enum order, from None to Couragous,
                        // splitting the count across groups. For example, count 3 with 1 None
                        // student and 4 of the next skill yields entries of 1 and 2.
                        for (StudentSkill skill = StudentSkill.None;
                            skill <= StudentSkill.Couragous;
                            skill++)
                        {
                            int skill_count = grade_info.GetLevelSkill(conf.level, skill);
                            if (skill_count > 0)
                            {
                                // If the group is smaller than the remaining count, the whole
                                // group moves and the rest carries over to the next skill.
                                // Otherwise the remainder is taken and the walk stops.
                                if (count > skill_count)
                                {
                                    table = new Hashtable();
                                    table["grade"] = i;
                                    table["level"] = conf.level;
                                    table["skill"] = (int)skill;
                                    table["count"] = skill_count;
                                    up_infos.Add(table);
                                    count -= skill_count;
                                }
                                else
                                {
                                    table = new Hashtable();
                                    table["grade"] = i;
                                    table["level"] = conf.level;
                                    table["skill"] = (int)skill;
                                    table["count"] = count;
                                    up_infos.Add(table);
                                    break;
                                }
                            }
                        }
                    }
                    else if (conf.down_next >= 0 && point <= conf.down_limit)
                    {
                        // The demotion count is derived from down_limit in the same way and spread
                        // over skills by the same walk.
                        count = (int)(point / conf.down_limit);
                        for (StudentSkill skill = StudentSkill.None;
                            skill <= StudentSkill.Couragous;
                            skill++)
                        {
                            int skill_count = grade_info.GetLevelSkill(conf.level, skill);
                            if (skill_count > 0)
                            {
                                if (count > skill_count)
                                {
                                    table = new Hashtable();
                                    table["grade"] = i;
                                    table["level"] = conf.level;
                                    table["skill"] = (int)skill;
                                    table["count"] = skill_count;
                                    down_infos.Add(table);
                                    count -= skill_count;
                                }
                                else
                                {
                                    table = new Hashtable();
                                    table["grade"] = i;
                                    table["level"] = conf.level;
                                    table["skill"] = (int)skill;
                                    table["count"] = count;
                                    down_infos.Add(table);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            // Promotions take priority: when both lists have entries, only StudyUpWork is queued
            // and the down list is dropped for this call.
            if (up_infos.Count > 0)
            {
                EventInfo info = _event_manager.AllocEvent();
                info._name = "StudyUpWork";
                info._args["info"] = up_infos;
                _event_manager.AppendEvent(info);
                return true;
            }
            if (down_infos.Count > 0)
            {
                EventInfo info = _event_manager.AllocEvent();
                info._name = "StudyDownWork";
                info._args["info"] = down_infos;
                _event_manager.AppendEvent(info);
                return true;
            }
            return false;
        }

        // 技能成长
        protected virtual bool CalcSkillGrow()
        {
            // Converts at most one student per call: the first grade and skill that qualify and
            // win the draw return true.
            GradeInfo grade_info = null;
            int weight = 0;
            int ran = 0;
            List<StudentLevel> level_list = new List<StudentLevel>();
            for (int i = 1; i <= 3; i++)
            {
                grade_info = _school_info.StudentInfo.GetGradeInfo(i);
                if (grade_info == null) continue;
                foreach (StudentSkinfo skill in ConfManager.Instance.StudentSkinfos.Values)
                {
                    // A skill qualifies only when its accumulated point reaches point_limit and
                    // its student count in the grade is below count_limit.
                    if (grade_info.GetSkillPoint(skill.id) < skill.point_limit) continue;
                    if (grade_info.GetSkillCount((StudentSkill)skill.id) >= skill.count_limit) continue;
                    level_list.Clear();
                    weight = 0;
                    foreach (StudentLevel level in ConfManager.Instance.StudentLevels.Values)
                    {
                        // A level is a candidate when the skill id falls within its skill_down to
                        // skill_up range and the level still has students without a skill.
                        if (level.skill_down <= skill.id && level.skill_up >= skill.id && grade_info.GetLevelSkill(level.level, StudentSkill.None) > 0)
                        {
                            weight += level.skill_weight;
                            level_list.Add(level);
                        }
                    }
                    if (weight == 0) continue;
                    // Weighted pick: the roll is compared with each candidate's weight in turn and
                    // reduced on a miss. For example, weights 10 and 30 with roll 25 skip the
                    // first (leaving 15) and choose the second.
                    ran = ConfManager.Instance.Random(0, weight);
                    foreach (StudentLevel level in level_list)
                    {
                        if (ran < level.skill_weight)
                        {
                            // point_limit is spent from the skill's points, and one no-skill
                            // student at the chosen level gains the skill.
                            grade_info.UpdSkillPoint(skill.id, -skill.point_limit);
                            grade_info.ChangeStudent(level.level, StudentSkill.None, (StudentSkill)skill.id, 1);
                            return true;
                        }
                        ran -= level.skill_weight;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Reports true unconditionally.
        /// </summary>
        protected override bool OnCheck()
        {
            return true;
        }
    }

    // 第一学期触发器
    public class FirstTeachTrigger : TeachTrigger
    {
        public FirstTeachTrigger(SchoolInfo school, IEventManager manager) : base(school, manager) { }

        /// <summary>
        /// Queues the term-start event with no args.
        /// </summary>
        protected override void OnStart()
        {
            EventInfo info = _event_manager.AllocEvent();
            info._name = "FirstTeachStart";
            _event_manager.AppendEvent(info);
        }

        protected override void OnStop()
        {
            // Term-one end scores are generated for CurrentYear - 1 before the stop event is
            // queued.
            _school_info.StudentInfo.GenerateScore(_school_info.TimeManager.CurrentYear - 1, 1, ScoreType.EndTerm);
            EventInfo info = _event_manager.AllocEvent();
            info._name = "FirstTeachStop";
            _event_manager.AppendEvent(info);
        }
    }

    // 第二学期触发器
    public class SecondTeachTrigger : TeachTrigger
    {
        public SecondTeachTrigger(SchoolInfo school, IEventManager manager) : base(school, manager) { }

        protected override void OnStart()
        {
            EventInfo info = _event_manager.AllocEvent();
            info._name = "SecondTeachStart";
            _event_manager.AppendEvent(info);
        }

        protected override void OnStop()
        {
            // Same as the first term, but with term number 2.
            _school_info.StudentInfo.GenerateScore(_school_info.TimeManager.CurrentYear - 1, 2, ScoreType.EndTerm);
            EventInfo info = _event_manager.AllocEvent();
            info._name = "SecondTeachStop";
            _event_manager.AppendEvent(info);
        }
    }
}

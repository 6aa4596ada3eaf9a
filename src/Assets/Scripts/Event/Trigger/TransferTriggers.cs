/*
 * Decides whether one grade gains or loses students and queues a popup event with the result, for
 * the first or second term. OnWork runs only while EnrollInfo.TransferState is set. It looks up
 * the SchoolCharge row for the school level and current charge, the EnrollRandom row for the level
 * and cost, and picks grade 1 or 2. If the grade holds more students than the row's count it draws
 * leavers; otherwise it draws newcomers. Level counts go into the event through
 * HashCodeTool.Encode, and the school itself is not changed here. The second-term class repeats
 * this flow and adds a tuition charge for newcomers.
 */
using System;
using System.Collections.Generic;
using HeadMaster.Base;
using HeadMaster.Conf;
using HeadMaster.Data;
using UnityEngine;

namespace HeadMaster.Event
{
    // 第一学期招生
    public class FirstTransferTrigger : CommonTrigger
    {
        public FirstTransferTrigger(SchoolInfo school, IEventManager manager) : base(school, manager) { }

        protected override void OnStart() { }

        protected override void OnWork()
        {
            // With transfers switched off, no grade is chosen and no event is queued.
            if (!_school_info.EnrollInfo.TransferState) return;
            int grade;
            SchoolCharge charge_conf = GetCharge();
            EnrollRandom random_conf = GetRandom();
            // grade is set through the out parameter only when a grade is returned.
            GradeInfo grade_info = GetGrade(charge_conf, out grade);
            if (grade_info == null) return;
            // A count below the target pulls students in. Equality never reaches this point
            // because GetGrade skips a grade already at the target.
            if (charge_conf.count < grade_info.TotalCount) TransferOut(grade, grade_info, charge_conf, random_conf);
            else TransferIn(grade, grade_info, charge_conf, random_conf);
        }

        protected override void OnStop() { }

        /// <summary>
        /// Draws how many students join, assigns each a level by weight, adds up the fees, and
        /// queues FirstTransferIn.
        /// </summary>
        private void TransferIn(int grade, GradeInfo grade_info, SchoolCharge charge_conf, EnrollRandom random_conf)
        {
            // Joiners range from a fifteenth to a fifth of the target, both capped by the free
            // places. For example, target 60 with 50 students gives 4 and 12; the upper bound is
            // capped to 10, so 4 to 10 join.
            int count_1 = charge_conf.count / 15;
            int count_2 = charge_conf.count / 5;
            int count_3 = charge_conf.count - grade_info.TotalCount;
            if (count_2 > count_3) count_2 = count_3;
            if (count_1 > count_3) count_1 = count_3;
            int tran_in = 0;
            // When both bounds are equal, that value is used directly instead of calling Random.
            if (count_1 != count_2) tran_in = ConfManager.Instance.Random(count_1, count_2);
            else tran_in = count_1;

            int ran, i, level;
            int fees = 0;
            int tran_count = 0;
            Dictionary<int, int> level_count = new Dictionary<int, int>();
            // The counter is decremented before the test, so the body runs exactly tran_in times,
            // and not at all for zero.
            while ((tran_in = tran_in - 1) >= 0)
            {
                // The roll is checked against each weight in order and reduced on a miss. A roll
                // past the sum of the weights adds no student, so tran_count can end below the
                // number drawn.
                ran = ConfManager.Instance.Random(0, random_conf.total_weight);
                for (i = 0; i < random_conf.weights.Count; i++)
                {
                    if (ran < random_conf.weights[i])
                    {
                        level = random_conf.levels[i];
                        if (level_count.ContainsKey(level)) level_count[level]++;
                        else level_count[level] = 1;
                        // Fees are looked up per joining student by level, so two students of the
                        // same level add that level's fee twice.
                        fees += charge_conf.level_fees[level];
                        tran_count++;
                        break;
                    }
                    ran -= random_conf.weights[i];
                }
            }
            // No event is queued when nobody was drawn.
            if (tran_count == 0) return;
            EventInfo info = _event_manager.AllocEvent();
            info._name = "FirstTransferIn";
            info._args["grade"] = grade;
            info._args["fees"] = fees;
            info._args["info"] = HashCodeTool.Encode(level_count);
            info._args["count"] = tran_count;
            _event_manager.AppendEvent(info);
        }

        /// <summary>
        /// Draws how many students leave and which levels they come from, using only students
        /// without a skill, and queues FirstTransferOut.
        /// </summary>
        private void TransferOut(int grade, GradeInfo grade_info, SchoolCharge charge_conf, EnrollRandom random_conf)
        {
            // Bounds are set as in TransferIn but capped by the surplus over the target. For
            // example, target 60 with 63 students gives 4 and 12, both capped to 3, so exactly 3
            // leave.
            int count_1 = charge_conf.count / 15;
            int count_2 = charge_conf.count / 5;
            int count_3 = grade_info.TotalCount - charge_conf.count;
            if (count_2 > count_3) count_2 = count_3;
            if (count_1 > count_3) count_1 = count_3;

            int tran_out = 0;
            if (count_1 != count_2) tran_out = ConfManager.Instance.Random(count_1, count_2);
            else tran_out = count_1;

            // A local copy of each level's count of students without a skill. Decrementing it
            // keeps the same student from being picked twice without touching the grade.
            Dictionary<int, int> stu_level = new Dictionary<int, int>();
            foreach (StudentData stu in grade_info.LevelDict.Values)
                stu_level[stu.Level] = stu.GetStudent(StudentSkill.None);
            int level;
            int weight;
            int ran;
            int tran_count = 0;
            List<int> indics = new List<int>();
            Dictionary<int, int> level_count = new Dictionary<int, int>();
            while ((tran_out = tran_out - 1) >= 0)
            {
                weight = 0;
                indics.Clear();
                // The candidate list is rebuilt on every pass, so a level drops out of the draw as
                // soon as its copy reaches zero.
                for (int i = 0; i < random_conf.levels.Count; i++)
                {
                    level = random_conf.levels[i];
                    if (stu_level.ContainsKey(level) && stu_level[level] > 0)
                    {
                        indics.Add(i);
                        weight += random_conf.weights[i];
                    }
                }
                // The loop stops early once no configured level has students left, so fewer may
                // leave than were drawn.
                if (indics.Count == 0) break;
                // The roll ranges only over the weights of the current candidates. For example,
                // weights 20 and 30 with roll 25 pick the second.
                ran = ConfManager.Instance.Random(0, weight);
                foreach (int indic in indics)
                {
                    if (ran < random_conf.weights[indic])
                    {
                        level = random_conf.levels[indic];
                        if (level_count.ContainsKey(level)) level_count[level]++;
                        else level_count[level] = 1;
                        stu_level[level]--;
                        tran_count++;
                        break;
                    }
                    ran -= random_conf.weights[indic];
                }
            }
            if (tran_count == 0) return;
            EventInfo info = _event_manager.AllocEvent();
            info._name = "FirstTransferOut";
            info._args["grade"] = grade;
            info._args["info"] = HashCodeTool.Encode(level_count);
            info._args["count"] = tran_count;
            _event_manager.AppendEvent(info);
        }

        /// <summary>
        /// Returns the first of grades 1 and 2, in an order set by a 50 percent roll, that exists,
        /// has students and is not already at the target count. Grade 3 is never returned.
        /// </summary>
        private GradeInfo GetGrade(SchoolCharge conf, out int grade)
        {
            grade = 0;
            List<int> list = new List<int>();
            if (ConfManager.Instance.Random(0, 100) < 50)
            {
                list.Add(1);
                list.Add(2);
            }
            else
            {
                list.Add(2);
                list.Add(1);
            }
            GradeInfo info;
            foreach (int val in list)
            {
                info = _school_info.StudentInfo.GetGradeInfo(val);
                // Skipping a grade whose headcount equals conf.count means TransferIn and
                // TransferOut always have at least one free place or one surplus student to work
                // with.
                if (info != null && info.TotalCount > 0 && conf.count != info.TotalCount)
                {
                    grade = val;
                    return info;
                }
            }
            return null;
        }

        /// <summary>
        /// Scans every list of SchoolCharges for the first row matching the school level and the
        /// current enroll charge, and returns null when none matches.
        /// </summary>
        private SchoolCharge GetCharge()
        {
            foreach (List<SchoolCharge> list in ConfManager.Instance.SchoolCharges.Values)
            {
                foreach (SchoolCharge conf in list)
                {
                    if (conf.school_level == _school_info.Level && conf.charge == _school_info.EnrollInfo.EnrollCharge) return conf;
                }
            }
            return null;
        }

        /// <summary>
        /// Same scan over EnrollRandoms, matched on school level and the current enroll cost.
        /// </summary>
        private EnrollRandom GetRandom()
        {
            foreach (List<EnrollRandom> list in ConfManager.Instance.EnrollRandoms.Values)
            {
                foreach (EnrollRandom conf in list)
                {
                    if (conf.school_level == _school_info.Level && conf.cost == _school_info.EnrollInfo.EnrollCost) return conf;
                }
            }
            return null;
        }
    }

    // 第二学期招生
    public class SecondTransferTrigger : CommonTrigger
    {
        public SecondTransferTrigger(SchoolInfo school, IEventManager manager) : base(school, manager) { }

        protected override void OnStart() { }

        /// <summary>
        /// Same flow as FirstTransferTrigger.OnWork; only the event names and the extra charge
        /// differ.
        /// </summary>
        protected override void OnWork()
        {
            if (!_school_info.EnrollInfo.TransferState) return;
            int grade;
            SchoolCharge charge_conf = GetCharge();
            EnrollRandom random_conf = GetRandom();
            GradeInfo grade_info = GetGrade(charge_conf, out grade);
            if (grade_info == null) return;
            if (charge_conf.count < grade_info.TotalCount) TransferOut(grade, grade_info, charge_conf, random_conf);
            else TransferIn(grade, grade_info, charge_conf, random_conf);
        }

        protected override void OnStop() { }

        /// <summary>
        /// Like the first-term version, but each joiner also adds a charge, stored as its own arg.
        /// </summary>
        private void TransferIn(int grade, GradeInfo grade_info, SchoolCharge charge_conf, EnrollRandom random_conf)
        {
            int count_1 = charge_conf.count / 15;
            int count_2 = charge_conf.count / 5;
            int count_3 = charge_conf.count - grade_info.TotalCount;
            if (count_2 > count_3) count_2 = count_3;
            if (count_1 > count_3) count_1 = count_3;
            int tran_in = 0;
            if (count_1 != count_2) tran_in = ConfManager.Instance.Random(count_1, count_2);
            else tran_in = count_1;

            int ran, i, level;
            int fees = 0;
            int charge = 0;
            int tran_count = 0;
            Dictionary<int, int> level_count = new Dictionary<int, int>();
            while ((tran_in = tran_in - 1) >= 0)
            {
                ran = ConfManager.Instance.Random(0, random_conf.total_weight);
                for (i = 0; i < random_conf.weights.Count; i++)
                {
                    if (ran < random_conf.weights[i])
                    {
                        level = random_conf.levels[i];
                        if (level_count.ContainsKey(level)) level_count[level]++;
                        else level_count[level] = 1;
                        fees += charge_conf.level_fees[level];
                        // The product is formed before the integer division. For example, charge
                        // 1000 with charge_radio 50 adds 1000 * 50 / 200 = 250 per student.
                        charge += _school_info.EnrollInfo.EnrollCharge * ConfManager.Instance.StudentLevels[level].charge_radio / 200;
                        tran_count++;
                        break;
                    }
                    ran -= random_conf.weights[i];
                }
            }
            if (tran_count == 0) return;
            EventInfo info = _event_manager.AllocEvent();
            info._name = "SecondTransferIn";
            info._args["grade"] = grade;
            info._args["fees"] = fees;
            info._args["charge"] = charge;
            info._args["info"] = HashCodeTool.Encode(level_count);
            info._args["count"] = tran_count;
            _event_manager.AppendEvent(info);
        }

        /// <summary>
        /// Same draw as the first-term TransferOut, queued as SecondTransferOut.
        /// </summary>
        private void TransferOut(int grade, GradeInfo grade_info, SchoolCharge charge_conf, EnrollRandom random_conf)
        {
            int count_1 = charge_conf.count / 15;
            int count_2 = charge_conf.count / 5;
            int count_3 = grade_info.TotalCount - charge_conf.count;
            if (count_2 > count_3) count_2 = count_3;
            if (count_1 > count_3) count_1 = count_3;

            int tran_out = 0;
            if (count_1 != count_2) tran_out = ConfManager.Instance.Random(count_1, count_2);
            else tran_out = count_1;

            Dictionary<int, int> stu_level = new Dictionary<int, int>();
            foreach (StudentData stu in grade_info.LevelDict.Values)
                stu_level[stu.Level] = stu.GetStudent(StudentSkill.None);
            int level;
            int weight;
            int ran;
            int tran_count = 0;
            List<int> indics = new List<int>();
            Dictionary<int, int> level_count = new Dictionary<int, int>();
            while ((tran_out = tran_out - 1) >= 0)
            {
                weight = 0;
                indics.Clear();
                for (int i = 0; i < random_conf.levels.Count; i++)
                {
                    level = random_conf.levels[i];
                    if (stu_level.ContainsKey(level) && stu_level[level] > 0)
                    {
                        indics.Add(i);
                        weight += random_conf.weights[i];
                    }
                }
                // Stops early when no configured level has students without a skill left.
                if (indics.Count == 0) break;
                ran = ConfManager.Instance.Random(0, weight);
                foreach (int indic in indics)
                {
                    if (ran < random_conf.weights[indic])
                    {
                        level = random_conf.levels[indic];
                        if (level_count.ContainsKey(level)) level_count[level]++;
                        else level_count[level] = 1;
                        stu_level[level]--;
                        tran_count++;
                        break;
                    }
                    ran -= random_conf.weights[indic];
                }
            }
            if (tran_count == 0) return;
            EventInfo info = _event_manager.AllocEvent();
            info._name = "SecondTransferOut";
            info._args["grade"] = grade;
            info._args["info"] = HashCodeTool.Encode(level_count);
            info._args["count"] = tran_count;
            _event_manager.AppendEvent(info);
        }

        /// <summary>
        /// Same grade choice as the first term: grade 1 or 2 in random order, skipping a missing,
        /// empty or at-target grade.
        /// </summary>
        private GradeInfo GetGrade(SchoolCharge conf, out int grade)
        {
            grade = 0;
            List<int> list = new List<int>();
            if (ConfManager.Instance.Random(0, 100) < 50)
            {
                list.Add(1);
                list.Add(2);
            }
            else
            {
                list.Add(2);
                list.Add(1);
            }
            GradeInfo info;
            foreach (int val in list)
            {
                info = _school_info.StudentInfo.GetGradeInfo(val);
                if (info != null && info.TotalCount > 0 && conf.count != info.TotalCount)
                {
                    grade = val;
                    return info;
                }
            }
            return null;
        }

        /// <summary>
        /// Same lookup by school level and enroll charge as the first term.
        /// </summary>
        private SchoolCharge GetCharge()
        {
            foreach (List<SchoolCharge> list in ConfManager.Instance.SchoolCharges.Values)
            {
                foreach (SchoolCharge conf in list)
                {
                    if (conf.school_level == _school_info.Level && conf.charge == _school_info.EnrollInfo.EnrollCharge) return conf;
                }
            }
            return null;
        }

        /// <summary>
        /// Same lookup by school level and enroll cost as the first term.
        /// </summary>
        private EnrollRandom GetRandom()
        {
            foreach (List<EnrollRandom> list in ConfManager.Instance.EnrollRandoms.Values)
            {
                foreach (EnrollRandom conf in list)
                {
                    if (conf.school_level == _school_info.Level && conf.cost == _school_info.EnrollInfo.EnrollCost) return conf;
                }
            }
            return null;
        }
    }
}

/*
 * Drives enrollment rounds. OnStart queues EnrollStart unless enrollment is already on, and OnStop
 * queues EnrollStop only if it is on. On each OnWork, while enrollment is both on and active, it
 * looks up the quota for the school level and the chosen charge, and the level weights for the
 * chosen cost. It then draws a batch size, picks a level for each student by weight, and queues
 * EnrollWork with the total fee, the encoded level counts and the number picked.
 */
using HeadMaster.Base;
using HeadMaster.Conf;
using HeadMaster.Data;
using System.Collections.Generic;

namespace HeadMaster.Event
{
    /// <summary>
    /// 招生触发器
    /// </summary>
    public class EnrollTrigger : CommonTrigger
    {
        public EnrollTrigger(SchoolInfo school, IEventManager manager) : base(school, manager)
        {

        }

        protected override void OnStart()
        {
            if (_school_info.EnrollInfo.EnrollFlag == true)
                return;

            EventInfo enroll_start = _event_manager.AllocEvent();
            enroll_start._name = "EnrollStart";
            _event_manager.AppendEvent(enroll_start);
        }

        protected override void OnWork()
        {
            if(_school_info.EnrollInfo.EnrollFlag == false || _school_info.EnrollInfo.EnrollState == false)
                return;

            SchoolCharge charge = GetCharge();
            EnrollRandom rand = GetRandom();

            // Nothing is drawn once the enrolled count has reached the quota.
            if (charge.count <= _school_info.EnrollInfo.EnrollCount)
                return;

            // The batch lies between a fifteenth and a fifth of the quota, e.g. Random(20, 60) for
            // a quota of 300.
            int enroll_count = ConfManager.Instance.Random(charge.count / 15, charge.count / 5);
            // If the batch would go over the quota, or this is the last allowed round, the batch
            // becomes the remainder. For example, a quota of 300 with 270 enrolled and a draw of
            // 40 gives 30.
            if (enroll_count + _school_info.EnrollInfo.EnrollCount > charge.count || _school_info.EnrollInfo.EnrollTimes >= ConfManager.Instance.SchoolParams["EnrollCount"] - 1)
                enroll_count = charge.count - _school_info.EnrollInfo.EnrollCount;

            if (enroll_count <= 0)
                return;

            int rand_num, i, level;
            int total_fee = 0;
            int total_count = 0;
            Dictionary<int, int> enroll_info = new Dictionary<int, int>();
            while (--enroll_count >= 0)
            {
                // This is a weighted pick: each weight that does not cover rand_num is subtracted,
                // and the next one is tried. With weights 50, 30, 20 and a draw of 65, the draw
                // passes 50 and leaves 15, which falls under 30, so levels[1] is chosen. A draw
                // that passes every weight adds no student, so total_count can end up below the
                // batch size.
                rand_num = ConfManager.Instance.Random(0, rand.total_weight);
                for (i = 0; i < rand.weights.Count; i++)
                {
                    if (rand_num < rand.weights[i])
                    {
                        level = rand.levels[i];
                        if (enroll_info.ContainsKey(level))
                        {
                            enroll_info[level] += 1;
                        }
                        else
                        {
                            enroll_info[level] = 1;
                        }

                        // Each student adds the fee configured for that student's level.
                        total_fee += charge.level_fees[level];
                        total_count += 1;
                        break;
                    }
                    else
                    {
                        rand_num -= rand.weights[i];
                    }
                }
            }

            EventInfo enroll_work = _event_manager.AllocEvent();
            enroll_work._name = "EnrollWork";
            enroll_work._args["fees"]  = total_fee;
            enroll_work._args["info"]  = HashCodeTool.Encode(enroll_info);
            enroll_work._args["count"] = total_count;
            _event_manager.AppendEvent(enroll_work);
        }

        protected override void OnStop()
        {
            if (_school_info.EnrollInfo.EnrollFlag == false)
                return;

            EventInfo enroll_stop = _event_manager.AllocEvent();
            enroll_stop._name = "EnrollStop";
            _event_manager.AppendEvent(enroll_stop);
        }

        private SchoolCharge GetCharge()
        {
            foreach (List<SchoolCharge> charges in ConfManager.Instance.SchoolCharges.Values)
            {
                foreach (SchoolCharge charge in charges)
                {
                    if (charge.school_level == _school_info.Level && charge.charge == _school_info.EnrollInfo.EnrollCharge)
                    {
                        return charge;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns at once the entry for the school level with the chosen cost. Otherwise it
        /// returns the last entry for that level with cost 0, or null if there is none.
        /// </summary>
        private EnrollRandom GetRandom()
        {
            EnrollRandom rand = null;
            foreach (List<EnrollRandom> rands in ConfManager.Instance.EnrollRandoms.Values)
            {
                foreach (EnrollRandom r in rands)
                {
                    if (r.school_level == _school_info.Level && r.cost == _school_info.EnrollInfo.EnrollCost)
                    {
                        return r;
                    }

                    if (r.school_level == _school_info.Level && r.cost == 0)
                    {
                        rand = r;
                    }
                }
            }

            return rand;
        }
    }
}

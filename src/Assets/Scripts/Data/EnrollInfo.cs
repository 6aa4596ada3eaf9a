/*
 * Tracks an enrollment campaign and a transfer cooldown for the school. StartEnroll opens a
 * campaign with a cost and a per-student charge and zeroes its totals; each EnrollStat(students,
 * fee, count) call during an open campaign adds to the totals and the per-student impression
 * counts and starts a random cooldown, and StopEnroll closes and clears the campaign. The enroll
 * and transfer states are day counters that DayHandle decrements, since the base constructor hooks
 * it to day changes, and EnrollState and TransferState report true only when their counter is 0.
 * Init(table) and Pack share the same keys.
 */
using HeadMaster.Base;
using HeadMaster.Conf;
using System.Collections;
using System.Collections.Generic;

namespace HeadMaster.Data
{
    /// <summary>
    /// 招生转学信息
    /// </summary>
    public class EnrollInfo : CommonInfo
    {
        // 招生收费
        private int _enroll_charge;
        // 招生费用
        private int _enroll_cost;
        // 招生标志
        private bool _enroll_flag;
        // 招生状态
        private int _enroll_state;
        // 招生人数
        private int _enroll_count;
        // 招生次数
        private int _enroll_times;
        // 招生收入
        private int _enroll_fee;

        // 转学状态
        private int _transfer_state;

        // 学生印象
        private Dictionary<int, int> _students;

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="school">学校数据</param>
        public EnrollInfo(SchoolInfo school) : base(school)
        {
            _enroll_flag = false;
            // An enroll state of -1 marks no campaign: EnrollState is false, and DayHandle leaves
            // it at -1 because it only decrements positive values.
            _enroll_state = -1;
            _enroll_charge = 0;
            _enroll_cost = 0;
            _enroll_count = 0;
            _enroll_times = 0;
            _enroll_fee = 0;

            _transfer_state = 0;

            _students = new Dictionary<int, int>();
        }

        /// <summary>
        /// 招生收费
        /// </summary>
        public int EnrollCharge
        {
            get
            {
                return _enroll_charge;
            }
        }

        /// <summary>
        /// 招生费用
        /// </summary>
        public int EnrollCost
        {
            get
            {
                return _enroll_cost;
            }
        }

        /// <summary>
        /// 招生标志
        /// </summary>
        public bool EnrollFlag
        {
            get
            {
                return _enroll_flag;
            }
        }

        /// <summary>
        /// 招生状态
        /// </summary>
        public bool EnrollState
        {
            get
            {
                // Only exactly 0 counts as ready; -1 (closed) and positive values (cooling down)
                // are both false.
                return _enroll_state == 0;
            }
        }

        /// <summary>
        /// 招生人数
        /// </summary>
        public int EnrollCount
        {
            get
            {
                return _enroll_count;
            }
        }

        /// <summary>
        /// 招生次数
        /// </summary>
        public int EnrollTimes
        {
            get
            {
                return _enroll_times;
            }
        }

        /// <summary>
        /// 招生收入
        /// </summary>
        public int EnrollFee
        {
            get
            {
                return _enroll_fee;
            }
        }

        /// <summary>
        /// 转学状态
        /// </summary>
        public bool TransferState
        {
            get
            {
                // A transfer is allowed only once its cooldown counter has reached 0.
                return _transfer_state == 0;
            }
        }

        /// <summary>
        /// 学生印象
        /// </summary>
        public Dictionary<int, int> Students
        {
            get
            {
                // Returns the live dictionary, so changes made by callers alter the stored
                // impressions directly.
                return _students;
            }
        }

        #region InfluenceArea
        /// <summary>
        /// 转学处理
        /// </summary>
        public void TransferStat()
        {
            // Draws a transfer cooldown from the TransferCDMin..TransferCDMax config range,
            // passing the maximum plus one to Random.
            _transfer_state = ConfManager.Instance.Random(ConfManager.Instance.SchoolParams["TransferCDMin"], ConfManager.Instance.SchoolParams["TransferCDMax"]+1);
        }

        /// <summary>
        /// 招生处理
        /// </summary>
        public void EnrollStat()
        {
            // Starts an enroll cooldown without touching the totals; unlike the three-argument
            // overload, this one does not check _enroll_flag.
            _enroll_state = ConfManager.Instance.Random(ConfManager.Instance.SchoolParams["EnrollCDMin"], ConfManager.Instance.SchoolParams["EnrollCDMax"] + 1);
        }

        /// <summary>
        /// 招生统计
        /// </summary>
        /// <param name="students"></param>
        /// <param name="total_fee"></param>
        /// <param name="count"></param>
        public void EnrollStat(Dictionary<int, int> students, int total_fee, int count)
        {
            // Calls made while no campaign is open are ignored completely, including the cooldown.
            if (!_enroll_flag)
            {
                return;
            }

            // For example, after StartEnroll a batch with count 30 and total_fee 6000 gives times
            // 1, count 30 and fee 6000, and a second batch with 20 and 4000 gives 2, 50 and 10000.
            _enroll_times++;
            _enroll_count += count;
            _enroll_fee += total_fee;

            // Impressions are merged per key: existing keys add the new value and new keys are
            // copied in.
            foreach (var item in students)
            {
                if (_students.ContainsKey(item.Key))
                {
                    _students[item.Key] += item.Value;
                }
                else
                {
                    _students[item.Key] = item.Value;
                }
            }

            // Every recorded batch restarts the cooldown, so EnrollState turns false until
            // DayHandle counts it back to 0.
            _enroll_state = ConfManager.Instance.Random(ConfManager.Instance.SchoolParams["EnrollCDMin"], ConfManager.Instance.SchoolParams["EnrollCDMax"] + 1);
        }

        /// <summary>
        /// 招生开始
        /// </summary>
        /// <param name="cost">费用</param>
        /// <param name="charge">收费</param>
        public void StartEnroll(int cost, int charge)
        {
            // Setting the state to 0 makes EnrollState true at once, and the totals are zeroed so
            // each campaign starts fresh.
            _enroll_charge = charge;
            _enroll_cost = cost;
            _enroll_flag = true;
            _enroll_state = 0;
            _enroll_count = 0;
            _enroll_times = 0;
            _enroll_fee = 0;
            _students.Clear();
        }

        /// <summary>
        /// 招生结束
        /// </summary>
        public void StopEnroll()
        {
            // The charge is left as it was, so EnrollCharge still reports the last campaign's
            // charge after stopping.
            _enroll_cost = 0;
            _enroll_flag = false;
            _enroll_state = -1;
            _enroll_count = 0;
            _enroll_times = 0;
            _enroll_fee = 0;
            _students.Clear();
        }

        /// <summary>
        /// 日变更
        /// </summary>
        override protected void DayHandle()
        {
            // Both counters stop at 0, and a closed campaign's -1 stays unchanged.
            if (_enroll_state > 0)
            {
                _enroll_state--;
            }

            if (_transfer_state > 0)
            {
                _transfer_state--;
            }
        }
        #endregion

        #region Info Func

        // 初始化
        private void Reset()
        {
            _enroll_cost = 0;
            _enroll_charge = 0;
            _enroll_flag = false;
            _enroll_state = -1;
            _enroll_count = 0;
            _enroll_times = 0;
            _enroll_fee = 0;
            _transfer_state = 0;

            _students.Clear();
        }

        // 初始化
        public override void Init()
        {
            Reset();
        }

        // 初始化
        public override void Init(Hashtable table)
        {
            Reset();

            if (table == null)
            {
                return;
            }

            // Each key is optional and a missing one keeps its Reset default; values are parsed
            // from their string form.
            _enroll_charge = table.ContainsKey("charge") ? int.Parse(table["charge"].ToString()) : _enroll_charge;
            _enroll_cost = table.ContainsKey("cost") ? int.Parse(table["cost"].ToString()) : _enroll_cost;
            _enroll_flag = table.ContainsKey("flag") ? bool.Parse(table["flag"].ToString()) : _enroll_flag;
            _enroll_state = table.ContainsKey("state") ? int.Parse(table["state"].ToString()) : _enroll_state;
            _enroll_count = table.ContainsKey("count") ? int.Parse(table["count"].ToString()) : _enroll_count;
            _enroll_times = table.ContainsKey("times") ? int.Parse(table["times"].ToString()) : _enroll_times;
            _enroll_fee = table.ContainsKey("fee") ? int.Parse(table["fee"].ToString()) : _enroll_fee;
            _transfer_state = table.ContainsKey("transfer") ? int.Parse(table["transfer"].ToString()) : _transfer_state;

            // Impressions are decoded into the dictionary that Reset has just cleared.
            if (table.ContainsKey("student"))
            {
                HashCodeTool.Decode(table["student"] as Hashtable, _students);
            }
        }

        // 数据打包
        public override Hashtable Pack()
        {
            // Writes the keys Init(table) reads, with the impressions encoded through
            // HashCodeTool.
            return new Hashtable()
            {
                ["charge"] = _enroll_charge,
                ["cost"] = _enroll_cost,
                ["flag"] = _enroll_flag,
                ["state"] = _enroll_state,
                ["count"] = _enroll_count,
                ["times"] = _enroll_times,
                ["fee"] = _enroll_fee,
                ["transfer"] = _transfer_state,
                ["student"] = HashCodeTool.Encode(_students),
            };
        }
        #endregion
    }
}

/*
 * Holds the school's activity state: several on/off activity flags, a running total of
 * public-welfare spending, a once-a-month sponsorship lock and a recruiting cooldown counted in
 * days. The base constructor hooks DayHandle and MonthHandle to the school's time manager, so each
 * day change ticks the cooldown down and each month change clears the sponsorship lock.
 * AddPublicCost raises the spending total and then calls the school's CalcPrestige, while this
 * class's own CalcPrestige maps the total to a prestige tier from config. Init starts fresh state
 * for a new game, Init(table) restores it, and Pack writes the same keys Init(table) reads.
 */
using HeadMaster.Conf;
using System.Collections;

namespace HeadMaster.Data
{
    /// <summary>
    /// 活动信息
    /// </summary>
    public class ActivityInfo : CommonInfo
    {
        // 访问
        private bool _visit_flag;
        // 运动会
        private bool _sports_flag;
        // 宣传报道
        private bool _expend_flag;
        // 公益支出
        private long _public_cost;
        // 赞助
        private bool _sponsor_flag;
        /// <summary>
        /// Month in which the sponsor flag was last cleared; -1 means unset until Init or
        /// Init(table) stamps the current month.
        /// </summary>
        private int _sponsor_month;
        // 招聘教师
        private int _employ_state;

        // 学校开放日
        private bool _school_day_flag;

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="school">学校数据</param>
        public ActivityInfo(SchoolInfo school) : base(school)
        {
            // These defaults match Reset, with -1 marking the sponsor month as not yet stamped.
            _public_cost = 0;
            _employ_state = 0;
            _sponsor_month = -1;
            _visit_flag = false;
            _sports_flag = false;
            _expend_flag = false;
            _sponsor_flag = false;
            _school_day_flag = false;
        }

        /// <summary>
        /// 访问
        /// </summary>
        public bool VisitFlag
        {
            get
            {
                return _visit_flag;
            }
            set
            {
                _visit_flag = value;
            }
        }

        /// <summary>
        /// 运动会
        /// </summary>
        public bool SportsFlag
        {
            get
            {
                return _sports_flag;
            }
            set
            {
                _sports_flag = value;
            }
        }

        /// <summary>
        /// 宣传报道
        /// </summary>
        public bool ExpendFlag {
            get
            {
                return _expend_flag;
            }
            set
            {
                _expend_flag = value;
            }
        }

        /// <summary>
        /// 公益支出
        /// </summary>
        public long PublicCost
        {
            get
            {
                return _public_cost;
            }
        }

        /// <summary>
        /// 赞助
        /// </summary>
        public bool SponsorFlag
        {
            get
            {
                return _sponsor_flag;
            }
            set
            {
                _sponsor_flag = value;
            }
        }

        /// <summary>
        /// 招聘教师
        /// </summary>
        public bool EmployState
        {
            get
            {
                // True only once the cooldown reaches 0; for example, after EmployHandle sets 3,
                // this stays false through three day changes.
                return _employ_state == 0;
            }
        }

        /// <summary>
        /// 学校开放日
        /// </summary>
        public bool SchoolDayFlag
        {
            get
            {
                return _school_day_flag;
            }
            set
            {
                _school_day_flag = value;
            }
        }

        /// <summary>
        /// 增加支出
        /// </summary>
        /// <param name="cost">支出</param>
        public void AddPublicCost(int cost)
        {
            // The int cost is added to a long total, so the running total can grow past the int
            // range.
            _public_cost += cost;
            _school_info.CalcPrestige();
        }

        /// <summary>
        /// 判断是否可以赞助
        /// </summary>
        /// <returns>True/False</returns>
        public bool CanSponsor()
        {
            // Sponsoring is refused only when the flag is set and the stamped month is the current
            // one; because MonthHandle clears the flag each month, one sponsorship blocks further
            // ones until the next month change.
            if (_sponsor_month == _school_info.TimeManager.CurrentMonth)
            {
                if (_sponsor_flag)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 招聘后续处理
        /// </summary>
        public void EmployHandle()
        {
            // Draws a new cooldown from the EmployCDMin..EmployCDMax config range; the maximum is
            // passed plus one, so EmployCDMax itself can be drawn if Random's upper bound is
            // exclusive.
            _employ_state = ConfManager.Instance.Random(ConfManager.Instance.SchoolParams["EmployCDMin"], ConfManager.Instance.SchoolParams["EmployCDMax"]+1);
        }

        /// <summary>
        /// 日变更处理
        /// </summary>
        override protected void DayHandle()
        {
            // The counter counts down to 0 and stays there, which re-enables EmployState.
            if (_employ_state > 0)
            {
                _employ_state--;
            }
        }

        /// <summary>
        /// 月变更处理
        /// </summary>
        override protected void MonthHandle()
        {
            // Each month change stamps the new month and clears the flag, so CanSponsor allows
            // sponsoring again.
            _sponsor_month = _school_info.TimeManager.CurrentMonth;
            _sponsor_flag = false;
        }


        /// <summary>
        /// 计算公益声望
        /// </summary>
        /// <returns>声望</returns>
        public int CalcPrestige()
        {
            // Returns the prestige of the first config entry whose cost threshold the total
            // reaches, so the list order decides the tier: with entries (1000, 5) then (500, 2)
            // and a total of 700, the result is 2. If no threshold is reached or the list is
            // empty, the result is 0.
            foreach (var conf in ConfManager.Instance.PrestigePublics)
            {
                if (conf.cost <= _public_cost)
                {
                    return conf.prestige;
                }
            }

            return 0;
        }

        #region Info Func

        //初始化
        private void Reset()
        {
            _public_cost = 0;
            _employ_state = 0;
            _sponsor_month = -1;
            _visit_flag = false;
            _sports_flag = false;
            _expend_flag = false;
            _sponsor_flag = false;
            _school_day_flag = false;
        }

        // 初始化
        public override void Init()
        {
            Reset();
            // After Reset leaves the month at -1, a new game stamps the current month so the
            // sponsorship check starts from now.
            _sponsor_month = _school_info.TimeManager.CurrentMonth;
        }

        // 初始化
        public override void Init(Hashtable table)
        {
            Reset();

            if (table == null)
            {
                return;
            }

            // Every key is optional and a missing one keeps the Reset default; values are parsed
            // from ToString, so both boxed values and strings load, and a malformed value makes
            // Parse throw.
            _visit_flag = table.ContainsKey("visit") ? bool.Parse(table["visit"].ToString()) : _visit_flag;
            _sports_flag = table.ContainsKey("sports") ? bool.Parse(table["sports"].ToString()) : _sports_flag;
            _expend_flag = table.ContainsKey("expend") ? bool.Parse(table["expend"].ToString()) : _expend_flag;
            _sponsor_flag = table.ContainsKey("sponsor") ? bool.Parse(table["sponsor"].ToString()) : _sponsor_flag;
            _sponsor_month = table.ContainsKey("sponsorm") ? int.Parse(table["sponsorm"].ToString()) : _sponsor_month;
            _employ_state = table.ContainsKey("employ") ? int.Parse(table["employ"].ToString()) : _employ_state;
            _school_day_flag = table.ContainsKey("school_day") ? bool.Parse(table["school_day"].ToString()) : _school_day_flag;
            _public_cost = table.ContainsKey("public_cost") ? long.Parse(table["public_cost"].ToString()) : _public_cost;

            // 过渡
            if (_employ_state < 0)
            {
                // A negative saved cooldown is treated as finished.
                _employ_state = 0;
            }
            // A missing or negative saved month, such as the -1 Reset default, is replaced with
            // the current month, matching Init().
            if (_sponsor_month < 0)
            {
                _sponsor_month = _school_info.TimeManager.CurrentMonth;
            }
        }

        // 数据打包
        public override Hashtable Pack()
        {
            // Values are stored as boxed native types under the keys Init(table) reads back
            // through ToString and Parse.
            return new Hashtable()
            {
                ["visit"] = _visit_flag,
                ["sports"] = _sports_flag,
                ["expend"] = _expend_flag,
                ["sponsor"] = _sponsor_flag,
                ["sponsorm"] = _sponsor_month,
                ["employ"] = _employ_state,
                ["school_day"] = _school_day_flag,
                ["public_cost"] = _public_cost,
            };
        }

        #endregion
    }
}

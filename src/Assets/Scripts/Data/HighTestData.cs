/*
 * Holds one year's college-entrance exam results: the year, a first-time flag, a stage value, a
 * rank list and dictionaries of scores, admissions and universities. Set starts a new year's
 * record by clearing all four collections but keeps First and State. The collections are exposed
 * as live references, so other code fills them in place. GetName builds the display title from the
 * year, and Init(table) and Pack round-trip every field, storing State as its int value.
 */
using System.Collections;
using System.Collections.Generic;
using HeadMaster.Base;
using System.Text;

namespace HeadMaster.Data
{
    /// <summary>
    /// 高考成绩数据
    /// </summary>
    public class HTestData : BasicInfo
    {
        // 哪一年
        private int _year;
        // 是否首次
        private bool _first;
        // 高考阶段
        private HTestState _state;

        // 排名
        private List<int> _score_rank;
        // 成绩
        private Dictionary<int, int> _score_dict;
        // 录取
        private Dictionary<int, int> _admit_dict;
        // 院校
        private Dictionary<int, int> _univ_dict;

        /// <summary>
        /// 构造
        /// </summary>
        public HTestData()
        {
            // A year of -1 means unset; GetName would then produce "-1-0学年高考成绩".
            _year = -1;
            _first = false;
            _state = HTestState.None;
            // Ten is only the starting capacity; the list grows as needed.
            _score_rank = new List<int>(10);
            _score_dict = new Dictionary<int, int>();
            _admit_dict = new Dictionary<int, int>();
            _univ_dict = new Dictionary<int, int>();
        }

        /// <summary>
        /// 年份
        /// </summary>
        public int Year
        {
            get
            {
                return _year;
            }
        }

        /// <summary>
        /// 是否首次
        /// </summary>
        public bool First
        {
            get
            {
                return _first;
            }
            set
            {
                _first = value;
            }
        }

        /// <summary>
        /// 高考阶段
        /// </summary>
        public HTestState State
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
            }
        }

        /// <summary>
        /// 成绩排名
        /// </summary>
        public List<int> ScoreRank
        {
            get
            {
                // Returns the live list, so callers fill or reorder the stored ranking directly.
                return _score_rank;
            }
        }

        /// <summary>
        /// 成绩
        /// </summary>
        public Dictionary<int, int> ScoreDict
        {
            get
            {
                return _score_dict;
            }
        }

        /// <summary>
        /// 录取
        /// </summary>
        public Dictionary<int, int> AdmitDict
        {
            get
            {
                return _admit_dict;
            }
        }

        /// <summary>
        /// 院校
        /// </summary>
        public Dictionary<int, int> UnivDict
        {
            get
            {
                return _univ_dict;
            }
        }

        /// <summary>
        /// 设置
        /// </summary>
        /// <param name="year">年份</param>
        public void Set(int year)
        {
            // Only the year and the collections change here; First and State keep their current
            // values.
            _year = year;
            _score_dict.Clear();
            _score_rank.Clear();
            _admit_dict.Clear();
            _univ_dict.Clear();
        }

        /// <summary>
        /// 获取成绩名
        /// </summary>
        /// <returns></returns>
        public string GetName()
        {
            // The title spans the year and the one after it; for example, year 10 gives
            // "10-11学年高考成绩".
            var sb = new StringBuilder();
            sb.Append(_year);
            sb.Append("-");
            sb.Append(_year + 1);
            sb.Append("学年");
            sb.Append("高考成绩");

            return sb.ToString();
        }


        #region Info Func

        private void Reset()
        {
            _year = -1;
            _first = false;
            _state = HTestState.None;
            _score_rank.Clear();
            _score_dict.Clear();
            _admit_dict.Clear();
            _univ_dict.Clear();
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

            _year = table.ContainsKey("year") ? int.Parse(table["year"].ToString()) : _year;
            _first = table.ContainsKey("first") ? bool.Parse(table["first"].ToString()) : _first;
            // The stage is stored as an int and cast back to HTestState, and the cast accepts any
            // int, including values the enum does not name.
            _state = table.ContainsKey("state") ? (HTestState)int.Parse(table["state"].ToString()) : _state;

            if (table.ContainsKey("scorerank"))
            {
                // The rank list is stored as an ArrayList and the dictionaries as Hashtables,
                // matching what Pack encodes.
                HashCodeTool.Decode(table["scorerank"] as ArrayList, _score_rank);
            }

            if (table.ContainsKey("scoredict"))
            {
                HashCodeTool.Decode(table["scoredict"] as Hashtable, _score_dict);
            }

            if (table.ContainsKey("admitdict"))
            {
                HashCodeTool.Decode(table["admitdict"] as Hashtable, _admit_dict);
            }

            if (table.ContainsKey("univdict"))
            {
                HashCodeTool.Decode(table["univdict"] as Hashtable, _univ_dict);
            }
        }

        // 数据打包
        public override Hashtable Pack()
        {
            // Mirrors Init(table): scalars are stored directly, the stage as an int, and the
            // collections encoded through HashCodeTool.
            return new Hashtable()
            {
                ["year"] = _year,
                ["first"] = _first,
                ["state"] = (int)_state,
                ["scorerank"] = HashCodeTool.Encode(_score_rank),
                ["scoredict"] = HashCodeTool.Encode(_score_dict),
                ["admitdict"] = HashCodeTool.Encode(_admit_dict),
                ["univdict"] = HashCodeTool.Encode(_univ_dict),
            };
        }

        #endregion
    }
}

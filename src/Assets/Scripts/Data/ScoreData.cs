/*
 * Holds the results of a single term exam: year, term, mid- or end-of-term type, a rank list and a
 * score dictionary. An instance can be built empty or for a given year, term and type, and Set
 * reuses it for another exam by clearing its results. GetName builds the display title from these
 * fields, and Init(table) and Pack round-trip them, storing the exam type as its int value.
 */
using System.Collections;
using System.Collections.Generic;
using HeadMaster.Base;
using System.Text;

namespace HeadMaster.Data
{
    /// <summary>
    /// 考试成绩数据信息
    /// </summary>
    public class ScoreData : BasicInfo
    {
        // 年份
        private int _year;
        // 学期
        private int _term;
        // 考试类型
        private ScoreType _type;

        // 排名
        private List<int> _score_rank;
        // 成绩
        private Dictionary<int, int> _score_dict;

        /// <summary>
        /// 构造
        /// </summary>
        public ScoreData()
        {
            // The empty constructor uses the same defaults as Reset: year and term -1 and an
            // end-of-term type.
            _year = -1;
            _term = -1;
            _type = ScoreType.EndTerm;
            _score_rank = new List<int>(10);
            _score_dict = new Dictionary<int, int>();
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="year">年份</param>
        /// <param name="term">学期</param>
        /// <param name="type">考试类型</param>
        public ScoreData(int year, int term, ScoreType type)
        {
            // Both collections start empty here, as they do with the empty constructor.
            _year = year;
            _term = term;
            _type = type;
            _score_rank = new List<int>(10);
            _score_dict = new Dictionary<int, int>();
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
        /// 学期
        /// </summary>
        public int Term
        {
            get
            {
                return _term;
            }
        }

        /// <summary>
        /// 考试类型
        /// </summary>
        public ScoreType Type
        {
            get
            {
                return _type;
            }
        }

        /// <summary>
        /// 成绩排名
        /// </summary>
        public List<int> ScoreRank
        {
            get
            {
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
        /// 设置
        /// </summary>
        /// <param name="year">年份</param>
        /// <param name="term">学期</param>
        /// <param name="type">考试类型</param>
        public void Set(int year, int term, ScoreType type)
        {
            _year = year;
            _term = term;
            _type = type;
            // Previous results are cleared so the instance holds only the new exam's data.
            _score_dict.Clear();
            _score_rank.Clear();
        }

        /// <summary>
        /// 获取成绩名
        /// </summary>
        /// <returns></returns>
        public string GetName()
        {
            // For example, year 10, term 1 and MidTerm give "10-11学年第一学期期中考试成绩".
            var sb = new StringBuilder();
            sb.Append(_year);
            sb.Append("-");
            sb.Append(_year + 1);
            sb.Append("学年");

            // Any term other than 1, including the -1 default, is labeled as the second term.
            if (_term == 1)
            {
                sb.Append("第一学期");
            }
            else
            {
                sb.Append("第二学期");
            }

            // Any type other than MidTerm is labeled as an end-of-term exam.
            if (_type == ScoreType.MidTerm)
            {
                sb.Append("期中考试成绩");
            }
            else
            {
                sb.Append("期末考试成绩");
            }

            return sb.ToString();
        }

        #region Info Func

        private void Reset()
        {
            _year = -1;
            _term = -1;
            _type = ScoreType.EndTerm;
            _score_rank.Clear();
            _score_dict.Clear();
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
            _term = table.ContainsKey("term") ? int.Parse(table["term"].ToString()) : _term;
            // The type is stored as an int and cast back, and the cast accepts values ScoreType
            // does not name.
            _type = table.ContainsKey("type") ? (ScoreType)int.Parse(table["type"].ToString()) : _type;

            if (table.ContainsKey("scorerank"))
            {
                HashCodeTool.Decode(table["scorerank"] as ArrayList, _score_rank);
            }

            if (table.ContainsKey("scoredict"))
            {
                HashCodeTool.Decode(table["scoredict"] as Hashtable, _score_dict);
            }
        }

        // 数据打包
        public override Hashtable Pack()
        {
            // Writes the keys Init(table) reads, with the type as an int and the collections
            // encoded through HashCodeTool.
            return new Hashtable()
            {
                ["year"] = _year,
                ["term"] = _term,
                ["type"] = (int)_type,
                ["scorerank"] = HashCodeTool.Encode(_score_rank),
                ["scoredict"] = HashCodeTool.Encode(_score_dict)
            };
        }

        #endregion
    }
}

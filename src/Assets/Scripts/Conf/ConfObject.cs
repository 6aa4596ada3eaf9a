/*
 * Turns configuration rows, each given as a Hashtable, into typed records for levels, hardware,
 * teachers, students, prestige, policies, popups and triggers. Each constructor reads fixed keys,
 * calls ToString on the value and either parses it with int.Parse, long.Parse or float.Parse or
 * keeps it as a string; array values are expected as ArrayList and are parsed element by element
 * in order. A required key that is absent gives null from the Hashtable indexer, so ToString
 * throws NullReferenceException, and text that is not a number makes Parse throw FormatException.
 * WeightObject, LevelWeight, Employ2Random and Employ1Random form a chain whose base constructors
 * run first, so a derived row must also carry every key its ancestors read. HardwareKind and
 * TeacherLevel start with empty lookups that are filled afterward through AddLevel and AddEffect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace HeadMaster.Conf
{
    // 声望成绩
    public class EmotionScore
    {
        public int grade;                           /* 学生等级 */
        public int down_limit;                      /* 员工下限能力 */
        public int up_limit;                        /* 员工上限能力 */
        public int down_change;                     /* 下属能力变化下限 */
        public int up_change;                       /* 下属能力变化上限 */

        /// <summary>
        /// The five values are parsed independently; nothing here checks that down_limit is below
        /// up_limit or that down_change is below up_change, so the table itself must keep those
        /// ranges ordered.
        /// </summary>
        public EmotionScore(Hashtable table)
        {
            this.grade = int.Parse(table["grade"].ToString());
            this.down_limit = int.Parse(table["down_limit"].ToString());
            this.up_limit = int.Parse(table["up_limit"].ToString());
            this.down_change = int.Parse(table["down_change"].ToString());
            this.up_change = int.Parse(table["up_change"].ToString());
        }
    }

    // 员工
    public class Employ1Random : Employ2Random
    {
        /// <summary>
        /// Filled from the "cost" array in array order, after the base constructors have already
        /// filled weights, levels and school_level; its length is not matched against levels or
        /// weights.
        /// </summary>
        public List<int> costs;                     /* 学生报名费 */

        /// <summary>
        /// Through Employ2Random, LevelWeight and WeightObject the row must also hold
        /// "school_level", "level" and "weight", which are parsed before "cost"; if one of them is
        /// missing the constructor throws before costs is created.
        /// </summary>
        public Employ1Random(Hashtable table) : base(table)
        {
            costs = new List<int>();
            // The as cast gives null when "cost" is absent or is not an ArrayList, and arr.Count
            // then throws NullReferenceException; an empty array leaves costs empty. Example: cost
            // ["50", "80"] gives costs [50, 80].
            ArrayList arr = table["cost"] as ArrayList;

            for (int i = 0; i < arr.Count; ++i)
            {
                costs.Add(int.Parse(arr[i].ToString()));
            }
        }
    }

    // 员工
    public class Employ2Random : LevelWeight
    {
        /// <summary>
        /// A single school level, unlike the inherited levels list read from the "level" array.
        /// </summary>
        public int school_level;                    /* 学校等级 */

        /// <summary>
        /// The base constructors first parse "weight" and "level", so by the time school_level is
        /// read, weights, total_weight and levels are already set.
        /// </summary>
        public Employ2Random(Hashtable table) : base(table)
        {
            school_level = int.Parse(table["school_level"].ToString());
        }
    }

    // 员工
    public class EnrollRandom : LevelWeight
    {
        public int school_level;                    /* 学校等级 */
        /// <summary>
        /// Read from the same "cost" key that Employ1Random reads as an array; here it must be a
        /// single number, because an ArrayList's ToString text does not parse as an integer and
        /// int.Parse would throw FormatException.
        /// </summary>
        public int cost;                            /* 学生报名费 */

        public EnrollRandom(Hashtable table) : base(table)
        {
            school_level = int.Parse(table["school_level"].ToString());
            cost = int.Parse(table["cost"].ToString());
        }
    }

    // 引导提示
    public class GuideMsg
    {
        public int step;                            /* 引导步骤 */
        public string msg;                          /* 提示信息 */

        public GuideMsg(Hashtable table)
        {
            // step is parsed as an integer, while msg below is kept as raw text, so any string,
            // including an empty one, is accepted.
            step = int.Parse(table["step"].ToString());
            msg = table["msg"].ToString();
        }
    }

    // 硬件初始
    public class HardwareInit
    {
        public int kind;                            /* 类型 */
        public int level;                           /* 等级 */
        public int count;                           /* 数量 */

        /// <summary>
        /// Holds three plain integers; no HardwareKind or HardwareLevel object is looked up or
        /// linked here.
        /// </summary>
        public HardwareInit(Hashtable table)
        {
            kind = int.Parse(table["kind"].ToString());
            level = int.Parse(table["level"].ToString());
            count = int.Parse(table["count"].ToString());
        }
    }

    // 硬件种类
    public class HardwareKind
    {
        /* 配置数据 */
        public int kind;                            /* 种类 */
        public string name;                         /* 名称 */
        public int area;                            /* 需要面积 */
        public int capacity;                        /* 容纳学生 */
        /// <summary>
        /// Kept as an integer, not converted to a bool.
        /// </summary>
        public int must;                            /* 必要性 */

        /* 辅助使用 */
        public List<int> Levels;                    /* 等级列表 */
        /// <summary>
        /// Maps a level number to its HardwareLevel; it is empty after construction and filled only
        /// through AddLevel, so GetLevel returns null for every level until then.
        /// </summary>
        public Dictionary<int, HardwareLevel> HardwareLevels;

        public HardwareKind(Hashtable table)
        {
            // Levels and HardwareLevels are both created in the constructor, so AddLevel can be
            // called right after construction without null checks.
            Levels = new List<int>();

            // 转换
            kind = int.Parse(table["kind"].ToString());
            name = table["name"].ToString();
            area = int.Parse(table["area"].ToString());
            capacity = int.Parse(table["capacity"].ToString());
            must = int.Parse(table["must"].ToString());

            HardwareLevels = new Dictionary<int, HardwareLevel>();
        }

        /// <summary>
        /// Appends to Levels and writes the dictionary through its indexer, so a repeated level
        /// number appears twice in Levels while the dictionary keeps only the last object. Example:
        /// adding levels 1, 2, 1 gives Levels [1, 2, 1] and two dictionary entries, with level 1
        /// mapped to the second object. The added level's kind is not compared with this kind.
        /// </summary>
        public void AddLevel(HardwareLevel level)
        {
            Levels.Add(level.level);
            HardwareLevels[level.level] = level;
        }

        /// <summary>
        /// Checks ContainsKey first so that an unknown level returns null instead of the dictionary
        /// throwing KeyNotFoundException; callers must test the result for null.
        /// </summary>
        public HardwareLevel GetLevel(int level)
        {
            if (!HardwareLevels.ContainsKey(level))
            {   // 不存在
                return null;
            }

            // 返回结果
            return HardwareLevels[level];
        }
    }

    // 硬件等级
    public class HardwareLevel : EffectObject
    {
        /* 配置数据 */
        public int kind;                            /* 种类 */
        public int level;                           /* 等级 */
        public string name;                         /* 名称 */
        public int build_cost;                      /* 建设费用 */
        public int keep_cost;                       /* 维护费用 */
        public int upgrade_cost;                    /* 升级费用 */
        public int build_day;                       /* 建造时间 */
        public int upgrade_day;                     /* 升级时间 */

        /// <summary>
        /// The EffectObject base constructor receives the same row and runs before any field here
        /// is parsed.
        /// </summary>
        public HardwareLevel(Hashtable table) : base(table)
        {
            // 转换
            kind = int.Parse(table["kind"].ToString());
            level = int.Parse(table["level"].ToString());
            name = table["name"].ToString();
            build_cost = int.Parse(table["build_cost"].ToString());
            keep_cost = int.Parse(table["keep_cost"].ToString());
            upgrade_cost = int.Parse(table["upgrade_cost"].ToString());
            build_day = int.Parse(table["build_day"].ToString());
            upgrade_day = int.Parse(table["upgrade_day"].ToString());
        }
    }

    // 等级权重
    public class LevelWeight : WeightObject
    {
        /// <summary>
        /// Filled from the "level" array after the base WeightObject has parsed "weight"; the two
        /// lists are not checked for equal length, so reading levels[i] beside weights[i] depends
        /// on the table giving both arrays the same length.
        /// </summary>
        public List<int> levels;        /* 学校等级 */

        public LevelWeight(Hashtable table) : base(table)
        {
            levels = new List<int>();
            // A missing "level" key makes arr null, and arr.Count then throws
            // NullReferenceException.
            ArrayList arr = table["level"] as ArrayList;

            for (int i = 0; i < arr.Count; ++i)
            {
                levels.Add(int.Parse(arr[i].ToString()));
            }
        }
    }

    // 弹窗
    public class PopupMsg
    {
        public string key;                          /* 键名 */
        public string title;                        /* 标题 */
        public string content;                      /* 内容 */
        public string left;                         /* 左按钮 */
        public string middle;                       /* 中间按钮 */
        public string right;                        /* 右按钮 */
        public string sound;                        /* 语音 */

        /// <summary>
        /// key, title and content are required; the four button and sound fields are optional and
        /// fall back to string.Empty rather than null, so code reading them can test for emptiness
        /// without a null check.
        /// </summary>
        public PopupMsg(Hashtable table)
        {
            key = table["key"].ToString();
            title = table["title"].ToString();
            content = table["content"].ToString();

            // ContainsKey is true even when the key maps to null, and ToString would then throw;
            // only a key that is entirely absent gets the empty default.
            if (table.ContainsKey("left"))
            {
                left = table["left"].ToString();
            }
            else
            {
                left = string.Empty;
            }

            if (table.ContainsKey("middle"))
            {
                middle = table["middle"].ToString();
            }
            else
            {
                middle = string.Empty;
            }

            if (table.ContainsKey("right"))
            {
                right = table["right"].ToString();
            }
            else
            {
                right = string.Empty;
            }

            if (table.ContainsKey("sound"))
            {
                sound = table["sound"].ToString();
            }
            else
            {
                sound = string.Empty;
            }
        }
    }
    
    // 声望竞赛
    public class PrestigeContest
    {
        /* 配置数据 */
        public int prestige;                        /* 声望 */
        public int count;                           /* 数量 */
        public List<int> kinds;                     /* 获取列表 */
        public List<int> counts;                    /* 获取报名学生数列表 */

        /// <summary>
        /// The scalar count and the two lists come from separate keys, and nothing compares the
        /// length of kinds with the length of counts.
        /// </summary>
        public PrestigeContest(Hashtable table)
        {
            // 转换
            prestige = int.Parse(table["prestige"].ToString());
            count = int.Parse(table["count"].ToString());

            kinds = new List<int>();
            counts = new List<int>();

            // 奖赛列表
            ArrayList arr = table["kinds"] as ArrayList;

            for (int i = 0; i < arr.Count; ++i)
            { // 每个列表添加
                kinds.Add(int.Parse(arr[i].ToString()));
            }

            // arr is reused for the second array; a missing "counts" key makes it null and the
            // following loop throws.
            arr = table["counts"] as ArrayList;

            for (int i = 0; i < arr.Count; ++i)
            { // 每个列表添加
                counts.Add(int.Parse(arr[i].ToString()));
            }
        }
    }

    // 声望设施
    public class PrestigeHardware
    {
        /* 配置数据 */
        public int prestige;                        /* 声望 */
        public List<int> kinds;                     /* 硬件种类 */
        public Dictionary<int, List<int>> counts;   /* 数量列表 */

        public PrestigeHardware(Hashtable table)
        {
            // 转换
            prestige = int.Parse(table["prestige"].ToString());
            kinds = new List<int>();

            // 种类列表
            ArrayList arr = table["kinds"] as ArrayList;

            for (int i = 0; i < arr.Count; ++i)
            { // 每个种类添加
                kinds.Add(int.Parse(arr[i].ToString()));
            }

            // 数量列表
            counts = new Dictionary<int, List<int>>();
            // Keyed by the numeric suffix of "counts1" to "counts7"; a suffix that is not loaded
            // gets no entry, so lookups should use ContainsKey.
            string key;

            // The loop stops at the first missing suffix, so the keys must be numbered without
            // gaps. Example: with counts1, counts2 and counts4 present, counts gets keys 1 and 2
            // only and counts4 is never read. At most seven lists are loaded, and the keys start
            // at 1, not 0.
            for (int i = 1; i <= 7; ++i)
            {   // 每个种类数量
                key = "counts" + i;

                // ContainsKey tests only presence; a key whose value is not an ArrayList makes arr
                // null and arr.Count throws.
                if (!table.ContainsKey(key))
                {   // 不存在了
                    break;
                }

                // 添加列表
                arr = table[key] as ArrayList;
                // Each suffix gets its own new list, so the lists do not share elements.
                counts[i] = new List<int>();

                for (int j = 0; j < arr.Count; ++j)
                { // 每个数量添加
                    counts[i].Add(int.Parse(arr[j].ToString()));
                }
            }
        }
    }

    // 声望全程
    public class PrestigeHightest
    {
        /* 配置数据 */
        public int prestige;                        /* 声望 */
        public int first;                           /* 第几个 */
        public List<int> admits;                    /* 录取列表 */
        public List<int> counts;                    /* 招生数列表 */

        public PrestigeHightest(Hashtable table)
        {
            // 转换
            prestige = int.Parse(table["prestige"].ToString());
            // Parsed as a plain integer like prestige.
            first = int.Parse(table["first"].ToString());
            admits = new List<int>();
            counts = new List<int>();

            // 录取列表
            ArrayList arr = table["admits"] as ArrayList;

            for (int i = 0; i < arr.Count; ++i)
            { // 每个种类添加
                admits.Add(int.Parse(arr[i].ToString()));
            }

            // The second array reuses arr; admits and counts are not checked to have the same
            // length.
            arr = table["counts"] as ArrayList;

            for (int i = 0; i < arr.Count; ++i)
            { // 每个招生添加
                counts.Add(int.Parse(arr[i].ToString()));
            }
        }
    }

    // 声望竞赛
    public class PrestigeMedal
    {
        /* 配置数据 */
        public int prestige;                        /* 声望 */
        public int count;                           /* 数量 */

        public PrestigeMedal(Hashtable table)
        {
            // 转换
            prestige = int.Parse(table["prestige"].ToString());
            // Only two integers are read for this record.
            count = int.Parse(table["count"].ToString());
        }
    }

    // 声望财政
    public class PrestigePublic
    {
        /* 配置数据 */
        public int prestige;                        /* 声望 */
        public long cost;                           /* 费用 */

        public PrestigePublic(Hashtable table)
        {
            // 转换
            prestige = int.Parse(table["prestige"].ToString());
            // Parsed with long.Parse, so the table may hold values above int.MaxValue
            // (2147483647); the int fields in this file would throw OverflowException for such
            // values.
            cost = long.Parse(table["cost"].ToString());
        }
    }

    // 声望使用
    public class PrestigeRadio
    {
        /* 配置数据 */
        public int kind;                            /* 种类 */
        public string name;                         /* 名称 */
        public int radio;                           /* 概率 */

        public PrestigeRadio(Hashtable table)
        {
            // 转换
            kind = int.Parse(table["kind"].ToString());
            name = table["name"].ToString();
            // Parsed as an integer, so a fractional value in the table throws FormatException.
            radio = int.Parse(table["radio"].ToString());
        }
    }

    // 声望教师
    public class PrestigeTeacher
    {
        public int prestige;                        /* 声望 */
        public List<int> levels;                    /* 教师等级列表 */
        public List<int> counts;                    /* 数量列表 */

        public PrestigeTeacher(Hashtable table)
        {
            // 转换
            prestige = int.Parse(table["prestige"].ToString());
            levels = new List<int>();

            // 种类列表
            ArrayList arr = table["levels"] as ArrayList;

            for (int i = 0; i < arr.Count; ++i)
            { // 每个种类添加
                levels.Add(int.Parse(arr[i].ToString()));
            }

            // 数量
            counts = new List<int>();
            arr = table["counts"] as ArrayList;

            for (int i = 0; i < arr.Count; ++i)
            { // 添加
                counts.Add(int.Parse(arr[i].ToString()));
            }
        }
    }

    // 提示信息
    public class PromptMsg
    {
        public string info;                         /* 描述信息 */
        public int important;                       /* 重要标识 */
        public int show;                            /* 是否显示 */

        public PromptMsg(Hashtable table)
        {
            info = table["info"].ToString();
            important = int.Parse(table["important"].ToString());
            show = int.Parse(table["show"].ToString());
        }
    }

    // 学校学费
    public class SchoolCharge
    {
        /* 配置数据 */
        public int school_level;                    /* 学校等级 */
        public int charge;                          /* 学校收费 */
        public int count;                           /* 学生数量 */

        /* 辅助使用 */
        public Dictionary<int, int> level_fees;     /* 等级学费 */

        /// <summary>
        /// Pairs the "level" and "fee" arrays by index into level_fees. Example: level [1, 2, 3]
        /// with fee [100, 200, 300] gives {1: 100, 2: 200, 3: 300}. A fee array shorter than level
        /// throws ArgumentOutOfRangeException at fee_arr[i]; extra fees are ignored.
        /// </summary>
        public SchoolCharge(Hashtable table)
        {
            // 转换
            level_fees = new Dictionary<int, int>();
            school_level = int.Parse(table["school_level"].ToString());
            charge = int.Parse(table["charge"].ToString());
            count = int.Parse(table["count"].ToString());

            // 列表转换
            ArrayList level_arr = table["level"] as ArrayList;
            ArrayList fee_arr = table["fee"] as ArrayList;

            for (int i = 0; i < level_arr.Count; ++i)
            { // 等级学费
                // Assigning through the indexer instead of Add makes a repeated level overwrite
                // its earlier fee rather than throw; with level [1, 1] and fee [100, 200], level 1
                // maps to 200.
                level_fees[int.Parse(level_arr[i].ToString())] = int.Parse(fee_arr[i].ToString());
            }
        }
    }

    // 社团影响
    public class SchoolCorpor : EffectObject
    {
        /* 配置数据 */
        public int id;                              /* 社团编号 */
        public string name;                         /* 社团名称 */
        public string desc;                         /* 社团说明 */
        public string create;                       /* 创建按钮 */
        public string dismiss;                      /* 解散按钮 */
        public int keep;                            /* 维护费用 */
        public string prompt;                       /* 确认提示 */

        /// <summary>
        /// All seven keys are required; CorporControl shows create and dismiss as button labels,
        /// uses prompt as a key into the prompt texts and compares keep with the school's Public
        /// effect.
        /// </summary>
        public SchoolCorpor(Hashtable table) : base(table)
        {
            id = int.Parse(table["id"].ToString());
            name = table["name"].ToString();
            desc = table["desc"].ToString();
            create = table["create"].ToString();
            dismiss = table["dismiss"].ToString();
            keep = int.Parse(table["keep"].ToString());
            prompt = table["prompt"].ToString();
        }
    }

    // 学校等级
    public class SchoolLevel
    {
        /* 配置数据 */
        public int level;                           /* 学校等级 */
        public string name;                         /* 学校名称 */
        public int prestige_limit;                  /* 学校声望 */
        public int wish_fee;                        /* 志愿费用 */
        public int fixed_sponsor;                   /* 赞助费用 */
        public int public_cost;                     /* 每月收支 */
        public int share_add;                       /* 评分增加 */

        public SchoolLevel(Hashtable table)
        {
            level = int.Parse(table["level"].ToString());
            name = table["name"].ToString();
            prestige_limit = int.Parse(table["prestige_limit"].ToString());
            wish_fee = int.Parse(table["wish_fee"].ToString());
            fixed_sponsor = int.Parse(table["fixed_sponsor"].ToString());
            public_cost = int.Parse(table["public_cost"].ToString());
            share_add = int.Parse(table["share_add"].ToString());
        }
    }

    // 校园政策
    public class SchoolPolicy : EffectObject
    {
        /* 配置数据 */
        public int kind;                            /* 政策种类 */
        public int id;                              /* 政策编号 */
        public string name;                         /* 政策名称 */
        public string use;                          /* 政策使用 */
        public string unuse;                        /* 政策未用 */
        public int show;                            /* 是否显示 */
        public int cost;                            /* 政策费用 */
        public int day;                             /* 政策天数 */
        public string trigger;                      /* 触发时间 */
        public string prompt;                       /* 取消提示 */

        /// <summary>
        /// trigger and prompt are optional and default to null, unlike PopupMsg, which defaults its
        /// optional strings to string.Empty; code reading these two fields must test for null.
        /// </summary>
        public SchoolPolicy(Hashtable table) : base(table)
        {
            // 转换
            kind = int.Parse(table["kind"].ToString());
            id = int.Parse(table["id"].ToString());
            name = table["name"].ToString();
            use = table["use"].ToString();
            unuse = table["unuse"].ToString();
            show = int.Parse(table["show"].ToString());
            cost = int.Parse(table["cost"].ToString());
            day = int.Parse(table["day"].ToString());

            // This is a presence test only; a key that is present but maps to null still throws on
            // ToString.
            if (table.ContainsKey("trigger"))
            { // 触发时间
                trigger = table["trigger"].ToString();
            }
            else
            {
                trigger = null;
            }

            if (table.ContainsKey("prompt"))
            { // 取消提示
                prompt = table["prompt"].ToString();
            }
            else
            {
                prompt = null;
            }
        }
    }

    // 学校质量
    public class SchoolQualt
    {
        /* 配置数据 */
        public int down_limit;                      /* 下限总分 */
        public int up_limit;                        /* 上限总分 */
        public int wish_ratio;                      /* 志愿比率 */

        /// <summary>
        /// Three integers are read as given; nothing checks that down_limit is below up_limit.
        /// </summary>
        public SchoolQualt(Hashtable table)
        {
            down_limit = int.Parse(table["down_limit"].ToString());
            up_limit = int.Parse(table["up_limit"].ToString());
            wish_ratio = int.Parse(table["wish_ratio"].ToString());
        }
    }

    // 学校赞助
    public class SchoolSponsor
    {
        /* 配置数据 */
        public int school_level;                    /* 学校等级 */
        public int level;                           /* 赞助等级 */
        public int money;                           /* 赞助费用 */
        public string prompt;                       /* 提示信息 */

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="table"></param>
        public SchoolSponsor(Hashtable table)
        {
            // All four keys are required; prompt is kept as raw text.
            school_level = int.Parse(table["school_level"].ToString());
            level = int.Parse(table["level"].ToString());
            money = int.Parse(table["money"].ToString());
            prompt = table["prompt"].ToString();
        }
    }

    // 录取
    public class StudentAdmit
    {
        /* 配置数据 */
        public int level;        /* 学生等级 */
        public string name;       /* 学生称号 */

        public int score_down;    /* 成绩区间下线 */
        public int score_up;      /* 成绩区间上线 */

        public StudentAdmit(Hashtable table)
        {
            // score_down and score_up are parsed separately and their order is not checked.
            level = int.Parse(table["level"].ToString());
            name = table["name"].ToString();
            score_down = int.Parse(table["score_down"].ToString());
            score_up = int.Parse(table["score_up"].ToString());
        }
    }
    

    // 竞赛
    public class StudentCtest
    {
        /* 配置数据 */
        public int skill;               /* 技能类型 */
        public int grade;               /* 学生年级 */
        public int subject;             /* 竞赛科目 */

        public int down_rate;           /* 降低概率 */
        public int up_rate;             /* 增加概率 */

        public int total_weight;        /* 总权重 */
        public int max_count;           /* 最大数量 */

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="table"></param>
        public StudentCtest(Hashtable table)
        {
            // Seven integer keys are required; total_weight is read from the table here, not
            // summed as WeightObject does.
            skill = int.Parse(table["skill"].ToString());
            grade = int.Parse(table["grade"].ToString());
            subject = int.Parse(table["subject"].ToString());
            down_rate = int.Parse(table["down_rate"].ToString());
            up_rate = int.Parse(table["up_rate"].ToString());
            total_weight = int.Parse(table["total_weight"].ToString());
            max_count = int.Parse(table["max_count"].ToString());
        }
    }

    // 学生
    public class StudentFirst
    {
        /* 配置属性 */
        public int rate;        /* 第一显示率 */
        
        public int score_down;  /* 成绩区间下线 */
        public int score_up;    /* 成绩区间上线 */

        public StudentFirst(Hashtable table)
        {
            // rate, score_down and score_up are stored as given, with no range checks.
            rate = int.Parse(table["rate"].ToString());
            score_down = int.Parse(table["score_down"].ToString());
            score_up = int.Parse(table["score_up"].ToString());
        }
    }

    // 学生等级
    public class StudentLevel
    {
        /* 配置属性 */
        public int level;           /* 学生等级 */
        public string name;         /* 学生称号 */

        public int score_down;      /* 成绩区间下线 */
        public int score_up;        /* 成绩区间上线 */

        public int charge_radio;    /* 学费缴纳比率 */
        public int skill_weight;    /* 技能权重 */
        public int skill_down;      /* 技能下线综合 */
        public int skill_up;        /* 技能上线综合 */

        public int down_next;       /* 向下比率 */
        public int up_next;         /* 向上比率 */
        public int study_rate;      /* 学习能力比率 */
        public float study_balance; /* 学习能力平衡 */

        public int down_limit;      /* 下限能力 */
        public int up_limit;        /* 上限能力 */

        public StudentLevel(Hashtable table)
        {
            // 转换
            level = int.Parse(table["level"].ToString());
            name = table["name"].ToString();
            score_down = int.Parse(table["score_down"].ToString());
            score_up = int.Parse(table["score_up"].ToString());
            charge_radio = int.Parse(table["charge_radio"].ToString());
            skill_weight = int.Parse(table["skill_weight"].ToString());
            skill_down = int.Parse(table["skill_down"].ToString());
            skill_up = int.Parse(table["skill_up"].ToString());
            down_next = int.Parse(table["down_next"].ToString());
            up_next = int.Parse(table["up_next"].ToString());
            study_rate = int.Parse(table["study_rate"].ToString());
            // float.Parse uses the current culture, so the decimal separator accepted for
            // study_balance depends on the machine's culture settings; it is the only field in
            // this file read as a float.
            study_balance = float.Parse(table["study_balance"].ToString());
            down_limit = int.Parse(table["down_limit"].ToString());
            up_limit = int.Parse(table["up_limit"].ToString());
        }
    }

    // 年级奖
    public class StudentMedal
    {
        /* 配置数据 */
        public int skill;                   /* 技能编号 */
        public int loop;                    /* 循环次数 */
        public int total_weight;            /* 总权重值 */

        public StudentMedal(Hashtable table)
        {
            // total_weight is taken directly from the row rather than computed from a weight list.
            skill = int.Parse(table["skill"].ToString());
            loop = int.Parse(table["loop"].ToString());
            total_weight = int.Parse(table["total_weight"].ToString());
        }
    }

    // 学生成绩
    public class StudentScore
    {
        /* 配置数据 */
        public int id;                              /* 分数段 */
        public int down;                            /* 下限分数 */
        public int up;                              /* 上线分数 */

        public StudentScore(Hashtable table)
        {
            // down and up bound a score band; nothing checks that the bands of different rows do
            // not overlap.
            id = int.Parse(table["id"].ToString());
            down = int.Parse(table["down"].ToString());
            up = int.Parse(table["up"].ToString());
        }
    }

    // 学生技能
    public class StudentSkinfo
    {
        /* 配置数据 */
        public int id;                              /* 技能编号 */
        public string name;                         /* 技能名称 */
        public int count_limit;                     /* 接取上限 */
        public int point_limit;                     /* 点数上限 */

        public StudentSkinfo(Hashtable table)
        {
            id = int.Parse(table["id"].ToString());
            name = table["name"].ToString();
            count_limit = int.Parse(table["count_limit"].ToString());
            point_limit = int.Parse(table["point_limit"].ToString());
        }
    }

    // 学生升学
    public class StudentUniv
    {
        /* 配置数据 */
        public int level;           /* 大学等级 */
        public int id;              /* 学生编号 */
        public string name;         /* 名称 */
        public int weight;          /* 权重 */
        public int quality_limit;   /* 质量下限 */

        public StudentUniv(Hashtable table)
        {
            // weight and quality_limit are plain integers; no totals are derived from weight here.
            level = int.Parse(table["level"].ToString());
            id = int.Parse(table["id"].ToString());
            name = table["name"].ToString();
            weight = int.Parse(table["weight"].ToString());
            quality_limit = int.Parse(table["quality_limit"].ToString());
        }
    }

    // 教师效果
    public class TeacherEffect : EffectObject
    {
        /* 配置数据 */
        public int level;                           /* 教师等级 */
        public int subject;                         /* 教师科目 */

        /// <summary>
        /// The EffectObject base constructor runs first; subject then becomes the key under which
        /// TeacherLevel.AddEffect stores this effect.
        /// </summary>
        public TeacherEffect(Hashtable table) : base(table)
        {
            level = int.Parse(table["level"].ToString());
            subject = int.Parse(table["subject"].ToString());
        }
    }

    // 教师初始
    public class TeacherInit
    {
        /* 配置数据 */
        public int level;                           /* 教师等级 */
        public int subject;                         /* 教师科目 */
        public int count;                           /* 教师数量 */

        public TeacherInit(Hashtable table)
        {
            level = int.Parse(table["level"].ToString());
            subject = int.Parse(table["subject"].ToString());
            count = int.Parse(table["count"].ToString());
        }
    }

    // 教师等级
    public class TeacherLevel
    {
        /* 配置数据 */
        public int level;                           /* 员工等级 */
        public string name;                         /* 名称 */
        public int effect;                          /* 影响力 */
        public int wage;                            /* 月薪 */
        public int cost;                            /* 成本 */
        public int fire_fee;                        /* 解雇费用 */
        public int next_level;                      /* 升级等级 */
        public int stu_count;                       /* 学生数量 */

        /* 辅助使用 */
        public Dictionary<int, TeacherEffect> TeacherEffects;

        public TeacherLevel(Hashtable table)
        {
            // 转换
            level = int.Parse(table["level"].ToString());
            name = table["name"].ToString();
            effect = int.Parse(table["effect"].ToString());
            wage = int.Parse(table["wage"].ToString());
            cost = int.Parse(table["cost"].ToString());
            fire_fee = int.Parse(table["fire_fee"].ToString());
            next_level = int.Parse(table["next_level"].ToString());
            stu_count = int.Parse(table["stu_count"].ToString());

            // Created empty in the constructor and filled only through AddEffect.
            TeacherEffects = new Dictionary<int, TeacherEffect>();
        }

        /// <summary>
        /// Keyed by subject, so a second effect for the same subject replaces the first; the
        /// effect's level is not compared with this level.
        /// </summary>
        public void AddEffect(TeacherEffect effect)
        {
            TeacherEffects[effect.subject] = effect;
        }

        /// <summary>
        /// Returns null for a subject that has no effect instead of letting the dictionary throw
        /// KeyNotFoundException; callers must test the result.
        /// </summary>
        public TeacherEffect GetEffect(int subject)
        {
            if (!TeacherEffects.ContainsKey(subject))
            {   // 不存在
                return null;
            }

            // 返回结果
            return TeacherEffects[subject];
        }
    }

    // 教学科目
    public class TeachSubject : EffectObject
    {
        /* 配置数据 */
        public int id;                              /* 科目编号 */
        public string name;                         /* 科目名称 */
        public int stu_ratio;                       /* 学生比率 */
        public int weight;                          /* 科目权重 */
        public int less_count;                      /* 低赞助班数 */

        public TeachSubject(Hashtable table) : base(table)
        {
            // The EffectObject base constructor has already read the same row before these five
            // keys are parsed.
            id = int.Parse(table["id"].ToString());
            name = table["name"].ToString();
            stu_ratio = int.Parse(table["stu_ratio"].ToString());
            weight = int.Parse(table["weight"].ToString());
            less_count = int.Parse(table["less_count"].ToString());
        }
    }

    // 固定触发
    public class TriggerFixed
    {
        /* 配置变量 */
        public string key;          /* 触发键值 */

        public int begin_month;     /* 开始月份 */
        public int begin_day;       /* 开始日期 */
        public int end_month;       /* 结束月份 */
        public int end_day;         /* 结束日期 */

        public TriggerFixed(Hashtable table)
        {
            // The month and day bounds are stored as given; nothing checks that they form a real
            // date or that the begin date comes before the end date.
            key = table["key"].ToString();
            begin_month = int.Parse(table["begin_month"].ToString());
            begin_day = int.Parse(table["begin_day"].ToString());
            end_month = int.Parse(table["end_month"].ToString());
            end_day = int.Parse(table["end_day"].ToString());
        }
    }

    // 触发节点
    public class TriggerPoint
    {
        /* 配置变量 */
        public string key;          /* 触发键名 */

        public int year;            /* 加载年份 */
        public int month;           /* 加载月份 */
        public int day;             /* 加载日期 */

        public TriggerPoint(Hashtable table)
        {
            // year, month and day are plain integers and are not validated as a date.
            key = table["key"].ToString();
            year = int.Parse(table["year"].ToString());
            month = int.Parse(table["month"].ToString());
            day = int.Parse(table["day"].ToString());
        }
    }

    // 权重对象
    public class WeightObject
    {
        /// <summary>
        /// Holds the "weight" values in array order.
        /// </summary>
        public List<int> weights;       /* 权重列表 */
        public int total_weight;        /* 总权重值 */

        /// <summary>
        /// Sums the "weight" array while copying it. Example: weight [10, 30, 60] gives weights
        /// [10, 30, 60] and total_weight 100. An empty array gives total_weight 0 and an empty
        /// list; a missing key makes arr null, and arr.Count throws.
        /// </summary>
        public WeightObject(Hashtable table)
        {
            total_weight = 0;
            weights = new List<int>();
            int weight;
            ArrayList arr = table["weight"] as ArrayList;

            for (int i = 0; i < arr.Count; ++i)
            {
                weight = int.Parse(arr[i].ToString());
                total_weight += weight;
                weights.Add(weight);
            }
        }
    }
}

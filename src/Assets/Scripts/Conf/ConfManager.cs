/*
 * Loads every configuration table from JSON text assets under Resources/Conf and keeps them as
 * public lists and lookups on one lazily created shared instance. Init must run before any table
 * is read. Each table goes through Load, which decodes the text, and most go through Rows, which
 * turns each array element into a row object and tags any failure with the table name and row
 * number. Lookups are keyed on a row's id, level or kind field, so a later row with the same key
 * replaces an earlier one, and Group builds the grouped and nested forms. Child tables such as
 * TeacherEffects and HardwareLevels are attached to parents loaded just before them, so the
 * loading order matters. The instance also hands out random integers and maps a prestige value to
 * a school level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace HeadMaster.Conf
{
    /// <summary>
    /// 配置管理：从 Resources/Conf/表名.json 读取各表（行对象数组，SchoolParams、PromptKeys 为键值对象）
    /// </summary>
    public class ConfManager
    {
        private static ConfManager _instance;
        public static ConfManager Instance
        {
            get
            {
                // The instance is created without locking and Init is not called here, so every
                // table stays null until the caller runs Init.
                if (_instance == null)
                {
                    _instance = new ConfManager();
                }
                return _instance;
            }
        }

        /// <summary>
        /// One generator serves the whole game and is seeded from the clock by the parameterless
        /// constructor, so the sequence differs between runs.
        /// </summary>
        private System.Random _random = new System.Random();

        public Dictionary<string, int> SchoolParams;                          /* 学校参数 */
        public Dictionary<string, PopupMsg> PopupMsgs;                        /* 弹窗（键名） */
        public Dictionary<string, string> PromptKeys;                         /* 提示文字（键名） */
        public List<PromptMsg> PromptMsgs;                                    /* 滚动提示 */
        public Dictionary<int, GuideMsg> GuideMsgs;                           /* 引导（步骤） */
        public Dictionary<int, StudentLevel> StudentLevels;                   /* 学生等级（等级） */
        public Dictionary<int, TeacherLevel> TeacherLevels;                   /* 教师等级（等级） */
        public Dictionary<int, TeachSubject> TeachSubjects;                   /* 科目（编号） */
        public Dictionary<int, HardwareKind> HardwareKinds;                   /* 硬件种类（种类） */
        public List<HardwareInit> HardwareInits;                              /* 硬件初始 */
        public Dictionary<int, SchoolLevel> SchoolLevels;                     /* 学校等级（等级） */
        public Dictionary<int, int> SchoolAreas;                              /* 扩建面积 -> 费用 */
        public Dictionary<int, List<SchoolCharge>> SchoolCharges;             /* 学费（学校等级） */
        public Dictionary<int, SchoolCorpor> SchoolCorpors;                   /* 社团（编号） */
        public Dictionary<int, Dictionary<int, SchoolPolicy>> SchoolPolicys;  /* 政策（种类 -> 编号） */
        /// <summary>
        /// These are the same rows as SchoolPolicys but keyed by id alone, so a policy id that
        /// appears under two kinds resolves here to the row read later.
        /// </summary>
        public Dictionary<int, SchoolPolicy> SchoolPolicy2s;                  /* 政策（编号） */
        public List<SchoolQualt> SchoolQualts;                                /* 学校质量 */
        public Dictionary<int, Dictionary<int, SchoolSponsor>> SchoolSponsors;/* 赞助（学校等级 -> 赞助等级） */
        public Dictionary<int, StudentUniv> StudentUnivs;                     /* 大学（编号） */
        /// <summary>
        /// Each university is also appended to the list for its admission level, in file order.
        /// </summary>
        public Dictionary<int, List<StudentUniv>> StudentUniv2s;              /* 大学（录取等级） */
        public List<StudentScore> StudentScores;                              /* 分数段 */
        public List<StudentAdmit> StudentAdmits;                              /* 录取 */
        public Dictionary<int, Dictionary<int, StudentCtest>> StudentCtests;  /* 竞赛（技能 -> 年级） */
        public Dictionary<int, StudentMedal> StudentMedals;                   /* 大奖（技能） */
        public List<StudentFirst> StudentFirsts;                              /* 状元 */
        public Dictionary<int, StudentSkinfo> StudentSkinfos;                 /* 技能（编号） */
        public Dictionary<int, List<EnrollRandom>> EnrollRandoms;             /* 招生（学校等级） */
        public List<Employ1Random> Employ1Randoms;                            /* 猎头招聘 */
        public List<Employ2Random> Employ2Randoms;                            /* 自荐招聘 */
        public Dictionary<int, List<EmotionScore>> EmotionScores;             /* 情绪成绩（年级） */
        public Dictionary<int, List<EmotionEcalc>> EmotionEcalcs;             /* 情绪事件计算（事件编号） */
        public Dictionary<int, EmotionEinfo> EmotionEinfos;                   /* 情绪事件信息（事件编号） */
        public List<TeacherInit> TeacherInits;                                /* 教师初始 */
        public List<TriggerFixed> TriggerFixeds;                              /* 固定时段触发 */
        public List<TriggerPoint> TriggerPoints;                              /* 时间点触发 */
        public List<PrestigePublic> PrestigePublics;                          /* 声望：宣传（高到低） */
        public List<PrestigeTeacher> PrestigeTeachers;                        /* 声望：师资（高到低） */
        public List<PrestigeRadio> PrestigeRadios;                            /* 声望占比 */
        public List<PrestigeMedal> PrestigeMedals;                            /* 声望：大奖（高到低） */
        public List<PrestigeHightest> PrestigeHightests;                      /* 声望：高考（高到低） */
        public List<PrestigeHardware> PrestigeHardwares;                      /* 声望：设施（高到低） */
        public List<PrestigeContest> PrestigeContests;                        /* 声望：竞赛（高到低） */

        /// <summary>
        /// 读取全部配置
        /// </summary>
        public void Init()
        {
            // Values are parsed from their string form, so an integral JSON number such as 3 or
            // the string "3" both work, while a fractional value such as 2.5 makes int.Parse throw
            // FormatException.
            SchoolParams = new Dictionary<string, int>();
            // The cast needs the file's top level to be a JSON object; an array there throws
            // InvalidCastException.
            foreach (DictionaryEntry entry in (Hashtable)Load("SchoolParams"))
            {
                SchoolParams[entry.Key.ToString()] = int.Parse(entry.Value.ToString());
            }

            PromptKeys = new Dictionary<string, string>();
            foreach (DictionaryEntry entry in (Hashtable)Load("PromptKeys"))
            {
                PromptKeys[entry.Key.ToString()] = entry.Value.ToString();
            }

            PopupMsgs = new Dictionary<string, PopupMsg>();
            // Rows are keyed by their key field, and a duplicate key keeps the row read last.
            foreach (PopupMsg conf in Rows("PopupMsgs", t => new PopupMsg(t))) { PopupMsgs[conf.key] = conf; }

            PromptMsgs = Rows("PromptMsgs", t => new PromptMsg(t));

            GuideMsgs = new Dictionary<int, GuideMsg>();
            foreach (GuideMsg conf in Rows("GuideMsgs", t => new GuideMsg(t))) { GuideMsgs[conf.step] = conf; }

            StudentLevels = new Dictionary<int, StudentLevel>();
            foreach (StudentLevel conf in Rows("StudentLevels", t => new StudentLevel(t))) { StudentLevels[conf.level] = conf; }

            TeacherLevels = new Dictionary<int, TeacherLevel>();
            foreach (TeacherLevel conf in Rows("TeacherLevels", t => new TeacherLevel(t))) { TeacherLevels[conf.level] = conf; }
            // Effects attach to the levels read on the line above. An effect row whose level has
            // no TeacherLevels entry throws KeyNotFoundException here, in the loop body. Because
            // Rows only wraps the constructor call, that error carries no table name or row
            // number.
            foreach (TeacherEffect conf in Rows("TeacherEffects", t => new TeacherEffect(t))) { TeacherLevels[conf.level].AddEffect(conf); }

            TeachSubjects = new Dictionary<int, TeachSubject>();
            foreach (TeachSubject conf in Rows("TeachSubjects", t => new TeachSubject(t))) { TeachSubjects[conf.id] = conf; }

            HardwareKinds = new Dictionary<int, HardwareKind>();
            foreach (HardwareKind conf in Rows("HardwareKinds", t => new HardwareKind(t))) { HardwareKinds[conf.kind] = conf; }
            // Hardware follows the same pattern: every level row needs its kind already loaded
            // from HardwareKinds, or the lookup throws outside the row-numbered message of Rows.
            foreach (HardwareLevel conf in Rows("HardwareLevels", t => new HardwareLevel(t))) { HardwareKinds[conf.kind].AddLevel(conf); }

            HardwareInits = Rows("HardwareInits", t => new HardwareInit(t));

            SchoolLevels = new Dictionary<int, SchoolLevel>();
            foreach (SchoolLevel conf in Rows("SchoolLevels", t => new SchoolLevel(t))) { SchoolLevels[conf.level] = conf; }

            SchoolAreas = new Dictionary<int, int>();
            // The identity factory keeps each row as a raw Hashtable. A missing area or cost
            // column then fails with NullReferenceException in this loop, outside the error
            // handling of Rows.
            foreach (Hashtable row in Rows("SchoolAreas", t => t))
            {
                SchoolAreas[int.Parse(row["area"].ToString())] = int.Parse(row["cost"].ToString());
            }

            SchoolCharges = new Dictionary<int, List<SchoolCharge>>();
            // Group creates the list for a school level on first use, so each list holds that
            // level's rows in file order.
            foreach (SchoolCharge conf in Rows("SchoolCharges", t => new SchoolCharge(t))) { Group(SchoolCharges, conf.school_level).Add(conf); }

            SchoolCorpors = new Dictionary<int, SchoolCorpor>();
            foreach (SchoolCorpor conf in Rows("SchoolCorpors", t => new SchoolCorpor(t))) { SchoolCorpors[conf.id] = conf; }

            SchoolPolicys = new Dictionary<int, Dictionary<int, SchoolPolicy>>();
            SchoolPolicy2s = new Dictionary<int, SchoolPolicy>();
            foreach (SchoolPolicy conf in Rows("SchoolPolicys", t => new SchoolPolicy(t)))
            {
                // Each policy is filed twice: under its kind for per-kind lookups, and by id alone
                // in SchoolPolicy2s.
                Group(SchoolPolicys, conf.kind)[conf.id] = conf;
                SchoolPolicy2s[conf.id] = conf;
            }

            SchoolQualts = Rows("SchoolQualts", t => new SchoolQualt(t));

            SchoolSponsors = new Dictionary<int, Dictionary<int, SchoolSponsor>>();
            // This builds a two-level lookup: SchoolSponsors[2][1] is the level-1 sponsor row for
            // school level 2, and a repeated pair of levels keeps the last row.
            foreach (SchoolSponsor conf in Rows("SchoolSponsors", t => new SchoolSponsor(t))) { Group(SchoolSponsors, conf.school_level)[conf.level] = conf; }

            StudentUnivs = new Dictionary<int, StudentUniv>();
            StudentUniv2s = new Dictionary<int, List<StudentUniv>>();
            foreach (StudentUniv conf in Rows("StudentUnivs", t => new StudentUniv(t)))
            {
                StudentUnivs[conf.id] = conf;
                Group(StudentUniv2s, conf.level).Add(conf);
            }

            StudentScores = Rows("StudentScores", t => new StudentScore(t));
            StudentAdmits = Rows("StudentAdmits", t => new StudentAdmit(t));

            StudentCtests = new Dictionary<int, Dictionary<int, StudentCtest>>();
            // A contest row is found as StudentCtests[skill][grade]; the inner dictionary for a
            // skill is created when its first row is read.
            foreach (StudentCtest conf in Rows("StudentCtests", t => new StudentCtest(t))) { Group(StudentCtests, conf.skill)[conf.grade] = conf; }

            StudentMedals = new Dictionary<int, StudentMedal>();
            foreach (StudentMedal conf in Rows("StudentMedals", t => new StudentMedal(t))) { StudentMedals[conf.skill] = conf; }

            StudentFirsts = Rows("StudentFirsts", t => new StudentFirst(t));

            StudentSkinfos = new Dictionary<int, StudentSkinfo>();
            foreach (StudentSkinfo conf in Rows("StudentSkinfos", t => new StudentSkinfo(t))) { StudentSkinfos[conf.id] = conf; }

            EnrollRandoms = new Dictionary<int, List<EnrollRandom>>();
            foreach (EnrollRandom conf in Rows("EnrollRandoms", t => new EnrollRandom(t))) { Group(EnrollRandoms, conf.school_level).Add(conf); }

            Employ1Randoms = Rows("Employ1Randoms", t => new Employ1Random(t));
            Employ2Randoms = Rows("Employ2Randoms", t => new Employ2Random(t));

            EmotionScores = new Dictionary<int, List<EmotionScore>>();
            foreach (EmotionScore conf in Rows("EmotionScores", t => new EmotionScore(t))) { Group(EmotionScores, conf.grade).Add(conf); }

            EmotionEcalcs = new Dictionary<int, List<EmotionEcalc>>();
            // Rows are grouped by event id, so one event can have several calculation rows, kept
            // in file order.
            foreach (EmotionEcalc conf in Rows("EmotionEcalcs", t => new EmotionEcalc(t))) { Group(EmotionEcalcs, conf.id).Add(conf); }

            EmotionEinfos = new Dictionary<int, EmotionEinfo>();
            foreach (EmotionEinfo conf in Rows("EmotionEinfos", t => new EmotionEinfo(t))) { EmotionEinfos[conf.id] = conf; }

            TeacherInits = Rows("TeacherInits", t => new TeacherInit(t));
            TriggerFixeds = Rows("TriggerFixeds", t => new TriggerFixed(t));
            TriggerPoints = Rows("TriggerPoints", t => new TriggerPoint(t));

            // Nothing here sorts these lists. The tables whose field comments say high to low must
            // already be stored in that order in their files.
            PrestigePublics = Rows("PrestigePublics", t => new PrestigePublic(t));
            PrestigeTeachers = Rows("PrestigeTeachers", t => new PrestigeTeacher(t));
            PrestigeRadios = Rows("PrestigeRadios", t => new PrestigeRadio(t));
            PrestigeMedals = Rows("PrestigeMedals", t => new PrestigeMedal(t));
            PrestigeHightests = Rows("PrestigeHightests", t => new PrestigeHightest(t));
            PrestigeHardwares = Rows("PrestigeHardwares", t => new PrestigeHardware(t));
            PrestigeContests = Rows("PrestigeContests", t => new PrestigeContest(t));
        }

        /// <summary>
        /// 随机整数 [min, max)，max 不大于 min 时返回 min
        /// </summary>
        public int Random(int min, int max)
        {
            // Random.Next treats its upper bound as exclusive, so Random(1, 4) gives 1, 2 or 3.
            // Random(5, 5) and Random(5, 3) both return 5 without using the generator, which also
            // keeps Next from throwing when max is below min.
            if (max <= min)
            {
                return min;
            }
            return _random.Next(min, max);
        }

        /// <summary>
        /// 声望所达到的学校等级（达到的最高声望下限；一个都没达到时为最低等级）
        /// </summary>
        public SchoolLevel GetSchoolLevel(int prestige)
        {
            // The search runs in two passes. The first pass picks the row with the lowest
            // prestige_limit as the fallback. The second moves up to the highest limit that is not
            // above the given prestige. With limits 0, 1000 and 5000, prestige 1200 ends at the
            // 1000 row and prestige -5 stays at the 0 row. An empty table returns null.
            SchoolLevel result = null;
            foreach (SchoolLevel conf in SchoolLevels.Values)
            {
                if (result == null || conf.prestige_limit < result.prestige_limit)
                {
                    result = conf;
                }
            }
            foreach (SchoolLevel conf in SchoolLevels.Values)
            {
                // Both comparisons are strict, so a row whose limit equals the current pick never
                // replaces it; among equal limits, the one found first stays.
                if (conf.prestige_limit <= prestige && conf.prestige_limit > result.prestige_limit)
                {
                    result = conf;
                }
            }
            return result;
        }

        // 读取一个表
        private static object Load(string name)
        {
            // The path has no file extension and is relative to a Resources folder; a missing
            // asset gives null and stops loading with the path in the message.
            TextAsset asset = Resources.Load<TextAsset>("Conf/" + name);
            if (asset == null)
            {
                throw new Exception("配置表不存在: Conf/" + name);
            }
            // A null decode result, such as from malformed text, is treated as a format error for
            // this table.
            object data = MiniJson.jsonDecode(asset.text);
            if (data == null)
            {
                throw new Exception("配置表格式错误: Conf/" + name);
            }
            return data;
        }

        // 读取行数组
        private static List<T> Rows<T>(string name, Func<Hashtable, T> make)
        {
            List<T> list = new List<T>();
            // The top level must be a JSON array. The Hashtable cast on each element sits inside
            // the try block, so an element that is not an object is reported as a row error.
            foreach (object row in (ArrayList)Load(name))
            {
                try
                {
                    list.Add(make((Hashtable)row));
                }
                catch (Exception e)
                {
                    // Only earlier rows have been added, so list.Count + 1 is the 1-based position
                    // of the failing element: a bad third element reports 第3行. The caught
                    // exception is kept as InnerException.
                    throw new Exception("配置表 Conf/" + name + " 第" + (list.Count + 1) + "行: " + e.Message, e);
                }
            }
            return list;
        }

        // 分组（列表或字典），没有时新建
        private static V Group<V>(Dictionary<int, V> dict, int key) where V : new()
        {
            // Group returns the existing bucket, or stores a fresh empty one first, so callers can
            // Add to a list or index a dictionary without checking. V needs a parameterless
            // constructor, which both List and Dictionary have.
            if (!dict.ContainsKey(key))
            {
                dict[key] = new V();
            }
            return dict[key];
        }
    }
}

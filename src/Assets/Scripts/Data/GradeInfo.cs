/*
 * Holds one grade's state: quality and emotion points, study points per student level, skill
 * points per skill id, per-event day countdowns, and student counts grouped by level in
 * StudentData objects. Exams draw one random score per student from that level's configured band,
 * which the emotion band chosen by GetEmotnConf widens or narrows. The scores are tallied into
 * ScoreData or HTestData, along with a top-ten rank list. GenerateUniv turns the AdmitDict tallies
 * that the year-only GenerateScore fills into university placements, and each placement spends
 * quality points. Init or Init(table) must run before the keyed point methods, because Reset seeds
 * the study and skill dictionaries; Pack writes the keys that Init(table) reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using HeadMaster.Base;
using HeadMaster.Conf;
using UnityEngine;

namespace HeadMaster.Data
{
    public class GradeInfo : CommonInfo
    {
        private float _qualt_point; // 素质专业发展度
        private float _emotn_point; // 情绪紧张度
        private int _grade_index; // 年级索引
        private ScoreData _score_data; // 考试数据
        private HTestData _htest_data; // 高考数据
        private CTestData _ctest_data; // 竞赛数据
        /// <summary>
        /// Keyed by level id; an entry appears on the first AppendStudent for that level or on
        /// load, and it is only dropped by Reset.
        /// </summary>
        private Dictionary<int, StudentData> _level_dict; // 生源数据
        /// <summary>
        /// Reset seeds one zero entry per configured StudentLevels level; reading or updating a
        /// level that was never seeded throws KeyNotFoundException.
        /// </summary>
        private Dictionary<int, float> _study_dict; // 学习度关卡数据
        private Dictionary<int, float> _skill_dict; // 技能度关卡数据
        /// <summary>
        /// Values are day countdowns that DayHandle lowers by one per day; a missing id reads as 0
        /// through GetEventKeep.
        /// </summary>
        private Dictionary<int, int> _event_dict; // 事件保存

        /// <summary>
        /// Leaves the grade index at 0 and every dictionary empty; call Init or Init(table) before
        /// the study or skill accessors.
        /// </summary>
        public GradeInfo(SchoolInfo school) : base(school)
        {
            _qualt_point = 0.0f;
            _emotn_point = 0.0f;
            _grade_index = 0;
            _score_data = new ScoreData ();
            _htest_data = new HTestData ();
            _ctest_data = new CTestData ();
            _study_dict = new Dictionary<int, float> ();
            _skill_dict = new Dictionary<int, float> ();
            _event_dict = new Dictionary<int, int> ();
            _level_dict = new Dictionary<int, StudentData> ();
        }

        public GradeInfo(SchoolInfo school, int index) : base(school)
        {
            _qualt_point = 0.0f;
            _emotn_point = 0.0f;
            _grade_index = index;
            _score_data = new ScoreData ();
            _htest_data = new HTestData ();
            _ctest_data = new CTestData ();
            _study_dict = new Dictionary<int, float> ();
            _skill_dict = new Dictionary<int, float> ();
            _event_dict = new Dictionary<int, int> ();
            _level_dict = new Dictionary<int, StudentData> ();
        }

        public int GradeIndex
        {
            get { 
                return _grade_index;
            }
        }

        /// <summary>
        /// Sums StudentData.Count over all levels; a grade with no levels yields 0.
        /// </summary>
        public int TotalCount
        {
            get { 
                int count = 0;
                foreach (StudentData data in _level_dict.Values) {
                    count += data.Count;
                }
                return count;
            }
        }

        public ScoreData ScoreData
        {
            get { 
                return _score_data;
            }
        }

        public HTestData HTestData
        {
            get { 
                return _htest_data;
            }
        }

        public CTestData CTestData
        {
            get { 
                return _ctest_data;
            }
        }

        /// <summary>
        /// Returns the live dictionary, so changes a caller makes to it change this grade directly.
        /// </summary>
        public Dictionary<int, StudentData> LevelDict
        {
            get { 
                return _level_dict;
            }
        }

        // 获取素质专业发展度
        public float GetQualtPoint()
        {
            return _qualt_point;
        }

        /// <summary>
        /// No clamping happens here; negative values are only reset to 0 when a save is loaded in
        /// Init(table).
        /// </summary>
        public void SetQualtPoint(float value)
        {
            _qualt_point = value;
        }

        // 更新素质专业发展度
        public void UpdQualtPoint(float value)
        {
            _qualt_point += value;
        }

        // 获取情绪紧张度
        public float GetEmotnPoint()
        {
            return _emotn_point;
        }

        // 设置情绪紧张度
        public void SetEmotnPoint(float value)
        {
            _emotn_point = value;
        }

        // 更新情绪紧张度
        public void UpdEmotnPoint(float value)
        {
            _emotn_point += value;
        }

        // 获取学习度
        public float GetStudyPoint(int level)
        {
            return _study_dict [level];
        }

        // 设置学习度
        public void SetStudyPoint(int level, float value)
        {
            _study_dict [level] = value;
        }

        // 更新学习度
        public void UpdStudyPoint(float value)
        {
            // For each configured level, adds (value × study_rate / 100 − study_balance) × that
            // level's student count. For example, value 10, rate 80, balance 2 and 30 students
            // gives (8 − 2) × 30 = 180. A level with no students gets 0 added, but its key must
            // still exist.
            foreach (StudentLevel conf in ConfManager.Instance.StudentLevels.Values) {
                _study_dict [conf.level] += (value * conf.study_rate / 100f - conf.study_balance) * GetLevelCount (conf.level);
            }
        }

        // 获取技能度
        public float GetSkillPoint(int id)
        {
            return _skill_dict [id];
        }

        // 设置技能度
        public void SetSkillPoint(int id, float value)
        {
            _skill_dict [id] = value;
        }

        // 更新技能度
        public void UpdSkillPoint(int id, float value)
        {
            _skill_dict [id] += value;
        }

        /// <summary>
        /// Returns 0 both for an unknown id and for an expired countdown.
        /// </summary>
        public int GetEventKeep(int id)
        {
            if (_event_dict.ContainsKey (id)) {
                return _event_dict [id];
            }
            return 0;
        }

        public void SetEventKeep(int id, int value)
        {
            _event_dict [id] = value;
        }

        public void ResetEventKeep()
        {
            _event_dict.Clear ();
        }

        /// <summary>
        /// Returns 0 for a level that has no StudentData entry, instead of throwing.
        /// </summary>
        public int GetLevelCount(int level)
        {
            if (!_level_dict.ContainsKey (level)) {
                return 0;
            }
            return _level_dict [level].Count;
        }

        /// <summary>
        /// Adds up the count for this skill across every level.
        /// </summary>
        public int GetSkillCount(StudentSkill skill)
        {
            int count = 0;
            foreach (StudentData data in _level_dict.Values) {
                count += data.GetStudent (skill);
            }
            return count;
        }

        public int GetLevelSkill(int level, StudentSkill skill)
        {
            if (!_level_dict.ContainsKey (level)) {
                return 0;
            }
            return _level_dict [level].GetStudent (skill);
        }

        /// <summary>
        /// Performs the same lookup as GetLevelSkill, so it returns the same value for the same
        /// arguments.
        /// </summary>
        public int GetChoseCount(int level, StudentSkill skill)
        {
            if (!_level_dict.ContainsKey (level)) {
                return 0;
            }
            return _level_dict [level].GetStudent (skill);
        }

        /// <summary>
        /// A count of zero or less is rejected before the level entry is created, so no empty entry
        /// is added. The first valid append for a level creates its StudentData.
        /// </summary>
        public bool AppendStudent(int level, StudentSkill skill, int count = 1)
        {
            if (count <= 0) {
                return false;
            }
            if (!_level_dict.ContainsKey (level)) {
                _level_dict [level] = new StudentData (level);    
            }
            return _level_dict [level].AppendStudent (skill, count);
        }

        /// <summary>
        /// An emptied level keeps its StudentData entry, because nothing here removes it.
        /// </summary>
        public bool RemoveStudent(int level, StudentSkill skill, int count = 1)
        {
            if (count <= 0) {
                return false;
            }
            if (!_level_dict.ContainsKey (level)) {
                return false;
            }
            return _level_dict [level].RemoveStudent (skill, count);
        }

        public bool ChangeStudent(int level, StudentSkill src_skill, StudentSkill tar_skill, int count = 1)
        {
            // Moving students to the same skill they already have is rejected as a no-op.
            if (count <= 0 || src_skill == tar_skill) {
                return false;
            }
            if (!_level_dict.ContainsKey (level)) {
                return false;
            }
            return _level_dict [level].ChangeStudent (src_skill, tar_skill, count);
        }

        public void HighTestBegin()
        {
            _htest_data.State = HTestState.In;
        }

        public void HighTestEnd()
        {
            _htest_data.State = HTestState.Over;
        }

        /// <summary>
        /// Returns true if at least one admitted student was placed in a university.
        /// </summary>
        public bool GenerateUniv()
        {
            // Zeroes the counter for every configured university first, so results from an earlier
            // run do not accumulate.
            foreach (StudentUniv data in ConfManager.Instance.StudentUnivs.Values) {
                _htest_data.UnivDict [data.id] = 0;
            }
            bool flag = false;
            int count = 0;
            int rate;
            List<StudentUniv> tmps = new List<StudentUniv>();
            // AdmitDict keys are admit levels; only levels that have a StudentUniv2s entry produce
            // placements.
            foreach (int id in _htest_data.AdmitDict.Keys) {
                if (ConfManager.Instance.StudentUniv2s.ContainsKey (id)) {
                    // Draws once per admitted student at this level.
                    for (int i = 0; i < _htest_data.AdmitDict [id]; i++) {
                        count = 0;
                        tmps.Clear ();
                        foreach (StudentUniv data in ConfManager.Instance.StudentUniv2s[id]) {
                            if (data.quality_limit <= _qualt_point) {
                                tmps.Add (data);
                                count += data.weight;
                            }
                        }
                        // When no university qualifies, the count stays 0 and this student gets no
                        // placement.
                        if (count > 0) {
                            // Performs a weighted pick by walking the candidates and subtracting
                            // weights until rate falls below one of them. For example, with
                            // weights 5 and 3 (total 8), a rate of 6 passes the first (6 ≥ 5) and
                            // becomes 1, which is below 3, so the second university is chosen.
                            rate = ConfManager.Instance.Random (0, count);
                            foreach (StudentUniv data in tmps) {
                                if (rate < data.weight) {
                                    _htest_data.UnivDict [data.id] += 1;
                                    _qualt_point -= data.quality_limit;
                                    flag = true;
                                    break;
                                }
                                rate -= data.weight;
                            }
                        }
                    }
                }
            }
            return flag;
        }

        // 生成高考结果
        public void GenerateScore(int year)
        {
            // The year-only overload scores the high test: it resets the score and admit tallies,
            // fills the rank list, rolls for First, and then recomputes prestige.
            _htest_data.Set (year);
            int score;
            StudentLevel csconf;
            int down = 0;
            int up = 0;
            // Uses the emotion table under key 3. When no band matches, up and down stay 0, and
            // scores stay in each level's base range.
            EmotionScore econf = GetEmotnConf (3);
            if (econf != null) {
                up = econf.up_change;
                down = econf.down_change;
            }
            // Every configured bucket and admit level is zeroed before tallying, so buckets that
            // receive no scores still appear with 0.
            foreach (StudentScore data in ConfManager.Instance.StudentScores) {
                _htest_data.ScoreDict [data.id] = 0;
            }
            foreach (StudentAdmit data in ConfManager.Instance.StudentAdmits) {
                _htest_data.AdmitDict [data.level] = 0;
            }
            int rate = 0;
            foreach (StudentData data in _level_dict.Values) {
                csconf = ConfManager.Instance.StudentLevels [data.Level];
                for (int i = 0; i < data.Count; i++) {
                    // Shifts the band's ends by a percentage of its width using integer division.
                    // For example, score_down 400, score_up 600, down −10 and up 5 give a width of
                    // 200, a lower bound of 380 and an upper argument of 600 + 10 + 1.
                    rate = csconf.score_up - csconf.score_down;
                    score = ConfManager.Instance.Random (csconf.score_down + rate * down / 100, csconf.score_up + rate * up / 100 + 1);
                    foreach (StudentScore item in ConfManager.Instance.StudentScores) {
                        // Only the first bucket containing the score is counted; a score outside
                        // every bucket is not tallied.
                        if (score >= item.down && score <= item.up) {
                            _htest_data.ScoreDict [item.id]++;
                            break;
                        }
                    }
                    foreach (StudentAdmit item in ConfManager.Instance.StudentAdmits) {
                        if (score >= item.score_down && score <= item.score_up) {
                            // Admit tallies use the first admit band that contains the score.
                            _htest_data.AdmitDict [item.level]++;
                            break;
                        }
                    }
                    GenerateRank (_htest_data.ScoreRank, score);
                }
            }
            // Only the top score is checked. The first StudentFirsts band that contains it rolls
            // once against its rate percentage, and a successful roll sets First to true.
            if (_htest_data.ScoreRank.Count > 0) {
                int first = _htest_data.ScoreRank [0];
                foreach (StudentFirst item in ConfManager.Instance.StudentFirsts) {
                    if (first >= item.score_down && first <= item.score_up) {
                        if (ConfManager.Instance.Random (0, 100) < item.rate) {
                            _htest_data.First = true;
                        }
                        break;
                    }
                }
            }
            // Prestige is recomputed only after all high-test results are in.
            _school_info.CalcPrestige ();
        }

        // 生成考试分数
        public void GenerateScore(int year, int term, ScoreType type, int grade)
        {
            int score;
            StudentLevel csconf;
            int down = 0;
            int up = 0;
            _score_data.Set (year, term, type);

            // 计算附加分数
            EmotionScore econf = GetEmotnConf (grade);
            if (econf != null) {
                up = econf.up_change;
                down = econf.down_change;
            }
            foreach (StudentScore data in ConfManager.Instance.StudentScores) {
                _score_data.ScoreDict [data.id] = 0;
            }
            int rate = 0;
            foreach (StudentData data in _level_dict.Values) {
                csconf = ConfManager.Instance.StudentLevels [data.Level];
                for (int i = 0; i < data.Count; i++) {
                    rate = csconf.score_up - csconf.score_down;
                    score = ConfManager.Instance.Random (csconf.score_down + rate * down / 100, csconf.score_up + rate * up / 100 + 1);
                    foreach (StudentScore item in ConfManager.Instance.StudentScores) {
                        if (score >= item.down && score <= item.up) {
                            _score_data.ScoreDict [item.id]++;
                            break;
                        }
                    }
                    GenerateRank (_score_data.ScoreRank, score);
                }
            }
        }

        // 排名
        private void GenerateRank(List<int> list, int score)
        {
            int index = 0;
            // While the list has room, the score is appended so the shift has a free slot, and the
            // comparison starts at the previous last entry. When the list is full, a score not
            // above the lowest entry is dropped.
            if (list.Count < 10) {
                list.Add (score);
                index = list.Count - 2;
            } else {
                index = list.Count - 1;
                if (list [index] >= score) {
                    return;
                }
            }
            int temp = score;
            int tmp = 0;
            // Shifts everything after the insert point down by one using temp. With a full list,
            // the old lowest score is pushed off the end.
            for (; index >= 0; index--) {
                if (list [index] >= score) {
                    index++;
                    for (; index < list.Count; index++) {
                        tmp = list [index];
                        list [index] = temp;
                        temp = tmp;
                    }
                    return;
                }
            }
            // No entry is ≥ score, so the score goes to the front; this also covers the first
            // score added to an empty list.
            index = 0;
            for (; index < list.Count; index++) {
                tmp = list [index];
                list [index] = temp;
                temp = tmp;
            }
        }

        // 返回情绪满意度表
        private EmotionScore GetEmotnConf(int grade)
        {
            // The float emotion is truncated by the cast before matching. The first band with
            // down_limit ≤ emotion ≤ up_limit wins, and null is returned if no band matches.
            int emotion = (int)_emotn_point;
            foreach (EmotionScore item in ConfManager.Instance.EmotionScores[grade]) {
                if (item.down_limit <= emotion && item.up_limit >= emotion) {
                    return item;
                }
            }
            return null;
        }

        protected override void DayHandle()
        {
            // Collects keys first, because changing dictionary values while enumerating its keys
            // would break the enumeration. Countdowns stop at 0 but stay stored.
            List<int> updlist = new List<int> ();
            foreach (int key in _event_dict.Keys) {
                if (_event_dict [key] > 0) {
                    updlist.Add (key);
                }
            }
            foreach (int key in updlist) {
                _event_dict [key]--;
            }
        }

        /// <summary>
        /// Keeps the grade index and the three exam data objects, which the Init methods reset
        /// separately, and re-seeds zero study and skill entries from configuration.
        /// </summary>
        private void Reset()
        {
            _qualt_point = 0f;
            _emotn_point = 0f;
            _study_dict.Clear ();
            _skill_dict.Clear ();
            _event_dict.Clear ();
            _level_dict.Clear ();
            foreach (StudentLevel conf in ConfManager.Instance.StudentLevels.Values) {
                _study_dict [conf.level] = 0;
            }
            foreach (StudentSkinfo conf in ConfManager.Instance.StudentSkinfos.Values) {
                _skill_dict [conf.id] = 0;
            }
        }

        public override void Init()
        {
            Reset ();
            _score_data.Init ();
            _htest_data.Init ();
            _ctest_data.Init ();
        }

        public override void Init(Hashtable table)
        {
            Reset ();
            if (table == null) {
                return;
            }
            // Keys missing from the table keep their Reset or constructor values; a missing index
            // keeps the constructor's grade index.
            _grade_index = !table.ContainsKey ("index") ? _grade_index : Int32.Parse (table ["index"].ToString ());
            _qualt_point = !table.ContainsKey ("qualt") ? _qualt_point : Single.Parse (table ["qualt"].ToString ());
            _emotn_point = !table.ContainsKey ("emotn") ? _emotn_point : Single.Parse (table ["emotn"].ToString ());
            _score_data.Init (table ["score"] as Hashtable);
            _htest_data.Init (table ["htest"] as Hashtable);
            _ctest_data.Init (table ["ctest"] as Hashtable);
            if (table.ContainsKey ("leveldict")) {
                StudentData data;
                // Each saved StudentData is stored under its own Level, so a later entry for the
                // same level replaces an earlier one.
                foreach (object item in table["leveldict"] as ArrayList) {
                    data = new StudentData ();
                    data.Init (item as Hashtable);
                    _level_dict [data.Level] = data;
                }
            }
            if (table.ContainsKey ("study")) {
                // Decodes into the dictionaries that Reset already seeded, so configured keys
                // absent from the save remain at 0.
                HashCodeTool.Decode (table ["study"] as Hashtable, _study_dict);
            }
            if (table.ContainsKey ("skill")) {
                HashCodeTool.Decode (table ["skill"] as Hashtable, _skill_dict);
            }
            if (table.ContainsKey ("event")) {
                HashCodeTool.Decode (table ["event"] as Hashtable, _event_dict);
            }
            // Negative quality points from a save are raised to 0.
            if (_qualt_point < 0) {
                _qualt_point = 0;
            }
        }

        /// <summary>
        /// Mirrors Init(table): the level dictionary is written as a list, and on load each entry's
        /// level key is rebuilt from its packed data.
        /// </summary>
        public override Hashtable Pack()
        {
            ArrayList leveldict = new ArrayList ();
            Hashtable info = new Hashtable ();
            info ["index"] = _grade_index;
            info ["qualt"] = _qualt_point;
            info ["emotn"] = _emotn_point;
            info ["score"] = _score_data.Pack ();
            info ["htest"] = _htest_data.Pack ();
            info ["ctest"] = _ctest_data.Pack ();
            foreach (StudentData data in _level_dict.Values) {
                leveldict.Add (data.Pack ());
            }
            info ["leveldict"] = leveldict;
            info ["study"] = HashCodeTool.Encode (_study_dict);
            info ["skill"] = HashCodeTool.Encode (_skill_dict);
            info ["event"] = HashCodeTool.Encode (_event_dict);
            return info;
        }
    }
}

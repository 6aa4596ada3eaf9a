/*
 * Models one school's saved state: money, area, prestige and level, monthly living fees and eight
 * part objects. StudentInfo holds the grades and their exam, contest and medal results,
 * StudentData counts students by skill, and MedalData counts awards. SchoolInfo builds every part
 * with itself as owner and listens to the time manager: each day while teaching it advances growth
 * and adds living fees, and each month it rolls the fee total over. Prestige is the clamped sum of
 * the parts' prestige scores and sets the level through the config table. Each class saves to and
 * loads from a Hashtable using matching keys in Pack and Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;


namespace HeadMaster.Data
{
    /// <summary>
    /// Root of the school state. Construction subscribes to the time manager, so from then on day
    /// and month ticks change this object. Either Init overload must be called before the parts
    /// hold usable state.
    /// </summary>
    public class SchoolInfo : BasicInfo
    {
        private int _area;
        private long _money;
        private int _level;
        /// <summary>
        /// Stored, saved and exposed as Break. No code here reads it.
        /// </summary>
        private bool _break;
        /// <summary>
        /// True between TeachStart and TeachStop. Only while it is set does a day tick run growth
        /// and add living fees.
        /// </summary>
        private bool _teach;
        private bool _guide;

        private int _prestige;
        private string _name;

        /// <summary>
        /// Fee total of the previous month, copied from _curr_live_fee by the month tick.
        /// </summary>
        private int _last_live_fee;
        /// <summary>
        /// Fee total that builds up day by day during the current month.
        /// </summary>
        private int _curr_live_fee;

        private EnrollInfo _enroll_info;
        private TeacherInfo _teacher_info;
        private StudentInfo _student_info;
        private HardwareInfo _hardware_info;
        private ActivityInfo _activity_info;
        private CourseInfo _course_info;
        private PolicyInfo _policy_info;
        private CorporInfo _corpor_info;

        private Base.ITimeManager _time_manager;

        /// <summary>
        /// Area and level events pass ints. Money uses the long-valued ChangeLEvent because _money
        /// is a long.
        /// </summary>
        public event ChangeEvent OnAreaChange;
        public event ChangeLEvent OnMoneyChange;
        public event ChangeEvent OnLevelChange;
        public event ChangeEvent OnPrestigeChange;

        /// <summary>
        /// The time manager is stored before the parts are built. Each part receives this
        /// unfinished school, so a part constructor can reach only fields that have already been
        /// assigned.
        /// </summary>
        public SchoolInfo(Base.ITimeManager manager)
        {
            _area = 0;
            _money = 0;
            _level = 1;
            _name = string.Empty;
            _prestige = 0;
            _break = false;
            _teach = false;
            _guide = false;
            _last_live_fee = 0;
            _curr_live_fee = 0;

            _time_manager = manager;
            _enroll_info = new EnrollInfo(this);
            _teacher_info = new TeacherInfo(this);
            _student_info = new StudentInfo(this);
            _hardware_info = new HardwareInfo(this);
            _activity_info = new ActivityInfo(this);
            _course_info = new CourseInfo(this);
            _policy_info = new PolicyInfo(this);
            _corpor_info = new CorporInfo(this);
            // These handlers stay attached for the life of this object and keep running after Init
            // or Reset.
            manager.OnDayChange += OnDayChange;
            manager.OnMonthChange += OnMonthChange;
        }

        public int Area { get { return _area; } }
        public long Money { get { return _money; } }
        public int Level { get { return _level; } }
        public bool Break { get { return _break; } set { _break = value; } }
        public bool Teach { get { return _teach; } }
        public bool Guide { get { return _guide; } set { _guide = value; } }

        public int Prestige { get { return _prestige; } }
        public string Name { get { return _name; } }

        public int LastLiveFee { get { return _last_live_fee; } }
        public int CurrLiveFee { get { return _curr_live_fee; } }

        public EnrollInfo EnrollInfo { get { return _enroll_info; } }
        public TeacherInfo TeacherInfo { get { return _teacher_info; } }
        public StudentInfo StudentInfo { get { return _student_info; } }
        public HardwareInfo HardwareInfo { get { return _hardware_info; } }
        public ActivityInfo ActivityInfo { get { return _activity_info; } }
        public CourseInfo CourseInfo { get { return _course_info; } }
        public PolicyInfo PolicyInfo { get { return _policy_info; } }
        public CorporInfo CorporInfo { get { return _corpor_info; } }
        public Base.ITimeManager TimeManager { get { return _time_manager; } }

        /// <summary>
        /// Adds the same effect id from five parts. Student, enroll and activity data add nothing.
        /// A part with no entry for the id is assumed to return 0.
        /// </summary>
        public float GetEffect(int id)
        {
            return _teacher_info.GetEffect(id) + _policy_info.GetEffect(id) + 
                _hardware_info.GetEffect(id) + _course_info.GetEffect(id) + _corpor_info.GetEffect(id);
        }

        /// <summary>
        /// Returns one prestige term by kind: 1 teachers, 2 entrance results, 3 hardware, 4
        /// contests, 5 medals, 6 activities. Any other kind returns 0. CalcPrestige adds up these
        /// same six terms.
        /// </summary>
        public int GetPrestige(int kind)
        { 
            switch (kind) {
            case 1:
                return _teacher_info.CalcPrestige();
            case 2:
                return _student_info.CalcHtestPrestige();
            case 3:
                return _hardware_info.CalcPrestige();
            case 4:
                return _student_info.CalcCtestPrestige();
            case 5:
                return _student_info.CalcMedalPrestige();
            case 6:
                return _activity_info.CalcPrestige();
            }

            return 0;
        }

        /// <summary>
        /// On a new year the grades move up one slot before emotion is cleared, so the grade that
        /// has just moved in also starts at zero.
        /// </summary>
        public void TeachStart(bool new_year)
        {
            if (new_year) {
                _student_info.EnterNewYear();
            }
            _student_info.ResetEmotion();
            _teach = true;
        }

        /// <summary>
        /// Clears the day figures and emotion and stops day ticks from running growth. Fee totals
        /// stay as they are.
        /// </summary>
        public void TeachStop()
        {
            _student_info.ResetDayInfo();
            _student_info.ResetEmotion();
            _teach = false;
        }

        /// <summary>
        /// The six terms can be negative in total, so the sum is clamped at 0 before the level
        /// lookup. The level event fires before the prestige event, and each fires only when its
        /// value actually changes.
        /// </summary>
        public void CalcPrestige()
        {
            int prestige = _teacher_info.CalcPrestige() + _hardware_info.CalcPrestige() + _student_info.CalcHtestPrestige() + 
                _student_info.CalcCtestPrestige() + _student_info.CalcMedalPrestige() + _activity_info.CalcPrestige();
            if (prestige < 0) { prestige = 0; }
            int level = Conf.ConfManager.Instance.GetSchoolLevel(prestige).level;
            if (level != _level) {
                _level = level;
                DoChangeEvent(OnLevelChange, level);
            }
            if (prestige != _prestige) {
                _prestige = prestige;
                DoChangeEvent(OnPrestigeChange, prestige);
            }
        }

        /// <summary>
        /// Fails and leaves the area unchanged when more is asked than is held. For example, with
        /// area 10, asking for 12 returns false and asking for 4 leaves 6.
        /// </summary>
        public bool DecreaseArea(int area)
        {
            if (area > _area) {
                return false;
            }
            _area -= area;
            DoChangeEvent(OnAreaChange, _area);
            return true;
        }

        /// <summary>
        /// Unlike IncreaseMoney, a zero amount here returns false and raises no event.
        /// </summary>
        public bool IncreaseArea(int area)
        {
            if (area <= 0) {
                return false;
            }
            _area += area;
            DoChangeEvent(OnAreaChange, _area);
            return true;
        }

        /// <summary>
        /// The int amount is compared with the long balance. On success the event carries the new
        /// balance.
        /// </summary>
        public bool DecreaseMoney(int money)
        {
            if (money > _money) {
                return false;
            }
            _money -= money;
            DoChangeEvent(OnMoneyChange, Money);
            return true;
        }

        /// <summary>
        /// Zero counts as success but raises no event. A negative amount is rejected, so this
        /// method never lowers the balance.
        /// </summary>
        public bool IncreaseMoney(int money)
        {
            if (money == 0) {
                return true;
            }
            if (money < 0) {
                return false;
            }
            
            _money += money;
            DoChangeEvent(OnMoneyChange, Money);
            return true;
        }

        /// <summary>
        /// A null delegate means no one is listening, and the update then happens silently.
        /// </summary>
        private void DoChangeEvent(ChangeEvent change_event, int value)
        {
            if (null != change_event) {
                change_event(value);
            }
        }

        private void DoChangeEvent(ChangeLEvent change_event, long value)
        {
            if (null != change_event) {
                change_event(value);
            }
        }

        /// <summary>
        /// Fires on every day tick but acts only while teaching. Growth runs in the order teachers,
        /// study, skill, quality, emotion.
        /// </summary>
        private void OnDayChange()
        {
            if (_teach) {
                _teacher_info.CalcTeachGrow();
                _student_info.CalcStudyGrow();
                _student_info.CalcSkillGrow();
                _student_info.CalcQualtGrow();
                _student_info.CalcEmotnGrow();
                // Charges LiveFee per head for all teachers and for students in grades that are
                // not Over. For example, LiveFee 2 with 10 teachers and 90 active students adds
                // 200 for the day.
                _curr_live_fee += Conf.ConfManager.Instance.SchoolParams["LiveFee"] * (_teacher_info.TotalCount + _student_info.ActiveCount);
            }
        }

        /// <summary>
        /// Runs whether or not teaching is on. If no day was taught in the month, last month's fee
        /// becomes 0.
        /// </summary>
        private void OnMonthChange()
        {
            _last_live_fee = _curr_live_fee;
            _curr_live_fee = 0;
        }

        /// <summary>
        /// Resets only the school's own fields. The part objects and the time manager are left as
        /// they are.
        /// </summary>
        private void Reset()
        {
            _area = 0;
            _money = 0;
            _level = 1;
            _name = string.Empty;
            _prestige = 0;
            _break = false;
            _teach = false;
            _guide = false;
            _last_live_fee = 0;
            _curr_live_fee = 0;
        }

        /// <summary>
        /// Re-initialises every part and then recomputes prestige and level from them. The school's
        /// own scalar fields are not reset here.
        /// </summary>
        public override void Init()
        {
            _activity_info.Init();
            _course_info.Init();
            _enroll_info.Init();
            _hardware_info.Init();
            _student_info.Init();
            _teacher_info.Init();
            _policy_info.Init();
            _corpor_info.Init();
            CalcPrestige();
        }

        /// <summary>
        /// Starts a fresh school: scalars go to defaults, the name is set, then every part is
        /// initialised and prestige is recomputed.
        /// </summary>
        public virtual void Init(string name)
        {
            Reset();
            _name = name;
            Init();
        }

        /// <summary>
        /// Loads a saved school. Missing scalar keys keep the defaults from Reset. Present values
        /// go through ToString and Parse, so a malformed value throws a FormatException.
        /// </summary>
        public override void Init(Hashtable table)
        {
            Reset();
            // A null table leaves only the scalar defaults and does not touch the parts.
            if (null == table) { return; }
            _name = !table.ContainsKey("name") ? _name : table["name"].ToString();
            _area = !table.ContainsKey("area") ? _area : int.Parse(table["area"].ToString());
            _money = !table.ContainsKey("money") ? _money : long.Parse(table["money"].ToString());
            _level = !table.ContainsKey("level") ? _level : int.Parse(table["level"].ToString());
            _break = !table.ContainsKey("break") ? _break : bool.Parse(table["break"].ToString());
            _teach = !table.ContainsKey("teach") ? _teach : bool.Parse(table["teach"].ToString());
            _guide = !table.ContainsKey("guide") ? _guide : bool.Parse(table["guide"].ToString());
            _prestige = !table.ContainsKey("prestige") ? _prestige : int.Parse(table["prestige"].ToString());
            _last_live_fee = !table.ContainsKey("last_live_fee") ? _last_live_fee : int.Parse(table["last_live_fee"].ToString());
            _curr_live_fee = !table.ContainsKey("curr_live_fee") ? _curr_live_fee : int.Parse(table["curr_live_fee"].ToString());
            // A missing part key gives null from the Hashtable indexer, and `as` also gives null
            // for a wrong type. Each part's Init then receives null. Prestige and level are taken
            // from the table, not recomputed.
            _activity_info.Init(table["activity"] as Hashtable);
            _course_info.Init(table["course"] as Hashtable);
            _enroll_info.Init(table["enroll"] as Hashtable);
            _hardware_info.Init(table["hardware"] as Hashtable);
            _student_info.Init(table["student"] as Hashtable);
            _teacher_info.Init(table["teacher"] as Hashtable);
            _policy_info.Init(table["policy"] as Hashtable);
            _corpor_info.Init(table["corpor"] as Hashtable);
        }

        /// <summary>
        /// Writes the same keys Init(Hashtable) reads. Scalars are stored with their native types,
        /// and each part contributes its own nested table.
        /// </summary>
        public override Hashtable Pack()
        {
            return new Hashtable {
                {"area", _area},
                {"name", _name},
                {"money", _money},
                {"level", _level},
                {"break", _break},
                {"teach", _teach},
                {"guide", _guide},
                {"prestige", _prestige},
                {"last_live_fee", _last_live_fee},
                {"curr_live_fee", _curr_live_fee},
                {"activity", _activity_info.Pack()},
                {"course", _course_info.Pack()},
                {"enroll", _enroll_info.Pack()},
                {"hardware", _hardware_info.Pack()},
                {"student", _student_info.Pack()},
                {"teacher", _teacher_info.Pack()},
                {"policy", _policy_info.Pack()},
                {"corpor", _corpor_info.Pack()},
            };
        }
    }

    /// <summary>
    /// Counts students by skill for one level. _count is kept separately from the dictionary and is
    /// changed by Append, Remove and the Count setter.
    /// </summary>
    public class StudentData : BasicInfo
    {
        private int _level;              // 大学层次
        private int _count;              // 学生数量
        private Dictionary<StudentSkill, int> _skill_dict;          // 技能学生

        public StudentData()
        {
            _count = 0;
            _level = 0;
            _skill_dict = new Dictionary<StudentSkill, int>();
        }

        public StudentData(int level)
        {
            _count = 0;
            _level = level;
            _skill_dict = new Dictionary<StudentSkill, int>();
        }

        public int Level { get { return _level; } }

        /// <summary>
        /// The setter changes only _count and leaves the per-skill dictionary alone, so SkillCount
        /// can drift from the dictionary's contents.
        /// </summary>
        public int Count { get { return _count; } set { _count = value; } }
        public int CommonCount { get { return GetStudent(StudentSkill.None); } }
        /// <summary>
        /// Total minus the students who have no skill. For example, a count of 12 with 8 under None
        /// gives 4.
        /// </summary>
        public int SkillCount { get { return _count - GetStudent(StudentSkill.None); } }

        public int GetStudent(StudentSkill skill)
        {
            if (!_skill_dict.ContainsKey(skill)) {
                return 0;
            }
            return _skill_dict[skill];
        }

        /// <summary>
        /// Adds to the skill bucket, creating it on first use, and to the total. A non-positive
        /// count is rejected.
        /// </summary>
        public bool AppendStudent(StudentSkill skill, int count = 1)
        {
            if (count <= 0) {
                return false;
            }
            
            if (!_skill_dict.ContainsKey(skill)) {
                _skill_dict[skill] = count;
            } else {
                _skill_dict[skill] += count;
            }
            _count += count;
            return true;
        }

        /// <summary>
        /// Fails without changing anything if the bucket is missing or holds fewer than the count.
        /// On success the bucket and the total drop by the same amount.
        /// </summary>
        public bool RemoveStudent(StudentSkill skill, int count = 1)
        {
            if (count <= 0) {
                return false;
            }
            
            if (!_skill_dict.ContainsKey(skill)) {
                return false;
            }
            if (_skill_dict[skill] < count) {
                return false;
            }
            _count -= count;
            _skill_dict[skill] -= count;
            return true;
        }

        /// <summary>
        /// Moves students between two skill buckets. The total stays the same because nobody enters
        /// or leaves. The same skill on both sides, a non-positive count, or too few in the source
        /// all return false.
        /// </summary>
        public bool ChangeStudent(StudentSkill src_skill, StudentSkill tar_skill, int count = 1)
        {
            if (count <= 0 || src_skill == tar_skill) {
                return false;
            }

            if (!_skill_dict.ContainsKey(src_skill)) {
                return false;
            }
            if (_skill_dict[src_skill] < count) {
                return false;
            }
            
            _skill_dict[src_skill] -= count;
            if (!_skill_dict.ContainsKey(tar_skill)) {
                _skill_dict[tar_skill] = count;
            } else {
                _skill_dict[tar_skill] += count;
            }
            return true;
        }

        /// <summary>
        /// Left empty, so calling it keeps any existing counts.
        /// </summary>
        public override void Init()
        {

        }

        /// <summary>
        /// A null table leaves the current counts and dictionary untouched. Otherwise the
        /// dictionary is rebuilt, while count and level keep their previous values when their keys
        /// are absent.
        /// </summary>
        public override void Init(Hashtable table)
        {
            if (null == table) { return; }
            _skill_dict.Clear();
            _count = !table.ContainsKey("count") ? _count : int.Parse(table["count"].ToString());
            _level = !table.ContainsKey("level") ? _level : int.Parse(table["level"].ToString());
            if (table.ContainsKey("skilldict")) {
                Hashtable hash_table = table["skilldict"] as Hashtable;
                foreach (DictionaryEntry entry in hash_table) {
                    // Keys are the integer value of the skill enum written as text, and values are
                    // parsed from text. This matches the format Pack writes.
                    _skill_dict[(StudentSkill)int.Parse(entry.Key.ToString())] = int.Parse(entry.Value.ToString());
                }
            }
        }

        public override Hashtable Pack()
        {
            Hashtable pack_table = new Hashtable();
            Hashtable dict_table = new Hashtable();
            pack_table["count"] = _count;
            pack_table["level"] = _level;
            // Skill keys and counts are both written as strings. Init parses them back with
            // int.Parse.
            foreach (KeyValuePair<StudentSkill, int> pair in _skill_dict) {
                dict_table[((int)pair.Key).ToString()] = pair.Value.ToString();
            }
            pack_table["skilldict"] = dict_table;
            return pack_table;
        }
    }

    /// <summary>
    /// Counts awarded medals by medal id. StudentInfo uses the integer value of a skill as the id.
    /// </summary>
    public class MedalData : BasicInfo
    {
        private Dictionary<int, int> _award_dict;

        public MedalData()
        {
            _award_dict = new Dictionary<int, int>();
        }

        /// <summary>
        /// Adds up the counts of every medal id. CalcMedalPrestige compares this total against the
        /// config.
        /// </summary>
        public int TotalCount()
        {
            int count = 0;
            foreach (KeyValuePair<int, int> pair in _award_dict) {
                count += pair.Value;
            }
            return count;
        }

        /// <summary>
        /// Creates the entry on first use. The count is not range-checked.
        /// </summary>
        public void AddCount(int medal_id, int count)
        {
            if (_award_dict.ContainsKey(medal_id)) {
                _award_dict[medal_id] += count;
            } else {
                _award_dict[medal_id] = count;
            }
        }

        public int GetCount(int medal_id)
        {
            if (_award_dict.ContainsKey(medal_id)) {
                return _award_dict[medal_id];
            } else {
                return 0;
            }
        }

        private void Reset()
        {
            _award_dict.Clear();
        }

        public override void Init()
        {
            Reset();
        }

        /// <summary>
        /// The dictionary is always cleared first, so a null table or a missing key leaves no
        /// medals.
        /// </summary>
        public override void Init(Hashtable table)
        {
            Reset();
            if (null == table) { return; }
            if (table.ContainsKey("awarddict")) {
                Base.HashCodeTool.Decode(table["awarddict"] as Hashtable, _award_dict);
            }
        }

        public override Hashtable Pack()
        {
            return new Hashtable {
                {"awarddict", Base.HashCodeTool.Encode(_award_dict)}
            };
        }
    }

    /// <summary>
    /// Holds the grade objects in their current slots and as finished history. It turns daily
    /// effects into growth for each grade, computes contest counts, medals, donations and prestige
    /// terms, and raises OnCountChange when the student total changes.
    /// </summary>
    public class StudentInfo : CommonInfo
    {
        /// <summary>
        /// Per-day growth last computed by CalcStudyGrow, CalcQualtGrow and CalcEmotnGrow.
        /// ResetDayInfo sets them back to zero.
        /// </summary>
        private float _day_study;
        private float _day_qualt;
        private float _day_emotn;

        private MedalData _medal_data;
        /// <summary>
        /// Grades now in school, keyed by slot 0 to 3. Slot 0 is filled by EnterEnroll, and slot 3
        /// leaves through EnterNewYear or GraduateHandle.
        /// </summary>
        private Dictionary<int, GradeInfo> _cur_grade_dict;
        /// <summary>
        /// Finished grades, keyed by their GradeIndex. A second grade with the same index replaces
        /// the first.
        /// </summary>
        private Dictionary<int, GradeInfo> _his_grade_dict;

        public event ChangeEvent OnCountChange;

        public StudentInfo(SchoolInfo school) : base(school)
        {
            _day_study = 0f;
            _day_qualt = 0f;
            _day_emotn = 0f;
            _medal_data = new MedalData();
            _cur_grade_dict = new Dictionary<int, GradeInfo>();
            _his_grade_dict = new Dictionary<int, GradeInfo>();
        }

        /*start ------------------ getter ------------------ start*/
        public MedalData MedalData { get { return _medal_data; } }

        /// <summary>
        /// Counts every current grade, including those whose entrance exam state is Over.
        /// </summary>
        public int TotalCount { 
            get {
                int count = 0;
                foreach (GradeInfo grade in _cur_grade_dict.Values) {
                    count += grade.TotalCount;
                }
                return count;
            }
        }

        /// <summary>
        /// Skips grades in the Over state. OnDayChange uses this for living fees.
        /// </summary>
        public int ActiveCount {
            get {
                int count = 0;
                foreach (GradeInfo grade in _cur_grade_dict.Values) {
                    if (grade.HTestData.State != HTestState.Over) {
                        count += grade.TotalCount;
                    }
                }
                return count;
            }
        }

        public float DayStudy { get { return _day_study; } }

        public float DayQualt { get { return _day_qualt; } }

        public float DayEmotn { get { return _day_emotn; } }

        /// <summary>
        /// Returns the emotion of the first grade found in dictionary order that is not Over. It
        /// does not add grades together. With no such grade it returns 0.
        /// </summary>
        public float TotalEmotn {
            get {
                foreach (GradeInfo grade in _cur_grade_dict.Values) {
                    if (grade.HTestData.State != HTestState.Over) {
                        return grade.GetEmotnPoint();
                    }
                }
                return 0;
            }
        }
        /*end ------------------ getter ------------------ end*/

        public void EnterEnroll()
        {
            // Replaces any grade already in slot 0 with a new one for the current year.
            _cur_grade_dict[0] = new GradeInfo(_school_info, _school_info.TimeManager.CurrentYear);
            _cur_grade_dict[0].Init();
        }

        /// <summary>
        /// Slots are moved from the highest down so each target is already free: 3 goes to history,
        /// then 2 to 3, 1 to 2 and 0 to 1. Doing it from the lowest up would overwrite grades.
        /// </summary>
        public void EnterNewYear()
        {
            GradeInfo grade;
            if (_cur_grade_dict.ContainsKey(3)) {
                grade = _cur_grade_dict[3];
                _his_grade_dict[grade.GradeIndex] = grade;
                _cur_grade_dict.Remove(3);
            }
            if (_cur_grade_dict.ContainsKey(2)) {
                grade = _cur_grade_dict[2];
                _cur_grade_dict[3] = grade;
                _cur_grade_dict.Remove(2);
            }
            if (_cur_grade_dict.ContainsKey(1)) {
                grade = _cur_grade_dict[1];
                _cur_grade_dict[2] = grade;
                _cur_grade_dict.Remove(1);
            }
            if (_cur_grade_dict.ContainsKey(0)) {
                grade = _cur_grade_dict[0];
                _cur_grade_dict[1] = grade;
                _cur_grade_dict.Remove(0);
            }
        }

        /// <summary>
        /// Moves slot 3 into history without shifting the other slots. The count event fires only
        /// when slot 3 existed.
        /// </summary>
        public void GraduateHandle()
        {
            if (_cur_grade_dict.ContainsKey(3)) {
                GradeInfo grade = _cur_grade_dict[3];
                _his_grade_dict[grade.GradeIndex] = grade;
                _cur_grade_dict.Remove(3);
                DoChangeEvent(OnCountChange, TotalCount);
            }
        }

        /// <summary>
        /// With flag false, a grade whose exam state is Over is treated as absent and null is
        /// returned. With flag true it is returned anyway.
        /// </summary>
        public GradeInfo GetGradeInfo(int grade, bool flag = false)
        {
            if (!_cur_grade_dict.ContainsKey(grade)) {
                return null;
            }
            if (!flag && _cur_grade_dict[grade].HTestData.State == HTestState.Over) {
                return null;
            }
            return _cur_grade_dict[grade];
        }

        /// <summary>
        /// Here flag defaults to true, so Over grades are counted unless false is passed. This is
        /// the opposite of GetGradeInfo's default.
        /// </summary>
        public int LevelCount(int level, bool flag = true)
        {
            int count = 0;
            foreach (GradeInfo grade in _cur_grade_dict.Values) {
                if (!flag && grade.HTestData.State == HTestState.Over) {
                    continue;
                }
                count += grade.GetLevelCount(level);
            }
            return count;
        }

        /// <summary>
        /// These helpers pass flag to GetGradeInfo and default it to true. A missing grade yields
        /// 0.
        /// </summary>
        public int GradeCount(int grade, bool flag = true)
        {
            GradeInfo grade_info = GetGradeInfo(grade, flag);
            if (null == grade_info) {
                return 0;
            }
            return grade_info.TotalCount;
        }

        public int GradeLevelCount(int grade, int level, bool flag = true)
        {
            GradeInfo grade_info = GetGradeInfo(grade, flag);
            if (null == grade_info) {
                return 0;
            }
            return grade_info.GetLevelCount(level);
        }

        public int GradeSkillCount(int grade, StudentSkill skill, bool flag = true)
        {
            GradeInfo grade_info = GetGradeInfo(grade, flag);
            if (null == grade_info) {
                return 0;
            }
            return grade_info.GetSkillCount(skill);
        }

        /// <summary>
        /// Only grades in slots 1 to 3 whose state is Common receive scores. Each grade is told its
        /// slot number.
        /// </summary>
        public void GenerateScore(int year, int term, ScoreType type)
        {
            foreach(KeyValuePair<int, GradeInfo> pair in _cur_grade_dict) {
                if (pair.Value.HTestData.State == HTestState.Common && pair.Key > 0) {
                    pair.Value.GenerateScore(year, term, type, pair.Key);
                }
            }
        }

        /// <summary>
        /// Works out how many contest winners a grade produces for one skill. There are none when
        /// the grade has no such students or when no teacher reaches TeacherSLevel in the contest
        /// subject.
        /// </summary>
        public int GenerateCtest(int grade, StudentSkill skill)
        {
            int count = GradeSkillCount(grade, skill);
            if (count == 0) {
                return 0;
            }

            // The config indexers throw if the skill or the grade has no contest entry.
            Conf.StudentCtest ctest_conf = Conf.ConfManager.Instance.StudentCtests[(int)skill][grade];
            int subject_count = _school_info.TeacherInfo.SubjectLevelCount(ctest_conf.subject, 
                Conf.ConfManager.Instance.SchoolParams["TeacherSLevel"]);
            if (subject_count == 0) {
                return 0;
            }

            int ctest_count = 0;
            // For example, with 2 qualified teachers, a total_weight of 100 and 20 students,
            // weight is 10. With up_rate 150 and down_rate 50 the range is 5 to 15, and a roll of
            // 10 gives 20*10/100 = 2 winners, capped at max_count.
            int weight = subject_count * ctest_conf.total_weight / count;
            int weight_up = weight * ctest_conf.up_rate / 100;
            int weight_down = weight * ctest_conf.down_rate / 100;
            // Both bounds are capped at total_weight, so a capped roll gives at most all of the
            // grade's students.
            weight_up = weight_up > ctest_conf.total_weight ? ctest_conf.total_weight : weight_up;
            weight_down = weight_down > ctest_conf.total_weight ? ctest_conf.total_weight : weight_down;
            if (weight_up == weight_down) {
                ctest_count = count * weight_up / ctest_conf.total_weight;
            } else {
                ctest_count = count * Conf.ConfManager.Instance.Random(weight_down, weight_up) / ctest_conf.total_weight;
            }
            ctest_count = ctest_conf.max_count < ctest_count ? ctest_conf.max_count : ctest_count;

            return ctest_count;
        }

        /// <summary>
        /// Decides whether another medal is due for a skill. Students with that skill in finished
        /// grades are counted, and loop of them are charged for each medal already won.
        /// </summary>
        public bool GenerateMedal(StudentSkill skill)
        {
            int count = 0;
            foreach (GradeInfo grade in _his_grade_dict.Values) {
                count += grade.GetSkillCount(skill);
            }
            int award_count = _medal_data.GetCount((int)skill);
            
            Conf.StudentMedal medal_conf = Conf.ConfManager.Instance.StudentMedals[(int)skill];
            // For example, with loop 10, 25 past skilled students and 2 medals already won, 5
            // remain. Having 10 or more guarantees a medal. A remainder below that wins only if it
            // beats a roll up to total_weight.
            count -= award_count * medal_conf.loop;

            if (count < 0) {
                return false;
            } else if (count >= medal_conf.loop) {
                return true;
            } else {
                return count > Conf.ConfManager.Instance.Random(0, medal_conf.total_weight);
            }
        }

        /// <summary>
        /// Finds the config band holding the historical quality score and scales the wish_fee for
        /// the school's level by that band's ratio. For example, a fee of 1000 at ratio 150 gives
        /// 1500. A score outside every band returns the unscaled fee.
        /// </summary>
        public int GenerateDonate()
        {
            int qualt = GetHisQualt();
            foreach (Conf.SchoolQualt item in Conf.ConfManager.Instance.SchoolQualts) {
                if (qualt >= item.down_limit && qualt <= item.up_limit) {
                    long wish_fee = Conf.ConfManager.Instance.SchoolLevels[_school_info.Level].wish_fee;
                    // The product is computed as a long and narrowed to int only on return.
                    wish_fee = wish_fee * item.wish_ratio / 100;
                    return (int)wish_fee;
                }
            }
            return Conf.ConfManager.Instance.SchoolLevels[_school_info.Level].wish_fee;
        }

        /// <summary>
        /// Builds running admission totals in config order, where each level adds its own admits to
        /// twice the previous level's running total. For example, 3 admits and then 4 admits give
        /// totals of 3 and 10.
        /// </summary>
        public int CalcHtestPrestige()
        {
            int prev_total = 0;
            int total_first = GetTotalFirst();
            Dictionary<int, int> total_admit_dict = new Dictionary<int, int>();
            foreach (Conf.StudentAdmit item in Conf.ConfManager.Instance.StudentAdmits) {
                total_admit_dict[item.level] = GetTotalAdmit(item.level) + prev_total * 2;
                prev_total = total_admit_dict[item.level];
            }
            int index = 0;
            // The first tier, in config order, whose level counts are all met and whose
            // first-place count is strictly exceeded wins. The indexer throws if a tier names a
            // level that StudentAdmits does not list.
            foreach (Conf.PrestigeHightest hightest in Conf.ConfManager.Instance.PrestigeHightests) {
                for (index = 0; index < hightest.admits.Count; index++) {
                    if (hightest.counts[index] > total_admit_dict[hightest.admits[index]]) {
                        break;
                    }
                }
                // index reaches admits.Count only when no required count was missing, because the
                // break leaves it short.
                if (total_first > hightest.first && index == hightest.admits.Count) {
                    return hightest.prestige;
                }
            }
            return 0;
        }

        /// <summary>
        /// Adds up contest winners per skill kind from the config. A tier applies when every listed
        /// per-kind count is met and the grand total reaches its count. The first such tier in
        /// config order wins.
        /// </summary>
        public int CalcCtestPrestige()
        {
            int total_count = 0;
            Dictionary<int, int> total_ctest_dict = new Dictionary<int, int>();
            foreach (int kind in Conf.ConfManager.Instance.StudentCtests.Keys) {
                total_ctest_dict[kind] = GetTotalCtest((StudentSkill)kind);
                total_count += total_ctest_dict[kind];
            }
            int index = 0;
            foreach (Conf.PrestigeContest contest in Conf.ConfManager.Instance.PrestigeContests) {
                for (index = 0; index < contest.kinds.Count; index++) {
                    if (contest.counts[index] > total_ctest_dict[contest.kinds[index]]) {
                        break;
                    }
                }
                if (index == contest.kinds.Count && contest.count <= total_count) {
                    return contest.prestige;
                }
            }
            return 0;
        }

        /// <summary>
        /// Gives the prestige of the first config entry whose threshold the medal total reaches.
        /// The result therefore depends on the order of the entries.
        /// </summary>
        public int CalcMedalPrestige()
        {
            int count = _medal_data.TotalCount();
            foreach (Conf.PrestigeMedal medal in Conf.ConfManager.Instance.PrestigeMedals) {
                if (count >= medal.count) {
                    return medal.prestige;
                }
            }
            return 0;
        }

        public void ResetDayInfo()
        {
            _day_study = 0f;
            _day_qualt = 0f;
            _day_emotn = 0f;
        }

        /// <summary>
        /// Also resets each grade's event keep. Grades in history are not touched.
        /// </summary>
        public void ResetEmotion()
        {
            foreach (GradeInfo grade in _cur_grade_dict.Values) {
                grade.SetEmotnPoint(0f);
                grade.ResetEventKeep();
            }
        }

        /// <summary>
        /// Scales only positive emotion. For example, a percent of 30 turns 50 into 35, while zero
        /// or negative emotion stays as it is.
        /// </summary>
        public void ReduceEmotion(int percent)
        {
            foreach (GradeInfo grade in _cur_grade_dict.Values) {
                float emotn = grade.GetEmotnPoint();
                if (emotn > 0f) {
                    grade.SetEmotnPoint(emotn * (100 - percent) / 100f);
                }
            }
        }

        /// <summary>
        /// Adds up study gain across the time slots from StudyTime0 to StudyTime9. The increment
        /// visits every integer value of the enum in that range.
        /// </summary>
        public void CalcStudyGrow()
        {
            float study = 0f;
            float basic = _school_info.GetEffect((int)Conf.EffectType.StudyGrow0R);
            for (Conf.EffectType type = Conf.EffectType.StudyTime0; type <= Conf.EffectType.StudyTime9; type++) {
                // Only StudyTime0 itself takes this branch. It uses the base rate alone, while the
                // later slots also add the effect whose id is 10000 above the slot's id.
                if (type <= Conf.EffectType.StudyTime0) {
                    study += basic * _school_info.GetEffect((int)type) / 700f;
                } else {  // 两节连堂
                    study += (basic + _school_info.GetEffect((int)type + 10000)) * 
                        _school_info.GetEffect((int)type) / 700f;
                }
            }
            // Every grade in slots 1 to 3 whose state is Common receives the same daily study
            // value.
            _day_study = study;

            foreach (KeyValuePair<int, GradeInfo> pair in _cur_grade_dict) {
                if (pair.Key != 0 && pair.Value.HTestData.State == HTestState.Common) {
                    pair.Value.UpdStudyPoint(study);
                }
            }
        }

        /// <summary>
        /// The same scheme as study growth, applied per skill. Each slot's time is added to the
        /// SkillTime0 base, and the skill number is taken from the last two digits of the enum
        /// value.
        /// </summary>
        public void CalcSkillGrow()
        {
            int skill;
            float study = 0f;
            float base_time = _school_info.GetEffect((int)Conf.EffectType.SkillTime0);
            float added = _school_info.GetEffect((int)Conf.EffectType.SkillGrow0R);
            for (Conf.EffectType type = Conf.EffectType.SkillTime1; type <= Conf.EffectType.SkillTime13; type++) {
                skill = (int)type % 100;  // skill = 1~13
                study = (added + _school_info.GetEffect((int)type + 10000)) *
                    (_school_info.GetEffect((int)type) + base_time) / 700f;
                foreach (KeyValuePair<int, GradeInfo> pair in _cur_grade_dict) {
                    if (pair.Key != 0 && pair.Value.HTestData.State == HTestState.Common) {
                        pair.Value.UpdSkillPoint(skill, study);
                    }
                }
            }
        }

        public void CalcQualtGrow()
        {
            float qualt = _school_info.GetEffect((int)Conf.EffectType.StudentQualt);
            _day_qualt = qualt;

            foreach (KeyValuePair<int, GradeInfo> pair in _cur_grade_dict) {
                if (pair.Key != 0 && pair.Value.HTestData.State == HTestState.Common) {
                    pair.Value.UpdQualtPoint(qualt);
                }
            }
        }

        public void CalcEmotnGrow()
        {
            // For example, a press of 70 with a ratio of 0 gives 10. With a PressBalance of 10 the
            // daily change is 0. A higher press raises emotion and a lower press lowers it, in
            // steps of one tenth of the gap.
            float emotn = _school_info.GetEffect((int)Conf.EffectType.StudentPress) * (1f + _school_info.GetEffect((int)Conf.EffectType.StudentPressR) / 100f) / 7f;
            float delta = (emotn - Conf.ConfManager.Instance.SchoolParams["PressBalance"]) / 10f;
            _day_emotn = delta;

            foreach (KeyValuePair<int, GradeInfo> pair in _cur_grade_dict) {
                if (pair.Key != 0 && pair.Value.HTestData.State == HTestState.Common) {
                    pair.Value.UpdEmotnPoint(delta);
                }
            }
        }

        /// <summary>
        /// The grade and count checks happen here. Validating level and skill is left to GradeInfo.
        /// The count event fires only when the grade reports success.
        /// </summary>
        public bool AppendStudent(int grade, int level, StudentSkill skill, int count = 1)
        {
            if (count <= 0) {
                return false;
            }

            if (!_cur_grade_dict.ContainsKey(grade)) {
                return false;
            }

            bool flag = _cur_grade_dict[grade].AppendStudent(level, skill, count);
            if (flag) {
                DoChangeEvent(OnCountChange, TotalCount);
            }
            return flag;
        }

        public bool RemoveStudent(int grade, int level, StudentSkill skill, int count = 1)
        {
            if (count <= 0) {
                return false;
            }

            if (!_cur_grade_dict.ContainsKey(grade)) {
                return false;
            }

            bool flag = _cur_grade_dict[grade].RemoveStudent(level, skill, count);
            if (flag) {
                DoChangeEvent(OnCountChange, TotalCount);
            }
            return flag;
        }

        /// <summary>
        /// Raises no count event.
        /// </summary>
        public bool ChangeStudent(int grade, int level, StudentSkill src_skill, StudentSkill tar_skill, int count = 1) 
        {
            if (count <= 0 || src_skill == tar_skill) {
                return false;
            }

            if (!_cur_grade_dict.ContainsKey(grade)) {
                return false;
            }

            return _cur_grade_dict[grade].ChangeStudent(level, src_skill, tar_skill, count);
        }

        /// <summary>
        /// Counts grades, current and past, whose exam record has First set. It is compared against
        /// the tier thresholds in CalcHtestPrestige.
        /// </summary>
        public int GetTotalFirst()
        {
            int count = 0;
            foreach (GradeInfo grade in _his_grade_dict.Values) {
                if (grade.HTestData.First) {
                    ++count;
                }
            }
            foreach (GradeInfo grade in _cur_grade_dict.Values) {
                if (grade.HTestData.First) {
                    ++count;
                }
            }
            return count;
        }

        /// <summary>
        /// These totals scan both history and current grades, so results are kept as a grade moves
        /// into history.
        /// </summary>
        public int GetTotalUniv(int id)
        {
            int count = 0;
            foreach (GradeInfo grade in _his_grade_dict.Values) {
                if (grade.HTestData.UnivDict.ContainsKey(id)) {
                    count += grade.HTestData.UnivDict[id];
                }
            }
            foreach (GradeInfo grade in _cur_grade_dict.Values) {
                if (grade.HTestData.UnivDict.ContainsKey(id)) {
                    count += grade.HTestData.UnivDict[id];
                }
            }
            return count;
        }

        public int GetTotalAdmit(int level)
        {
            int count = 0;
            foreach (GradeInfo grade in _his_grade_dict.Values) {
                if (grade.HTestData.AdmitDict.ContainsKey(level)) {
                    count += grade.HTestData.AdmitDict[level];
                }
            }
            foreach (GradeInfo grade in _cur_grade_dict.Values) {
                if (grade.HTestData.AdmitDict.ContainsKey(level)) {
                    count += grade.HTestData.AdmitDict[level];
                }
            }
            return count;
        }

        public int GetTotalCtest(StudentSkill skill)
        {
            int count = 0;
            foreach (GradeInfo grade in _his_grade_dict.Values) {
                count += grade.CTestData.GetCount((int)skill);
            }
            foreach (GradeInfo grade in _cur_grade_dict.Values) {
                count += grade.CTestData.GetCount((int)skill);
            }
            return count;
        }

        /// <summary>
        /// Adds each past grade's quality points and, for every university count, that university's
        /// quality_limit times the count. The sum is truncated to int.
        /// </summary>
        protected int GetHisQualt()
        {
            float qualt = 0f;
            foreach (GradeInfo grade_info in _his_grade_dict.Values) {
                qualt += grade_info.GetQualtPoint();
                foreach (KeyValuePair<int, int> pair in grade_info.HTestData.UnivDict) {
                    // Throws if a saved university id has no StudentUnivs entry.
                    qualt += Conf.ConfManager.Instance.StudentUnivs[pair.Key].quality_limit * pair.Value;
                }
            }
            return (int)qualt;
        }

        /// <summary>
        /// Clears both grade dictionaries and the day figures. Medal data is reset separately, in
        /// Init.
        /// </summary>
        private void Reset()
        {
            _day_study = 0f;
            _day_qualt = 0f;
            _day_emotn = 0f;
            _cur_grade_dict.Clear();
            _his_grade_dict.Clear();
        }

        public override void Init()
        {
            Reset();
            _medal_data.Init();
        }

        /// <summary>
        /// Reset runs first, but medal data is replaced only when the table is not null. A null
        /// table therefore leaves no grades while keeping the old medals.
        /// </summary>
        public override void Init(Hashtable table)
        {
            Reset();
            if (null == table) { return; }
            _medal_data.Init(table["medal"] as Hashtable);
            if (table.ContainsKey("curdict")) {
                GradeInfo grade_info;
                Hashtable hash_table = table["curdict"] as Hashtable;
                foreach (DictionaryEntry entry in hash_table) {
                    grade_info = new GradeInfo(_school_info);
                    grade_info.Init(entry.Value as Hashtable);
                    // Current grades go back to the slot number stored as the key text.
                    _cur_grade_dict[int.Parse(entry.Key.ToString())] = grade_info;
                }
            }
            if (table.ContainsKey("hisdict")) {
                GradeInfo grade_info;
                // History is stored as a list and re-keyed by each grade's GradeIndex after it has
                // loaded.
                ArrayList array_list = table["hisdict"] as ArrayList;
                foreach (object item in array_list) {
                    grade_info = new GradeInfo(_school_info);
                    grade_info.Init(item as Hashtable);
                    _his_grade_dict[grade_info.GradeIndex] = grade_info;
                }
            }
        }

        /// <summary>
        /// Current grades are keyed by their slot number as text, and history is written as a plain
        /// list. This is the shape Init(Hashtable) reads.
        /// </summary>
        public override Hashtable Pack()
        {
            ArrayList array_list = new ArrayList();
            Hashtable pack_table = new Hashtable();
            Hashtable cur_count_table = new Hashtable();

            pack_table["medal"] = _medal_data.Pack();
            foreach (KeyValuePair<int, GradeInfo> pair in _cur_grade_dict) {
                cur_count_table[pair.Key.ToString()] = pair.Value.Pack();
            }
            foreach (GradeInfo grade in _his_grade_dict.Values) {
                array_list.Add(grade.Pack());
            }

            pack_table["curdict"] = cur_count_table;
            pack_table["hisdict"] = array_list;
            return pack_table;
        }
    }
}

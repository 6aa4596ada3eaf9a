// 学年事件：招聘、招生、学期、学生情绪、转学、高考（玩新学校，点弹窗和界面）
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using HeadMaster.Conf;
using HeadMaster.Data;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static PopupButton;

/// <summary>
/// Each test builds its own Game in a using block, plays a new school forward by clicking popups
/// and answering panels like a player, and checks dates, money, head counts and on-screen text
/// against configuration. The static helpers below are shared by the tests and keep no state of
/// their own.
/// </summary>
public class EventsTermTests
{
    static ConfManager Conf => ConfManager.Instance;
    /// <summary>
    /// Gives month and day without the year, such as "7-3"; date assertions and the prefix of each
    /// entry in Play's log use this form.
    /// </summary>
    static string Day(Game g) => g.Stage.TimeManager.CurrentMonth + "-" + g.Stage.TimeManager.CurrentDay;
    static string Text(Game g) => g.Popup.ContentText.text.Substring("校长大人:\n　　".Length);
    /// <summary>
    /// Searches the title and the content joined together, so the phrase may be in either; it is
    /// false while the popup panel is inactive, even if old text is still in the fields.
    /// </summary>
    static bool Shows(Game g, string text) => g.Stage.PopupPanel.activeSelf && (g.Popup.TitleText.text + g.Popup.ContentText.text).Contains(text);
    /// <summary>
    /// Returns every run of digits in order of appearance, so callers' indexes such as n[0] or n[3]
    /// depend on the order of numbers in the message; "2名乙等学生" gives [2].
    /// </summary>
    static int[] Numbers(string text) => Regex.Matches(text, @"\d+").Select(m => int.Parse(m.Value)).ToArray();
    /// <summary>
    /// Adds the integer shown in child text 1 of each active row and skips hidden rows; int.Parse
    /// throws if a visible row holds non-digit text.
    /// </summary>
    static int Sum(Component list) => Enumerable.Range(0, list.transform.childCount).Select(list.transform.GetChild)
        .Where(t => t.gameObject.activeSelf).Sum(t => int.Parse(Game.TextOf(t, 1)));

    /// <summary>
    /// Runs one frame so the HUD prints again through Engine.Render, then takes the newest printed
    /// line for ShowControl/&lt;text&gt; and returns the part after ": ".
    /// </summary>
    static string Hud(Game g, string text)
    {
        g.Frames(1);
        return g.Printed.Last(l => l.Contains("ShowControl/" + text)).Split(": ")[1];
    }

    // 跑到 until 成立：界面照默认作答（AnswerPanels），弹窗点右或中（招聘点放弃，教师不足 teachers 人时聘用）
    static List<string> Play(Game g, Func<bool> until, int max = 40000, int teachers = 0)
    {
        // Each entry reads "month-day title: message"; tests look for whole entries or counts of
        // title fragments.
        var seen = new List<string>();
        var s = g.Stage;
        // until is checked before each step, so a condition that already holds runs no frame and
        // clicks nothing.
        for (int i = 0; i < max && !until(); ++i)
        {
            // Answering an open panel is the whole step, so in that pass no popup is clicked even
            // if one is showing.
            if (g.AnswerPanels()) { }
            else if (s.PopupPanel.activeSelf)
            {
                var p = g.Popup;
                // A popup that stays open after its click is logged again on every pass.
                seen.Add(Day(g) + " " + p.TitleText.text + ": " + Text(g));
                // Left (decline) is chosen only for a title starting with 教师 that shows a left
                // button while the staff count already reaches teachers; with the default 0 every
                // such offer is declined. With teachers 20 and 17 on staff it clicks Right (hire);
                // at 20 it declines. Any other popup gets Right if shown, otherwise Middle.
                Game.Click(p.TitleText.text.StartsWith("教师") && p.LeftButton.gameObject.activeSelf
                    && g.Stage.SchoolInfo.TeacherInfo.TotalCount >= teachers ? p.LeftButton
                    : p.RightButton.gameObject.activeSelf ? p.RightButton : p.MiddleButton);
            }
            Engine.Frame();
        }
        // Checked after the loop, so running out of max steps fails with the date reached.
        Assert.True(until(), "not reached by " + Day(g));
        return seen;
    }

    static Game NewSchool()
    {
        var g = new Game();
        g.NewSchool("育才");
        return g;
    }

    // 状态：招 count 名 level 等学生，过 years 个新学年
    static void AddGrade(Game g, int level, int count, int years)
    {
        var st = g.Stage.SchoolInfo.StudentInfo;
        // Called before AppendStudent so the students go into grade index 0.
        st.EnterEnroll();
        st.AppendStudent(0, level, StudentSkill.None, count);
        // After one new year the students are in grade 1; this is what the "60 名高一" setup relies
        // on.
        for (int i = 0; i < years; ++i) st.EnterNewYear();
    }

    [Fact]
    public void SummerOffersHireTeachers()
    {
        using var g = NewSchool();
        var si = g.Stage.SchoolInfo;
        // Default play declines offers until the headhunter's recommendation is on screen, and the
        // first logged popup is the 7-3 notice.
        var seen = Play(g, () => Shows(g, "猎头公司推荐了"));
        Assert.StartsWith("7-3 教师招聘: 学校已委托猎头公司", seen[0]);
        // Group 1 is the four-character level name after two skipped characters, group 2 the
        // monthly wage and group 3 the agency fee.
        var m = Regex.Match(Text(g), @"一位\S\S(\S{4})，月薪(\d+)元，聘用需支付中介费(\d+)元");
        // Single throws unless exactly one configured teacher level has that name.
        Assert.Equal(Conf.TeacherLevels.Values.Single(l => l.name == m.Groups[1].Value).wage.ToString(), m.Groups[2].Value);
        long money = si.Money;
        g.ClickPopup(Right);
        Assert.Equal(money - int.Parse(m.Groups[3].Value), si.Money);
        // Hiring one teacher takes the staff from 16 to 17.
        Assert.Equal("17人", Hud(g, "TeacherText"));

        Play(g, () => Shows(g, "猎头公司推荐了"));
        money = si.Money;
        // Empties the balance so Right cannot pay the fee; the same amount is added back before
        // declining.
        si.DecreaseMoney((int)money);
        g.ClickPopup(Right);   // 付不起中介费：提示，弹窗留着
        Assert.Equal(Conf.PromptKeys["MoneyLess"], g.Popup.PromptText.text);
        si.IncreaseMoney((int)money);
        g.ClickPopup(Left);

        seen = Play(g, () => Shows(g, "前来应聘"));
        // Headhunting closes on 7-31 and walk-in applicants follow; hiring one of them brings the
        // staff to 18 at no cost.
        Assert.Contains("7-31 教师招聘: 本轮猎头招聘已经结束。", seen);
        money = si.Money;
        g.ClickPopup(Right);
        Assert.Equal(18, si.TeacherInfo.TotalCount);
        Assert.Equal(money, si.Money);
        Play(g, () => Shows(g, "教师应聘期已经结束"));
        Assert.Equal("8-28", Day(g));
    }

    [Fact]
    public void EnrolmentTakesCostThenAddsStudents()
    {
        using var g = NewSchool();
        var si = g.Stage.SchoolInfo;
        Play(g, () => Shows(g, "招生工作即将开始"));
        Assert.Equal("7-5", Day(g));
        // Middle opens the enrolment panel.
        g.ClickPopup(Middle);
        var enroll = g.Stage.EnrollPanel.GetComponent<EnrollControl>();
        enroll.ChargeDrop.value = 2;
        enroll.CostDrop.value = 1;
        long money = si.Money;
        enroll.OnConfirmClick();
        // With these two dropdown indices, confirming takes 50000 at once, before any student
        // arrives.
        Assert.Equal(money - 50000, si.Money);

        Play(g, () => Shows(g, "新生报名"));
        var n = Numbers(Text(g));   // 人数、尖子生、优等生、报名费
        money = si.Money;
        g.ClickPopup(Right);
        // Accepting a batch adds only its registration fee n[3]; the HUD shows n[0] because this
        // is the first batch into an empty school.
        Assert.Equal(money + n[3], si.Money);
        Assert.Equal(n[0] + "人", Hud(g, "StudentText"));

        Play(g, () => Shows(g, "招生工作结束了，共录取新生80名"));   // 学费 8000 招 80 人
        Assert.Equal("8-25", Day(g));
        // All 80 students enrolled by 8-25 are still in grade index 0.
        Assert.Equal(80, si.StudentInfo.GradeCount(0));
    }

    [Fact]
    public void TermsPlanCoursesChargeTuitionShowScores()
    {
        using var g = NewSchool();
        var si = g.Stage.SchoolInfo;
        Play(g, () => Shows(g, "第一学期开学了"));
        Assert.Equal("9-1", Day(g));
        var fresh = si.StudentInfo.GetGradeInfo(0);
        // Worked per level with integer division, matching how the message total is expected to be
        // rounded: 40 students at charge_radio 50 give 40 × 3000 × 50 / 100 = 60000.
        int tuition = Conf.StudentLevels.Values.Sum(l => fresh.GetLevelCount(l.level) * 3000 * l.charge_radio / 100);
        Assert.StartsWith("1-2学年第一学期开学了！今年新生120名，全校学生共120名，教师16名。", Text(g));
        Assert.Contains("本学年共收取学费" + tuition + "元", Text(g));
        long money = si.Money;
        // Money is recorded before Middle opens the course panel because tuition is credited only
        // when the course plan is confirmed.
        g.ClickPopup(Middle);

        var course = g.Stage.CoursePanel.GetComponent<CourseControl>();
        // Row 0 is the first course; its child 2 adds a lesson and child 3 removes one, as the
        // prompts below show.
        var chinese = course.ListControl.transform.GetChild(0);
        // These three prompts cover confirming with lessons still unassigned, going below the
        // minimum, and asking for a reference when no earlier term exists.
        course.OnConfirmClick();
        Assert.Equal("还有剩余课程没有分配！", course.PromptText.text);
        Game.Click(chinese.GetChild(3).GetComponent<Button>());
        Assert.Equal("不能低于默认最少课程数！", course.PromptText.text);
        course.OnReferClick();
        Assert.Equal("没有可以参考的对象！", course.PromptText.text);
        // Eleven additions use up every remaining lesson, which leaves course 1 at 15.
        for (int i = 0; i < 11; ++i) Game.Click(chinese.GetChild(2).GetComponent<Button>());
        Assert.Equal("没有剩余课程了！", course.PromptText.text);
        course.OnConfirmClick();
        Assert.Equal(money + tuition, si.Money);
        // Teach becomes true on confirm and false again once the term's score panel is closed.
        Assert.True(si.Teach);
        Assert.Equal(new[] { 15, 120 }, new[] { si.CourseInfo.GetCourse(1), si.StudentInfo.GradeCount(1) });

        Play(g, () => Shows(g, "1-2学年第一学期结束了"));
        Assert.Equal("1-20", Day(g));
        g.ClickPopup(Middle);
        var score = g.Stage.ScorePanel.GetComponent<ScoreControl>();
        Assert.Equal("1-2学年第一学期期末考试成绩", score.TitleText.text);
        // The score list covers all 120 students.
        Assert.Equal(120, Sum(score.RightList));
        score.OnCloseClick();
        Assert.False(si.Teach);

        Play(g, () => Shows(g, "1-2学年第二学期开学了！全校学生共120名"));
        g.ClickPopup(Middle);
        // Reference copies the first term's plan: 15 lessons in the first course and none left
        // over.
        course.OnReferClick();
        Assert.Equal(new[] { "15", "0" }, new[] { Game.TextOf(chinese, 1), course.OverplusText.text });
        course.OnConfirmClick();
        Play(g, () => Shows(g, "1-2学年第二学期结束了"));
        Assert.Equal("6-30", Day(g));
    }

    // 设情绪等到 titles 之一（不出 others）点掉：恋爱（EmotionEvHandler）只一个年级的素质点、每名丙等学习点按 EmotionEinfos 变，其余只关闭
    static void Emotion(Game g, int point, string[] titles, string[] others, bool applies)
    {
        // Grades 1 to 3; grade 0 is left untouched.
        var grades = Enumerable.Range(1, 3).Select(i => g.Stage.SchoolInfo.StudentInfo.GetGradeInfo(i)).ToList();
        grades.ForEach(gi => gi.SetEmotnPoint(point));
        // Gives up after 1400 steps. No logged popup before the target may carry one of the other
        // titles.
        Assert.DoesNotContain(Play(g, () => titles.Any(t => Shows(g, t)), 1400), l => others.Any(l.Contains));
        // Finds the configured emotion event whose popup title is the one on screen; Single
        // requires exactly one match.
        var e = Conf.EmotionEinfos.Values.Single(x => Conf.PopupMsgs[x.name].title == g.Popup.TitleText.text);
        var before = grades.Select(gi => (gi.GetQualtPoint(), gi.GetStudyPoint(2))).ToList();
        g.ClickPopup(Middle);
        // For each grade, the change in quality points and the per-student change in level-2 study
        // points, both rounded; grades with no change are dropped.
        var changed = grades.Select((gi, i) => (Math.Round(gi.GetQualtPoint() - before[i].Item1),
            Math.Round((gi.GetStudyPoint(2) - before[i].Item2) / gi.GetLevelCount(2)))).Where(d => d != (0, 0));
        var std = Math.Round(e.std_change - Conf.StudentLevels[2].study_balance);   // 丙等 study_rate 100，减去学习平衡
        // When applies is true exactly one grade must have changed, by (qua_change, std);
        // otherwise no grade may change.
        Assert.Equal(applies ? new[] { ((double)e.qua_change, std) } : new (double, double)[0], changed);
    }

    // 从八月底跳到开学排好课
    static void StartTerm(Game g)
    {
        // Arguments are year, month, day. Play then answers the course panel with defaults until
        // Teach is set.
        g.Stage.TimeManager.Init(1, 8, 31);
        Play(g, () => g.Stage.SchoolInfo.Teach);
    }

    [Fact]
    public void EmotionPicksItsEventAndChangesAGrade()
    {
        using var g = NewSchool();
        // Trace: the first call ends in grade 1, the second moves it to grade 2 and adds a new
        // grade 1, the third adds grade 0. StartTerm then moves them all up into grades 1, 2 and
        // 3.
        AddGrade(g, 2, 40, 1);
        AddGrade(g, 2, 40, 1);
        AddGrade(g, 2, 40, 0);   // 状态：三届各 40 名丙等
        StartTerm(g);
        string[] love = { "校园恋情" }, fights = { "学生逃课", "学生冲突", "打架事件" };
        // A low emotion value should bring the love event, which changes one grade; a high value
        // brings the fighting events, which only close.
        Emotion(g, -30, love, fights, true);
        Emotion(g, 60, fights, love, false);
    }

    [Fact]
    public void StudyDownMovesStudentsALevelDown()
    {
        using var g = NewSchool();
        // The 30 students move from grade 0 to grade 1 when StartTerm begins the term.
        AddGrade(g, 3, 30, 0);
        StartTerm(g);
        var grade = g.Stage.SchoolInfo.StudentInfo.GetGradeInfo(1);
        grade.SetStudyPoint(3, 2.5f * Conf.StudentLevels[3].down_limit);
        Play(g, () => Shows(g, "学业下滑"));
        Assert.Equal("近来部分学生的成绩出现下滑：2名乙等学生下降到丙等。", Text(g));
        g.ClickPopup(Middle);
        // Two of the 30 level-3 students are now level 2.
        Assert.Equal(new[] { 28, 2 }, new[] { grade.GetLevelCount(3), grade.GetLevelCount(2) });
    }

    [Fact]
    public void StudyFallsWithTheFirstTeachersAndRisesWithMore()
    {
        foreach (int teachers in new[] { 16, 20 })
        {   // 招满每届新生，玩三个学年
            using var g = NewSchool();
            var t = g.Stage.TimeManager;
            // Plays three school years, up to year 4 in July, hiring up to teachers and declining
            // beyond that.
            var seen = Play(g, () => t.CurrentYear == 4 && t.CurrentMonth == 7, 400000, teachers);
            int up = seen.Count(l => l.Contains(" 学业进步:")), down = seen.Count(l => l.Contains(" 学业下滑:"));
            // With 16 no offer is ever accepted, since the staff already reaches the target; with
            // 20 hiring stops exactly at 20.
            Assert.Equal(teachers, g.Stage.SchoolInfo.TeacherInfo.TotalCount);
            Assert.True(teachers == 16 ? down > 0 : up > down, teachers + "人: " + up + " 进步, " + down + " 下滑");
        }
    }

    // 接收转入，加人后送走转出；返回转入的人数、年级、尖子生、优等生、转学费（春季另有学费）
    static int[] TransferInThenOut(Game g, string in_text, string out_text)
    {
        var si = g.Stage.SchoolInfo;
        Play(g, () => Shows(g, in_text));
        // n[0] is the number of students moving in. From n[4] on are the money amounts: the
        // transfer fee and, in spring, the tuition.
        var n = Numbers(Text(g));
        long money = si.Money;
        // Only grade 1 is counted, since both transfers tested here concern that grade.
        int count = si.StudentInfo.GradeCount(1);
        g.ClickPopup(Right);
        Assert.Equal(count + n[0], si.StudentInfo.GradeCount(1));
        Assert.Equal(money + n.Skip(4).Sum(), si.Money);
        si.StudentInfo.AppendStudent(1, 2, StudentSkill.None, 100);
        // Re-read after adding 100 students so the outgoing check subtracts from the enlarged
        // grade.
        count = si.StudentInfo.GradeCount(1);
        Play(g, () => Shows(g, out_text));
        // The first number in the outgoing message is the number of students leaving.
        int gone = Numbers(Text(g))[0];
        g.ClickPopup(Middle);
        Assert.Equal(count - gone, si.StudentInfo.GradeCount(1));
        return n;
    }

    [Fact]
    public void SummerTransfersInAndOut()
    {
        using var g = NewSchool();
        // The 60 students end in grade 1, below the enrolment quota of 120.
        AddGrade(g, 2, 60, 1);   // 状态：60 名高一（招生额 120）
        TransferInThenOut(g, "申请转入新学年的2年级", "名新学年2年级的学生转学离校");
        Assert.InRange(g.Stage.TimeManager.CurrentMonth, 7, 8);
    }

    [Fact]
    public void SpringTransfersPayHalfTuition()
    {
        using var g = NewSchool();
        AddGrade(g, 2, 100, 1);
        // Starting and stopping enrolment sets the tuition to 3000 without any students enrolling.
        g.Stage.SchoolInfo.EnrollInfo.StartEnroll(0, 3000);
        g.Stage.SchoolInfo.EnrollInfo.StopEnroll();   // 状态：学费 3000，100 名高一，寒假最后一天
        g.Stage.TimeManager.Init(2, 1, 31);
        var n = TransferInThenOut(g, "申请转入1年级", "名1年级的学生转学离校");
        // For 4 incoming students the tuition must lie between 3000 and 6000.
        Assert.InRange(n[5], n[0] * 750, n[0] * 1500);   // 半年学费：3000 × 50%~100% / 2
        Assert.InRange(g.Stage.TimeManager.CurrentMonth, 2, 3);
    }

    [Fact]
    public void EntranceTestScoresAdmitsGraduates()
    {
        using var g = NewSchool();
        // Trace: 120 level-4 students reach grade 2, then the next call's new year moves them to
        // grade 3 and puts 100 new students in grade 1.
        AddGrade(g, 4, 120, 2);
        AddGrade(g, 2, 100, 1);   // 状态：120 名甲等高三（素质点够上名校）、100 名高一，六月初
        var seniors = g.Stage.SchoolInfo.StudentInfo.GetGradeInfo(3);
        seniors.SetQualtPoint(100000);
        g.Stage.TimeManager.Init(2, 6, 6);

        Play(g, () => Shows(g, "高考开始"));
        Assert.StartsWith("1-2学年高考开始了！本校共有120名高三学生参加考试，其中甲等120名", Text(g));
        g.ClickPopup(Middle);
        Assert.Equal(HTestState.In, seniors.HTestData.State);
        Play(g, () => Shows(g, "1-2学年高考顺利结束"));
        g.ClickPopup(Middle);
        Assert.Equal(HTestState.Over, seniors.HTestData.State);

        var seen = Play(g, () => Shows(g, "1-2学年高考成绩公布了"));
        Assert.Equal("6-23", Day(g));
        // The champion popup must be logged on 6-23 exactly when HTestData.First is set, quoting
        // the top score ScoreRank[0].
        Assert.Equal(seniors.HTestData.First, seen.Contains("6-23 高考状元: 喜报！1-2学年本校学生以" + seniors.HTestData.ScoreRank[0] + "分的成绩夺得全省高考状元！"));
        g.ClickPopup(Middle);
        var score = g.Stage.ScorePanel.GetComponent<ScoreControl>();
        Assert.Equal("1-2学年高考成绩", score.TitleText.text);
        Assert.Equal(120, Sum(score.RightList));
        score.OnCloseClick();

        seen = Play(g, () => Shows(g, "高考录取"));
        Assert.Equal("6-27", Day(g));
        // Universities with at least one admission, in the dictionary's order, each as name plus
        // count plus 人.
        var univs = seniors.HTestData.UnivDict.Where(p => p.Value > 0).Select(p => Conf.StudentUnivs[p.Key].name + p.Value + "人");
        Assert.Contains("6-27 名校录取: 喜报！1-2学年本校学生被名校录取：" + string.Join("，", univs) + "。", seen);
        g.ClickPopup(Middle);
        var admit = g.Stage.AdmitPanel.GetComponent<AdmitControl>();
        Assert.Equal(new[] { 120, 120 }, new[] { Numbers(admit.MsgText.text)[0], Sum(admit.LeftList) });   // 考生、名校录取
        admit.OnCloseClick();
        // After admission the seniors leave, so only the 100 in grade 1 remain.
        Assert.Equal("100人", Hud(g, "StudentText"));
    }
}

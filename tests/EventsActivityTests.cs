// 学年事件：活动、竞赛、大奖、经费（从新学校开始玩，点弹窗和打开的界面）
using System;
using System.Collections.Generic;
using System.Linq;
using HeadMaster.Conf;
using HeadMaster.Data;
using UnityEngine.UI;
using Xunit;

public class EventsActivityTests
{
    /// <summary>一个弹窗：出现的日期、标题、内容，点之前和之后的钱、学生压力</summary>
    public record Shown(string Date, string Title, string Content, long Before, long After, float EmotnBefore = 0, float EmotnAfter = 0);

    /// <summary>跑到 year-month-day 当天的弹窗都点完：招聘和 declines 里的标题点左键，其余有右键点右键，否则中键</summary>
    static List<Shown> PlayTo(Game game, int year, int month, int day, params string[] declines)
    {
        var shown = new List<Shown>();
        var stage = game.Stage;
        var time = stage.TimeManager;
        // The lambda runs repeatedly under game.RunUntil with a bound of 40000, and Assert.True
        // fails the test unless RunUntil reports success. Each pass handles at most one open panel
        // or one popup, then tests the date.
        Assert.True(game.RunUntil(() =>
        {
            // When AnswerPanels returns true, the popup branch is skipped for this pass, so panels
            // a popup opened are dealt with before the next popup is clicked.
            if (game.AnswerPanels()) { }
            else if (stage.PopupPanel.activeSelf)
            {
                var popup = game.Popup;
                var title = popup.TitleText.text;
                // The fixed salutation is removed so that assertions compare only the message
                // body.
                var content = popup.ContentText.text.Replace("校长大人:\n　　", "");
                // Money and total student emotion are read before the click and again after it, so
                // each Shown records what that one click changed.
                var money = stage.SchoolInfo.Money;
                var emotn = stage.SchoolInfo.StudentInfo.TotalEmotn;
                // Left is chosen only when that button is visible and the title contains 聘 or is
                // listed in declines; otherwise Right is chosen when visible, else Middle. With
                // declines of 春游, the spring outing question gets Left.
                game.ClickPopup(popup.LeftButton.gameObject.activeSelf && (title.Contains("聘") || declines.Contains(title)) ? PopupButton.Left
                    : popup.RightButton.gameObject.activeSelf ? PopupButton.Right : PopupButton.Middle);
                // The date is formatted without zero padding, for example 1-9-10, which is the
                // form that One and the tests match against.
                shown.Add(new Shown($"{time.CurrentYear}-{time.CurrentMonth}-{time.CurrentDay}", title, content, money, stage.SchoolInfo.Money, emotn, stage.SchoolInfo.StudentInfo.TotalEmotn));
                if (game.Popup.PromptText.gameObject.activeSelf) return true;   // 资金不足：交给测试
            }
            // Dates are compared as year*10000 + month*100 + day, so 2-5-10 becomes 20510 and
            // 1-12-31 becomes 11231. The run ends only once that day is reached and the stage is
            // in Work state.
            return time.CurrentYear * 10000 + time.CurrentMonth * 100 + time.CurrentDay >= year * 10000 + month * 100 + day
                && stage.State == StageState.Work;
        }, 40000));
        return shown;
    }

    /// <summary>
    /// Assert.Single fails unless exactly one popup matches both the date and the title, so an
    /// event that repeats or is missing breaks the test.
    /// </summary>
    static Shown One(List<Shown> shown, string date, string title) => Assert.Single(shown, s => s.Date == date && s.Title == title);

    [Fact]
    public void SchoolYearActivitiesAskHoldAndTeacherDay()
    {
        using var game = new Game();
        game.NewSchool("育才");
        var school = game.Stage.SchoolInfo;
        // 春游不组织，其余都举办
        var shown = PlayTo(game, 2, 5, 10, "春游");
        // The headcount is taken after the run, and every cost below is checked against it, so it
        // must equal the count at which each event was priced.
        int people = school.StudentInfo.ActiveCount + school.TeacherInfo.TotalCount;

        var teacher = One(shown, "1-9-10", "教师节");
        Assert.Equal("教师节到了，学校向全体教师致以节日的问候！本年度共表彰优秀教师0名，其中特级教师0名，高级教师0名。", teacher.Content);
        var ask = One(shown, "1-10-10", "秋游");
        Assert.Equal($"1-2学年的秋游季到了，组织全校师生秋游需要花费{50 * people}元，能缓解学生的学习压力，是否组织？", ask.Content);
        // Answering the question already deducts the cost: money drops by 50 per person on that
        // click.
        Assert.Equal(ask.Before - 50 * people, ask.After);
        var hold = One(shown, "1-10-24", "秋游");
        Assert.Equal($"1-2学年秋游顺利举行，花费{50 * people}元，全校师生度过了愉快的一天。", hold.Content);
        // Precision 5 rounds both values to five decimals before they are compared.
        Assert.Equal(hold.EmotnBefore * 0.7f, hold.EmotnAfter, 5);   // 秋游减压 30%
        // This guards against zero emotion, where 0 * 0.7 would pass the ratio check without
        // showing any relief.
        Assert.True(hold.EmotnAfter > 0);
        var sports = One(shown, "1-11-1", "秋季运动会");
        Assert.Equal($"1-2学年秋季运动会即将举办，需要经费{30 * people}元，是否举办？", sports.Content);
        Assert.Equal(sports.Before - 30 * people, sports.After);
        Assert.Equal($"1-2学年秋季运动会圆满落幕，花费{30 * people}元，同学们在赛场上释放了压力。", One(shown, "1-11-15", "秋季运动会").Content);
        // 春游没组织：不花钱，也没有举办的弹窗
        var spring = One(shown, "2-4-1", "春游");
        Assert.Equal(spring.Before, spring.After);
        Assert.DoesNotContain(shown, s => s.Date == "2-4-15");
        var spring_sports = One(shown, "2-4-25", "春季运动会");
        Assert.Equal(spring_sports.Before - 30 * people, spring_sports.After);
        var spring_hold = One(shown, "2-5-10", "春季运动会");
        Assert.Equal($"1-2学年春季运动会圆满落幕，花费{30 * people}元，同学们在赛场上释放了压力。", spring_hold.Content);
        Assert.Equal(spring_hold.EmotnBefore * 0.8f, spring_hold.EmotnAfter, 5);   // 运动会减压 20%
        // The sports flag is clear again after the spring meet has been reported.
        Assert.False(school.ActivityInfo.SportsFlag);
        // 校庆从第 10 年才有
        Assert.DoesNotContain(shown, s => s.Title == "校庆");
        // game.Printed collects the lines printed by the UI stub as path: text, so this checks
        // that the money label showed the final amount.
        Assert.Contains("GameControl/StagePanel/ShowControl/MoneyText: " + school.Money, game.Printed);
    }

    [Fact]
    public void SchoolDayFromYearTenAsksAndBringsDonation()
    {
        using var game = new Game();
        game.NewSchool("育才");
        var school = game.Stage.SchoolInfo;
        // The clock jumps to year 10, month 9, day 19, one day before the anniversary question.
        game.Stage.TimeManager.Init(10, 9, 19);
        var shown = PlayTo(game, 10, 9, 28);
        // The current level's wish_fee prices the celebration, and the donation is half of it by
        // integer division, so a fee of 30001 would bring back 15000.
        var wish = ConfManager.Instance.SchoolLevels[school.Level].wish_fee;
        var ask = One(shown, "10-9-20", "校庆");
        Assert.Equal($"今年是建校第10年，是否花费{wish}元举办校庆活动，邀请历届校友回校？", ask.Content);
        Assert.Equal(ask.Before - wish, ask.After);
        var hold = One(shown, "10-9-28", "校庆");
        Assert.Equal($"建校第10年校庆隆重举行，学校投入{wish}元，历届校友踊跃捐款，共计{wish / 2}元！", hold.Content);
        Assert.Equal(hold.Before + wish / 2, hold.After);
        Assert.False(school.ActivityInfo.SchoolDayFlag);
    }

    [Fact]
    public void ContestsEnterSkilledStudentsAndCountFirstPrizes()
    {
        using var game = new Game();
        game.NewSchool("育才");
        var school = game.Stage.SchoolInfo;
        PlayTo(game, 1, 9, 2);
        // 每科一名高一特长生，两名该科特级教师：必得一等奖
        var skills = new[] { StudentSkill.Math, StudentSkill.Physics, StudentSkill.Chemistry, StudentSkill.Biology, StudentSkill.Informatics };
        foreach (var skill in skills)
        {
            Assert.True(school.StudentInfo.AppendStudent(1, 2, skill));
            // The teacher level comes from the TeacherSLevel school parameter and the subject id
            // is the skill enum cast to int, so skill and subject numbering must agree.
            school.TeacherInfo.AppendTeacher(ConfManager.Instance.SchoolParams["TeacherSLevel"], (int)skill, 2);
        }
        var prestige = school.Prestige;
        var shown = PlayTo(game, 2, 5, 20);
        // title[..2] takes the first two characters, so 数学奥赛 gives 数学 in the expected sentence.
        foreach (var (date, title) in new[] { ("1-9-15", "数学奥赛"), ("1-9-18", "物理奥赛"), ("1-9-22", "化学奥赛"), ("1-9-25", "生物奥赛") })
            Assert.EndsWith($"本校共有1名{title[..2]}特长生参赛，其中高三0名、高二0名、高一1名。", One(shown, date, title).Content);
        // Unlike the four September contests, the informatics entry opens on 2-3-15 and lists only
        // second-year and first-year entrants.
        Assert.Equal("1-2学年全国青少年信息学奥林匹克竞赛开始报名，本校共有1名信息特长生参赛，其中高二0名、高一1名。", One(shown, "2-3-15", "信息学奥赛").Content);
        foreach (var (date, title) in new[] { ("1-11-20", "数学奥赛"), ("1-11-25", "物理奥赛"), ("1-12-1", "化学奥赛"), ("1-12-8", "生物奥赛"), ("2-5-20", "信息学奥赛") })
            Assert.Equal($"1-2学年{title}成绩揭晓，本校共有1名学生获得一等奖！", One(shown, date, title).Content);
        foreach (var skill in skills)
            Assert.Equal(1, school.StudentInfo.GetTotalCtest(skill));
        // The expected prestige of 100 comes from the five first prizes.
        Assert.Equal(100, school.StudentInfo.CalcCtestPrestige());
        Assert.True(school.Prestige > prestige);
    }

    [Fact]
    public void MedalsGoToGraduatesOfTheirSkill()
    {
        using var game = new Game();
        game.NewSchool("育才");
        var school = game.Stage.SchoolInfo;
        // 第 4 年：一届毕业生，每种特长 30 名
        game.Stage.TimeManager.Init(4, 7, 31);
        var skills = new[] { StudentSkill.Sport, StudentSkill.Math, StudentSkill.Physics, StudentSkill.Biology, StudentSkill.Chemistry, StudentSkill.Chinese };
        school.StudentInfo.EnterEnroll();
        foreach (var skill in skills)
            school.StudentInfo.AppendStudent(0, 2, skill, 30);
        // These four EnterNewYear calls run directly on StudentInfo, outside the clock, before
        // play resumes.
        for (int i = 0; i < 4; ++i)
            school.StudentInfo.EnterNewYear();
        var shown = PlayTo(game, 4, 10, 8);
        Assert.StartsWith("喜报！本校毕业生荣获菲尔兹数学奖", One(shown, "4-8-1", "菲尔兹奖").Content);
        Assert.StartsWith("喜报！本校毕业生在奥运会上夺得冠军", One(shown, "4-8-10", "奥运冠军").Content);
        // Assert.Equal on sequences compares element by element, so the four Nobel popups must
        // appear in exactly this order; each subject is cut from the text between 诺贝尔 and the next
        // 奖.
        Assert.Equal(new[] { "生理学或医学", "物理学", "化学", "文学" },
            shown.Where(s => s.Title == "诺贝尔奖").Select(s => s.Content.Split("诺贝尔")[1].Split("奖")[0]));
        foreach (var skill in skills)
            Assert.Equal(1, school.StudentInfo.MedalData.GetCount((int)skill));
        Assert.Equal(300, school.StudentInfo.CalcMedalPrestige());
        // Last takes the most recent SchoolText line, so the label must already show both the
        // raised prestige and the 区重点中学 level name.
        Assert.Equal("GameControl/StagePanel/ShowControl/SchoolText: 区重点中学（" + school.Prestige + "）", game.Printed.Last(l => l.Contains("SchoolText")));
    }

    [Fact]
    public void SponsorAndMonthlyPay()
    {
        using var game = new Game();
        game.NewSchool("育才");
        var school = game.Stage.SchoolInfo;
        game.Stage.TimeManager.Init(1, 7, 24);
        var shown = PlayTo(game, 1, 8, 1);
        Assert.Equal("7月即将结束，下月初要结算教师工资、设施维护费和师生生活费，请准备好资金。", One(shown, "1-7-25", "开支提醒").Content);
        // Wage and upkeep are read after the run. The expected total leaves out living costs
        // because July's living cost shows 0.
        int wage = school.TeacherInfo.TotalWage(), keep = school.HardwareInfo.GetKeepFee();
        var pay = One(shown, "1-8-1", "开支结算");
        Assert.Equal($"本次需支付教师工资{wage}元、设施维护费{keep}元，以及7月的师生生活费0元（每人每个教学日2元），合计{wage + keep}元。", pay.Content);
        Assert.Equal(pay.Before - wage - keep, pay.After);
        // ExpendFlag, which answering the reminder sets (see below), is clear again after the
        // settlement.
        Assert.False(school.ActivityInfo.ExpendFlag);

        // 同一天两个事件：点掉开支提醒后隔 PopupInter 才弹下一个
        game.Stage.TimeManager.Init(1, 9, 24);
        Assert.True(game.WaitPopup(20));
        Assert.Equal("开支提醒", game.Popup.TitleText.text);
        game.ClickPopup(PopupButton.Middle);
        Assert.True(school.ActivityInfo.ExpendFlag);
        Assert.False(game.Stage.PopupPanel.activeSelf);
        // Four frames after the click the next popup is still held back. It then shows within two
        // more frames, still on day 25.
        game.Frames(4);
        Assert.False(game.Stage.PopupPanel.activeSelf);
        Assert.True(game.WaitPopup(2));
        Assert.Equal("生物奥赛", game.Popup.TitleText.text);
        Assert.Equal(25, game.Stage.TimeManager.CurrentDay);
        game.ClickPopup(PopupButton.Middle);

        // Jumping to 2-1-4 lands one day before the annual sponsorship on 2-1-5, which pays 100000
        // here.
        game.Stage.TimeManager.Init(2, 1, 4);
        var sponsor = One(PlayTo(game, 2, 1, 5), "2-1-5", "年度赞助");
        Assert.Equal("1-2学年教育基金会向学校拨付年度赞助100000元。", sponsor.Content);
        Assert.Equal(sponsor.Before + 100000, sponsor.After);
        Assert.Contains("GameControl/StagePanel/ShowControl/MoneyText: " + school.Money, game.Printed);
    }

    [Fact]
    public void PayWithoutMoneyPromptsThenBreakClosesTheSchool()
    {
        using var game = new Game();
        game.NewSchool("育才");
        var school = game.Stage.SchoolInfo;
        game.Stage.TimeManager.Init(1, 7, 24);
        PlayTo(game, 1, 7, 25);
        // This leaves exactly 1000, which must be too little for the settlement on 1-8-1.
        Assert.True(school.DecreaseMoney((int)school.Money - 1000));
        // PlayTo returns as soon as the shortage prompt appears, so the settlement popup is still
        // open for the steps below.
        PlayTo(game, 1, 8, 1);
        // 资金不足：弹窗留着，提示
        var popup = game.Popup;
        Assert.Equal("开支结算", popup.TitleText.text);
        Assert.True(popup.PromptText.gameObject.activeSelf);
        Assert.Equal("资金不足！", popup.PromptText.text);
        Assert.Equal(1000, school.Money);
        // 宣布破产：先问，取消回到弹窗，确认则关校
        var prompt = game.Stage.PromptPanel.GetComponent<PromptControl>();
        // On a shortage, the left button leads to the bankruptcy confirmation instead of paying.
        game.ClickPopup(PopupButton.Left);
        Assert.Equal("确认因为破产而关闭学校吗？", prompt.ContentText.text);
        Game.Click(prompt.CancelButton);
        Assert.False(game.Stage.PromptPanel.activeSelf);
        Assert.True(game.Stage.PopupPanel.activeSelf);
        game.ClickPopup(PopupButton.Left);
        Game.Click(prompt.ConfirmButton);
        Assert.False(game.Stage.PromptPanel.activeSelf);
        Assert.False(game.Stage.PopupPanel.activeSelf);
        Assert.True(game.Stage.OverPanel.activeSelf);
        Assert.True(school.Break);
        Assert.Equal(StageState.Init, game.Stage.State);
        // The summary reflects the state at closing: 0 years run, 0 students, and the 1000 left.
        Assert.Equal($"育才高中于1年8月1日破产\n历经0载\n当前教师{school.TeacherInfo.TotalCount}人，学生0人\n学校为普通中学\n剩余人民币1000元\n",
            game.Stage.OverPanel.GetComponent<OverControl>().ContentText.text);
        // Because the stage is back in Init state, the clock does not move: after 20 more frames
        // the day is still 1.
        game.Frames(20);
        Assert.Equal(1, game.Stage.TimeManager.CurrentDay);
    }
}

// HandleControl 的菜单与各管理界面：打开时列表有内容，操作改变学校数据，拒绝时显示提示
using HeadMaster.Conf;
using HeadMaster.Data;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test starts a fresh school through Running and drives HandleControl's panels by calling
/// their click handlers directly, then checks both the rebuilt list texts and the school data.
/// Money figures are traced from a starting balance of 1000000, which the sponsor test bears out
/// because one 20000 gift gives 1020000.
/// </summary>
public class ScreensTests
{
    // 列表第 i 项的第 c 个子节点：文字 / 按钮
    private static string T(ListControl list, int i, int c) => Game.TextOf(list.transform.GetChild(i), c);
    /// <summary>
    /// Row i of a list is transform child i, and c picks a child inside that row, so a reordered
    /// row layout shifts every index used in these tests.
    /// </summary>
    private static Button B(ListControl list, int i, int c) => list.transform.GetChild(i).GetChild(c).GetComponent<Button>();
    /// <summary>
    /// Expected prompts are read from the same config the game uses, so the assertions follow any
    /// change to the config text.
    /// </summary>
    private static string Key(string key) => ConfManager.Instance.PromptKeys[key];

    /// <summary>过 n 天：弹窗点中间按钮，开支照付，其余接受/拒绝；界面照默认作答</summary>
    private static void PlayDays(Game game, int n, bool accept = false)
    {
        int days = 0;
        // Days are counted through the OnDayChange event, so n is measured from the moment of the
        // call, whatever the current date is.
        HeadMaster.Base.TimeEvent count = () => days++;
        game.Stage.TimeManager.OnDayChange += count;
        Assert.True(game.RunUntil(() =>
        {
            // When AnswerPanels returns true, the popup branch is skipped for that frame.
            // Otherwise a visible popup is closed with its middle button if that is shown. If not,
            // it gets Right when accept is set or when the title is the ExpendPay one, so expenses
            // are always paid, and Left in every other case.
            if (game.AnswerPanels()) { }
            else if (game.Stage.PopupPanel.activeSelf)
                game.ClickPopup(game.Popup.MiddleButton.gameObject.activeSelf ? PopupButton.Middle
                    : accept || game.Popup.TitleText.text == ConfManager.Instance.PopupMsgs["ExpendPay"].title ? PopupButton.Right : PopupButton.Left);
            return days >= n;
        }, n * 100));
        // Unsubscribing stops this closure from running on every later day change.
        game.Stage.TimeManager.OnDayChange -= count;
    }

    /// <summary>
    /// NewSchool leaves the stage in Work state, as the title tests check, so each test begins with
    /// the clock running.
    /// </summary>
    private static Game Running() { var game = new Game(); game.NewSchool("育才"); return game; }

    [Fact]
    public void MenuPausesPanelsToggleComeBackAndExitGoesHome()
    {
        using var game = Running();
        var h = game.Handle;
        // OnMenuClick toggles the menu: this call pauses the stage, and the second call below
        // returns it to Work.
        h.OnMenuClick();
        Assert.Equal(StageState.Pause, game.Stage.State);
        h.OnSchoolClick();
        // Opening the teacher panel replaces the school panel while the menu stays open.
        h.OnTeacherClick();
        Assert.True(h.MenuPanel.activeSelf && h.TeacherPanel.activeSelf && !h.SchoolPanel.activeSelf);
        h.OnSchoolClick();
        // The achievement screen hides both the menu and the school panel, and closing it restores
        // both.
        h.OnAchieveClick();
        Assert.False(h.MenuPanel.activeSelf || h.SchoolPanel.activeSelf);
        h.AchieveControl.OnCloseClick();
        Assert.True(h.MenuPanel.activeSelf && h.SchoolPanel.activeSelf);
        h.OnMenuClick();
        Assert.Equal(StageState.Work, game.Stage.State);
        h.OnMenuClick();
        h.OnSystemClick();
        // Exit from the system panel returns to the title: the start panel shows, and the stage
        // and menu panels are hidden.
        h.OnExitClick();
        Assert.True(game.Control.StartPanel.activeSelf && !game.Control.StagePanel.activeSelf);
        Assert.False(h.MenuPanel.activeSelf || h.SystemPanel.activeSelf);
    }

    [Fact]
    public void BuildUpgradeAndExpandTakeMoneyAndFinishAfterTheirDays()
    {
        using var game = Running();
        var b = game.Handle.BuildControl;
        var school = game.Stage.SchoolInfo;
        game.Handle.OnBuildClick();
        // Total area 10000 and used area 5500 are a new school's starting figures.
        Assert.Equal("10000/5500", b.TotalAreaText.text + "/" + b.UsedAreaText.text);

        Game.Click(B(b.RightList, 4, 1));                  // 建造图书馆
        Game.Click(b.ConfirmButton);
        // The library costs 200000 (1000000 down to 800000) and adds 1000 to the used area.
        Assert.Equal(800000, school.Money);
        Assert.Equal("6500", b.UsedAreaText.text);
        Assert.Equal("简易图书馆", T(b.LeftList, 4, 0));

        Game.Click(B(b.LeftList, 0, 3));                   // 升级教学楼
        Game.Click(b.ConfirmButton);
        // The teaching building upgrade costs 180000 (800000 down to 620000).
        Assert.Equal(620000, school.Money);

        b.OnExpandClick();
        // Expansion level 1 costs 450000 (620000 down to 170000) and adds 5000 area.
        b.LevelDrop.value = 1;
        Game.Click(b.ConfirmButton);
        Assert.Equal(170000, school.Money);
        Assert.Equal(15000, school.Area);
        b.OnCloseClick();

        // After 44 days GetHardware(5, 5) is still in Build state; one more day finishes the work.
        PlayDays(game, 44);
        Assert.Equal(HardwareState.Build, school.HardwareInfo.GetHardware(5, 5).State);
        PlayDays(game, 1);
        game.Handle.OnBuildClick();
        // Reopening the panel rebuilds the list, which now names the upgraded teaching building.
        Assert.Equal("标准教学楼", T(b.LeftList, 0, 0));
        Assert.False(b.LeftList.transform.GetChild(4).GetChild(2).gameObject.activeSelf);
    }

    [Fact]
    public void BuildRefusalsShowTheirPrompt()
    {
        using var game = Running();
        var b = game.Handle.BuildControl;
        var school = game.Stage.SchoolInfo;
        game.Handle.OnBuildClick();
        Assert.False(b.PromptPanel.activeSelf);
        // Each build clicks button 1 of the row and then confirms; any refusal appears only after
        // the confirm.
        void Build(int index) { Game.Click(B(b.RightList, index, 1)); Game.Click(b.ConfirmButton); }
        // A refusal leaves the prompt visible and the money unchanged at the given figure.
        void Refused(string prompt, long money)
        {
            Assert.Equal(prompt, b.PromptText.text);
            Assert.True(b.PromptText.gameObject.activeSelf);
            Assert.Equal(money, school.Money);
        }
        // Two gyms cost 600000 together, leaving 400000, so the third build is refused for area
        // alone.
        Build(6);
        Build(6);                                            // 两座体育馆：占地 9500
        Build(5);
        Refused("学校面积不够！", 400000);
        b.OnExpandClick();
        Game.Click(b.ConfirmButton);                         // 扩建 2000
        // The default expansion cost 200000 (400000 down to 200000) and raised the area to 12000.
        // The 2500 now free fits a gym, so this refusal comes from the money.
        Build(6);
        Refused("建造费用不足！", 200000);
        // The upgrade takes 180000, leaving 20000, which covers neither the next upgrade nor
        // another expansion.
        Game.Click(B(b.LeftList, 0, 3));
        Game.Click(b.ConfirmButton);                         // 升级教学楼 180000
        Game.Click(B(b.LeftList, 1, 3));
        Game.Click(b.ConfirmButton);
        Refused("升级费用不足！", 20000);
        b.OnExpandClick();
        Game.Click(b.ConfirmButton);
        Refused("扩建费用不足！", 20000);
        // A refused expansion leaves the area at 12000.
        Assert.Equal(12000, school.Area);
        Game.Click(b.CancelButton);
        Game.Click(B(b.LeftList, 1, 3));                   // 下一个对话框不带上次的拒绝
        Assert.False(b.PromptText.gameObject.activeSelf);
    }

    [Fact]
    public void CorporationsChangeOnlyDuringATermWithinTheFunds()
    {
        using var game = Running();
        var c = game.Handle.CorporControl;
        var list = c.ListControl;
        var school = game.Stage.SchoolInfo;
        var p = c.PromptControl;
        game.Handle.OnCorporClick();
        // No prompt is open when the panel first shows.
        Assert.False(p.gameObject.activeSelf);
        // 3.00 is the total corporation fund. Before a term starts, any create or dissolve click
        // gets the TeachLimit prompt.
        Assert.Equal("3.00", c.TotalText.text);
        Game.Click(B(list, 0, 4));
        Assert.Equal(Key("TeachLimit"), p.ContentText.text);
        Game.Click(p.MiddleButton);

        // Within a term, creating 文学社 asks with id 1, cost 1 and total 3. Confirming spends one
        // point, shown as 2.00 with a change of -1.00, and the button switches to dissolve.
        school.TeachStart(false);
        Game.Click(B(list, 0, 4));
        Assert.Equal(string.Format(Key("CorporCreate"), "文学社", 1, 3), p.ContentText.text);
        Game.Click(p.ConfirmButton);
        Assert.True(school.CorporInfo.HasExist(1));
        Assert.Equal("2.00-1.00", c.TotalText.text + c.ChangeText.text);
        Assert.Equal("解散", Game.TextOf(list.transform.GetChild(0).GetChild(4), 0));

        // After TeachStop even dissolving is refused. In the next term the same button dissolves
        // at once, with no confirm step.
        school.TeachStop();
        Game.Click(B(list, 0, 4));
        Assert.Equal(Key("TeachLimit"), p.ContentText.text);
        Game.Click(p.MiddleButton);
        Assert.True(school.CorporInfo.HasExist(1));
        school.TeachStart(false);
        Game.Click(B(list, 0, 4));
        Assert.False(school.CorporInfo.HasExist(1));

        // Once the 2-point robot club leaves 1.00, the basketball button is disabled.
        Game.Click(B(list, 3, 4));                         // 机器人社占 2 点
        Game.Click(p.ConfirmButton);
        Assert.Equal("1.00", c.TotalText.text);
        Assert.False(B(list, 4, 4).enabled);               // 篮球队要 2 点
        // Creating 文学社 again uses the last point.
        Game.Click(B(list, 0, 4));
        Game.Click(p.ConfirmButton);                       // 经费用完，已有的社团仍可解散
        Assert.Equal("0.00", c.TotalText.text);
        Assert.Equal("解散", Game.TextOf(list.transform.GetChild(3).GetChild(4), 0));
        Game.Click(B(list, 3, 4));
        Assert.False(school.CorporInfo.HasExist(4));
    }

    [Fact]
    public void PoliciesCostAndLastAndATriggerStartsItsEvents()
    {
        using var game = Running();
        var pc = game.Handle.PolicyControl;
        var list = pc.ListControl;
        var policy = game.Stage.SchoolInfo.PolicyInfo;
        var p = pc.PromptControl;
        game.Handle.OnPolicyClick();
        Assert.False(p.gameObject.activeSelf);
        // Policy row 0 costs 20000 and registers policy id 2.
        Game.Click(B(list, 0, 2));
        Game.Click(p.ConfirmButton);
        Assert.Equal(980000, game.Stage.SchoolInfo.Money);
        Assert.True(policy.HasExist(2));
        Assert.Equal("心理辅导", T(list, 1, 1));           // 同类只显示已实施的
        // Clicking the button of an active policy removes it without any confirm step.
        Game.Click(B(list, 0, 2));
        Assert.False(policy.HasExist(2));

        // Row 4 costs 100000 (980000 down to 880000), after which GetPolicy(6) returns 60.
        Game.Click(B(list, 4, 2));
        Game.Click(p.ConfirmButton);
        Assert.Equal(880000, game.Stage.SchoolInfo.Money);
        Assert.Equal(60, policy.GetPolicy(6));
        pc.OnCloseClick();
        // Closing the panel lets time run until a popup appears.
        Assert.True(game.WaitPopup());
        Assert.Equal(2, game.Stage.TimeManager.CurrentDay);  // 猎头招聘 7/3 才开始，政策让它提前
        Assert.Equal("教师招聘", game.Popup.TitleText.text);

        game.ClickPopup(PopupButton.Middle);
        // Taking 870000 off 880000 leaves 10000, below the 50000 weekend class, so confirm shows
        // MoneyLess and nothing is added.
        game.Stage.SchoolInfo.DecreaseMoney(870000);
        game.Handle.OnPolicyClick();
        Game.Click(B(list, 1, 2));                         // 周末补课 50000
        Game.Click(p.ConfirmButton);
        Assert.Equal(Key("MoneyLess"), p.PromptText.text);
        Assert.False(policy.HasExist(3));
    }

    [Fact]
    public void OverviewFiguresAndPublicity()
    {
        using var game = Running();
        var s = game.Handle.StatusControl;
        var school = game.Stage.SchoolInfo;
        var p = s.PromptControl;
        school.CourseInfo.SetCourse(1, 6);
        game.Handle.OnDetailClick();
        Assert.False(p.gameObject.activeSelf);
        Assert.Equal(school.Prestige.ToString(), s.PrestigeText.text);
        Assert.Equal("48000", s.WagefeeText.text);

        s.OnPublicClick();
        // The publicity question fills its config template with 0, 150000, the school level name
        // and the 50000 cost. Confirming charges 50000 and records it as PublicCost.
        Assert.Equal(string.Format(Key("PublicAsk"), 0, 150000, "普通中学", 50000), p.ContentText.text);
        Game.Click(p.ConfirmButton);
        Assert.Equal(950000, school.Money);
        Assert.Equal(50000, school.ActivityInfo.PublicCost);

        // Each detail button refills the same ListControl, so the row and column checked differ
        // from view to view.
        s.OnPrestigeClick();
        Assert.Equal(school.GetPrestige(3).ToString(), T(s.ListControl, 2, 2));
        s.OnKeepfeeClick();
        Assert.Equal("1500", T(s.ListControl, 3, 2));
        s.OnWagefeeClick();
        Assert.Equal("16", T(s.ListControl, 0, 1));
        s.OnCourseClick();
        Assert.Equal("12", T(s.ListControl, 0, 2));

        // Taking 920000 off 950000 leaves 30000, below the 50000 cost, so the refusal shows and
        // PublicCost stays at 50000.
        school.DecreaseMoney(920000);
        s.OnPublicClick();
        Game.Click(p.ConfirmButton);
        Assert.Equal(Key("MoneyLess"), p.PromptText.text);
        Assert.Equal(50000, school.ActivityInfo.PublicCost);
    }

    [Fact]
    public void TeachersUpgradeWithGrowAndFireWithFee()
    {
        using var game = Running();
        var t = game.Handle.TdetailControl;
        var teachers = game.Stage.SchoolInfo.TeacherInfo;
        var p = t.PromptControl;
        game.Handle.OnTDetailClick();
        Assert.False(p.gameObject.activeSelf);
        // Left row 1 selects math. In the right list, child 2 of a row asks for promotion and
        // child 3 asks for firing.
        Game.Click(t.LeftList.transform.GetChild(1).GetComponent<Button>());   // 数学

        Game.Click(B(t.RightList, 4, 2));
        // Promotion needs 200 math growth while the school has 0, so confirm is refused and Cancel
        // closes the dialog.
        Assert.Equal(string.Format(Key("TeacherUp"), "二级教师", "数学", 200, "数学", 0, "数学"), p.ContentText.text);
        Game.Click(p.ConfirmButton);
        Assert.Equal("数学教研成长值不足，无法晋升！", p.PromptText.text);
        Game.Click(p.CancelButton);
        // After 250 growth is added to subject 2, the same promotion succeeds, and row 3 shows one
        // teacher.
        teachers.UpdTeachGrow(2, 250);
        Game.Click(B(t.RightList, 4, 2));
        Game.Click(p.ConfirmButton);
        Assert.Equal(1, teachers.SubjectLevelCount(2, 2));
        Assert.Equal("1", T(t.RightList, 3, 1));

        Game.Click(B(t.RightList, 4, 3));
        // Firing costs 5000 (1000000 down to 995000) and lowers the HUD count to 15.
        Assert.Equal(string.Format(Key("TeacherFire"), "二级教师", "数学", 5000), p.ContentText.text);
        Game.Click(p.ConfirmButton);
        Assert.Equal(995000, game.Stage.SchoolInfo.Money);
        Assert.Equal("15人", game.Stage.ShowControl.TeacherText.text);
        // Row 3 now holds the only math teacher, so its fire button gives a refusal instead of a
        // fee question.
        Game.Click(B(t.RightList, 3, 3));
        Assert.Equal("数学老师只剩一名了，不能再解雇！", p.ContentText.text);
    }

    [Fact]
    public void StudentsListGradesAndLevelCounts()
    {
        using var game = Running();
        var sd = game.Handle.SdetailControl;
        var students = game.Stage.SchoolInfo.StudentInfo;
        // With accept set, every popup that has no middle button is answered with Right.
        PlayDays(game, 20, true);                            // 7/5 起每 3-6 天一批新生报名
        Assert.True(students.TotalCount > 0);
        game.Handle.OnSDetailClick();
        // Left row 0 is the new-student entry. Right row 0 first shows the total count, and shows
        // GradeCount(0) once that entry is clicked.
        Assert.Equal("新生", T(sd.LeftList, 0, 0));
        Assert.Equal(students.TotalCount.ToString(), T(sd.RightList, 0, 1));
        Assert.Equal(students.LevelCount(2).ToString(), T(sd.RightList, 3, 1));
        Game.Click(sd.LeftList.transform.GetChild(0).GetComponent<Button>());
        Assert.Equal(students.GradeCount(0).ToString(), T(sd.RightList, 0, 1));
    }

    [Fact]
    public void AchievementsListContestAndMedalCounts()
    {
        using var game = Running();
        var a = game.Handle.AchieveControl;
        var students = game.Stage.SchoolInfo.StudentInfo;
        game.Handle.OnAchieveClick();
        // With no medals and no contest results, the prompt text is shown instead of rows.
        Assert.True(a.PromptText.gameObject.activeSelf);
        a.OnCloseClick();

        // One count for medal 2 and three physics contest counts for grade 0 are added;
        // EnterEnroll runs before GetGradeInfo(0) is read.
        students.MedalData.AddCount(2, 1);
        students.EnterEnroll();
        students.GetGradeInfo(0).CTestData.AddCount((int)StudentSkill.Physics, 3);
        game.Handle.OnAchieveClick();
        Assert.False(a.PromptText.gameObject.activeSelf);
        // Row 0 holds the medal, and row 1 puts the contest name and its count in separate
        // columns.
        Assert.Equal("菲尔兹数学奖", T(a.ListControl, 0, 1));
        Assert.Equal("物理奥赛一等奖3", T(a.ListControl, 1, 1) + T(a.ListControl, 1, 2));
    }

    [Fact]
    public void SoundSwitchesRememberedAcrossARestart()
    {
        using (var game = Running())
        {
            var sound = SoundControl.Instance;
            game.Handle.OnSetupClick();
            Assert.True(sound.EffctOpenBtn.activeSelf && sound.MusicOpenBtn.activeSelf);
            // Turning both switches off sets the AudioSource volume to 0.
            sound.EffctOpenClick();
            sound.MusicOpenClick();
            Assert.True(sound.EffctCloseBtn.activeSelf && sound.MusicCloseBtn.activeSelf);
            Assert.Equal(0f, sound.GetComponent<AudioSource>().volume);
            game.Handle.SetupControl.OnCloseClick();
        }
        // The second Game is created with clean: false. Its SoundControl comes up with both
        // switches closed, as they were set before the restart, and reopening effects restores
        // volume 1.
        using var again = new Game(clean: false);
        var restarted = SoundControl.Instance;
        Assert.True(restarted.EffctCloseBtn.activeSelf && restarted.MusicCloseBtn.activeSelf);
        restarted.EffctCloseClick();
        Assert.True(restarted.EffctOpenBtn.activeSelf && restarted.GetComponent<AudioSource>().volume == 1f);
    }

    [Fact]
    public void SponsorAddsMoneyOnceAMonth()
    {
        using var game = Running();
        var sp = game.Handle.SponsorControl;
        // The first click in a month adds 20000 and opens a dialog that holds the stage in Special
        // state until its middle button is clicked.
        game.Handle.OnAddClick();
        Assert.Equal(1020000, game.Stage.SchoolInfo.Money);
        Assert.Equal("感谢星辰游戏对学校的支持，学校获得赞助20000元！", sp.ContentText.text);
        Assert.Equal(StageState.Special, game.Stage.State);
        Game.Click(sp.MiddleButton);
        // A second click in the same month shows DisableSponsor and leaves the money at 1020000.
        game.Handle.OnAddClick();
        Assert.Equal(Key("DisableSponsor"), sp.ContentText.text);
        Assert.Equal(1020000, game.Stage.SchoolInfo.Money);
    }
}

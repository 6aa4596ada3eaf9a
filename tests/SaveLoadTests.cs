// 存档：存档位、保存与读取、重开与删除、重启后读回、破产的学校
using System;
using System.Collections;
using System.Linq;
using HeadMaster.Conf;
using HeadMaster.Data;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The second Game in each test is created with clean false, so it reads the slots and autosave
/// that the first one wrote.
/// </summary>
public class SaveLoadTests
{
    /// <summary>
    /// Slots are numbered from 1. In a used slot children 3, 4 and 5 load, reopen and delete; child
    /// 6 creates.
    /// </summary>
    static Transform Slot(Game game, int n) => game.Start.SaveControl.ListPanel.transform.GetChild(n - 1);
    static Button SlotButton(Game game, int n, int index) => Slot(game, n).GetChild(index).GetComponent<Button>();
    static Transform Auto(Game game) => game.Start.SaveControl.AutoPanel.transform;
    static string Date(Game game) => $"{game.Stage.TimeManager.CurrentYear}/{game.Stage.TimeManager.CurrentMonth}/{game.Stage.TimeManager.CurrentDay}";

    /// <summary>键排好序的存档内容，便于比较</summary>
    static string Canon(object o)
    {
        if (o is Hashtable h) return "{" + string.Join(",", h.Keys.Cast<object>().Select(k => k.ToString()).OrderBy(k => k, StringComparer.Ordinal).Select(k => k + ":" + Canon(h[k]))) + "}";
        if (o is ArrayList a) return "[" + string.Join(",", a.Cast<object>().Select(Canon).OrderBy(s => s, StringComparer.Ordinal)) + "]";
        return Convert.ToString(o, System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The three packed parts the save must restore exactly.
    /// </summary>
    static string Packed(Game game) => Canon(game.Stage.SchoolInfo.Pack()) + Canon(game.Stage.EventManager.Pack()) + Canon(game.Stage.EventProducer.Pack());

    [Fact]
    public void SavedSlotShowsItsSchoolAndContinuesAfterRestart()
    {
        using (var game = new Game())
        {
            game.NewSchool("育才");
            // Ten frames after creation the date is 1/7/2.
            game.Frames(10);
            Assert.Equal("1/7/2", Date(game));
            var school = game.Stage.SchoolInfo;
            Assert.True(school.DecreaseArea(1000));      // 面积减少；不够减时拒绝
            Assert.Equal(ConfManager.Instance.SchoolParams["AreaInit"] - 1000, school.Area);
            Assert.False(school.DecreaseArea(school.Area + 1));
            game.Handle.OnSaveClick();
            // The 7-3 popup triggers the autosave, so the manual slot holds 7/2 and the autosave
            // 7/3.
            Assert.True(game.WaitPopup());              // 7月3日的招聘通知，自动存档到这一天
            game.ClickPopup(PopupButton.Middle);
            game.Frames(1);
            game.Handle.OnExitClick();
            Assert.True(game.Control.StartPanel.activeSelf);
            Assert.False(game.Control.StagePanel.activeSelf);
        }
        using (var game = new Game(clean: false))
        {
            game.Start.OnStartClick();
            game.Frames(1);
            Assert.Contains("GameControl/StartPanel/SaveControl/ListPanel/Save1/Save1_0: 育才高中", game.Printed);
            Assert.Contains("GameControl/StartPanel/SaveControl/ListPanel/Save1/Save1_1: 1年7月2日", game.Printed);
            Assert.Equal("1年7月3日", Game.TextOf(Auto(game), 2));
            // A used slot shows load, reopen and delete and hides create; the unused slot 2 shows
            // create.
            Assert.True(SlotButton(game, 1, 3).gameObject.activeSelf && SlotButton(game, 1, 4).gameObject.activeSelf && SlotButton(game, 1, 5).gameObject.activeSelf);
            Assert.False(SlotButton(game, 1, 6).gameObject.activeSelf);
            Assert.True(SlotButton(game, 2, 6).gameObject.activeSelf);   // 没存过的位：创建按钮

            Game.Click(SlotButton(game, 1, 3));
            game.Frames(1);
            Assert.Contains("GameControl/StagePanel/ShowControl/NameText: 育才高中", game.Printed);
            Assert.Contains("GameControl/StagePanel/ShowControl/DayText: 2", game.Printed);
            Assert.Contains("GameControl/StagePanel/ShowControl/MoneyText: " + ConfManager.Instance.SchoolParams["MoneyInit"], game.Printed);
            Assert.Equal(StageState.Work, game.Stage.State);
            Assert.Equal(ConfManager.Instance.SchoolParams["AreaInit"], game.Stage.SchoolInfo.Area);   // 读档只补足不足的面积
            // Loading from 7/2 reaches the 7-3 popup again within 20 frames.
            Assert.True(game.WaitPopup(20));             // 日子接着走，又到7月3日
            Assert.Equal("1/7/3", Date(game));
        }
    }

    [Fact]
    public void AutosaveKeepsAllTheSchoolHeldAndItsPendingEvent()
    {
        string saved;
        using (var game = new Game())
        {
            game.NewSchool("育才");
            var school = game.Stage.SchoolInfo;
            // Fills most parts of the school so that Packed compares more than default values.
            school.TeacherInfo.AppendTeacher(3, 2, 2);
            school.StudentInfo.EnterEnroll();
            school.StudentInfo.AppendStudent(0, 2, StudentSkill.Math, 5);
            school.StudentInfo.AppendStudent(0, 1, StudentSkill.None, 40);
            var grade = school.StudentInfo.GetGradeInfo(0);
            grade.GenerateScore(1, 1, ScoreType.MidTerm, 1);
            grade.GenerateScore(1);
            grade.CTestData.AddCount(2, 1);
            grade.SetQualtPoint(12.5f);
            school.StudentInfo.MedalData.AddCount(MedalType.Physics, 1);
            school.HardwareInfo.BuildHardware(1, 1);
            school.CourseInfo.SetCourse(1, 5);
            school.CorporInfo.AddCorpor(2);
            school.PolicyInfo.SetPolicy(2, 30);
            school.ActivityInfo.AddPublicCost(50000);
            school.ActivityInfo.EmployHandle();
            school.EnrollInfo.StartEnroll(100, 3000);
            school.EnrollInfo.EnrollStat(new System.Collections.Generic.Dictionary<int, int> { { 2, 5 } }, 15000, 5);
            // Waiting for the popup triggers the autosave; the snapshot is taken at that moment,
            // and it holds the pending HeadEmployStart event.
            Assert.True(game.WaitPopup());
            saved = Packed(game);
            Assert.Contains("HeadEmployStart", saved);
        }
        using (var game = new Game(clean: false))
        {
            game.Start.OnStartClick();
            // Auto child 3 loads the autosave.
            Game.Click(Auto(game).GetChild(3).GetComponent<Button>());
            game.Frames(1);
            Assert.Equal(saved, Packed(game));
            Assert.Equal(1, game.Control.DataManager.GetIdent());
            Assert.True(game.Stage.PopupPanel.activeSelf);
            Assert.Contains("GameControl/StagePanel/PopupPanel/TitleText: 教师招聘", game.Printed);
            // 45 is the 5 plus 40 students added above.
            Assert.Contains("GameControl/StagePanel/ShowControl/StudentText: 45人", game.Printed);
            Assert.Contains($"GameControl/StagePanel/ShowControl/TeacherText: {game.Stage.SchoolInfo.TeacherInfo.TotalCount}人", game.Printed);
        }
    }

    [Fact]
    public void ReopenAndDeleteAskThenActOnTheSlot()
    {
        using (var game = new Game())
        {
            game.NewSchool("育才");
            game.Handle.OnSaveClick();
            game.Handle.OnExitClick();
            game.Start.OnStartClick();
            var save = game.Start.SaveControl;

            // Child 4 only asks; Cancel closes the question and leaves the school in the slot.
            Game.Click(SlotButton(game, 1, 4));
            Assert.True(save.NextPanel.activeSelf);
            Assert.Equal("确认重开育才高中存档吗？", save.ContentText.text);
            Game.Click(save.CancelButton);
            Assert.False(save.NextPanel.activeSelf);
            Assert.Equal("育才高中", Game.TextOf(Slot(game, 1), 0));

            Game.Click(SlotButton(game, 1, 4));
            Game.Click(save.ConfirmButton);
            // Confirming a reopen removes slot 1 at once, before the new school is created.
            Assert.Null(game.Control.DataManager.Get(1));   // 重开先删掉旧存档
            Assert.False(save.gameObject.activeSelf);
            Assert.True(game.Control.CreatePanel.activeSelf);
            game.Frames(1);
            var create = game.Control.CreatePanel.GetComponent<CreateManager>();
            create.OnYesClick();
            create.NameInput.text = "明德";
            create.OnDoClick();
            Assert.True(game.RunUntil(() =>
            {
                if (game.Stage.State == StageState.Guide) game.Stage.GuideControl.OnButtonClick();
                return game.Stage.State == StageState.Work;
            }, 2000));
            game.Handle.OnSaveClick();
            game.Handle.OnExitClick();
            game.Start.OnStartClick();
            Assert.Equal("明德高中", Game.TextOf(Slot(game, 1), 0));

            Game.Click(SlotButton(game, 1, 5));
            Assert.Equal("确认删除明德高中存档吗？", save.ContentText.text);
            Game.Click(save.ConfirmButton);
            Assert.False(save.NextPanel.activeSelf);
            // After deletion the slot shows create again and no load button; the restart below
            // checks that this persists.
            Assert.True(SlotButton(game, 1, 6).gameObject.activeSelf);
            Assert.False(SlotButton(game, 1, 3).gameObject.activeSelf);
        }
        using (var game = new Game(clean: false))
        {
            game.Start.OnStartClick();
            Assert.True(SlotButton(game, 1, 6).gameObject.activeSelf);
            Assert.Null(game.Control.DataManager.Get(1));
        }
    }

    [Fact]
    public void BrokenSchoolOpensOnTheOverScreen()
    {
        using (var game = new Game())
        {
            game.NewSchool("育才");
            // 一路放弃、知道了、默认招生，直到8月1日的开支结算
            Assert.True(game.RunUntil(() =>
            {
                if (game.Stage.EnrollPanel.activeSelf) game.Stage.EnrollPanel.GetComponent<EnrollControl>().OnConfirmClick();
                if (!game.Stage.PopupPanel.activeSelf) return false;
                if (game.Popup.TitleText.text == "开支结算") return true;
                game.ClickPopup(game.Popup.MiddleButton.gameObject.activeSelf ? PopupButton.Middle : PopupButton.Left);
                return false;
            }, 2000));
            // Left on the settlement and then the prompt's Confirm lead to the over screen with
            // Break set.
            game.ClickPopup(PopupButton.Left);
            var prompt = game.Stage.PromptPanel.GetComponent<PromptControl>();
            Game.Click(prompt.ConfirmButton);
            Assert.True(game.Stage.OverPanel.activeSelf);
            Assert.True(game.Stage.SchoolInfo.Break);
            game.Stage.OverPanel.GetComponent<OverControl>().OnExitClick();
            Assert.True(game.Control.StartPanel.activeSelf);
        }
        using (var game = new Game(clean: false))
        {
            game.Start.OnStartClick();
            // The autosave holds the bankruptcy date.
            Assert.Equal("1年8月1日", Game.TextOf(Auto(game), 2));
            Game.Click(Auto(game).GetChild(3).GetComponent<Button>());
            // After loading, 20 frames leave the stage in Init on the over screen, with no popup
            // and the date unchanged.
            game.Frames(20);
            Assert.True(game.Stage.OverPanel.activeSelf);
            Assert.False(game.Stage.PopupPanel.activeSelf);
            Assert.Equal(StageState.Init, game.Stage.State);
            Assert.Equal("1/8/1", Date(game));
            Assert.StartsWith("育才高中于1年8月1日破产", game.Stage.OverPanel.GetComponent<OverControl>().ContentText.text);
        }
    }
}

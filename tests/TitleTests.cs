/*
 * Covers the title screen and the first days of play: the start panel and empty save slots with no
 * server, create steps that refuse an empty name, and a new school whose HUD, autosave and July
 * hiring popup change as days pass. Each test builds its own Game and checks panel states or the
 * path-and-text lines the game has printed.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TitleTests
{
    [Fact]
    public void NewSchoolFromTitleShowsHudAndStartsAfterGuide()
    {
        using var game = new Game();
        Assert.True(game.Control.StartPanel.activeSelf);
        Assert.False(game.Control.StagePanel.activeSelf);
        game.Start.OnStartClick();
        var slot = game.Start.SaveControl.ListPanel.transform.GetChild(0);
        Assert.True(slot.GetChild(6).gameObject.activeSelf);   // 空位：创建按钮
        Assert.False(slot.GetChild(3).gameObject.activeSelf);  // 没有继续按钮

        game.NewSchool("育才");
        // Printed lines pair an object path with its text, so the HUD checks match the full path.
        Assert.Contains("GameControl/StagePanel/ShowControl/NameText: 育才高中", game.Printed);
        Assert.Contains("GameControl/StagePanel/ShowControl/MonthText: 7", game.Printed);
        // A new school starts with the MoneyInit config value, and the clock running.
        Assert.Equal(HeadMaster.Conf.ConfManager.Instance.SchoolParams["MoneyInit"], game.Stage.SchoolInfo.Money);
        Assert.Equal(StageState.Work, game.Stage.State);
    }

    [Fact]
    public void TitleRunsWithoutServerAndShowsEmptySlots()
    {
        using var game = new Game();
        var image = game.Control.StartPanel.GetComponent<ImageControl>().ShowImage;
        var alpha = image.color.a;
        // Thirty frames run even though the login request fails; after them the title image has a
        // sprite and a changed alpha.
        game.Frames(30);                                       // 登录请求失败也照常跑帧
        Assert.NotNull(image.sprite);
        Assert.NotEqual(alpha, image.color.a);
        Assert.True(game.Control.StartPanel.activeSelf);
        game.Start.OnStartClick();
        var auto = game.Start.SaveControl.AutoPanel.transform;
        Assert.True(auto.GetChild(0).gameObject.activeSelf);  // 自动存档：空标题
        Assert.False(auto.GetChild(3).gameObject.activeSelf);
        var list = game.Start.SaveControl.ListPanel.transform;
        // Every slot in the save list shows its create button.
        Assert.All(Enumerable.Range(0, list.childCount), i => Assert.True(list.GetChild(i).GetChild(6).gameObject.activeSelf));
    }

    [Fact]
    public void EmptyNameStaysOnCreateSteps()
    {
        using var game = new Game();
        game.Start.OnStartClick();
        Game.Click(game.Start.SaveControl.ListPanel.transform.GetChild(1).GetChild(6).GetComponent<Button>());
        game.Frames(1);
        var create = game.Control.CreatePanel.GetComponent<CreateManager>();
        // OnNoClick and OnOkClick step through panels 2 and 3. OnDoClick with no name entered
        // prints the prompt and keeps the create panel open, without showing the stage.
        create.OnNoClick();
        Assert.True(create.Step2Panel.activeSelf);
        create.OnOkClick();
        Assert.True(create.Step3Panel.activeSelf);
        create.OnDoClick();
        game.Frames(1);
        Assert.Contains("GameControl/CreatePanel/PromptText: 请先输入名称！", game.Printed);
        Assert.True(game.Control.CreatePanel.activeSelf);
        Assert.False(game.Control.StagePanel.activeSelf);
        Assert.Equal(2, game.Control.DataManager.GetIdent());
    }

    [Fact]
    public void DaysMoveTheHudAndAutosave()
    {
        using var game = new Game();
        game.NewSchool("育才");
        // Ten frames reach day 2, which appears on the HUD and in the autosave.
        game.Frames(10);
        Assert.Contains("GameControl/StagePanel/ShowControl/DayText: 2", game.Printed);
        Assert.Equal(2, game.Control.DataManager.GetAuto().Day);
        Assert.Contains("GameControl/StagePanel/ShowControl/PromptObj: " + HeadMaster.Conf.ConfManager.Instance.PromptMsgs[0].info, game.Printed);
        // 7月的猎头推荐：聘用一位，人数与资金随之变化
        Assert.True(game.RunUntil(() =>
        {
            // Popups without a right button are closed with Middle, and the loop stops at the
            // first popup that offers Right, within 400 frames.
            if (!game.Stage.PopupPanel.activeSelf) return false;
            if (game.Popup.RightButton.gameObject.activeSelf) return true;
            game.ClickPopup(PopupButton.Middle);
            return false;
        }, 400));
        var money = game.Stage.SchoolInfo.Money;
        // Hiring raises the HUD count to 17 and lowers the money; one frame is run so the HUD
        // prints the new values.
        game.ClickPopup(PopupButton.Right);
        game.Frames(1);
        Assert.Contains("GameControl/StagePanel/ShowControl/TeacherText: 17人", game.Printed);
        Assert.Contains("GameControl/StagePanel/ShowControl/MoneyText: " + game.Stage.SchoolInfo.Money, game.Printed);
        Assert.True(game.Stage.SchoolInfo.Money < money);
    }
}

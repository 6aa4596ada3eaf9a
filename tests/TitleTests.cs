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
        Assert.Contains("GameControl/StagePanel/ShowControl/NameText: 育才高中", game.Printed);
        Assert.Contains("GameControl/StagePanel/ShowControl/MonthText: 7", game.Printed);
        Assert.Equal(HeadMaster.Conf.ConfManager.Instance.SchoolParams["MoneyInit"], game.Stage.SchoolInfo.Money);
        Assert.Equal(StageState.Work, game.Stage.State);
    }
}

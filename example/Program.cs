// The start: does the host's part that Unity does when it loads the game's scene (no scene file
// exists here), then runs frames. Usage: dotnet run --project example [frames]
using UnityEngine;

public static class Program
{
    /// <summary>建场景：各物体挂上游戏脚本；CreatePanel、StagePanel 先不激活</summary>
    public static GameControl BuildScene()
    {
        new GameObject("SoundControl").AddComponent<SoundControl>();
        var game = new GameObject("GameControl").AddComponent<GameControl>();
        game.CreatePanel.SetActive(false);
        game.StagePanel.SetActive(false);
        var start = game.StartPanel.AddComponent<StartManager>();
        game.StartPanel.AddComponent<ImageControl>();
        game.CreatePanel.AddComponent<CreateManager>();
        var stage = game.StagePanel.AddComponent<StageManager>();
        game.StagePanel.AddComponent<HandleControl>();
        // 代码会数的子节点：三个存档位，三个年级按钮
        for (int i = 1; i <= 3; ++i)
            new GameObject("Save" + i).transform.SetParent(start.SaveControl.ListPanel.transform);
        var grades = stage.ScorePanel.GetComponent<ScoreControl>().UpPanel.transform.GetChild(0);
        for (int i = 1; i <= 3; ++i)
            new GameObject("Grade" + i).transform.SetParent(grades);
        return game;
    }

    public static void Main(string[] args)
    {
        BuildScene();
        Engine.RunFrames(args.Length > 0 ? int.Parse(args[0]) : 100);
    }
}

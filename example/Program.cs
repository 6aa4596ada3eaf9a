// The start: does the host's part that Unity does when it loads the game's scene (no scene file
// exists here), then runs frames. Usage: dotnet run --project example [frames]
using UnityEngine;

public static class Program
{
    /// <summary>建场景：各物体挂上游戏脚本；CreatePanel、StagePanel 及代码打开的界面先不激活</summary>
    public static GameControl BuildScene()
    {
        // SoundControl becomes a root before GameControl, and each frame gathers Behaviours from
        // the roots in the order they were added, so SoundControl's Start and Update run ahead of
        // GameControl's in every frame.
        new GameObject("SoundControl").AddComponent<SoundControl>();
        // GameControl's root is active, so this AddComponent first creates a child object for each
        // empty public engine-type field, such as StartPanel, CreatePanel and StagePanel, and then
        // runs Awake and OnEnable; the panels therefore exist by the next line.
        var game = new GameObject("GameControl").AddComponent<GameControl>();
        // These panels are switched off before their scripts are added, so AddComponent on them
        // runs no Awake or OnEnable; those run later, when code activates the panel.
        game.CreatePanel.SetActive(false);
        game.StagePanel.SetActive(false);
        // StartPanel stays active, so StartManager's Awake and OnEnable run inside this call.
        var start = game.StartPanel.AddComponent<StartManager>();
        game.StartPanel.AddComponent<ImageControl>();
        game.CreatePanel.AddComponent<CreateManager>();
        var stage = game.StagePanel.AddComponent<StageManager>();
        var handle = game.StagePanel.AddComponent<HandleControl>();
        // 场景里起初隐藏、由代码打开的界面
        foreach (var panel in new GameObject[] { stage.PopupPanel, stage.EnrollPanel, stage.CoursePanel,
            stage.ScorePanel, stage.AdmitPanel, stage.OverPanel, stage.PromptPanel, stage.GuideControl.gameObject,
            handle.BuildControl.gameObject, handle.TdetailControl.gameObject, handle.SdetailControl.gameObject,
            handle.SetupControl.gameObject, handle.StatusControl.gameObject, handle.PolicyControl.gameObject,
            handle.CorporControl.gameObject, handle.RankControl.gameObject, handle.SponsorControl.gameObject,
            handle.AchieveControl.gameObject, handle.BuildControl.PromptPanel, handle.BuildControl.PromptText.gameObject,
            handle.TdetailControl.PromptControl.gameObject, handle.StatusControl.PromptControl.gameObject,
            handle.PolicyControl.PromptControl.gameObject, handle.CorporControl.PromptControl.gameObject })
            panel.SetActive(false);
        // 代码会数的子节点：三个存档位，三个年级按钮
        for (int i = 1; i <= 3; ++i)
            new GameObject("Save" + i).transform.SetParent(start.SaveControl.ListPanel.transform);
        // GetComponent adds a ScoreControl if the ScorePanel object lacks one, and GetChild(0)
        // creates an empty first child under UpPanel if it has none, so the three grade objects
        // always have a parent to go under.
        var grades = stage.ScorePanel.GetComponent<ScoreControl>().UpPanel.transform.GetChild(0);
        for (int i = 1; i <= 3; ++i)
            new GameObject("Grade" + i).transform.SetParent(grades);
        return game;
    }

    public static void Main(string[] args)
    {
        BuildScene();
        // The first argument sets the frame count and defaults to 100; int.Parse throws on text
        // that is not a whole number.
        Engine.RunFrames(args.Length > 0 ? int.Parse(args[0]) : 100);
    }
}

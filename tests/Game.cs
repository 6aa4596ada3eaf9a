// 测试用：与 example 同一场景，像玩家一样点按钮、跑帧
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// ModuleInitializer runs before any test in the assembly, so these variables are set before the
/// first scene is built.
/// </summary>
public static class TestSetup
{
    /// <summary>
    /// Includes the process id, so concurrent test processes use separate save folders.
    /// </summary>
    public static readonly string DataDir = Path.Combine(Path.GetTempPath(), "headmaster-tests-" + Environment.ProcessId);

    [ModuleInitializer]
    internal static void Init()
    {
        // 存档放到临时目录；服务器地址经代理指向本机
        Environment.SetEnvironmentVariable("HEADMASTER_DATA", DataDir);
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:8080");
    }
}

/// <summary>
/// Engine and StageManager.Instance are static, so only one Game may be live at a time; tests run
/// serially and dispose each Game before making the next.
/// </summary>
public class Game : IDisposable
{
    /// <summary>
    /// Every line passed to Engine.Render while this game is live, in "path: text" form.
    /// </summary>
    public readonly List<string> Printed = new List<string>();
    public GameControl Control;

    public StageManager Stage => StageManager.Instance;
    public HandleControl Handle => Control.StagePanel.GetComponent<HandleControl>();
    public StartManager Start => Control.StartPanel.GetComponent<StartManager>();
    public PopupControl Popup => Stage.PopupPanel.GetComponent<PopupControl>();

    /// <summary>新开一局：clean 为真时清空存档</summary>
    public Game(bool clean = true)
    {
        // Clears the previous scene before anything else.
        Engine.Clear();
        if (clean)
        {
            // Only when clean is true are PlayerPrefs wiped and .txt saves deleted; Game(clean:
            // false) reads what an earlier Game wrote.
            PlayerPrefs.DeleteAll();
            foreach (var f in Directory.GetFiles(TestSetup.DataDir, "*.txt")) File.Delete(f);
        }
        // Set before BuildScene so that lines printed while the scene is built are captured.
        Engine.Render = line => Printed.Add(line);
        Control = Program.BuildScene();
        Engine.RunFrames(2);
    }

    public void Dispose()
    {
        Engine.Clear();
        // Sends output back to the console so that later frames do not add to this disposed game's
        // list.
        Engine.Render = Console.WriteLine;
    }

    public void Frames(int count) => Engine.RunFrames(count);

    /// <summary>跑帧直到条件成立（最多 max 帧）</summary>
    public bool RunUntil(Func<bool> done, int max = 20000)
    {
        // done is checked before each frame and once more after the last. It returns false only if
        // the condition still fails after max frames; with max 0 it only checks.
        for (int i = 0; i < max; ++i)
        {
            if (done()) return true;
            Engine.Frame();
        }
        return done();
    }

    public static void Click(Button button)
    {
        // activeInHierarchy also fails when a parent is hidden; interactable is not checked, and
        // onClick is invoked directly.
        Assert.True(button.gameObject.activeInHierarchy, button.name + " is not shown");
        button.onClick.Invoke();
    }

    /// <summary>物体下第 index 个子节点上的文字</summary>
    public static string TextOf(Transform item, int index) => item.GetChild(index).GetComponent<Text>().text;

    /// <summary>标题画面 → 存档位的创建按钮 → 起名 → 走完引导</summary>
    public void NewSchool(string name, int slot = 1)
    {
        Start.OnStartClick();
        // Child 6 of the slot row is its create button, which is shown only for an empty slot.
        Click(Start.SaveControl.ListPanel.transform.GetChild(slot - 1).GetChild(6).GetComponent<Button>());
        Frames(1);
        var create = Control.CreatePanel.GetComponent<CreateManager>();
        create.OnYesClick();
        create.NameInput.text = name;
        create.OnDoClick();
        Frames(1);
        Assert.True(RunUntil(() =>
        {
            // Presses the guide button each frame until the stage reaches Work, with at most 2000
            // frames.
            if (Stage.State == StageState.Guide) Stage.GuideControl.OnButtonClick();
            return Stage.State == StageState.Work;
        }, 2000));
    }

    /// <summary>事件打开的界面照默认作答：招生确认，课程补满第一科后确认，成绩、录取关闭；答了返回真</summary>
    public bool AnswerPanels()
    {
        // Only the first active panel in this order is answered per call.
        var s = Stage;
        if (s.EnrollPanel.activeSelf) s.EnrollPanel.GetComponent<EnrollControl>().OnConfirmClick();
        else if (s.CoursePanel.activeSelf)
        {
            var course = s.CoursePanel.GetComponent<CourseControl>();
            while (course.OverplusText.text != "0") Click(course.ListControl.transform.GetChild(0).GetChild(2).GetComponent<Button>());
            course.OnConfirmClick();
        }
        else if (s.ScorePanel.activeSelf) s.ScorePanel.GetComponent<ScoreControl>().OnCloseClick();
        else if (s.AdmitPanel.activeSelf) s.AdmitPanel.GetComponent<AdmitControl>().OnCloseClick();
        else return false;
        return true;
    }

    /// <summary>等下一个弹窗（跑着日子）</summary>
    public bool WaitPopup(int max = 20000) => RunUntil(() => Stage.PopupPanel.activeSelf, max);

    /// <summary>点弹窗上显示的按钮（左、中、右）</summary>
    public void ClickPopup(PopupButton which)
    {
        var popup = Popup;
        // Any value other than Left or Right clicks Middle.
        Click(which == PopupButton.Left ? popup.LeftButton : which == PopupButton.Right ? popup.RightButton : popup.MiddleButton);
    }
}

// 服务器：存档上传排名、排行榜；服务器替身由测试自己启动（子进程），结束时停掉
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test runs against a GameServer process started from the solution's stubs folder, keeps its
/// records in a freshly deleted file and kills the process in finally; the other test runs with no
/// server.
/// </summary>
public class ServerTests
{
    /// <summary>启动服务器替身（记录存到临时文件），等它应答</summary>
    private static Process StartServer(string data)
    {
        // Walks up from the test output directory until it finds the folder holding
        // HeadMaster.slnx.
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "HeadMaster.slnx"))) dir = dir.Parent;
        // The configuration name is taken from the output path, so the server build of the same
        // configuration is launched.
        var config = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;   // tests/bin/<Configuration>/net10.0
        var info = new ProcessStartInfo("dotnet", Path.Combine(dir.FullName, "stubs", "GameServer", "bin", config, "net10.0", "GameServer.dll"));
        // GAMESERVER_DATA passes the records file path to the server.
        info.Environment["GAMESERVER_DATA"] = data;
        info.RedirectStandardOutput = true;
        var server = Process.Start(info);
        // Redirected output is drained asynchronously with a no-op handler, so the server does not
        // stall on a full output pipe.
        server.OutputDataReceived += (s, e) => { };
        server.BeginOutputReadLine();
        // Polls the login endpoint without a proxy for up to 10 seconds. A refused connection
        // surfaces from .Result as AggregateException and is retried after 100 ms; a reply
        // containing "code":0 means the server is ready.
        using var http = new HttpClient(new HttpClientHandler { UseProxy = false });
        var clock = Stopwatch.StartNew();
        while (clock.ElapsedMilliseconds < 10000 && !server.HasExited)
        {
            try { if (http.GetStringAsync("http://127.0.0.1:8080/login.php?plat_id=1").Result.Contains("\"code\":0")) return server; }
            catch (AggregateException) { Thread.Sleep(100); }
        }
        // On timeout or early exit, the process is killed if it is still running, and then the
        // exception is thrown.
        if (!server.HasExited) server.Kill();
        throw new TimeoutException("GameServer did not answer (is port 8080 taken?)");
    }

    /// <summary>跑帧等网络应答（真实时间，最多几秒）</summary>
    private static bool WaitReal(Func<bool> done, int ms = 5000)
    {
        var clock = Stopwatch.StartNew();
        // Frames run about every 5 ms of real time so network callbacks can complete; the check
        // after the loop gives the result.
        while (!done() && clock.ElapsedMilliseconds < ms)
        {
            Engine.Frame();
            Thread.Sleep(5);
        }
        return done();
    }

    /// <summary>
    /// A null text counts as empty, so the comparison and the failure message never see null.
    /// </summary>
    private static string Prompt(Game game) => game.Stage.ShowControl.PromptObj.GetComponent<Text>().text ?? "";

    private static void SaveAndWaitRank(Game game, string name, int rank, int win)
    {
        game.Handle.OnSaveClick();
        // The expected HUD prompt is the RankPrompt template filled with the school's full name,
        // its rank and the third figure passed in.
        var expected = string.Format(HeadMaster.Conf.ConfManager.Instance.PromptKeys["RankPrompt"], name, rank, win);
        Assert.True(WaitReal(() => Prompt(game) == expected), "HUD prompt: " + Prompt(game));
    }

    [Fact]
    public void TwoSchoolsSavedGetRankPromptAndRankingListsThemByPrestige()
    {
        var data = Path.Combine(TestSetup.DataDir, "records.json");
        // Deleting the records file first makes the ranking start empty.
        File.Delete(data);
        var server = StartServer(data);
        try
        {
            using var game = new Game();
            game.NewSchool("育才", 1);
            int low = game.Stage.SchoolInfo.Prestige;
            SaveAndWaitRank(game, "育才高中", 1, 0);

            // 第二所学校：做三次宣传（每次花普通中学的 public_cost）加声望，排到第一
            game.Handle.OnExitClick();
            game.NewSchool("启明", 2);
            game.Handle.OnDetailClick();
            var status = game.Handle.StatusControl;
            // Three publicity purchases raise prestige, so the second school ranks above the
            // first.
            for (int i = 0; i < 3; ++i)
            {
                status.OnPublicClick();
                Game.Click(status.PromptControl.ConfirmButton);
            }
            status.OnCloseClick();
            int high = game.Stage.SchoolInfo.Prestige;
            Assert.True(high > low, $"prestige {high} not above {low}");
            SaveAndWaitRank(game, "启明高中", 1, 1);

            game.Handle.OnRankClick();
            var rank = game.Handle.RankControl;
            var first = string.Format(HeadMaster.Conf.ConfManager.Instance.PromptKeys["RankShow"], 1);
            Assert.True(WaitReal(() => rank.RankText.text == first), "RankText: " + rank.RankText.text);
            Assert.False(rank.PromptText.gameObject.activeSelf);
            Assert.True(rank.ListControl.gameObject.activeSelf);
            var list = rank.ListControl.transform;
            // Only active rows are read, each as its first four texts joined with |, and the
            // higher-prestige school must come first.
            var rows = Enumerable.Range(0, list.childCount).Select(list.GetChild).Where(t => t.gameObject.activeSelf)
                .Select(t => string.Join("|", Enumerable.Range(0, 4).Select(i => Game.TextOf(t, i)))).ToList();
            Assert.Equal(new[] {
                "1|启明高中|" + HeadMaster.Conf.ConfManager.Instance.GetSchoolLevel(high).name + "|1-7-1",
                "2|育才高中|" + HeadMaster.Conf.ConfManager.Instance.GetSchoolLevel(low).name + "|1-7-1" }, rows);
        }
        finally
        {
            // Kill followed by WaitForExit ends the server process before the test returns.
            server.Kill();
            server.WaitForExit();
        }
    }

    [Fact]
    public void WithoutServerRankingShowsDashesAndSavingWorks()
    {
        using var game = new Game();
        game.NewSchool("育才", 1);
        // Slot 1 holds no data until OnSaveClick, which still saves locally with no server
        // running.
        Assert.Null(GameControl.Instance.DataManager.Get(1));
        game.Handle.OnSaveClick();
        Assert.NotNull(GameControl.Instance.DataManager.Get(1));

        game.Handle.OnRankClick();
        var rank = game.Handle.RankControl;
        var dashes = string.Format(HeadMaster.Conf.ConfManager.Instance.PromptKeys["RankShow"], "--");
        // Without a server the rank shows "--", the prompt takes the place of the list, and no
        // upload message is printed.
        Assert.True(WaitReal(() => rank.RankText.text == dashes), "RankText: " + rank.RankText.text);
        Assert.True(rank.PromptText.gameObject.activeSelf);
        Assert.False(rank.ListControl.gameObject.activeSelf);
        Assert.DoesNotContain(game.Printed, l => l.Contains("成绩已上传"));
    }
}

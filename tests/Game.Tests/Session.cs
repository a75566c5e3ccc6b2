using System;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the game as the player program runs it: the player's scene builders, a 540x960
/// screen, a save folder of its own and an English machine; the log is kept for the test.
/// </summary>
public sealed class Session : IDisposable
{
    readonly TextWriter console = Console.Out;
    readonly StringWriter log = new StringWriter();
    public readonly string SaveDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    public Session()
    {
        Host.Reset();
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", SaveDir);
        Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
        Screen.width = 540;
        Screen.height = 960;
        Console.SetOut(log);
        Scenes.Register();
    }

    public string Log { get { return log.ToString(); } }

    public void Start(string scene, float seconds = 2f)
    {
        Assert.True(Host.LoadScene(scene));
        Host.Run(seconds);
    }

    /// <summary>Restarts the program on the same save folder.</summary>
    public void Restart(string scene, float seconds = 2f)
    {
        Host.Quit();
        Host.Reset();
        Scenes.Register();
        Start(scene, seconds);
    }

    /// <summary>Writes a save made from a new one, before the game starts.</summary>
    public void Prepare(Action<UserGameData> edit)
    {
        UserGameData save = new UserGameData();
        save.Init();
        edit(save);
        save.Save();
    }

    /// <summary>From the title's play button into the stage, as a player gets there.</summary>
    public StageMain EnterStage()
    {
        Start("title");
        Click("PlayButton");
        Host.Run(2.5f);
        return GameObject.Find("StageMain").GetComponent<StageMain>();
    }

    public static UserGameData Save { get { return SystemCommon.GetInstance().userGameData; } }

    /// <summary>Drags down over the paw until the condition holds; false if it never does.</summary>
    public static bool PullUntil(Func<bool> done, int maxPulls = 3000)
    {
        for (int i = 0; i < maxPulls && !done(); i++)
            Host.Drag(270, 300, 270, 30, 0.2f);
        return done();
    }

    /// <summary>Runs frames until the condition holds; false if it does not within the time.</summary>
    public static bool RunUntil(Func<bool> done, float seconds = 60f)
    {
        for (float t = 0; t < seconds && !done(); t += Host.FrameLength)
            Host.Step();
        return done();
    }

    public void Click(string name) { Assert.Null(Host.Click(name)); }

    public bool Shows(string line) { return Host.Show().Contains(line); }

    /// <summary>The text shown by the Text object of this name, or null when it is not shown.</summary>
    public static string Text(string name)
    {
        string line = Host.Show().Find(l => l.StartsWith("text " + name + ": ", StringComparison.Ordinal));
        return line?.Substring(("text " + name + ": ").Length);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        string errors = string.Join("\n", Host.Errors);
        Host.Reset();
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
        if (Directory.Exists(SaveDir))
            Directory.Delete(SaveDir, true);
        Assert.True(errors.Length == 0, "scripts threw:\n" + errors);
    }
}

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

    public void Click(string name) { Assert.Null(Host.Click(name)); }

    public bool Shows(string line) { return Host.Show().Contains(line); }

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

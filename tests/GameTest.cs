using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets its own save folder and a fresh scene built by GameStart, driven through the
/// player loop's own commands.
/// </summary>
public abstract class GameTest : IDisposable
{
    readonly string dataPath = Path.Combine(Path.GetTempPath(), "WallCleanTests", Guid.NewGuid().ToString("N"));
    protected StringWriter output;

    protected GameTest()
    {
        Start();
    }

    /// <summary>Builds and loads a new scene on the same save, as a new start of the game does.</summary>
    protected void Start()
    {
        PlayerLoop.Reset();
        Application.persistentDataPath = dataPath;
        output = new StringWriter();
        PlayerLoop.Output = output;
        GameStart.Build();
        PlayerLoop.Load();
    }

    protected void Restart()
    {
        PlayerLoop.Quit();
        Start();
    }

    public void Dispose()
    {
        var errors = output.ToString().Split('\n').Where(l => l.StartsWith("Error")).ToArray();
        PlayerLoop.Reset();
        PlayerLoop.Output = Console.Out;
        if (Directory.Exists(dataPath))
        {
            Directory.Delete(dataPath, true);
        }
        Assert.Empty(errors);
    }

    protected void Do(params string[] commands)
    {
        foreach (var command in commands)
        {
            PlayerLoop.Execute(command);
        }
    }

    protected static AppController App => UnityEngine.Object.FindObjectOfType<AppController>();
    protected static SavedData Saved => App.savedDataController.SavedData;
    protected static int Currency => App.GetCurrencies();
    protected static CleanableSurface Wall => App.coreGame.cleanController.toClean[0];

    protected static int Count(SavedDataTUType type) => Saved.inventory.GetCount(type);

    /// <summary>What `screen` shows for the object at that path, or null when it shows nothing.</summary>
    protected static string Shown(string path)
    {
        var line = PlayerLoop.Screenshot().Split('\n').FirstOrDefault(l => l.StartsWith(path + ": "));
        return line?.Substring(path.Length + 2).TrimEnd('\r');
    }

    /// <summary>Swipes row after row over the wall in the middle of the screen until it is cleaned.</summary>
    protected void CleanWall(int step = 30)
    {
        for (int y = 765; y <= 1160; y += step)
        {
            Do($"swipe 380 {y} 700 {y} 8");
        }
        Do("wait 1");
    }

    protected void Tap(Vector3 world)
    {
        var p = Camera.main.WorldToScreenPoint(world);
        Do($"swipe {(int)p.x} {(int)p.y} {(int)p.x} {(int)p.y} 1");
    }

    protected void Debug(params string[] buttons)
    {
        Do("click DebugToggle");
        Do(buttons.Select(b => "click " + b).ToArray());
        Do("click DebugToggle");
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test runs a freshly started game: its own PlayerPrefs folder, no objects, the data read anew.
public abstract class GameTest : IDisposable
{
    protected readonly List<string> Logs = new List<string>();
    protected readonly List<string> Errors = new List<string>();
    readonly string folder = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        PlayerPrefs.Folder = folder;
        EngineLoop.Reset();
        DataContainer<Data.Root>.Data = null;
        // A world map left entered by the last test must not hear this test's clicks.
        typeof(LevelItem).GetField("onClickLevel", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Application.logMessageReceived += OnLog;
    }

    void OnLog(string text, string stack, LogType type)
    {
        Logs.Add(text);
        if (type != LogType.Log)
            Errors.Add(text);
    }

    protected static Data.Root Root { get { return DataContainer<Data.Root>.Data; } }

    protected static void Run(float seconds) { EngineLoop.Advance(seconds); }

    // The game restarts: what was saved is read back.
    protected static void Restart()
    {
        EngineLoop.Reset();
        DataContainer<Data.Root>.Data = null;
        PlayerPrefs.Folder = PlayerPrefs.Folder;
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        EngineLoop.Reset();
        if (Directory.Exists(folder))
            Directory.Delete(folder, true);
    }
}

using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on a fresh stand-in engine with a data folder of its own.
/// </summary>
public abstract class EngineTest : IDisposable
{
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    protected EngineTest()
    {
        Environment.SetEnvironmentVariable("STANDIN_DATA_PATH", dataPath);
        Environment.SetEnvironmentVariable("STANDIN_SCREEN", null);
        Environment.SetEnvironmentVariable("STANDIN_LANGUAGE", null);
        Environment.SetEnvironmentVariable("STANDIN_GAME_SERVER", null);
        Engine.Reset();
        PluginLog.Reset();
    }

    public void Dispose()
    {
        Engine.Reset();
        Directory.Delete(dataPath, true);
    }
}

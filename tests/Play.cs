// The tests' fixture: a host with its own PlayerPrefs file, a seeded Random and the game's static
// state reset, as at a fresh start of the program.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Play : IDisposable
{
    protected readonly StringWriter output = new StringWriter();
    protected readonly Host host;
    readonly string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");

    protected Play()
    {
        PlayerPrefs.path = prefs;
        UnityEngine.Random.InitState(7);
        Debug.quiet = true;
        LoadingHandler.flagToTarget = 0;
        LevelLoader.choosedLevel = 1;
        LevelLoader.controlPanel = null;
        LevelLoader.levels = null;
        AndroidJavaClass.payAnswerCode = 1;
        host = new Host(output);
    }

    /// <summary>Runs the commands and returns what the host printed meanwhile.</summary>
    protected string Run(params string[] commands)
    {
        int from = output.GetStringBuilder().Length;
        foreach (string c in commands)
            host.Run(c);
        return output.ToString().Substring(from);
    }

    /// <summary>Restarts the program on the same PlayerPrefs file.</summary>
    protected void Restart()
    {
        PlayerPrefs.path = prefs;
        LoadingHandler.flagToTarget = 0;
        LevelLoader.choosedLevel = 1;
        LevelLoader.levels = null;
        host.Start();
    }

    public void Dispose() { File.Delete(prefs); }
}

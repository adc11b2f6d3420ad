using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game from a fresh state through the example's scene, with its own saved
/// data folder, and fails when its run logged an exception.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Application.persistentDataPath = DataDir;
    }

    /// <summary>Starts (or restarts) the game with the data saved so far.</summary>
    protected void Start(bool steamRunning = true)
    {
        Program.Start(() => SteamManager.clientRunning = steamRunning);
    }

    protected static string Run(params string[] commands)
    {
        string output = "";
        foreach (string c in commands) output += Program.Run(c);
        return output;
    }

    /// <summary>From the main menu into the spot, as a player clicks it.</summary>
    protected static Spot PlaySpot(string name)
    {
        Run("click MenuCanvas/Menu_Main OnStartGamePressed", "wait 0.5",
            "click MenuCanvas/Menu_SpotSelection OnSpotSelected \"" + name + "\"", "wait 0.6");
        return Manager.spots.GetCurrentSpot();
    }

    protected static T Find<T>(string path) { return GameObject.Find(path).GetComponent<T>(); }

    public void Dispose()
    {
        Assert.Empty(EngineLoop.exceptions);
        Debug.sink = System.Console.WriteLine;
        EngineLoop.Reset();
        Directory.Delete(DataDir, true);
    }
}

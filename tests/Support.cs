using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game through the console host's own scenes, each test in a fresh data folder.</summary>
static class Game
{
    public static string NewDataPath() => Directory.CreateTempSubdirectory("game-test").FullName;

    /// <summary>Loads the game's scene straight away (scene 0 only plays the loading screen before it) and runs a frame.</summary>
    public static string Start(string dataPath = null)
    {
        dataPath ??= NewDataPath();
        ConsoleHost.Start(dataPath, 1);
        EngineHost.Frame();
        return dataPath;
    }

    public static T Get<T>() => GameObject.Find("Command").GetComponent<T>();
    public static void Run(string commands) { foreach (string line in commands.Split('\n')) ConsoleHost.Execute(line); }
}

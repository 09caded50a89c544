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

    /// <summary>A new player's first Play opens the how-to popup, whose Play starts the round.</summary>
    public const string FirstPlay = "click PlayButton\nclick HowToPlayButton";

    public static T Get<T>() => GameObject.Find("Command").GetComponent<T>();
    public static void Run(string commands) { foreach (string line in commands.Split('\n')) ConsoleHost.Execute(line); }
}

/// <summary>Plays as a player would: presses the key of the lane of the highest platform still below the stack.</summary>
static class Player
{
    static readonly string[] keys = { "w", "d", "s", "a" };

    /// <summary>Runs frames until done() holds or the time is up, moving toward platforms when catching.</summary>
    public static void Play(System.Func<bool> done, float seconds = 60f, bool catching = true)
    {
        StripSpawner spawner = Game.Get<StripSpawner>();
        for (int frame = 0; frame < seconds * EngineHost.FrameRate && !done(); frame++)
        {
            Strip next = null;
            foreach (GameObject go in spawner.StripsSpawned)
            {
                Strip s = go == null ? null : go.GetComponent<Strip>();
                if (s != null && s.stripType == Strip.STRIP_TYPE.PLATFORM && s.Position >= 0 && s.transform.position.y < 0f && s.transform.position.y > -12f
                    && (next == null || s.transform.position.y > next.transform.position.y)) next = s;
            }
            if (catching && next != null && spawner.currentPlayerLocation != next.Position) EngineHost.PressKey(keys[next.Position]);
            EngineHost.Frame();
        }
    }
}

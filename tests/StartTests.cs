/*
 * Checks start-up from scene 0 through the loading screen into the game scene, and that a first
 * run writes a save that the next start on the same folder reads back.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    [Fact]
    public void LoadingScreenFadesIntoTheGameWithTheMainMenu()
    {
        ConsoleHost.Start(Game.NewDataPath());
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        // At 1.2 seconds the loading screen is still up; by 3.2 seconds scene 1 is active, showing
        // the main menu, a best score of 0 and a logged zero save.
        Game.Run("wait 1.2");
        Assert.True(GameObject.Find("LoadingScreen").activeSelf);
        Game.Run("wait 2\nshow");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Contains("panels: MainMenuPanel", EngineHost.Output);
        Assert.Contains("  BestScore: BEST 0", EngineHost.Output);
        Assert.Contains("saved: currency 0, best 0", EngineHost.Output);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void FirstRunSavesAStateThatTheNextStartReadsBack()
    {
        string dataPath = Game.Start();
        PlayerData data = Game.Get<PlayerData>();
        Assert.True(File.Exists(Path.Combine(dataPath, "PlayerData.json")));
        // A new save has the first three purchase flags set and the fourth clear. updateCurrency
        // followed by SavePlayerState must persist 42, and the piggybank must start at 100.
        Assert.Equal(new[] { true, true, true, false }, data.playerState.Purchases.Take(4));
        data.updateCurrency(42);
        data.SavePlayerState();

        Game.Start(dataPath);
        Assert.Equal(42, Game.Get<PlayerData>().playerState.Currency);
        Assert.Equal(100f, Game.Get<PlayerData>().playerState.PiggybankTotal);
    }
}

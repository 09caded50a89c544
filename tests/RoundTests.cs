/*
 * Tests whole rounds through the console host. Game.Run takes scripts of clicks, keys and waits.
 * Player.Play plays on until a condition holds or its limit runs out. Text and Open read UI by
 * name. StartPastTheGuides sets the saved state of a player who has already played, so PlayButton
 * starts a round at once with the guides option given. The tests then check panels, stack layers,
 * the saved PlayerData.json and the scores reported to Social.Active.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>A round from the start: play, catch, the charged cube, the round end and the continue.</summary>
public class RoundTests
{
    static string Text(string name) => ConsoleHost.Find(name).GetComponent<TextMeshProUGUI>().text;
    /// <summary>
    /// A panel counts as open only if it is active and its animator's Open flag is set.
    /// </summary>
    static bool Open(string panel) => ConsoleHost.Find(panel).activeSelf && ConsoleHost.Find(panel).GetComponent<Animator>().GetBool("Open");

    /// <summary>Plays from the start as the saved state of a player past the guides holds it, with the guides option given.</summary>
    static GameManager StartPastTheGuides(bool guidesOption = false)
    {
        Game.Start();
        PlayerState state = Game.Get<PlayerData>().playerState;
        (state.lifetimeCurrencyEarned, state.NumberOfPlayThroughs, state.showGuides) = (3, 1, guidesOption);
        // The state is set before PlayButton is clicked, so that the click reads it.
        Game.Run("click PlayButton");
        return Game.Get<GameManager>();
    }

    [Fact]
    public void FirstPlayOpensTheHowToAndTheNextStartsARoundWhoseCaughtPlatformsStack()
    {
        Game.Start();
        GameManager gm = Game.Get<GameManager>();
        Game.Run("click PlayButton");
        // On a first play, PlayButton opens the how-to popup without starting the round. Closing
        // the popup starts it.
        Assert.True(Open("HowToPopup"));
        Assert.False(gm.GameRunning);

        Game.Run("click HowToPlayButton");
        Assert.False(Open("HowToPopup"));
        Assert.True(gm.GameRunning);
        Player.Play(() => gm.LayersAcquired == 3);
        Game.Run("wait 0.1");
        GameObject[] layers = gm.PlayerStrip.GetComponent<CubeManager>().Layer;
        // With three layers acquired, slots 0 to 3 are held by the player strip and slot 4 is
        // still empty.
        Assert.All(layers.Take(4), l => Assert.Equal(gm.PlayerStrip.transform, l.transform.parent));
        Assert.Null(layers[4]);
        Assert.Equal("3", Text("RoundLayers"));
        Assert.True(gm.GameRunning);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void NineLayersBecomeAChargedCubeThatFliesOffWithOneBit()
    {
        Game.Start();
        GameManager gm = Game.Get<GameManager>();
        Game.Run(Game.FirstPlay);
        Player.Play(() => gm.MoneyEarned == 1);
        CubeManager stack = gm.PlayerStrip.GetComponent<CubeManager>();
        // At the first bit, the stack holds 8 layers, each marked ChargeCubes. The bits text does
        // not show the bit yet.
        Assert.Equal(8, gm.LayersAcquired);
        Assert.All(stack.Layer, l => Assert.True(l.GetComponent<Strip>().ChargeCubes));
        Assert.Equal("0", Text("RoundBits"));

        Game.Run("wait 0.7");
        // 0.7 s later the layers above slot 0 are cleared, and one fly-off cube is active.
        Assert.All(stack.Layer.Skip(1), Assert.Null);
        GameObject cube = EngineHost.LiveObjects.Single(g => g.GetComponent<CubeFlyOff>() != null);
        Assert.True(cube.activeSelf);
        float height = cube.transform.position.y;
        Game.Run("wait 0.5");
        Assert.True(cube.transform.position.y > height);

        Game.Run("wait 1");
        Assert.False(cube.activeSelf);
        // The bit shows once the cube has flown off and hidden, together with the Point sound.
        Assert.Equal("1", Text("RoundBits"));
        Assert.Contains("Sound: Point", EngineHost.Output);
        Player.Play(() => gm.LayersAcquired == 9);
        // The next caught layer goes into slot 1 as the new top.
        Assert.Same(stack.Layer[1], stack.Layer.Last(l => l != null));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void AMissedPlatformWithTheGuidesExplodesTheStackIntoTheSummaryAndSavesTheRound()
    {
        string dataPath = Game.Start();
        GameManager gm = Game.Get<GameManager>();
        Game.Run(Game.FirstPlay);
        Player.Play(() => gm.MoneyEarned == 1);
        RawImage screenshot = ConsoleHost.Find("SummaryScreenshot").GetComponent<RawImage>();
        Player.Play(() => !gm.GameRunning, 30, catching: false);
        // Guides are on during FirstPlay, so the round ends at once with no countdown to continue.
        Assert.False(Game.Get<RadialProgBar>().CountDown);
        Player.Play(() => screenshot.texture != null, 3, catching: false);
        Assert.Contains(gm.PlayerStrip.GetComponentsInChildren<Rigidbody>(true), b => b.velocity.magnitude > 0f);
        Game.Run("wait 0.6");
        // 0.6 s after the screenshot, the flash drawn on screen is at full alpha.
        Assert.Equal(1f, ((Texture2D)GUI.Drawn.Single().texture).GetPixel(0, 0).a, 2);

        Game.Run("wait 2");
        Assert.True(Open("SummaryPanel"));
        Assert.Equal(("8", "1"), (Text("SummaryLayers"), Text("SummaryBits")));
        Assert.Equal((1080, 1080), (screenshot.texture.width, screenshot.texture.height));
        Assert.Single(Directory.GetFiles(dataPath, "*.png"));
        PlayerState saved = JsonUtility.FromJson<PlayerState>(File.ReadAllText(Path.Combine(dataPath, "PlayerData.json")));
        // The 1 bit is saved both as currency and added to the piggybank, which goes from 100 to
        // 101.
        Assert.Equal((8, 1, 101f), (saved.Highscore, saved.Currency, saved.PiggybankTotal));
        Assert.Contains(("CgkI_platform_score", 8L), Social.Active.Scores);
        Assert.Contains(("CgkI_total_bits", 1L), Social.Active.Scores);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void TheFirstMissOffersAContinueThatARewardedAdTakesAndTheNextMissEndsTheRound()
    {
        GameManager gm = StartPastTheGuides();
        Assert.False(gm.showGuides);
        Player.Play(() => !gm.GameRunning, 30, catching: false);
        Assert.True(Open("ContinuePanel"));
        // After 1.2 s the countdown reads 4, and no score has been reported yet.
        Game.Run("wait 1.2");
        Assert.Equal("4", Text("ContinueCountdown"));
        Assert.Empty(Social.Active.Scores);

        Game.Run("click ContinueButton");
        Assert.True(Open("GamePanel"));
        Assert.Contains(EngineHost.Output, l => l.StartsWith("Ad: rewarded") && l.EndsWith("shown"));
        Assert.True(gm.GameRunning);
        Assert.False(Game.Get<RadialProgBar>().CountDown);
        // Plays until either one layer is caught or the round ends. The assert then tells which
        // came first.
        Player.Play(() => gm.LayersAcquired == 1 || !gm.GameRunning);
        Assert.Equal((1, true), (gm.LayersAcquired, gm.GameRunning));

        Player.Play(() => !gm.GameRunning, 30, catching: false);
        Assert.False(Game.Get<RadialProgBar>().CountDown);
        // The second miss shows no countdown and goes on to the summary, reporting a score of 1.
        Game.Run("wait 4");
        Assert.True(Open("SummaryPanel"));
        Assert.Contains(("CgkI_platform_score", 1L), Social.Active.Scores);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void ASkippedContinueAdEndsTheRoundAndGivesTheSoundBack()
    {
        GameManager gm = StartPastTheGuides();
        Player.Play(() => !gm.GameRunning, 30, catching: false);
        EasyMobile.AdManager.SkipNextRewardedAdForTest();
        Game.Run("click ContinueButton\nwait 4");
        Assert.True(Open("SummaryPanel"));
        // A masterVolume of 0 dB is full volume, so the sound is back after the skipped ad.
        gm.AudioGameObject.GetComponent<AudioManager>().m_MasterMixer.GetFloat("masterVolume", out float volume);
        Assert.Equal((0f, false), (volume, gm.GameRunning));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void TheGuidesOptionSavedOnShowsTheGuidesAtTheirSlowerPaceAndAMissEndsTheRoundWithoutAContinue()
    {
        GameManager gm = StartPastTheGuides(guidesOption: true);
        StripSpawner spawner = Game.Get<StripSpawner>();
        Assert.True(gm.showGuides);
        Assert.InRange(spawner.AdjustedTimer, 3.4f, 3.5f); // 2.5 without the guides
        // Waits for the first strip to stop charging before measuring its rise.
        Player.Play(() => spawner.StripsSpawned.Count > 0 && !spawner.StripsSpawned[0].GetComponent<Strip>().Charging, 5, catching: false);
        Transform strip = spawner.StripsSpawned[0].transform;
        float height = strip.position.y;
        Game.Run("wait 0.5");
        Assert.InRange(strip.position.y - height, 5.9f, 6.6f); // 12 units a second, not the 22 without the guides
        Assert.Contains(spawner.Guides, g => g.activeSelf);

        Player.Play(() => !gm.GameRunning, 30, catching: false);
        Game.Run("wait 4");
        Assert.False(ConsoleHost.Find("ContinuePanel").activeSelf);
        Assert.True(Open("SummaryPanel"));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void TheCountdownRunningOutExplodesTheStackAndOpensTheSummary()
    {
        GameManager gm = StartPastTheGuides();
        Player.Play(() => !gm.GameRunning, 30, catching: false);
        Assert.True(Open("ContinuePanel"));
        Game.Run("wait 5");
        // Running out the countdown returns to the game panel and reports a score of 0. The
        // summary opens 4 s later.
        Assert.True(Open("GamePanel"));
        Assert.False(ConsoleHost.Find("ContinuePanel").activeSelf);
        Assert.Contains(("CgkI_platform_score", 0L), Social.Active.Scores);
        Game.Run("wait 4");
        Assert.True(Open("SummaryPanel"));
        Assert.Empty(EngineHost.Exceptions);
    }
}

/*
 * Tests the bookkeeping in PlayerData: rounds, sessions and daily streaks, the queue of watched
 * ads, the piggybank and currency, and how the main menu shows these. Game.Start returns a data
 * path. Starting again with that path reloads PlayerData.json, which is how saving is checked.
 * Reported achievements are read in order from Social.Active.Progress, and menu text is read from
 * the host output after a "show" step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ProgressTests
{
    [Fact]
    public void ARoundPlayedIsCountedAndSavedForTheNextStart()
    {
        string dataPath = Game.Start();
        Game.Run(Game.FirstPlay);
        PlayerState state = Game.Get<PlayerData>().playerState;
        // Plays on until the round is counted in the player state.
        Player.Play(() => state.NumberOfPlayThroughs > 0, 30, catching: false);

        // Restarting on the same data path loads the state saved at the end of the round.
        Game.Start(dataPath);
        state = Game.Get<PlayerData>().playerState;
        Assert.Equal((1, 1, 1), (state.NumberOfPlayThroughs, state.roundsPlayedBySkin[0], state.roundsInCurrentSession));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void RoundsCountBySessionOfAnHourAndDaysInARowAndReportAchievements()
    {
        Game.Start();
        PlayerData data = Game.Get<PlayerData>();
        PlayerState s = data.playerState;
        // Backdates the last round to the given time, then tracks a new round that earned the
        // given currency.
        void Round(DateTime last, int earned = 0) { s.lastTimeRoundPlayed = last.ToString(); data.trackRoundPlayed(earned); }
        s.roundsInCurrentSession = s.maxRoundsInASingleSession = 4;
        s.consecutiveDaysOfPlay = s.maxConsecutiveDaysOfPlay = 2;
        s.currentDailySessionCount = s.maxDailySessionCount = 3;

        // A last round just now means the same session: 4 becomes 5, and the maximum follows. The
        // playthrough count comes from the fresh start.
        Round(DateTime.Now, 12);
        Assert.Equal((5, 5, 12, 1), (s.roundsInCurrentSession, s.maxRoundsInASingleSession, s.currencyEarnedInARound, s.NumberOfPlayThroughs));
        // A last round yesterday starts a new session and extends the streak from 2 to 3. Today's
        // session count restarts at 1.
        Round(DateTime.Now.AddDays(-1));
        Assert.Equal((1, 3, 3, 1), (s.roundsInCurrentSession, s.consecutiveDaysOfPlay, s.maxConsecutiveDaysOfPlay, s.currentDailySessionCount));
        Assert.Equal(new[] { "ACHIEVEMENT_ID_MINI_NEST", "ACHIEVEMENT_ID_SMALL_NEST", "ACHIEVEMENT_ID_NOVICE", "ACHIEVEMENT_ID_TRIPLE_PLAY" },
            Social.Active.Progress.Select(p => p.id));

        // After a gap the streak starts again from today and today's sessions count from one.
        s.currentDailySessionCount = 3;
        // A last round two days ago sets the streak back to 1 and leaves the maximum at 3.
        Round(DateTime.Now.AddDays(-2));
        Assert.Equal((1, 3, 1), (s.consecutiveDaysOfPlay, s.maxConsecutiveDaysOfPlay, s.currentDailySessionCount));

        // An hour later is a new session: a second one today (unless that hour began yesterday).
        DateTime hourAgo = DateTime.Now.AddMinutes(-61);
        // 61 minutes ago is past the hour, so this is a new session.
        Round(hourAgo);
        Assert.Equal(hourAgo.Date == DateTime.Now.Date ? 2 : 1, s.currentDailySessionCount);
        // The maximum daily count is still 3, and skin 0 has now counted four rounds.
        Assert.Equal((1, 3, 4), (s.roundsInCurrentSession, s.maxDailySessionCount, s.roundsPlayedBySkin[0]));
    }

    [Fact]
    public void ThreeAdsInTenMinutesMakeTheNextWaitForTheOldest()
    {
        string dataPath = Game.Start();
        PlayerData data = Game.Get<PlayerData>();
        string Ago(int seconds) => DateTime.Now.AddSeconds(-seconds).ToString();
        // Three ads were watched, 60, 700 and 420 seconds ago. Only two of them fall within the
        // last ten minutes.
        data.playerState.adQueueTimeWatched = new List<string> { Ago(60), Ago(700), Ago(420) };

        Assert.Equal(0, data.getSecondsRemainingToWatchNextAd());
        // The saved file already holds only the two entries within the last ten minutes.
        Assert.Equal(2, JsonUtility.FromJson<PlayerState>(File.ReadAllText(Path.Combine(dataPath, "PlayerData.json"))).adQueueTimeWatched.Count);
        data.watchedAd();
        data.watchedAd();
        // After two more ads, three entries remain. The wait is 600 − 420 = 180 s, set by the ad
        // watched 420 s ago, give or take a second.
        Assert.Equal(3, data.playerState.adQueueTimeWatched.Count);
        Assert.InRange(data.getSecondsRemainingToWatchNextAd(), 179, 181);
    }

    [Fact]
    public void PiggybankDepositsRoundDownClaimsRoundUpAndCurrencyNeverGoesBelowZero()
    {
        Game.Start();
        PlayerData data = Game.Get<PlayerData>();
        PlayerState s = data.playerState;
        s.PiggybankMultiplier = 1.5f;
        // The deposit is 7 × 1.5 = 10.5, rounded down to 10, so a starting total of 100 becomes
        // 110.
        data.addToPiggybank(7, false);
        Assert.Equal(110f, s.PiggybankTotal);

        s.PiggybankTotal = 100.2f;
        // Claiming 100.2 gives 101 bits, rounded up. The total returns to 100, and the multiplier
        // becomes 2.
        data.claimPiggybank();
        Assert.Equal((101, 100f, 2f), (s.Currency, s.PiggybankTotal, s.PiggybankMultiplier));

        // −150 on 101 bottoms out at 0, then +160 gives 160. The lifetime total of 261 is the 101
        // claimed plus the 160.
        data.updateCurrency(-150);
        data.updateCurrency(160);
        Assert.Equal((160, 261), (s.Currency, s.lifetimeCurrencyEarned));
        Assert.Equal(new[] { "ACHIEVEMENT_ID_100_BIT", "ACHIEVEMENT_ID_250_BIT" }, Social.Active.Progress.Select(p => p.id));
    }

    [Fact]
    public void TheMainMenuCubeFliesUpAndTheMenuShowsGainsNewSkinsAdsAndBits()
    {
        Game.Start();
        GameObject cube = GameObject.Find("MainMenuCube");
        Animator collection = GameObject.Find("CollectionButton").GetComponent<Animator>();
        Animator adFlyin = GameObject.Find("AdFlyinPanel").GetComponent<Animator>();
        // The menu cube starts 76 units below the scene and stands at y 1 after 4.5 s.
        Assert.Equal(-76f, cube.transform.position.y);
        Assert.True(collection.GetBool("Pulse"));
        Game.Run("wait 4.5");
        Assert.Equal(1f, cube.transform.position.y);
        Assert.True(adFlyin.GetBool("Enable"));

        Game.Run(Game.FirstPlay);
        Player.Play(() => ConsoleHost.Find("SummaryPanel").activeSelf, catching: false);
        PlayerData data = Game.Get<PlayerData>();
        // These gains are made during the summary, so the menu shows them on its next refresh.
        data.playerState.Highscore = 7;
        data.addToPiggybank(12, false);
        data.updateCurrency(120);
        for (int i = 0; i < 6; i++) data.seenNewSkin(i);
        for (int i = 0; i < 3; i++) data.watchedAd();
        Game.Run("click MenuButton\nwait 1\nshow");
        Assert.Contains("  PiggybankFlyUpText: +12", EngineHost.Output);
        Assert.Contains("  BestScore: BEST 7", EngineHost.Output);
        // One second after returning to the menu, the currency text still shows 0. Three seconds
        // later it shows 120, with the roll-up sound played.
        Assert.Contains("  Currency: 0", EngineHost.Output);
        Assert.False(adFlyin.GetBool("Enable"));
        Assert.True(collection.GetBool("Normal") && !collection.GetBool("Pulse"));

        Game.Run("wait 3\nshow\nclick CollectionButton\nclick CollectionCloseButton");
        Assert.Contains("  Currency: 120", EngineHost.Output);
        Assert.Contains("Sound: Rollup", EngineHost.Output);
        Assert.False(Game.Get<MainMenuController>().PiggybankFlyUp.activeSelf);
        float y = cube.transform.eulerAngles.y;
        Game.Run("wait 0.5"); // after three menu refreshes the cube still turns once in 18 seconds
        // A full turn in 18 s gives 20° a second, so 0.5 s turns the cube 10°.
        Assert.Equal(10f, Mathf.DeltaAngle(y, cube.transform.eulerAngles.y), 1);
        Assert.Empty(EngineHost.Exceptions);
    }
}

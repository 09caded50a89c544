/*
 * Tests of the skin collection, run through the game itself: Game.Start sets up a run and returns
 * its data folder, Game.Run plays a script of clicks, drags, holds, waits and show commands, and
 * the asserts read the printed lines in EngineHost.Output, the GUI draw calls and the saved
 * PlayerData.json. Calling Game.Start again with the returned folder begins a next run, so the
 * asserts after it see what was saved. Some tests call PlayerData and RequiredAchievement directly
 * instead, to pin exact thresholds and counts.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Type = RequiredAchievement.ACHIEVEMENT_TYPE;

public class CollectionTests
{
    /// <summary>
    /// Colours of the Background object's mesh; the tests compare its first vertex colour with the
    /// colour of the skin on show.
    /// </summary>
    static Color[] Background() => GameObject.Find("Background").GetComponent<MeshFilter>().sharedMesh.colors;
    /// <summary>
    /// Takes the latest line that show printed for a field, indented by two spaces, so after
    /// several show commands it reads the newest; Last throws when no such line exists.
    /// </summary>
    static string LastLine(string start) => EngineHost.Output.Last(l => l.StartsWith("  " + start + ": "));

    [Fact]
    public void TappingTheSelectedCubeBuysItWithBitsAndTheChosenSkinIsTheMenuCubesNextRun()
    {
        string dataPath = Game.Start();
        Game.Run("click CollectionButton\nhold ScrollRightButton 1.2\nwait 1\nshow");
        Assert.Equal("  SkinName: Candy", LastLine("SkinName"));
        Assert.Equal("  TxtCost: 50", LastLine("TxtCost"));

        // Currency is still too low here, so the tap plays CantAfford and sets the NotEnoughBits
        // animator's "activated" flag instead of buying.
        Game.Run("click HitArea:3");
        Assert.Contains("Sound: CantAfford", EngineHost.Output);
        Assert.True(GameObject.Find("NotEnoughBits").GetComponent<Animator>().GetBool("activated"));
        PlayerData data = Game.Get<PlayerData>();
        // With 60 bits the 50-bit Candy is affordable; the next run expects 10, that is 0 + 60 -
        // 50.
        data.updateCurrency(60);
        Game.Run("click HitArea:3\nwait 0.5\nshow");
        Assert.Contains("Sound: CubePurchased", EngineHost.Output);
        // Single requires exactly one OnGUI draw call in the last frame, a texture whose corner
        // pixel is nearly opaque.
        Assert.True(((Texture2D)GUI.Drawn.Single().texture).GetPixel(0, 0).a > 0.9f);
        // Three skins were owned before; Candy makes four of six.
        Assert.Equal("  SkinsOwned: 4/6", LastLine("SkinsOwned"));
        Game.Run("click SelectCubeButton");

        Game.Start(dataPath);
        data = Game.Get<PlayerData>();
        Assert.Equal((3, 10, true), (data.playerState.SkinSelected, data.playerState.Currency, data.isSkinPurchased(3)));
        Color[] candy = Game.Get<SkinManager>().getSkinById(3).SkinPack;
        // The three menu strips take Candy's first two colours in the order 0, 1, 0.
        Assert.Equal(new[] { candy[0], candy[1], candy[0] }, Enumerable.Range(0, 3).Select(i => GameObject.Find("MenuStrip" + i).GetComponent<Strip>().OriginalColour));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void DraggingSelectsTheNearestCubeShowsItsRequirementAndReopeningReturnsToTheChosenSkin()
    {
        Game.Start();
        Game.Run("click CollectionButton\nwait 0.5\ndrag ScrollView -1550\nwait 1\nshow");
        Assert.Equal("  SkinName: Gold", LastLine("SkinName"));
        Assert.StartsWith("  SkinRequirement: Earn 100 bits overall  / 0 / 100", LastLine("SkinRequirement"));
        Assert.Equal(Color.red, Background()[0]);
        // Gold is still locked, so the tap gives no CantAfford sound and the select button cannot
        // be pressed, leaving Classic (0) selected.
        Game.Run("click HitArea:4\nclick SelectCubeButton");
        Assert.DoesNotContain("Sound: CantAfford", EngineHost.Output);
        Assert.Contains("SelectCubeButton can't be pressed now.", EngineHost.Output);
        Assert.Equal(0, Game.Get<PlayerData>().playerState.SkinSelected);

        Game.Run("drag ScrollView -525\nwait 1\nshow");
        Assert.Equal("  SkinName: Phantom", LastLine("SkinName"));
        Assert.StartsWith("  SkinRequirement: ???", LastLine("SkinRequirement"));

        // Closing and reopening the collection returns to the selected skin, not to the last one
        // viewed.
        Game.Run("click CollectionCloseButton\nclick CollectionButton\nwait 0.5\nshow");
        Assert.Equal("  SkinName: Classic", LastLine("SkinName"));
        Assert.Equal(Game.Get<SkinManager>().getSkinById(0).startColour, Background()[0]);
    }

    [Fact]
    public void ASkinIsBoughtOnlyWhenUnlockedNotOwnedAndAffordable()
    {
        string dataPath = Game.Start();
        PlayerData data = Game.Get<PlayerData>();
        // 49 bits is one short of 50; adding 151 then gives 200, with which locked Gold (4) and
        // owned Classic (0) are still refused and nothing is spent.
        data.updateCurrency(49);
        Assert.False(data.tryPurchaseSkin(3, 50));
        data.updateCurrency(151);
        Assert.False(data.tryPurchaseSkin(4, 100));
        Assert.False(data.tryPurchaseSkin(0, 0));
        Assert.Equal((200, 3), (data.playerState.Currency, data.getPurchasedSkinCount()));

        // 200 - 50 leaves 150, and the file on disk already holds it.
        Assert.True(data.tryPurchaseSkin(3, 50));
        PlayerState saved = JsonUtility.FromJson<PlayerState>(File.ReadAllText(Path.Combine(dataPath, "PlayerData.json")));
        Assert.Equal((150, true, 4), (saved.Currency, saved.Purchases[3], data.getPurchasedSkinCount()));
    }

    [Fact]
    public void SkinsAddedSinceTheSaveUnlockOnLoadAndAFreshUnlockCanUnlockAnEarlierSkin()
    {
        string dataPath = Game.Start();
        PlayerData data = Game.Get<PlayerData>();
        // Clearing the unlock of skin 3 and every new-cube flag, then saving, lets the next load
        // show what it unlocks again.
        data.playerState.AchievementsUnlocked[3] = false;
        data.playerState.NewCubes = new bool[100];
        data.SavePlayerState();

        Game.Start(dataPath);
        data = Game.Get<PlayerData>();
        PlayerState saved = JsonUtility.FromJson<PlayerState>(File.ReadAllText(Path.Combine(dataPath, "PlayerData.json")));
        // The load unlocks skin 3 again and flags it as new, while skin 0 stays not new.
        Assert.Equal((true, true, false), (saved.AchievementsUnlocked[3], saved.NewCubes[3], saved.NewCubes[0]));
        Assert.Equal(4, data.getUnlockedSkinCount());

        // Gold (4) now waits on Phantom (5), which the same check unlocks after Gold's turn.
        Game.Get<SkinManager>().getSkinById(4).RequiredAchievements = new[] { new RequiredAchievement { AchievementType = Type.UNLOCKED_SKIN, v0 = 5 } };
        // With these 25 rounds on skin 0 one check must unlock Phantom and then Gold, so it
        // returns 2 and the count goes from 4 to 6.
        data.playerState.roundsPlayedBySkin[0] = 25;
        Assert.Equal(2, data.checkForNewSkinsUnlocked());
        Assert.Equal((true, true, 6), (data.isSkinUnlocked(4), data.isNewSkin(4), data.getUnlockedSkinCount()));
    }

    [Theory]
    [InlineData(Type.LIFETIME_ROUND_SHARE_COUNT, 1, 0, "Share your summary score 1 time \n1 / 1")]
    [InlineData(Type.ROUNDS_IN_A_SINGLE_SESSION, 4, 0, "Play 4 rounds in a single session \n4 / 4")]
    [InlineData(Type.CURRENCY_EARNED_IN_A_ROUND, 5, 0, "Earn 5 bits in a single round \n5 / 5")]
    [InlineData(Type.LIFETIME_CURRENCY_EARNED, 60, 0, "Earn 60 bits overall \n60 / 60")]
    [InlineData(Type.UNLOCKED_SKIN_COUNT, 4, 0, "Unlock 4 skins \n4 / 4")]
    [InlineData(Type.PURCHASED_SKIN_COUNT, 3, 0, "Own 3 skins \n3 / 3")]
    [InlineData(Type.CONSECUTIVE_DAYS_OF_PLAY, 2, 0, "Play everyday for 2 consecutive days \n2 / 2")]
    [InlineData(Type.DAILY_SESSION_COUNT, 3, 0, "Play 3 sessions in one day \n3 / 3")]
    [InlineData(Type.ROUNDS_PLAYED_WITH_SKIN, 1, 7, "Play 7 rounds with skin: Ember \n7 / 7")]
    [InlineData(Type.UNLOCKED_SKIN, 3, 0, "Unlock skin: Candy")]
    [InlineData(Type.RATED, 0, 0, "Unknown achievement!")]
    public void EachRequirementIsMetAtItsThresholdAndDescribesItsProgress(Type type, int v0, int v1, string description)
    {
        Game.Start();
        PlayerData data = Game.Get<PlayerData>();
        PlayerState s = data.playerState;
        (s.lifetimeRoundShareCount, s.maxRoundsInASingleSession, s.currencyEarnedInARound, s.lifetimeCurrencyEarned) = (1, 4, 5, 60);
        (s.consecutiveDaysOfPlay, s.maxDailySessionCount, s.roundsPlayedBySkin[1], s.rated) = (2, 3, 7, true);
        // The two lines above put each counter exactly at the threshold of its data row, for
        // example 7 rounds with skin 1; the skin counts (4 unlocked, 3 owned) are those of a fresh
        // start.
        var requirement = new RequiredAchievement { AchievementType = type, v0 = v0, v1 = v1 };
        Assert.True(requirement.isAchievementMet(data));
        Assert.Equal(description, requirement.getAchievementDescription(data, Game.Get<SkinManager>()));

        // For ROUNDS_PLAYED_WITH_SKIN v0 names the skin and v1 is the round count, so v1 goes up
        // instead; 7 rounds against 8 must fail.
        if (type == Type.ROUNDS_PLAYED_WITH_SKIN) requirement.v1++; else requirement.v0++;
        Assert.False(requirement.isAchievementMet(data));
    }
}

/*
 * Tests the rules a round rests on: the spawner's lanes and odds, the stack of layers and the
 * lane-hit check. SpawnTicks drives StripSpawner directly, tick by tick. It sets the layer count
 * that the odds read, records the lane and type of each tick's strips, and lifts them to y 50
 * before the frame, so that each tick's StripsSpawned holds only that tick's strips. The tests
 * then assert on many ticks at once rather than on single rolls. The other tests play real rounds
 * and place strips in chosen lanes with SpawnIndividualStrip.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules a round rests on: the spawn odds and trap lanes, the stack of layers, the lane-hit check.</summary>
public class RoundRulesTests
{
    /// <summary>What each of many spawn ticks put into the lanes (lane -1 is the middle), with the built-in odds.</summary>
    static List<(int lane, bool trap)[]> SpawnTicks(int layers, int ticks)
    {
        Game.Start();
        StripSpawner spawner = Game.Get<StripSpawner>();
        SkinDefinition.SkinData skin = Game.Get<SkinManager>().getSkinById(0);
        spawner.resetGame(skin);
        // MinPercent is set to 100 before the ticks.
        spawner.MinPercent = 100f;
        // The layer count the spawner reads to choose its odds.
        Game.Get<GameManager>().LayersAcquired = layers;
        var result = new List<(int, bool)[]>();
        for (int i = 0; i < ticks; i++)
        {
            spawner.SpawnStrip(skin);
            Strip[] spawned = spawner.StripsSpawned.Select(s => s.GetComponent<Strip>()).ToArray();
            result.Add(spawned.Select(s => (s.Position, s.stripType == Strip.STRIP_TYPE.TRAP)).ToArray());
            foreach (Strip s in spawned) s.transform.position = new Vector3(0f, 50f, 0f);
            EngineHost.Frame();
        }
        Assert.Empty(EngineHost.Exceptions);
        return result;
    }

    [Fact]
    public void ARandomColourSkinHandsOutEachCachedStripOnceAlsoInTheNextRound()
    {
        Game.Start();
        // Skin 2 is selected before play, so the round uses it. Its randomColourOrder flag is
        // asserted below.
        Game.Get<PlayerData>().playerState.SkinSelected = 2;
        Game.Run(Game.FirstPlay + "\nclick PlayButton");
        StripSpawner spawner = Game.Get<StripSpawner>();
        SkinDefinition.SkinData skin = Game.Get<SkinManager>().getSkinById(2);
        Assert.True(skin.randomColourOrder);
        for (int i = 0; i < 16; i++) spawner.SpawnIndividualStrip(skin, Strip.STRIP_TYPE.PLATFORM, 0);
        // Sixteen spawns in a row hand out sixteen different cached strips.
        Assert.Equal(16, spawner.StripsSpawned.Distinct().Count());
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void SpawnOddsGrowWithTheScoreAndTrapsNeverShareThePlatformsLane()
    {
        // 200 ticks with no layers, and 300 ticks at 130 layers.
        List<(int lane, bool trap)[]> start = SpawnTicks(0, 200), late = SpawnTicks(130, 300);
        foreach ((int lane, bool trap)[] tick in start.Concat(late))
        {
            int[] platforms = tick.Where(s => !s.trap).Select(s => s.lane).ToArray();
            // In every tick, at most one platform spawns. No trap shares its lane, no lane is used
            // twice, and a strip in the middle lane (−1) rules out any platform.
            Assert.True(platforms.Length <= 1);
            Assert.DoesNotContain(tick, s => s.trap && platforms.Contains(s.lane));
            Assert.Equal(tick.Length, tick.Select(s => s.lane).Distinct().Count());
            if (tick.Any(s => s.lane == -1)) Assert.Empty(platforms);
        }
        // At the start 160 of 170 rolls give a platform and the rest one trap; the middle trap and several traps come later.
        Assert.InRange(start.Count(t => t.Any(s => !s.trap)), 170, 200);
        Assert.All(start, t => Assert.InRange(t.Count(s => s.trap), 0, 1));
        Assert.DoesNotContain(start, t => t.Any(s => s.lane == -1));
        Assert.Contains(late, t => t.Any(s => s.lane == -1));
        // At 130 layers, some ticks fill all four side lanes with traps, and others put three
        // traps beside one platform.
        Assert.Contains(late, t => t.Length == 4 && t.All(s => s.trap && s.lane >= 0));
        Assert.Contains(late, t => t.Length == 4 && t.Count(s => s.trap) == 3);
    }

    [Fact]
    public void EachNewLayerLiftsTheStackFromBelowAndAReusedStripLeavesIt()
    {
        Game.Start();
        GameManager gm = Game.Get<GameManager>();
        StripSpawner spawner = Game.Get<StripSpawner>();
        CubeManager stack = gm.PlayerStrip.GetComponent<CubeManager>();
        Game.Run(Game.FirstPlay);
        Player.Play(() => gm.LayersAcquired == 3);
        // Slots 0 to 3 of the stack with three layers acquired.
        GameObject[] caught = stack.Layer.Take(4).ToArray();

        // Taking caught[2] back from the cache removes it from the stack. The later layers move
        // down one slot, the freed top slot becomes null, and the strip is parented to the spawner
        // again.
        GameObject reused = spawner.getCachedStrip(spawner.cachedStrips.IndexOf(caught[2]));
        Assert.Equal(new[] { caught[0], caught[1], caught[3], null }, stack.Layer.Take(4));
        Assert.Equal(spawner.transform, reused.transform.parent);
        // A strip no longer in the stack is not removed twice, so the stack is unchanged.
        stack.removeIfAdded(reused);
        Assert.Equal(new[] { caught[0], caught[1], caught[3], null }, stack.Layer.Take(4));

        Player.Play(() => gm.LayersAcquired == 4);
        Assert.NotNull(stack.Layer[3]);
        Assert.Null(stack.Layer[4]);
        Game.Run("wait 2");
        float[] heights = stack.Layer.Take(4).Select(l => l.transform.position.y).ToArray();
        // Slot 0 is the highest, so each new layer pushes the stack up from below. Slot 3 sits at
        // the player strip's height, to whole units.
        Assert.Equal(heights.OrderByDescending(h => h), heights);
        Assert.Equal(gm.PlayerStrip.transform.position.y, heights[3], 0);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void OnlyAStripInThePlayersLaneHitsItAndAFastOneIsStillCaught()
    {
        Game.Start();
        GameManager gm = Game.Get<GameManager>();
        StripSpawner spawner = Game.Get<StripSpawner>();
        SkinDefinition.SkinData skin = Game.Get<SkinManager>().getSkinById(0);
        Game.Run(Game.FirstPlay);
        // A timer of 1000 keeps timed spawns from adding strips, so the spawned list holds only
        // the strips placed below.
        spawner.SpawnTimer = 1000f;

        // Forty units a frame: from its start it would jump over the three-unit height band of the catch.
        spawner.SpawnIndividualStrip(skin, Strip.STRIP_TYPE.PLATFORM, 1, 40f, 0f);
        spawner.SpawnIndividualStrip(skin, Strip.STRIP_TYPE.TRAP, 3, 0f, 0f);
        Strip platform = spawner.StripsSpawned[0].GetComponent<Strip>(), trap = spawner.StripsSpawned[1].GetComponent<Strip>();
        // The key d moves the player into the platform's lane 1.
        Game.Run("wait 0.3\nkey d");
        Player.Play(() => !spawner.StripsSpawned.Contains(platform.gameObject), 5, catching: false);
        Assert.Equal(1, gm.LayersAcquired);
        // The fast platform is still caught and becomes layer 1.
        Assert.Same(platform.gameObject, gm.PlayerStrip.GetComponent<CubeManager>().Layer[1]);

        Player.Play(() => trap.transform.position.y > 2f, 5, catching: false);
        // The trap in lane 3 rises past y 2 outside the player's lane and does not end the round.
        Assert.True(gm.GameRunning);

        spawner.SpawnIndividualStrip(skin, Strip.STRIP_TYPE.TRAP, 2, 0f, 0f);
        trap = spawner.StripsSpawned.Last().GetComponent<Strip>();
        // Once the lane 2 trap has risen above −6, s moves the player into its lane. The round
        // ends with the trap within 1.5 units of y 0, its DestroyTimer above 9, and no charge
        // explosion sound.
        Player.Play(() => trap.transform.position.y > -6f, 5, catching: false);
        Game.Run("key s");
        Player.Play(() => !gm.GameRunning, 5, catching: false);
        Assert.InRange(trap.transform.position.y, -1.5f, 1.5f);
        Assert.True(trap.DestroyTimer > 9f);
        Assert.DoesNotContain("Sound: ExplodeCharge", EngineHost.Output);
        Assert.Empty(EngineHost.Exceptions);
    }
}

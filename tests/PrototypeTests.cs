using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The pillar prototype (job 14) on its own scene, scene 2 of the host.</summary>
public class PrototypeTests
{
    /// <summary>Presses the key of the first pillar of the ring (w, d, s, a) for a frame; returns that pillar.</summary>
    static GameObject Jump(GameManagerOld game)
    {
        int slot = Array.FindIndex(game.Pillars, p => p != null);
        EngineHost.PressKey("wdsa"[slot].ToString());
        GameObject target = game.Pillars[slot];
        EngineHost.Frame();
        return target;
    }

    [Fact]
    public void PillarsSinkThenRiseFasterEachRebuildAndAKeyMovesThePlayerOntoALowerPillar()
    {
        ConsoleHost.Start(Game.NewDataPath(), 2);
        var game = GameObject.Find("GameManager").GetComponent<GameManagerOld>();
        float y = game.Pillars[0].transform.position.y;
        EngineHost.RunSeconds(1);
        Assert.Equal(y + 5f, game.Pillars[0].transform.position.y, 2);

        GameObject old = game.CenterPillar, target = Jump(game);
        Assert.Same(target, game.CenterPillar);
        Assert.Equal(target.transform.position + new Vector3(0f, 26f, 0f), game.Player.position);
        y = old.transform.position.y;
        EngineHost.RunSeconds(1);
        Assert.True(old.transform.position.y < y - 3f, "the old centre sinks with the ring");
        EngineHost.PressKey("d"); // the sinking ring's next pillar, now diagonal to the player
        EngineHost.Frame();
        Assert.Same(target, game.CenterPillar);

        EngineHost.RunSeconds(0.5f);
        Assert.True(old == null, "the rebuild removes the old ring");
        GameObject[] ring = game.Pillars.Where(p => p != null).ToArray();
        float centre = game.CenterPillar.transform.position.y;
        Assert.All(ring, p => Assert.InRange(p.transform.position.y, centre - 15f, centre - 13f));
        y = ring[0].transform.position.y;
        EngineHost.RunSeconds(1);
        Assert.Equal(y + 7f, ring[0].transform.position.y, 2);

        // Once the ring has risen above the centre, a key moves nothing.
        EngineHost.RunSeconds(1.5f);
        target = game.CenterPillar;
        Jump(game);
        Assert.Same(target, game.CenterPillar);
        Assert.Empty(EngineHost.Exceptions);
    }
}

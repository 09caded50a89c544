/*
 * Exercises the game's effect and helper components inside the test host, in one of two ways: a
 * running round started by StartRound, or a small set of objects made inside Build after the host
 * is reset. Each test then advances time with EngineHost.Frame or RunSeconds and reads positions,
 * components, the GUI draw list and the host's output. Time is counted at 60 frames a second. Live
 * finds a spawned object by its exact name, such as "Explosion(Clone)". Most tests end by
 * asserting that EngineHost.Exceptions is empty, so nothing threw during any frame.
 */
using System;
using System.Linq;
using HyperbitArsenal;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The effects and helpers (job 13): those that the game's scene holds run in a round of scene 1; the others run on
/// small objects built with the host's blocks.
/// </summary>
public class EffectsTests
{
    /// <summary>
    /// The FirstPlay script runs right after the start, so the round is already under way before
    /// any component is read.
    /// </summary>
    static void StartRound()
    {
        Game.Start();
        Game.Run(Game.FirstPlay);
    }

    /// <summary>
    /// Resetting first clears objects an earlier test built, so LiveObjects holds only what this
    /// build makes.
    /// </summary>
    static void Build(Action build)
    {
        EngineHost.Reset();
        EngineHost.Build(build);
    }

    /// <summary>
    /// Returns null when no live object has that name. Tests use this both to wait for a clone to
    /// appear and to check that it has gone.
    /// </summary>
    static GameObject Live(string name) => EngineHost.LiveObjects.FirstOrDefault(g => g.name == name);

    [Fact]
    public void BallRunsTheEdgesInARoundAndRoundEndBlowsTheStackApartUnderAFlash()
    {
        StartRound();
        var trailer = Game.Get<BallTrailer>();
        // Enumerating a Transform yields its direct children, so the edge points are the world
        // positions of EdgyParent's children.
        Vector3[] edges = trailer.EdgyParent.transform.Cast<Transform>().Select(t => t.position).ToArray();
        var reached = new System.Collections.Generic.List<Vector3>();
        // 240 frames is four seconds. Each frame records the ball's step and any edge point it
        // lands on.
        for (int i = 0; i < 240; i++)
        {
            Vector3 was = trailer.Ball.position;
            EngineHost.Frame();
            Vector3 p = trailer.Ball.position, step = p - was;
            Assert.True(trailer.Ball.gameObject.activeSelf);
            // The comparison is exact: a diagonal step would change both x and z.
            Assert.True(step.x == 0f || step.z == 0f, "one axis at a time");
            // Contains uses Vector3.Equals, so a point counts only when the ball lands exactly on
            // it. The reached list holds each point once.
            if (edges.Contains(p) && !reached.Contains(p)) reached.Add(p);
        }
        Assert.True(reached.Count >= 2, "the ball runs from edge point to edge point");

        // Plays on until the round end spawns the explosion clone, giving the call a limit of 60.
        Player.Play(() => Live("Explosion(Clone)") != null, 60, catching: false);
        // The centre must be read now, because one frame later the explosion object is gone.
        Vector3 centre = Live("Explosion(Clone)").transform.position;
        EngineHost.Frame();
        Assert.Null(Live("Explosion(Clone)"));
        Rigidbody[] bodies = EngineHost.LiveObjects.Select(g => g.GetComponent<Rigidbody>()).Where(b => b != null).ToArray();
        Assert.NotEmpty(bodies);
        Assert.All(bodies, b =>
        {
            Assert.InRange(Vector3.Distance(b.transform.position, centre), 0f, 11f);
            // The body must move away from a point 3 units above the centre. For example, a body 2
            // units along +x has the offset (2,3,0), and a velocity of (1,1,0) gives a dot product
            // of 5, which is greater than 0.
            Assert.True(Vector3.Dot(b.velocity, b.transform.position - centre + Vector3.up * 3f) > 0f, "pushed away");
            Assert.True(b.GetComponent<Renderer>().enabled);
        });
        // Once the stack is blown apart, the trailing ball is hidden.
        Assert.False(trailer.Ball.gameObject.activeSelf);

        // The flash ramps up over 0.5 s, holds 0.5 s and fades over 0.5 s.
        float Alpha() => ((Texture2D)GUI.Drawn.Single(d => d.texture != null).texture).GetPixel(0, 0).a;
        // Time is counted from the frame after the explosion. At 0.3 s the 0.5 s ramp is about 60%
        // done, hence 0.3–0.8. At 0.8 s the flash is in its hold, so the alpha is exactly 1. At
        // 1.6 s the 1.5 s cycle is over, so the alpha is 0 to three decimals.
        EngineHost.RunSeconds(0.3f);
        Assert.InRange(Alpha(), 0.3f, 0.8f);
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(1f, Alpha());
        EngineHost.RunSeconds(0.8f);
        Assert.Equal(0f, Alpha(), 3);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void ChargedCubeEasesToItsChargePositionThenClimbsSpinningFaster()
    {
        StartRound();
        GameObject cube = Live("ChargedCube(Clone)");
        var flyOff = cube.GetComponent<CubeFlyOff>();
        // ChargeTimer starts at 3 before the cube is shown.
        Assert.Equal(3f, flyOff.ChargeTimer);
        // The timer and height are read on the first frame the cube is active, when it sits at its
        // charge position.
        Player.Play(() => cube.activeSelf);
        Assert.Equal(0.6f, flyOff.ChargeTimer);
        Assert.Equal(4.5f, cube.transform.position.y);

        float Turn(int frames)
        {
            // The cube's yaw before the run, used for a spin rate in degrees per second.
            float before = cube.transform.eulerAngles.y;
            EngineHost.RunSeconds(frames / 60f);
            // DeltaAngle returns the signed shortest difference, so crossing 360° does not break
            // the rate. For example, 11° over 6 frames gives 11 × 60 / 6 = 110° a second.
            return Mathf.DeltaAngle(before, cube.transform.eulerAngles.y) * 60f / frames;
        }
        // Precision 0 compares the rate rounded to whole degrees.
        Assert.Equal(110f, Turn(6), 0);
        EngineHost.RunSeconds(0.4f);
        // After easing for 0.4 s, the cube is near its top, between 5.5 and 6.
        Assert.InRange(cube.transform.position.y, 5.5f, 6f);
        EngineHost.RunSeconds(0.2f);
        // The height y, the spin rate over two frames and the rise over those same frames are
        // taken together as a baseline.
        float y = cube.transform.position.y, spin = Turn(2), climb = cube.transform.position.y - y;
        Assert.True(spin > 110f && climb > 0f);
        // The height check is against y, the height before the first two frames. Being more than
        // twice the first climb means the second two frames rose more than the first two did.
        Assert.True(Turn(2) > spin && cube.transform.position.y - y > 2f * climb, "climbs and spins faster");
    }

    [Fact]
    public void PopupOpensAndHidesAQuarterOfItsClipAfterClosingAndTheModalComesToTheFront()
    {
        // Only the menu is started, without FirstPlay, so the first click of PlayButton below
        // opens the how-to popup.
        Game.Start();
        GameObject popup = ConsoleHost.Find("HowToPopup"), modal = ConsoleHost.Find("ModalWindow");
        // The last child of the popup's parent is drawn last, so it is the one in front.
        Transform Front() => popup.transform.parent.GetChild(popup.transform.parent.childCount - 1);
        // Opening the bank brings the modal window in front of its siblings.
        Game.Run("click ShopButton\nclick BittyBankButton");
        Assert.Same(modal.transform, Front());
        Game.Run("click ShopCloseButton\nclick PlayButton");
        Assert.True(popup.activeSelf && popup.GetComponent<Animator>().GetBool("Open"));
        Assert.Same(popup.transform, Front());
        // 0.05 s after the close click, the popup is still shown with Open false. After another
        // 0.1 s it is hidden.
        Game.Run("click HowToPlayButton\nwait 0.05");
        Assert.True(popup.activeSelf);
        Assert.False(popup.GetComponent<Animator>().GetBool("Open"));
        Game.Run("wait 0.1");
        Assert.False(popup.activeSelf);
    }

    [Fact]
    public void TrapPoolHandsOutAndTakesBackItsTenTrapsAndAnEmptyPoolGivesNull()
    {
        StartRound();
        // Collects every live trap clone in LiveObjects order, so the array can be compared with
        // the one taken earlier.
        GameObject[] Traps() => EngineHost.LiveObjects.Where(g => g.name == "Trap(Clone)").ToArray();
        GameObject[] pool = Traps();
        // The round holds ten pooled traps, and all of them are inactive until they are handed
        // out.
        Assert.Equal(10, pool.Length);
        Assert.All(pool, t => Assert.False(t.activeSelf));
        GameObject used = null;
        // ??= keeps the first trap seen active. The play then stops once that same trap is
        // inactive again.
        Player.Play(() => (used ??= pool.FirstOrDefault(t => t.activeSelf)) != null && !used.activeSelf);
        Assert.False(used.activeSelf, "a trap handed out comes back");
        // The same ten objects in the same order show that handing out and taking back creates and
        // destroys no trap.
        Assert.Equal(pool, Traps());
        // Plays on until the end-of-round animator is active, so that the retry button can be
        // clicked.
        Player.Play(() => Game.Get<GameManager>().AnimatorToOpen.gameObject.activeSelf, catching: false);
        Game.Run("click RetryButton");
        // Destroyed Unity objects compare equal to null. The retry destroys the old pool, and a
        // new pool of ten inactive traps takes its place.
        Assert.All(pool, t => Assert.True(t == null));
        Assert.Equal(new bool[10], Traps().Select(t => t.activeSelf));

        // A pool of its own, made as StripSpawner makes its own.
        var own = new GameObjectPool();
        // A pool of two copies made from a live trap clone.
        own.createPool(2, Live("Trap(Clone)"), null);
        GameObject a = own.get(), b = own.get();
        Assert.True(a.activeSelf && b.activeSelf);
        // A third get on the pool of two returns null and logs the message below.
        Assert.Null(own.get());
        Assert.Contains("No objects left in pool!  Increase size.", EngineHost.Output);
        // Reclaiming deactivates both handed-out objects, so get returns an object again.
        own.reclaimAllOutOfPool();
        Assert.False(a.activeSelf || b.activeSelf);
        Assert.NotNull(own.get());
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void ExplosionAndFadingEffectsDoTheirWorkThenRemoveThemselves()
    {
        SW_Explosion blast = null; SpawnEffect spawn = null; CutoutEffect cutout = null; Light light = null;
        GameObject near = null, far = null;
        // The blast sits at the origin, with near 0.3 units and far 2 units away. The asserts show
        // that only near is within the blast's reach.
        Build(() =>
        {
            blast = Scenes.Obj("Blast").AddComponent<SW_Explosion>();
            near = Scenes.Cube("Near", null, new Vector3(0.3f, 0f, 0f));
            far = Scenes.Cube("Far", null, new Vector3(2f, 0f, 0f));
            spawn = Scenes.Cube("Spawn", null, new Vector3(0f, 0f, 50f)).AddComponent<SpawnEffect>();
            light = Scenes.Obj("Flare").AddComponent<Light>();
            light.intensity = 2f;
            light.gameObject.AddComponent<HyperbitLightFade>();
            cutout = Scenes.Obj("Cutout").AddComponent<CutoutEffect>();
            cutout.transform.position = new Vector3(100f, 0f, 0f);
            cutout.Trailer = Scenes.Obj("Trailer", cutout.transform).transform;
            cutout.Speed = 20f;
            cutout.Target = new[] { new Vector3(5f, 0f, 0f), new Vector3(5f, 0f, 5f), new Vector3(0f, 0f, 5f), Vector3.zero }
                .Select((p, i) => { Transform t = Scenes.Obj("Target" + i, cutout.transform).transform; t.localPosition = p; return t; }).ToArray();
        });
        // Counts the cutout targets the trailer has landed on. Only the next target in order is
        // checked, so the targets must be reached in sequence. The cutout && check stops the loop
        // from reading the cutout once it has destroyed itself.
        int reached = 0;
        void Run(float seconds)
        {
            // 0.1 s gives 6 frames. Math.Round keeps a product such as 0.3 × 60 from losing a
            // frame to float error.
            for (int i = 0; i < Math.Round(seconds * 60f); i++)
            {
                EngineHost.Frame();
                if (reached < 4 && cutout && cutout.Trailer.position == cutout.Target[reached].position) reached++;
            }
        }
        Run(0.1f);
        // Before BlowUp is set, the blast has done nothing to the cube nearby.
        Assert.Null(near.GetComponent<Rigidbody>());
        // After 0.1 s the light's intensity has fallen from 2 to 1.
        Assert.Equal(1f, light.intensity, 2);
        blast.BlowUp = true;
        Run(0.1f);
        // The blast removes itself in the same 0.1 s in which it pushes near along +x and leaves
        // far without a rigidbody.
        Assert.True(blast == null);
        Assert.True(near.GetComponent<Rigidbody>().velocity.x > 0f);
        Assert.Null(far.GetComponent<Rigidbody>());
        // 0.2 s in, the spawn effect has grown the cube to a scale of 1.16 and faded it to an
        // alpha of 0.35.
        Assert.Equal(1.16f, spawn.transform.localScale.x, 2);
        Assert.Equal(0.35f, spawn.GetComponent<Renderer>().material.color.a, 2);
        Run(0.3f);
        // At 0.5 s the spawn and light effects have destroyed their objects, and the cutout is
        // still running.
        Assert.True(spawn == null && light == null);
        Assert.True(cutout);
        // The four targets mark a square of side 5, 20 units round, that the trailer travels at
        // Speed 20 before the cutout removes itself.
        Run(1.2f);
        Assert.Equal(4, reached);
        Assert.True(cutout == null);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void RotationsCameraCounterAndGradientWorkOnTheirObjects()
    {
        HyperbitRotation local = null, world = null; SmoothCamera cam = null; Mesh mesh = null;
        Build(() =>
        {
            local = Scenes.Obj("Local").AddComponent<HyperbitRotation>();
            world = Scenes.Obj("World").AddComponent<HyperbitRotation>();
            // Only this rotation works in world space. Both start tilted 90° about x, so their up
            // vector points along +z.
            world.rotateSpace = HyperbitRotation.spaceEnum.World;
            foreach (HyperbitRotation r in new[] { local, world })
            {
                r.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
                r.rotateVector = new Vector3(0f, 90f, 0f);
            }
            cam = Scenes.Obj("Main Camera").AddComponent<SmoothCamera>();
            cam.target = Scenes.Obj("Target").transform;
            cam.target.position = new Vector3(5f, 1f, 5f);
            Scenes.Obj("Counter").AddComponent<FPScounter>();
            GameObject background = Scenes.Obj("Background");
            mesh = background.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[4] };
            background.AddComponent<Gradient>();
        });
        // The two increments sum to 450, which wraps to 90.
        cam.IncrementRotation(300);
        cam.IncrementRotation(150);
        Assert.Equal(90f, cam.yRotation);
        // The FPS counter's label is the only text drawn through the GUI.
        string Label() => GUI.Drawn.Single(d => d.text != null).text;
        EngineHost.RunSeconds(1);
        // The gradient colours the four vertices red and blue in turn.
        Assert.Equal(new[] { Color.red, Color.blue, Color.red, Color.blue }, mesh.colors);
        // A quarter turn about y: the local one keeps its up (+z), the world one swings it to +x.
        Assert.True(Vector3.Distance(local.transform.up, new Vector3(0f, 0f, 1f)) < 1e-3f);
        Assert.True(Vector3.Distance(world.transform.up, new Vector3(1f, 0f, 0f)) < 1e-3f);
        // One second in, the average still reads 0.
        Assert.EndsWith("fps avg: 0", Label());
        EngineHost.RunSeconds(9.1f);
        // At 10.1 s the steady 60-frames-a-second pace shows as 1000/60 ≈ 16.7 ms, with an average
        // of 60.
        Assert.Equal("16.7 ms (60 fps)\nfps avg: 60", Label());
        // Behind the target at its heading turned by yRotation, height above it, looking at it.
        Assert.True(Vector3.Distance(cam.transform.position, new Vector3(-5f, 6f, 5f)) < 1e-3f);
        Assert.True(Vector3.Distance(cam.transform.forward, (cam.target.position - cam.transform.position).normalized) < 1e-3f);
    }

    [Theory]
    [InlineData(2340f, 0.5f, 0.66f, 25f)]
    [InlineData(1920f, 0.5625f, 1f, 24f)]
    public void AspectRatioClampsTallerThanOneToTwoAndOtherwiseFollowsTheCanvas(float height, float aspect, float match, float fov)
    {
        // A canvas of 1080 by 2340 has a width-to-height ratio of 0.46, narrower than 1:2. It is
        // clamped to 0.5, with a match of 0.66 and a field of view of 25. A canvas of 1080 by 1920
        // keeps its own ratio of 0.5625, with a match of 1 and a field of view of 24.
        AspectRatioExtended fix = null;
        Build(() =>
        {
            GameObject canvas = Scenes.UI("Canvas", null);
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(1080f, height);
            canvas.AddComponent<CanvasScaler>();
            fix = canvas.AddComponent<AspectRatioExtended>();
            fix.refCanvas = canvas.AddComponent<Canvas>();
            fix.clampPanel = Scenes.UI("Clamp", canvas.transform);
            fix.clampPanel.AddComponent<AspectRatioFitter>();
            fix.mainCamera = Scenes.Obj("Main Camera").AddComponent<Camera>();
        });
        EngineHost.Frame();
        // One frame is enough for the fitter, the scaler and the camera to be set. The ratio is
        // compared to four decimals.
        Assert.Equal(aspect, fix.clampPanel.GetComponent<AspectRatioFitter>().aspectRatio, 4);
        Assert.Equal(match, fix.refCanvas.GetComponent<CanvasScaler>().matchWidthOrHeight);
        Assert.Equal(fov, fix.mainCamera.fieldOfView);
    }

    [Fact]
    public void ScrollBarShowsOnAScrollAndFadesAfterItsDelayAlsoOnceEnabledAgain()
    {
        Scrollbar bar = null; CanvasGroup group = null;
        Build(() =>
        {
            var hide = Scenes.UI("Scrollbar", null).AddComponent<ShowHideScroll>();
            hide.fadeDelayInSeconds = 1f;
            hide.fadeTimeInSeconds = 0.5f;
            bar = hide.GetComponent<Scrollbar>();
            group = hide.GetComponent<CanvasGroup>();
        });
        // With a delay of 1 s and a fade of 0.5 s, the bar is fully shown at 0.9 s. At 1.25 s it
        // is halfway through the fade, so the alpha is 0.5, and at 1.55 s it has faded out.
        EngineHost.RunSeconds(0.9f);
        Assert.Equal(1f, group.alpha);
        EngineHost.RunSeconds(0.35f);
        Assert.Equal(0.5f, group.alpha, 1);
        EngineHost.RunSeconds(0.3f);
        Assert.Equal(0f, group.alpha);
        // A change of value shows the bar again on the next frame.
        bar.value = 0.5f;
        EngineHost.Frame();
        Assert.Equal(1f, group.alpha);
        // The bar is turned off and on again. Two seconds later it has still faded, so the fade
        // timer runs after re-enabling.
        bar.gameObject.SetActive(false);
        bar.gameObject.SetActive(true);
        EngineHost.RunSeconds(2f);
        Assert.Equal(0f, group.alpha);
        bar.value = 0.8f;
        EngineHost.Frame();
        Assert.Equal(1f, group.alpha);
    }
}

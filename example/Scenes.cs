/*
 * Builds the game's three scenes in code as object graphs and registers each builder under its
 * build index, so that loading an index (ConsoleHost.Start registers first, then calls
 * SceneManager.LoadScene) runs the matching method. Small helpers create named objects, UI
 * objects, texts, animated panels, buttons, cubes and cube strips, and every builder composes
 * them. Game makes its prefabs through EngineHost.Prefab first, then the world, audio, UI and the
 * Command object with its scripts. It wires button OnClick lists and EventTrigger entries last,
 * since those calls need the scripts above to exist. Children keep their creation order, which
 * both GetChild lookups and ConsoleHost's tap checks rely on.
 */
using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The game's scenes, built as the editor would have saved them: scene 0 the loading screen, scene 1 the game,
/// scene 2 the pillar prototype. The console host and the tests load them through EngineHost.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Cube count for the lane strip and trap prefabs: Strip's 5x5 grid without its centre has 16
    /// edge cells plus 8 inner ones, so 24 builds every cell.
    /// </summary>
    public const int StripCubes = 24;

    /// <summary>
    /// Must run before SceneManager.LoadScene, as ConsoleHost.Start does, or an index has no
    /// builder.
    /// </summary>
    public static void Register()
    {
        EngineHost.RegisterScene(0, LoadingScreen);
        EngineHost.RegisterScene(1, Game);
        EngineHost.RegisterScene(2, PillarPrototype);
    }

    /// <summary>
    /// Paths resolve under the Assets folder beside the running program, not the working directory;
    /// File.ReadAllText in Game throws if SkinData.json is not found there.
    /// </summary>
    public static string AssetPath(string relative) => Path.Combine(AppContext.BaseDirectory, "Assets", relative);

    // ---- building blocks ----

    public static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        // worldPositionStays false keeps the new object's identity local position, rotation and
        // scale relative to the parent instead of preserving its world placement.
        if (parent != null) go.transform.SetParent(parent, false);
        // An inactive object also hides its children: activeInHierarchy is false for all of them,
        // and ConsoleHost.Reachable rejects them.
        go.SetActive(active);
        return go;
    }

    public static GameObject UI(string name, Transform parent, bool active = true)
    {
        // The RectTransform lets code cast transform to RectTransform, as Game does for the
        // canvas, the scroll content and the centre marker.
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Reuses an existing component, so repeated On calls for one object put every entry on a
    /// single EventTrigger, the one that ConsoleHost.Trigger finds with GetComponent.
    /// </summary>
    public static T With<T>(GameObject go) where T : Component => go.GetComponent<T>() ?? go.AddComponent<T>();

    public static GameObject Text(string name, Transform parent, string text)
    {
        GameObject go = UI(name, parent);
        // ConsoleHost.Show reads a TextMeshProUGUI text before a legacy Text, so these labels are
        // what it prints.
        go.AddComponent<TextMeshProUGUI>().text = text;
        return go;
    }

    public static Animator Panel(string name, Transform parent, bool active)
    {
        // The Animator is what ConsoleHost.TakesTaps reads through its Open and Enable bools. The
        // 0.4 s clip spans 24 frames at the host's 60 frames a second.
        Animator anim = UI(name, parent, active).AddComponent<Animator>();
        anim.currentClip = new AnimationClip { name = name + "Open", length = 0.4f };
        return anim;
    }

    public static GameObject Button(string name, Transform parent)
    {
        GameObject go = UI(name, parent);
        // Button() objects are the only ones that OnClick can wire; CanPress also needs the Button
        // to be interactable.
        go.AddComponent<Button>();
        // A button's own Animator is not tested when the button itself is tapped, because
        // Reachable starts its TakesTaps checks at the parent. It is tested when a child of the
        // button is tapped.
        go.AddComponent<Animator>();
        return go;
    }

    /// <summary>Wires a button's OnClick to the calls that the editor gives it, in that order.</summary>
    public static void OnClick(GameObject button, params UnityAction[] calls)
    {
        // Listeners run in the order added. The object must come from Button(): without a Button,
        // GetComponent returns null and AddListener throws.
        foreach (UnityAction call in calls) button.GetComponent<Button>().onClick.AddListener(call);
    }

    /// <summary>Adds an EventTrigger entry that passes one pointer event on to a call, as the editor does.</summary>
    public static void On(GameObject go, EventTriggerType type, UnityAction<BaseEventData> call)
    {
        // Each call gets its own entry. ConsoleHost.Trigger raises every entry whose eventID
        // matches, so several entries of one type all run.
        var entry = new EventTrigger.Entry { eventID = type };
        entry.callback.AddListener(call);
        // Entries are appended, so their order in triggers is the order of the On calls.
        With<EventTrigger>(go).triggers.Add(entry);
    }

    /// <summary>
    /// 44100 samples at 44100 Hz in one channel gives a one-second clip.
    /// </summary>
    public static AudioClip Clip(string name) => AudioClip.Create(name, 44100, 1, 44100, false);

    public static GameObject Cube(string name, Transform parent, Vector3 localPosition)
    {
        GameObject go = Obj(name, parent);
        go.transform.localPosition = localPosition;
        // Only a renderer and a collider are added here, with no MeshFilter.
        go.AddComponent<MeshRenderer>();
        go.AddComponent<BoxCollider>();
        return go;
    }

    /// <summary>
    /// A strip of cubes on a 5x5 grid without its centre: the 16 of the edge come first, so the children from
    /// index 15 on are the middle part that Strip.middleActive shows and hides.
    /// </summary>
    public static GameObject Strip(string name, Transform parent, global::Strip.STRIP_TYPE type, int cubes, GameObject chargingStrip, AudioClip[] spawnSounds)
    {
        // The component goes on before the cubes are made, so the strip root holds it and the
        // cubes are all its children.
        GameObject go = Obj(name, parent);
        var strip = go.AddComponent<global::Strip>();
        go.AddComponent<AudioSource>();
        strip.stripType = type;
        strip.ChargingStrip = chargingStrip;
        strip.SpawnSounds = spawnSounds;
        // made both numbers the cubes and stops all three loops once the requested count is
        // reached.
        int made = 0;
        // Pass 0 takes the edge cells and pass 1 the inner ones, so edge cubes always get the
        // lower child indices.
        for (int ring = 0; ring < 2 && made < cubes; ring++)
            for (int x = -2; x <= 2 && made < cubes; x++)
                for (int z = -2; z <= 2 && made < cubes; z++)
                {
                    // On the 5x5 grid of x and z from -2 to 2, a cell is edge when either
                    // coordinate is ±2: 16 cells.
                    bool edge = Math.Abs(x) == 2 || Math.Abs(z) == 2;
                    // Pass 0 skips inner cells and pass 1 skips edge cells. The centre is excluded
                    // in pass 1, leaving 8 inner cells named Cube16 to Cube23 after the 16 edge
                    // cubes Cube0 to Cube15.
                    if ((ring == 0) != edge || (x == 0 && z == 0)) continue;
                    // Spacing 0.8 spans x and z from -1.6 to 1.6. With cubes = 8, as the menu and
                    // collection strips use, the walk gives the x = -2 column (5 cubes), then
                    // (-1,-2), (-1,2) and (0,-2), and stops.
                    Cube("Cube" + made++, go.transform, new Vector3(x * 0.8f, 0f, z * 0.8f));
                }
        return go;
    }

    // ---- scene 0: the loading screen ----

    public static void LoadingScreen()
    {
        // The loading screen has only a camera, a canvas and LoadSceneControl.
        Obj("Main Camera").AddComponent<Camera>();
        GameObject canvas = UI("Canvas", null);
        canvas.AddComponent<Canvas>();
        // The loading screen starts hidden; LoadSceneControl gets the inactive object and its
        // slider to drive.
        GameObject loadingScreen = UI("LoadingScreen", canvas.transform, false);
        Slider slider = UI("LoadingSlider", loadingScreen.transform).AddComponent<Slider>();
        var control = Obj("LoadSceneControl").AddComponent<LoadSceneControl>();
        control.LoadingScreenObj = loadingScreen;
        control.slider = slider;
    }

    // ---- scene 1: the game ----

    public static void Game()
    {
        // Prefabs: the strip, the trap, the charging overlay, the explosion, the charged cube, the trail and the collection cube and placeholder.
        AudioClip[] spawnSounds = { Clip("StripSpawn1"), Clip("StripSpawn2") };
        // Charging overlay for the platform strip prefab, drawn with a fully transparent white
        // material (alpha 0).
        GameObject charging = EngineHost.Prefab(Obj("ChargingStrip"));
        charging.AddComponent<MeshRenderer>().sharedMaterial = new Material { color = new Color(1f, 1f, 1f, 0f) };
        // Platform strips carry the charging overlay; the trap prefab below gets null there
        // instead.
        GameObject stripPrefab = EngineHost.Prefab(Strip("Strip", null, global::Strip.STRIP_TYPE.PLATFORM, StripCubes, charging, spawnSounds));
        GameObject trapPrefab = EngineHost.Prefab(Strip("Trap", null, global::Strip.STRIP_TYPE.TRAP, StripCubes, null, spawnSounds));
        // The explosion prefab carries only a PointExplosion component.
        GameObject explosion = EngineHost.Prefab(Obj("Explosion"));
        explosion.AddComponent<PointExplosion>();
        GameObject chargedCube = EngineHost.Prefab(Obj("ChargedCube"));
        var flyOff = chargedCube.AddComponent<CubeFlyOff>();
        // Charged cubes rise to y 6 to charge, then fly on to y 60.
        flyOff.ChargePosition = new Vector3(0f, 6f, 0f);
        flyOff.DistantPosition = new Vector3(0f, 60f, 0f);
        GameObject trail = EngineHost.Prefab(Obj("Trail"));
        trail.AddComponent<TrailRenderer>();
        // Given to InAppPurchase as scrollableListPrefab. ConsoleHost.Pick sends a title to the
        // last live ScrollableList it finds.
        GameObject listPrefab = EngineHost.Prefab(UI("ScrollableList", null));
        listPrefab.AddComponent<SgLib.UI.ScrollableList>();

        // The cube shown in the collection list, built from 8 strips of 8 cubes one unit apart in
        // y, from 0 to 7.
        GameObject collectionCube = UI("CollectionCube", null);
        var cubeScript = collectionCube.AddComponent<global::Cube>();
        for (int i = 0; i < 8; i++)
            Strip("CubeStrip" + i, collectionCube.transform, global::Strip.STRIP_TYPE.PLATFORM, 8, null, spawnSounds).transform.localPosition = new Vector3(0f, i, 0f);
        // Added after the strips, so children 0 to 7 are the strips and Rays, Locked and NotOwned
        // are children 8, 9 and 10.
        cubeScript.Rays = Obj("Rays", collectionCube.transform);
        cubeScript.Locked = Obj("Locked", collectionCube.transform);
        cubeScript.NotOwned = Obj("NotOwned", collectionCube.transform);
        // Prefab is called only after every child and field is set.
        EngineHost.Prefab(collectionCube);

        // The collection slot template for a cube: lock, mystery, cost, new-cube marker and a hit
        // area, each a UI child.
        GameObject placeholder = UI("CubePlaceholder", null);
        var placeholderScript = placeholder.AddComponent<CubePlaceholder>();
        placeholderScript.Lock = UI("Lock", placeholder.transform);
        placeholderScript.Mystery = UI("Mystery", placeholder.transform);
        placeholderScript.CubeCost = UI("CubeCost", placeholder.transform);
        // The cost label sits inside CubeCost, so it shows and hides with that object.
        placeholderScript.TxtCost = Text("TxtCost", placeholderScript.CubeCost.transform, "0");
        placeholderScript.NewCube = UI("NewCube", placeholder.transform);
        placeholderScript.HitArea = UI("HitArea", placeholder.transform);
        EngineHost.Prefab(placeholder);

        // The world: camera, the background gradient, the lanes and the player's stack.
        GameObject cameraObject = Obj("Main Camera");
        var camera = cameraObject.AddComponent<Camera>();
        // An orthographic size of 10 is half the view height, so the camera sees 20 units
        // vertically.
        camera.orthographic = true;
        camera.orthographicSize = 10f;
        // Placed 30 units in front along -z at height 10 and facing +z, the 20-unit view covers y
        // 0 to 20.
        cameraObject.transform.position = new Vector3(0f, 10f, -30f);

        GameObject background = Obj("Background");
        background.AddComponent<MeshRenderer>();
        // Four corners of a 2 by 2 square in the XY plane serve as the gradient backdrop;
        // SkinManager gets this object below.
        background.AddComponent<MeshFilter>().sharedMesh = new Mesh
        {
            vertices = new[] { new Vector3(-1, -1, 0), new Vector3(1, -1, 0), new Vector3(-1, 1, 0), new Vector3(1, 1, 0) }
        };

        Transform world = Obj("World").transform;
        // Four lanes 8 units from the centre in the order +z, +x, -z, -x. The same index is used
        // for the strip positions, spawn planes and plane particles.
        Vector3[] lanes = { new Vector3(0f, 0f, 8f), new Vector3(8f, 0f, 0f), new Vector3(0f, 0f, -8f), new Vector3(-8f, 0f, 0f) };
        var stripPositions = new Transform[4];
        var spawnPlanes = new GameObject[4];
        var particles = new ParticleSystem[4];
        for (int i = 0; i < 4; i++)
        {
            stripPositions[i] = Obj("StripPosition" + i, world).transform;
            stripPositions[i].position = lanes[i];
            spawnPlanes[i] = Obj("SpawnPlane" + i, world);
            // Each spawn plane sits 30 units below its lane.
            spawnPlanes[i].transform.position = lanes[i] + new Vector3(0f, -30f, 0f);
            // A fully transparent material: the spawn planes have no visible colour of their own.
            spawnPlanes[i].AddComponent<MeshRenderer>().sharedMaterial = new Material { color = new Color(1f, 1f, 1f, 0f) };
            // Each particle system is a child of its plane, so it moves with it and shares its
            // lane index.
            particles[i] = Obj("PlaneParticle" + i, spawnPlanes[i].transform).AddComponent<ParticleSystem>();
        }
        // Left at the origin, the centre of the four lanes.
        Transform startingPosition = Obj("StartingPosition", world).transform;
        GameObject playerStrip = Obj("PlayerStrip", world);
        // The player's stack object, given to GameManager as PlayerStrip.
        playerStrip.AddComponent<CubeManager>();

        // Same stacking as the collection cube: 8 strips of 8 cubes at y 0 to 7.
        GameObject mainMenuCube = Obj("MainMenuCube", world);
        for (int i = 0; i < 8; i++)
            Strip("MenuStrip" + i, mainMenuCube.transform, global::Strip.STRIP_TYPE.PLATFORM, 8, null, spawnSounds).transform.localPosition = new Vector3(0f, i, 0f);

        GameObject ball = Obj("Ball", world);
        ball.AddComponent<TrailRenderer>();
        GameObject edges = Obj("EdgePoints", world);
        // Walks the square side by side. For example, i = 4 gives side 1, step 1, along 0, so (10,
        // -2, 0). i = 0 gives (-10, -2, 10).
        for (int i = 0; i < 12; i++)
        {
            // Corners and edge midpoints of a 20 x 20 square around the lanes.
            int side = i / 3, step = i % 3;
            // Step 0, 1 and 2 give -10, 0 and 10 along a side.
            float along = -10f + step * 10f;
            // A side's last point equals the next side's first, and i = 11 returns to (-10, -2,
            // 10). The 12 children therefore hold 4 midpoints and each corner twice, in order
            // around the square.
            Vector3 p = side == 0 ? new Vector3(along, -2f, 10f) : side == 1 ? new Vector3(10f, -2f, -along) : side == 2 ? new Vector3(-along, -2f, -10f) : new Vector3(-10f, -2f, along);
            Obj("Edge" + i, edges.transform).transform.position = p;
        }
        // The ball starts on Edge0, at (-10, -2, 10).
        ball.transform.position = edges.transform.GetChild(0).position;

        // Audio.
        GameObject audio = Obj("Audio");
        var audioManager = audio.AddComponent<AudioManager>();
        // The mixer and the snapshots below are created by name only.
        audioManager.m_MasterMixer = new AudioMixer { name = "MasterMixer" };
        audioManager.m_Source = audio.AddComponent<AudioSource>();
        audioManager.m_Hover = Clip("Hover");
        audioManager.m_Hover2 = Clip("Hover2");
        audioManager.m_Click = Clip("Click");
        audioManager.m_ClickBackground = Clip("ClickBackground");
        audioManager.m_PlayBtn = Clip("PlayButton");
        audioManager.m_Back = Clip("Back");
        audioManager.m_Help = Clip("Help");
        audioManager.m_Confirm = Clip("Confirm");
        audioManager.m_Toggle = Clip("Toggle");
        // The two theme sources sit on their own child objects, apart from the effects source on
        // Audio itself.
        audioManager.m_MainThemeSource = Obj("MainTheme", audio.transform).AddComponent<AudioSource>();
        audioManager.m_MelodyThemeSource = Obj("MelodyTheme", audio.transform).AddComponent<AudioSource>();
        var mix = audio.AddComponent<MixLevels>();
        mix.m_LowpassOn = new AudioMixerSnapshot { name = "LowpassOn" };
        mix.m_LowpassOff = new AudioMixerSnapshot { name = "LowpassOff" };
        mix.m_InGame = new AudioMixerSnapshot { name = "InGame" };
        var sounds = audio.AddComponent<PlaySoundEffect>();
        // PlaySoundEffect plays through the same AudioSource as AudioManager rather than one of
        // its own.
        sounds.m_Source = audioManager.m_Source;
        sounds.m_Sound1 = Clip("Sound1");
        sounds.m_Sound2 = Clip("Sound2");

        // All the link and share scripts live on this one object; the options links below fetch
        // them from it with GetComponent.
        GameObject utility = Obj("UtilityManager");
        utility.AddComponent<MobileShareNative>();
        utility.AddComponent<RateUs>();
        utility.AddComponent<FacebookLike>();
        utility.AddComponent<TwitterFollow>();
        utility.AddComponent<PrivacyPolicy>();
        utility.AddComponent<SupportEmail>();

        GameObject screenManager = Obj("ScreenManager");
        screenManager.AddComponent<ScreenManager>();
        Obj("DamagedFlash").AddComponent<DamagedFlash>();
        // ConsoleHost.Trigger builds each PointerEventData from EventSystem.current.
        Obj("EventSystem").AddComponent<EventSystem>();

        // The UI.
        GameObject canvas = UI("Canvas", null);
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<CanvasScaler>();
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        Transform ui = canvas.transform;

        // Canvas children keep this creation order, which Reachable treats as drawing order: a
        // later shown sibling with an Image that takes taps blocks taps to earlier ones. The menu
        // has no Animator, so TakesTaps always lets taps through it.
        GameObject menu = UI("MainMenuPanel", ui);
        GameObject best = Text("BestScore", menu.transform, "BEST 0");
        GameObject currency = Text("Currency", menu.transform, "0");
        GameObject menuAdEarnings = Text("AdEarnings", menu.transform, "0");
        GameObject piggyFlyUp = UI("PiggybankFlyUp", menu.transform, false);
        GameObject piggyFlyUpText = Text("PiggybankFlyUpText", piggyFlyUp.transform, "+0");
        GameObject playButton = Button("PlayButton", menu.transform);
        GameObject collectionButton = Button("CollectionButton", menu.transform);
        GameObject shopButton = Button("ShopButton", menu.transform);
        GameObject optionsButton = Button("OptionsButton", menu.transform);
        GameObject openCloseButton = Button("HowToButton", menu.transform);
        // Shown from the start. Its first child is the earnings text that AdvertisementManager
        // later reads with GetChild(0).
        Animator adFlyin = Panel("AdFlyinPanel", menu.transform, true);
        Text("AdFlyinEarnings", adFlyin.transform, "0");
        GameObject adFlyinButton = Button("AdFlyinButton", adFlyin.transform);

        // The in-game screen starts hidden; RadialProgBar also gets its Animator as
        // AnimationThing.
        Animator game = Panel("GamePanel", ui, false);
        GameObject scoreMoney = Text("RoundBits", game.transform, "0");
        GameObject scoreLayers = Text("RoundLayers", game.transform, "0");
        var guides = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            // One hidden guide per lane index, each with an arrow that carries a CanvasGroup,
            // handed to StripSpawner as Guides.
            guides[i] = UI("Guide" + i, game.transform, false);
            UI("GuideArrow" + i, guides[i].transform).AddComponent<CanvasGroup>();
        }

        // The round summary, the panel GameManager gets as AnimatorToOpen.
        Animator summary = Panel("SummaryPanel", ui, false);
        GameObject summaryMoney = Text("SummaryBits", summary.transform, "0");
        GameObject summaryLayers = Text("SummaryLayers", summary.transform, "0");
        GameObject screenshot = UI("SummaryScreenshot", summary.transform);
        screenshot.AddComponent<RawImage>();
        GameObject doubler = Button("DoubleTheBitsSummaryButton", summary.transform);
        GameObject watchAd = Button("WatchAdButton", summary.transform);
        GameObject retry = Button("RetryButton", summary.transform);
        GameObject shareButton = Button("ShareButton", summary.transform);
        GameObject menuButton = Button("MenuButton", summary.transform);

        Animator continuePanel = Panel("ContinuePanel", ui, false);
        // The continue countdown's ring and number; the text starts at "5", matching
        // RadialProgBar's 5-second m_SetTime.
        GameObject progressBar = UI("ContinueProgress", continuePanel.transform);
        progressBar.AddComponent<Image>();
        GameObject countdownText = Text("ContinueCountdown", continuePanel.transform, "5");
        GameObject continueButton = Button("ContinueButton", continuePanel.transform);

        Animator howTo = Panel("HowToPopup", ui, false);
        Text("HowToText", howTo.transform, "Swipe up, right, down or left (w d s a) to catch the rising platforms. Avoid the traps.");
        GameObject howToPlayButton = Button("HowToPlayButton", howTo.transform);

        // A plain UI object with no Animator, so TakesTaps never blocks it. Scroll control shows
        // and hides it.
        GameObject collection = UI("CollectionPanel", ui, false);
        GameObject scrollView = UI("ScrollView", collection.transform);
        GameObject content = UI("Content", scrollView.transform);
        content.AddComponent<HorizontalLayoutGroup>().spacing = 425f;
        // ConsoleHost.Drag moves this content's anchoredPosition. For example, drag 600 moves it
        // 100 per frame over 6 frames.
        scrollView.AddComponent<ScrollRect>().content = (RectTransform)content.transform;
        GameObject center = UI("Center", scrollView.transform);
        GameObject scrollLeft = UI("ScrollLeftButton", collection.transform);
        GameObject scrollRight = UI("ScrollRightButton", collection.transform);
        GameObject collectionClose = Button("CollectionCloseButton", collection.transform);
        GameObject scrollbar = UI("HorizontalScrollbar", collection.transform);
        scrollbar.AddComponent<Scrollbar>();
        scrollbar.AddComponent<CanvasGroup>();
        GameObject selectButton = Button("SelectCubeButton", collection.transform);
        // These four texts hang on the canvas itself rather than under the collection panel, and
        // are hidden right after creation.
        GameObject txtName = Text("SkinName", ui, "");
        GameObject txtDescription = Text("SkinRequirement", ui, "");
        GameObject txtUnlocked = Text("SkinsOwned", ui, "");
        GameObject txtCurrency = Text("CollectionCurrency", ui, "0");
        foreach (GameObject t in new[] { txtName, txtDescription, txtUnlocked, txtCurrency }) t.SetActive(false);
        // Active from the start; ScrollRectControl gets its Animator as m_NotEnoughAnim.
        Animator notEnough = Panel("NotEnoughBits", ui, true);

        // Only the GameObject is kept; the shop's Animator is fetched again with GetComponent
        // wherever a popup call needs it.
        GameObject shop = Panel("ShopPanel", ui, false).gameObject;
        GameObject bittyCost = Text("BittyBankCost", shop.transform, "");
        GameObject doublerCost = Text("DoubleTheBitsCost", shop.transform, "");
        GameObject removeAdsCost = Text("RemoveAdsCost", shop.transform, "");
        GameObject bittyButton = Button("BittyBankButton", shop.transform);
        GameObject doublerButton = Button("DoubleTheBitsButton", shop.transform);
        GameObject removeAdsButton = Button("RemoveAdsButton", shop.transform);
        GameObject rewardedButton = Button("RewardedAdsButton", shop.transform);
        GameObject freeBadge = UI("RewardedAdsFreeBadge", rewardedButton.transform, false);
        GameObject shopAdEarnings = Text("ShopAdEarnings", rewardedButton.transform, "0");
        GameObject piggyLabel = Text("PiggyBank", shop.transform, "");
        GameObject piggyMultiplier = Text("PiggyBankMultiplier", shop.transform, "");
        GameObject remaining = Text("WatchAdRemainingTime", shop.transform, "");
        GameObject shopCurrency = Text("ShopCurrency", shop.transform, "0");
        // The product info labels use legacy UI Text instead of TextMeshPro.
        Text ownedProducts = UI("OwnedProducts", shop.transform).AddComponent<Text>();
        Text selectedProduct = UI("SelectedProduct", shop.transform).AddComponent<Text>();
        GameObject restoreButton = Button("RestoreButton", shop.transform);
        GameObject productsButton = Button("ProductsButton", shop.transform);
        GameObject buyButton = Button("BuyButton", shop.transform);
        GameObject receiptButton = Button("ReceiptButton", shop.transform);
        GameObject shopClose = Button("ShopCloseButton", shop.transform);
        // Hidden at first; the receipt text and its close button are its children.
        GameObject receiptViewer = UI("ReceiptViewer", shop.transform, false);
        UI("ReceiptText", receiptViewer.transform).AddComponent<Text>();
        GameObject receiptClose = Button("ReceiptCloseButton", receiptViewer.transform);
        // Active from the start and later than most panels under the canvas, so once it gets its
        // Image backdrop below, whether it blocks taps to them depends on its Animator's Open and
        // Enable bools.
        GameObject modal = UI("ModalWindow", ui);
        modal.AddComponent<Animator>();
        modal.AddComponent<BringToFront>();

        GameObject options = Panel("OptionsPanel", ui, false).gameObject;
        // Index 0 is MuteOn, labelled "Sound muted", and index 1 is MuteOff, labelled "Sound on";
        // the guide pair follows the same order.
        GameObject[] muteToggle = { Button("MuteOn", options.transform), Button("MuteOff", options.transform) };
        GameObject[] guideToggle = { Button("GuidesHidden", options.transform), Button("GuidesShown", options.transform) };
        string[] toggleLabels = { "Sound muted", "Sound on", "Guides hidden", "Guides shown" };
        // i = 0 and 1 label muteToggle[i]; i = 2 and 3 label guideToggle[i - 2]. All four labels
        // share the name OptionLabel, so ConsoleHost.Find needs "OptionLabel:N" to tell them
        // apart.
        for (int i = 0; i < 4; i++) Text("OptionLabel", (i < 2 ? muteToggle[i] : guideToggle[i - 2]).transform, toggleLabels[i]);
        GameObject optionsClose = Button("OptionsCloseButton", options.transform);
        string[] linkNames = { "RateUsButton", "FacebookButton", "TwitterButton", "PrivacyPolicyButton", "SupportEmailButton", "ShareTextButton", "ShareLinkButton", "ShareScreenButton" };
        // Button i is later wired to linkCalls[i], so these names and that list must stay in the
        // same order.
        GameObject[] links = Array.ConvertAll(linkNames, n => Button(n, options.transform));
        // The screens and popups have a full backdrop that holds the taps meant for what lies behind them; the
        // how-to popup is a card, and the NotEnoughBits overlay only shows.
        foreach (GameObject cover in new[] { game.gameObject, continuePanel.gameObject, summary.gameObject, collection, shop, receiptViewer, modal, options })
            cover.AddComponent<Image>();

        // The Command object: every script that the others get from it, in this order.
        GameObject command = Obj("Command");
        var skinManager = command.AddComponent<SkinManager>();
        // The skin list comes from the JSON file beside the program. SkinFiles is left empty.
        skinManager.skinFile = new TextAsset(File.ReadAllText(AssetPath("Skins/SkinData.json")));
        skinManager.SkinFiles = new TextAsset[0];
        skinManager.Background = background;
        skinManager.UIText = txtName;
        command.AddComponent<PlayerData>();

        var gm = command.AddComponent<GameManager>();
        // The game starts not running: the menu shows first.
        gm.GameRunning = false;
        gm.smoothFactor = 15f;
        gm.StripPositions = stripPositions;
        gm.StartingPosition = startingPosition;
        gm.PlayerStrip = playerStrip;
        gm.Explosion = explosion;
        // Round money first, then round layers. UIManager below also uses these same text objects.
        gm.ScoreUI = new[] { scoreMoney, scoreLayers };
        // The summary's money, layers and screenshot objects, in that order.
        gm.m_SummaryUI = new[] { summaryMoney, summaryLayers, screenshot };
        gm.SummaryCubeDoublerButton = doubler;
        gm.UIRetry = retry;
        gm.explodeCharge = Clip("ExplodeCharge");
        gm.ExplosionSoundEffects = new[] { Clip("Explosion1"), Clip("Explosion2") };
        gm.PointSound = Clip("Point");
        gm.m_SwipeSound = Clip("Swipe");
        gm.m_SwipeBackSound = Clip("SwipeBack");
        gm.ChargedCube = chargedCube;
        gm.m_CubeCharging = Clip("CubeCharging");
        gm.BtnWatchAdd = watchAd;
        gm.SkinButton = collectionButton;
        gm.TrailEffect = trail;
        gm.ScreenManager = screenManager;
        // The summary panel is the one GameManager opens at round end, and the menu button closes.
        gm.AnimatorToOpen = summary;
        gm.UtilityManager = utility;
        gm.m_ContinuePanel = continuePanel;
        gm.OpenCloseAnim = howTo;
        gm.OpenCloseButton = openCloseButton;
        gm.AudioGameObject = audio;

        var spawner = command.AddComponent<StripSpawner>();
        spawner.SpawnableStripPrefab = stripPrefab;
        spawner.SpawnableTrapStrip = trapPrefab;
        // Planes and particles share index order with the lanes.
        spawner.SpawnPlanes = spawnPlanes;
        spawner.m_PlaneParticle = particles;
        spawner.DeactivatedColor = new Color(0.3f, 0.3f, 0.3f);
        // Four charge clips; the layer sound is a one-element array.
        spawner.ChargeAudio = new[] { Clip("Charge0"), Clip("Charge1"), Clip("Charge2"), Clip("Charge3") };
        spawner.AdditionalLayerSound = new[] { Clip("Layer") };
        spawner.m_PlatformClick = Clip("PlatformClick");
        spawner.Guides = guides;
        // A separate AudioSource on Command itself, apart from the one on Audio.
        command.AddComponent<AudioSource>();

        var mainMenu = command.AddComponent<MainMenuController>();
        mainMenu.MainMenuCube = mainMenuCube;
        mainMenu.CollectionButton = collectionButton;
        mainMenu.PiggybankFlyUp = piggyFlyUp;
        mainMenu.PiggybankFlyUpText = piggyFlyUpText;
        mainMenu.AdFlyinPanel = adFlyin.gameObject;

        var scroll = command.AddComponent<ScrollRectControl>();
        scroll.m_Panel = collection;
        scroll.m_Content = (RectTransform)content.transform;
        scroll.m_Center = (RectTransform)center.transform;
        scroll.m_ScrollContent = content;
        scroll.SelectCubeButton = selectButton;
        scroll.CubePlaceholderTemplatePrefab = placeholder;
        scroll.CubeTemplatePrefab = collectionCube;
        scroll.txtName = txtName;
        scroll.txtDescription = txtDescription;
        scroll.txtUnlockedCount = txtUnlocked;
        scroll.txtCurrencyCount = txtCurrency;
        scroll.mainMenuCube = mainMenuCube;
        scroll.CantAffordClip = Clip("CantAfford");
        scroll.CubePurchasedClip = Clip("CubePurchased");
        scroll.m_NotEnoughAnim = notEnough;
        scroll.HorizontalScrollbar = scrollbar;

        var uiManager = command.AddComponent<UIManager>();
        uiManager.Score = new[] { scoreLayers };
        // One currency total feeds three labels: the menu, the collection and the shop.
        uiManager.TotalCubes = new[] { currency, txtCurrency, shopCurrency };
        uiManager.Highscore = new[] { best };
        // Also the first of GameManager's ScoreUI objects, so both scripts write the same text.
        uiManager.RoundCubeCount = new[] { scoreMoney };
        uiManager.RollupSound = Clip("Rollup");
        uiManager.ModalWindow = modal;

        var ads = command.AddComponent<AdvertisementManager>();
        // Child 0 of the fly-in panel is AdFlyinEarnings, the first object created under it.
        ads.AdEarningsText = new[] { menuAdEarnings, shopAdEarnings, adFlyin.transform.GetChild(0).gameObject };

        var iap = command.AddComponent<InAppPurchase>();
        iap.scrollableListPrefab = listPrefab;
        iap.ownedProductsInfo = ownedProducts;
        iap.selectedProductInfo = selectedProduct;
        iap.receiptViewer = receiptViewer;

        var shopScript = command.AddComponent<Shop>();
        shopScript.BittyBankCost = bittyCost;
        shopScript.DoubleTheBitsCost = doublerCost;
        shopScript.RemoveAdsCost = removeAdsCost;
        shopScript.DoubleTheBitsButton = doublerButton;
        shopScript.RemoveAdsButton = removeAdsButton;
        shopScript.RewardedAdsButton = rewardedButton;
        shopScript.RewardedAdsFreeBadge = freeBadge;
        shopScript.PiggyBankLabel = piggyLabel;
        shopScript.PiggyBankMultiplierLabel = piggyMultiplier;
        shopScript.WatchAdRemainingTime = remaining;

        // Added here and fetched back with GetComponent for the popup calls below.
        command.AddComponent<OpenClosePanel>();
        var countdown = command.AddComponent<RadialProgBar>();
        countdown.AnimationThing = game;
        countdown.m_ProgressBar = progressBar.transform;
        countdown.m_Text = countdownText.transform;
        // Five seconds, 300 frames at the host's 60 a second.
        countdown.m_SetTime = 5f;

        var optionsScript = command.AddComponent<Options>();
        optionsScript.MuteToggleBtns = muteToggle;
        optionsScript.GuideToggle = guideToggle;

        var trailer = command.AddComponent<BallTrailer>();
        // The ball and the 12 edge points built above.
        trailer.Ball = ball.transform;
        trailer.EdgyParent = edges;

        // The calls that the editor wires to the buttons and the pointer areas.
        var screens = screenManager.GetComponent<ScreenManager>();
        var popups = command.GetComponent<OpenClosePanel>();
        var share = utility.GetComponent<MobileShareNative>();
        // Shared by Play and Retry: sound, in-game mix, banner hidden, interstitial, then the game
        // panel opens before ResetGame runs.
        UnityAction[] play = { audioManager.OnPlay, mix.InGame, ads.HideBannerAd, ads.ShowInterstitialAdInterval, () => screens.OpenPanel(game), gm.ResetGame };
        OnClick(playButton, play);
        OnClick(retry, play);
        // Unlike Play, the how-to Play button resets the game before it opens the game panel.
        OnClick(howToPlayButton, audioManager.OnPlay, mix.InGame, () => popups.OpenClosePopup(howTo), gm.ResetGame, () => screens.OpenPanel(game));
        OnClick(openCloseButton, audioManager.OnHelp, () => popups.OpenClosePopup(howTo));
        // Collection is shown through ScrollRectControl rather than through OpenClosePanel.
        OnClick(collectionButton, audioManager.OnClick, mix.LowpassOn, () => scroll.hideShowUI(true));
        // The same OpenClosePopup call on the shop's Animator is wired to both ShopButton and
        // ShopCloseButton.
        OnClick(shopButton, audioManager.OnClick, mix.LowpassOn, () => popups.OpenClosePopup(shop.GetComponent<Animator>()), () => shopScript.show(true));
        OnClick(optionsButton, audioManager.OnClick, mix.LowpassOn, () => popups.OpenClosePopup(options.GetComponent<Animator>()), () => optionsScript.showHide(true));
        OnClick(adFlyinButton, audioManager.OnConfirm, ads.ShowRewardedAdOutOfGame);

        // Continue runs the in-game rewarded ad, resets the countdown's flag and reopens the game
        // panel.
        OnClick(continueButton, audioManager.OnConfirm, ads.ShowRewardedAdInGame, countdown.ResetBool, () => screens.OpenPanel(game));
        OnClick(watchAd, audioManager.OnConfirm, ads.ShowRewardedAdOutOfGame);
        // The summary doubler runs the same purchase as the shop's DoubleTheBitsButton.
        OnClick(doubler, audioManager.OnConfirm, shopScript.PurchaseDoubler);
        OnClick(shareButton, audioManager.OnClick, share.ShareScreenshot, gm.ShareClicked);
        // Back to the menu: the summary is closed with JustClosePopup, the banner returns and the
        // menu cube is reset.
        OnClick(menuButton, audioManager.OnBack, () => popups.JustClosePopup(summary), ads.ShowBannerAd, mainMenu.resetMainMenuCube);

        // ConsoleHost.Trigger walks up from the tapped object to the nearest EventTrigger, so a
        // tap on any ScrollView descendant without its own trigger lands here, with that
        // descendant as the raycast's gameObject.
        On(scrollView, EventTriggerType.PointerClick, scroll.OnPointerClick);
        // ConsoleHost.Drag raises BeginDrag, moves the content, then raises EndDrag, so these
        // entries bracket the movement.
        On(scrollView, EventTriggerType.BeginDrag, data => scroll.StartDrag());
        On(scrollView, EventTriggerType.EndDrag, data => scroll.EndDrag());
        // The scroll arrows are plain UI, not Buttons: ConsoleHost.Hold raises PointerDown with
        // direction -1 or 1 here, runs frames, then raises PointerUp.
        On(scrollLeft, EventTriggerType.PointerDown, data => { sounds.PlaySound1(); scroll.scrollButtonDown(-1); });
        On(scrollRight, EventTriggerType.PointerDown, data => { sounds.PlaySound2(); scroll.scrollButtonDown(1); });
        // Both arrows share one PointerUp call that ends the button scroll.
        foreach (GameObject scrollButton in new[] { scrollLeft, scrollRight }) On(scrollButton, EventTriggerType.PointerUp, data => scroll.scrollButtonUp());
        // Selecting a skin and closing the collection both end with the lowpass off and the menu
        // cube reset.
        OnClick(selectButton, audioManager.OnConfirm, scroll.chooseSelectedSkin, mix.LowpassOff, mainMenu.resetMainMenuCube);
        OnClick(collectionClose, audioManager.OnBack, () => scroll.hideShowUI(false), mix.LowpassOff, mainMenu.resetMainMenuCube);

        OnClick(bittyButton, audioManager.OnConfirm, shopScript.PurchaseBittyBank);
        OnClick(doublerButton, audioManager.OnConfirm, shopScript.PurchaseDoubler);
        OnClick(removeAdsButton, audioManager.OnConfirm, shopScript.PurchaseRemoveAds);
        OnClick(rewardedButton, audioManager.OnConfirm, ads.ShowRewardedAdOutOfGame);
        OnClick(restoreButton, audioManager.OnClick, iap.RestorePurchases);
        OnClick(productsButton, audioManager.OnClick, iap.SelectProduct);
        OnClick(buyButton, audioManager.OnConfirm, iap.Purchase);
        OnClick(receiptButton, audioManager.OnClick, iap.ViewReceipt);
        OnClick(receiptClose, audioManager.OnBack, iap.HideReceiptViewer);
        OnClick(shopClose, audioManager.OnBack, () => shopScript.show(false), () => popups.OpenClosePopup(shop.GetComponent<Animator>()), mix.LowpassOff);

        var playerData = command.GetComponent<PlayerData>();
        // MuteOff (index 1) plays the toggle sound before it mutes.
        OnClick(muteToggle[1], audioManager.OnToggle, playerData.toggleMute, audioManager.MuteAudio, () => optionsScript.showHide(true));
        // MuteOn (index 0) unmutes first and plays the toggle sound last.
        OnClick(muteToggle[0], playerData.toggleMute, audioManager.UnmuteAudio, audioManager.OnToggle, () => optionsScript.showHide(true));
        // Both guide buttons get identical calls: toggleGuides then a refresh of the options view.
        foreach (GameObject toggle in guideToggle) OnClick(toggle, audioManager.OnToggle, playerData.toggleGuides, () => optionsScript.showHide(true));
        OnClick(optionsClose, audioManager.OnBack, () => optionsScript.showHide(false), () => popups.OpenClosePopup(options.GetComponent<Animator>()), mix.LowpassOff);
        // Same order as linkNames: rate, Facebook, Twitter, privacy policy, support mail, then
        // three share calls.
        UnityAction[] linkCalls = { utility.GetComponent<RateUs>().RequestRating, utility.GetComponent<FacebookLike>().OpenFacebookPage, utility.GetComponent<TwitterFollow>().GoToTwitter,
            utility.GetComponent<PrivacyPolicy>().GoToPrivacyPolicy, utility.GetComponent<SupportEmail>().SendSupportEmail, share.ShareText, share.ShareURL, share.OneStepSharing };
        for (int i = 0; i < links.Length; i++) OnClick(links[i], audioManager.OnClick, linkCalls[i]);
    }

    // ---- scene 2: the pillar prototype ----

    public static void PillarPrototype()
    {
        // The prototype's camera is high above and behind the pillars, at (0, 40, -20).
        Obj("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0f, 40f, -20f);
        // The pillar prefab, given to GameManagerOld as PillarObject.
        GameObject pillar = EngineHost.Prefab(Obj("Pillar"));
        pillar.AddComponent<MeshRenderer>();
        GameObject center = Obj("CenterPillar");
        center.AddComponent<MeshRenderer>();
        GameObject player = Obj("Player");
        // The player starts 26 units up.
        player.transform.position = new Vector3(0f, 26f, 0f);
        var manager = Obj("GameManager").AddComponent<GameManagerOld>();
        manager.CenterPillar = center;
        manager.PillarObject = pillar;
        manager.Player = player.transform;
        // Finds the camera created above by name.
        manager.Camera = GameObject.Find("Main Camera");
        manager.CenterPillarColour = new Color(1f, 0.6f, 0.1f);
        // The ring that the editor sets, as RecreatePillars places it: one unit out in slots w, d, s, a, 15 below the centre.
        Vector3[] ring = { new Vector3(0f, -15f, 1f), new Vector3(1f, -15f, 0f), new Vector3(0f, -15f, -1f), new Vector3(-1f, -15f, 0f) };
        for (int i = 0; i < 4; i++)
        {
            // Pillars is filled in place, so the array GameManagerOld holds must already have at
            // least four slots.
            manager.Pillars[i] = Obj("Pillar" + i);
            manager.Pillars[i].AddComponent<MeshRenderer>();
            // Root objects, so these ring positions are world positions.
            manager.Pillars[i].transform.position = ring[i];
        }
    }
}

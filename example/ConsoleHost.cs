using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does Unity's part for the game on a console: loads the scenes, runs 60 frames a second and passes on the
/// typed commands (wait, key, click, hold, drag, pick, pause, show).
/// </summary>
public static class ConsoleHost
{
    public static string DefaultDataPath =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "stack-arcade");

    public static void Main(string[] args)
    {
        string dataPath = DefaultDataPath;
        int scene = 0;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--data") dataPath = args[i + 1];
            else if (args[i] == "--scene" && !int.TryParse(args[i + 1], out scene))
            {
                Console.WriteLine("Usage: dotnet run --project example [-- [--data DIR] [--scene N]]");
                return;
            }
        }
        Start(dataPath, scene);
        string line;
        while ((line = Console.ReadLine()) != null) Execute(line);
    }

    /// <summary>A fresh engine with the game's scenes, saving into dataPath, that loads the given scene.</summary>
    public static void Start(string dataPath, int scene = 0)
    {
        EngineHost.Reset();
        Directory.CreateDirectory(dataPath);
        Application.persistentDataPath = dataPath;
        Scenes.Register();
        SceneManager.LoadScene(scene);
        EngineHost.Frame();
    }

    public static void Execute(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) return;
        string rest = string.Join(" ", words.Skip(1));
        switch (words[0])
        {
            case "click" or "hold" or "drag" when EngineHost.InBackground: EngineHost.Print("The game is in the background: " + words[0] + " changes nothing."); break;
            case "wait" when Number(rest, out float seconds): EngineHost.RunSeconds(seconds); break;
            case "key": EngineHost.PressKey(rest); EngineHost.Frame(); break;
            case "click": Click(rest); EngineHost.Frame(); break;
            case "hold" when words.Length == 3 && Number(words[2], out float held): Hold(words[1], held); break;
            case "drag" when words.Length == 3 && Number(words[2], out float dx): Drag(words[1], dx); break;
            case "pick": Pick(rest); EngineHost.Frame(); break;
            case "pause": EngineHost.ApplicationPause(rest == "on"); EngineHost.Frame(); break;
            case "show": Show(); break;
            default: EngineHost.Print("Unknown command or number: " + line + " (wait S, key K, click NAME, hold NAME S, drag NAME DX, pick TITLE, pause on|off, show)"); break;
        }
    }

    /// <summary>An object of the running scene by name, active ones first; "Name:2" is the third of that name.</summary>
    public static GameObject Find(string name)
    {
        int index = 0, colon = name.LastIndexOf(':');
        if (colon > 0 && int.TryParse(name.Substring(colon + 1), out index)) name = name.Substring(0, colon);
        return EngineHost.LiveObjects.Where(g => g.name == name).OrderBy(g => g.activeInHierarchy ? 0 : 1).Skip(index).FirstOrDefault();
    }

    static bool Number(string text, out float value) => float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);

    static bool CanPress(Button button) => button != null && button.interactable && Reachable(button.gameObject);

    /// <summary>
    /// Whether a tap reaches the shown object, as Unity hands it on: no panel above it is closing (its Animator's Open
    /// set false) or slid out (Enable set false), and no shown sibling drawn in front of it or of a panel above it
    /// holds a full backdrop (an Image on that panel), unless that one is closing.
    /// </summary>
    static bool Reachable(GameObject go)
    {
        if (go == null || !go.activeInHierarchy) return false;
        for (Transform t = go.transform; t.parent != null; t = t.parent)
        {
            if (t != go.transform && !TakesTaps(t.gameObject)) return false;
            if (t.parent.Cast<Transform>().SkipWhile(c => c != t).Skip(1)
                .Any(front => front.gameObject.activeSelf && TakesTaps(front.gameObject) && front.GetComponent<Image>() != null)) return false;
        }
        return true;
    }

    static bool TakesTaps(GameObject panel)
    {
        Animator anim = panel.GetComponent<Animator>();
        return anim == null || anim.GetBool("Open") || anim.GetBool("Enable");
    }

    /// <summary>Taps the object: the OnClick of an interactable button that the tap reaches, else the nearest event trigger's pointer click.</summary>
    public static void Click(string name)
    {
        GameObject go = Find(name);
        Button button = go?.GetComponent<Button>();
        if (CanPress(button)) Raise(button.onClick.Invoke);
        else if (!Trigger(go, EventTriggerType.PointerClick)) EngineHost.Print(name + " can't be pressed now.");
    }

    /// <summary>Presses the object down, runs the frames of the given seconds and lets it go.</summary>
    public static void Hold(string name, float seconds)
    {
        GameObject go = Find(name);
        if (!Trigger(go, EventTriggerType.PointerDown))
        {
            EngineHost.Print(name + " can't be pressed now.");
            return;
        }
        EngineHost.RunSeconds(seconds);
        Trigger(go, EventTriggerType.PointerUp);
        EngineHost.Frame();
    }

    /// <summary>Drags the scroll view: begins the drag, moves its content by dx over a few frames and ends it.</summary>
    public static void Drag(string name, float dx)
    {
        GameObject go = Find(name);
        ScrollRect view = go?.GetComponent<ScrollRect>();
        if (view == null || !Reachable(go))
        {
            EngineHost.Print(name + " can't be dragged now.");
            return;
        }
        const int frames = 6;
        Trigger(go, EventTriggerType.BeginDrag);
        for (int i = 0; i < frames; i++)
        {
            Vector2 p = view.content.anchoredPosition;
            view.content.anchoredPosition = new Vector2(p.x + dx / frames, p.y);
            EngineHost.Frame();
        }
        Trigger(go, EventTriggerType.EndDrag);
        EngineHost.Frame();
    }

    /// <summary>Raises the event's entries on the nearest event trigger at or above a shown object, with the object as the raycast's.</summary>
    static bool Trigger(GameObject go, EventTriggerType type)
    {
        if (!Reachable(go)) return false;
        EventTrigger trigger = null;
        for (Transform t = go.transform; t != null && trigger == null; t = t.parent) trigger = t.GetComponent<EventTrigger>();
        EventTrigger.Entry[] entries = trigger?.triggers.Where(e => e.eventID == type).ToArray() ?? new EventTrigger.Entry[0];
        var data = new PointerEventData(EventSystem.current) { pointerCurrentRaycast = new RaycastResult { gameObject = go } };
        foreach (EventTrigger.Entry entry in entries) Raise(() => entry.callback.Invoke(data));
        return entries.Length > 0;
    }

    /// <summary>Runs a button's or trigger's calls; a call that throws is reported, as Unity logs it.</summary>
    static void Raise(Action calls)
    {
        try { calls(); }
        catch (Exception e) { EngineHost.Report(e); }
    }

    public static void Pick(string title)
    {
        var list = EngineHost.LiveObjects.Select(g => g.GetComponent<SgLib.UI.ScrollableList>()).LastOrDefault(l => l != null);
        if (list == null) EngineHost.Print("No list is open.");
        else list.Pick(title);
    }

    /// <summary>Prints what the screen would show.</summary>
    public static void Show()
    {
        EngineHost.Print("--- scene " + SceneManager.GetActiveScene().buildIndex + ", " + Time.time.ToString("0.0", CultureInfo.InvariantCulture) + " s ---");
        GameObject canvas = GameObject.Find("Canvas");
        if (canvas != null)
            EngineHost.Print("panels: " + string.Join(", ", canvas.transform.Cast<Transform>()
                .Where(t => t.gameObject.activeSelf && t.childCount > 0).Select(t => t.name)));
        EngineHost.Print("buttons: " + string.Join(", ", EngineHost.LiveObjects.Where(g => CanPress(g.GetComponent<Button>())
            || g.GetComponent<EventTrigger>() != null && Reachable(g)).Select(g => g.name)));
        foreach (GameObject go in EngineHost.LiveObjects.Where(g => g.activeInHierarchy))
        {
            string text = go.GetComponent<TextMeshProUGUI>()?.text ?? go.GetComponent<UnityEngine.UI.Text>()?.text;
            if (!string.IsNullOrEmpty(text)) EngineHost.Print("  " + go.name + ": " + text.Replace("\n", " / "));
        }
        GameObject command = GameObject.Find("Command");
        if (command == null) return;
        StripSpawner spawner = command.GetComponent<StripSpawner>();
        EngineHost.Print("strips: " + string.Join(" | ", spawner.StripsSpawned.Where(s => s != null).Select(s => s.GetComponent<Strip>())
            .Select(s => "lane " + s.Position + " " + (s.stripType == Strip.STRIP_TYPE.TRAP ? "trap" : "platform") + " y " + s.transform.position.y.ToString("0.0", CultureInfo.InvariantCulture))));
        EngineHost.Print("player: lane " + spawner.currentPlayerLocation + ", layers " + command.GetComponent<GameManager>().LayersAcquired);
        string saved = Path.Combine(Application.persistentDataPath, "PlayerData.json");
        PlayerState state = File.Exists(saved) ? JsonUtility.FromJson<PlayerState>(File.ReadAllText(saved)) : null;
        EngineHost.Print(state == null ? "saved: nothing yet" : "saved: currency " + state.Currency + ", best " + state.Highscore);
    }
}

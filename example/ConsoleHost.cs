using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>
/// Does Unity's part for the game on a console: loads the scenes, runs 60 frames a second and passes on the
/// typed commands (wait, key, click, pick, pause, show).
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
            else if (args[i] == "--scene") scene = int.Parse(args[i + 1]);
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
            case "wait": EngineHost.RunSeconds(float.Parse(rest, CultureInfo.InvariantCulture)); break;
            case "key": EngineHost.PressKey(rest); EngineHost.Frame(); break;
            case "click" when words.Length >= 4: Click(words[1], words[2], words[3], string.Join(" ", words.Skip(4))); EngineHost.Frame(); break;
            case "pick": Pick(rest); EngineHost.Frame(); break;
            case "pause": EngineHost.ApplicationPause(rest == "on"); EngineHost.Frame(); break;
            case "show": Show(); break;
            default: EngineHost.Print("Unknown command: " + line + " (wait S, key K, click OBJECT COMPONENT METHOD [ARG], pick TITLE, pause on|off, show)"); break;
        }
    }

    /// <summary>An object of the running scene by name, active ones first; "Name:2" is the third of that name.</summary>
    public static GameObject Find(string name)
    {
        int index = 0, colon = name.LastIndexOf(':');
        if (colon > 0 && int.TryParse(name.Substring(colon + 1), out index)) name = name.Substring(0, colon);
        return EngineHost.LiveObjects.Where(g => g.name == name).OrderBy(g => g.activeInHierarchy ? 0 : 1).Skip(index).FirstOrDefault();
    }

    /// <summary>Calls a component's method as a button's OnClick does, with the argument read by the parameter's type.</summary>
    public static void Click(string objectName, string componentName, string methodName, string argument)
    {
        GameObject go = Find(objectName);
        Component component = go?.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == componentName);
        int count = argument.Length > 0 ? 1 : 0;
        MethodInfo method = component?.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == count);
        if (method == null)
        {
            EngineHost.Print("No " + componentName + "." + methodName + " with " + count + " argument(s) on " + objectName);
            return;
        }
        object[] args = count == 0 ? new object[0] : new[] { Argument(method.GetParameters()[0].ParameterType, argument) };
        try { method.Invoke(component, args); }
        catch (TargetInvocationException e) { EngineHost.Report(e.InnerException); }
    }

    static object Argument(Type type, string text)
    {
        if (type == typeof(int)) return int.Parse(text, CultureInfo.InvariantCulture);
        if (type == typeof(float)) return float.Parse(text, CultureInfo.InvariantCulture);
        if (type == typeof(bool)) return bool.Parse(text);
        if (type == typeof(string)) return text;
        GameObject target = Find(text);
        if (type == typeof(GameObject)) return target;
        if (typeof(BaseEventData).IsAssignableFrom(type))
            return new PointerEventData(EventSystem.current) { pointerCurrentRaycast = new RaycastResult { gameObject = target } };
        return target?.GetComponent(type);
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

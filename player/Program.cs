// The host in place of the Unity player: builds the game's three scenes, runs 1/60 s frames and takes
// typed commands, one a line, from standard input (see README.md).
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public static class Program
{
    /// <summary>
    /// Start must run before any command, since it registers the scenes and builds the splash; the
    /// loop then runs one command per input line.
    /// </summary>
    public static void Main()
    {
        Start();
        string line;
        // Ends at end of input, when ReadLine returns null, or when Run returns false for quit.
        while ((line = Console.ReadLine()) != null && Run(line)) { }
    }

    /// <summary>Registers the scenes and loads scene 0, the splash.</summary>
    public static void Start()
    {
        // Each builder runs only when its scene is switched to, and creates that scene's objects
        // from nothing.
        Host.RegisterScene(0, "splash", () => new GameObject("Splash").AddComponent<Splash>());
        Host.RegisterScene(1, "main", () =>
        {
            var uiRoot = new GameObject("UIRoot").transform;
            new GameObject("UICamera").AddComponent<Camera>().transform.SetParent(uiRoot);
            new GameObject("CanvasRoot").AddComponent<RectTransform>().SetParent(uiRoot);
            var eventSystem = new GameObject("EventSystem");
            eventSystem.AddComponent<EventSystem>();
            eventSystem.AddComponent<DonotDestroyObject>();
            new GameObject("GameStart").AddComponent<GameStart>();
        });
        Host.RegisterScene(2, "scene_game", () =>
        {
            // The MainCamera tag is what Camera.main finds, and the tap, hold and camera commands
            // all go through Camera.main.
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            camera.transform.SetParent(new GameObject("CameraRoot").transform);
            camera.transform.localPosition = new Vector3(0, 10, -70);
            var game = new GameObject("GameManager").AddComponent<GameManager>();
            game.ExplosionFx = Resources.Load<GameObject>("Prefab/Fx/fx_explosion");
            game.DamageFx = Resources.Load<GameObject>("Prefab/Fx/fx_partbroken");
        });
        // LoadScene only marks scene 0 as pending; the Frame below builds it at the end of that
        // frame, so the splash exists before the first command.
        SceneManager.LoadScene(0);
        Host.Frame();
    }

    /// <summary>Runs one command; false for quit.</summary>
    public static bool Run(string line)
    {
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        // A missing word gives 1, so frames alone runs one frame; a word that is not an integer
        // throws FormatException.
        int Int(int i) => words.Length > i ? int.Parse(words[i], CultureInfo.InvariantCulture) : 1;
        // Has no default: drag without both axis values throws IndexOutOfRangeException.
        float Float(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        switch (words[0])
        {
            case "frames":
                Host.Frame(Int(1));
                break;
            case "click":
                // The path is looked up under CanvasRoot, e.g. click a/b finds child b of a.
                if (!Host.Click(words[1])) Console.WriteLine("no such button showing: " + words[1]);
                break;
            case "tap":
            case "hold":
                // The part is a child path of the first WarShip found; that ship's parts are named
                // 1, 2, 3 and so on.
                var part = UnityEngine.Object.FindObjectOfType<WarShip>()?.transform.Find(words[1]);
                if (part == null) { Console.WriteLine("no such part: " + words[1]); break; }
                Host.SetMouse(Camera.main.WorldToScreenPoint(part.position), true);
                // Presses over the part's screen point for one frame, or for hold's frame count;
                // e.g. hold 2 30 keeps it down 30 frames, then releases for one more frame.
                Host.Frame(words[0] == "hold" ? Int(2) : 1);
                Host.SetMouse(false);
                Host.Frame();
                break;
            case "drag":
                // Presses at screen centre and holds the axes for the frame count; e.g. drag 0.5 0
                // 20 gives 20 frames of x axis 0.5, then clears both axes and releases for one
                // frame.
                Host.SetMouse(new Vector3(Screen.width / 2, Screen.height / 2, 0), true);
                Host.SetAxes(Float(1), Float(2));
                Host.Frame(Int(3));
                Host.SetAxes(0, 0);
                Host.SetMouse(false);
                Host.Frame();
                break;
            case "dragui":
                if (!Host.DragUI(words[1], Int(2))) Console.WriteLine("no such UI object showing: " + words[1]);
                break;
            case "show":
                string path = words.Length > 1 ? words[1] : null;
                // DescribeUI gives null both when there is no CanvasRoot yet and when the path is
                // absent, so a given path reports no such UI object in either case.
                Console.Write(Host.DescribeUI(path) ?? (path == null ? "no UI yet\n" : "no such UI object: " + path + "\n"));
                break;
            case "camera":
                // Camera.main may be null, e.g. before any MainCamera-tagged camera exists.
                var t = Camera.main?.transform;
                Console.WriteLine(t == null ? "no camera" : $"camera at {t.position} angles {t.eulerAngles}");
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine("unknown command: " + words[0]);
                break;
        }
        return true;
    }
}

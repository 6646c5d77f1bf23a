/*
 * Base class for tests that drive the player through text commands and then inspect its UI,
 * singletons and console output. The constructor points persistent data at a new temp folder,
 * sends console output into Out and calls Restart. Restart resets the host, clears the static
 * singleton fields and starts the program. The helpers wrap command runs and UI lookups, and
 * Dispose puts the old console writer back. Test parallelization is off because the console and
 * the singletons are shared process state.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test runs the player afresh: a new engine, new singletons, an empty save folder.</summary>
public abstract class Play : IDisposable
{
    protected const string Hud = "prefab_ui_gamepanel/";
    protected const string Bar = Hud + "bottom/scrollview/viewport/content/";
    readonly TextWriter console = Console.Out;
    protected readonly StringWriter Out = new StringWriter();

    protected Play()
    {
        // A new Guid folder for each test keeps one test's saves from reaching another.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString());
        Console.SetOut(Out);
        Restart();
    }

    /// <summary>Starts the program again; saved values stay.</summary>
    protected static void Restart()
    {
        Host.Reset();
        // Types whose base class has a static non-public _instance field get it set to null; the
        // ?. operators skip types with no base type or no such field, and the AdManager singleton
        // base is appended so its instance is cleared as well.
        foreach (var b in typeof(GameManager).Assembly.GetTypes().Select(t => t.BaseType).Append(typeof(SingletonMonoBehaviour<AdManager>)))
            b?.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static)?.SetValue(null, null);
        Program.Start();
    }

    protected static void Run(params string[] commands)
    {
        foreach (var c in commands) Program.Run(c);
    }

    /// <summary>From the splash to the game scene, the loading view closed.</summary>
    protected static void StartGame() => Run("frames 70", "click prefab_ui_splashpanel/startbtn", "frames 70");

    protected static T Ui<T>(string path) => Host.FindUI(path).GetComponent<T>();
    protected static string Text(string path) => Ui<UnityEngine.UI.Text>(path).text;
    protected static bool Showing(string path) => Host.FindUI(path)?.activeInHierarchy == true;
    protected static DataManager Data => DataManager.Get();
    protected static GameManager Game => GameManager.Get();
    protected static UIData Colors => UIManager.Get().UIData;
    /// <summary>
    /// Splitting yields one more piece than there are matches, so "a-b-a" split on "a" gives 3
    /// pieces and a count of 2.
    /// </summary>
    protected int Count(string text) => Out.ToString().Split(text).Length - 1;

    public void Dispose() => Console.SetOut(console);
}

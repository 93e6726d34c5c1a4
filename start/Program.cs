// The start: what Unity does for scene 1_Main, and no more. It points Application's paths at src/ and the
// persistent data folder, puts MainFSM on a new GameObject (all that scene holds) at each load of 1_Main, and
// runs frames; given the name 1_AgeGate, it opens that scene instead, with AgeGateFSM. Typed
// commands on standard input deliver what a player's touch would:
//   click <GameObject name or path>   invokes that Button's onClick
//   frames <n>                        advances n frames
//   quit                              ends
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
    static int Main(string[] args)
    {
        string src = FindSrc();
        string persistent = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH");
        if (string.IsNullOrEmpty(persistent))
        {
            persistent = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "match3-game");
        }
        HeadlessHost.SetPaths(src, persistent);
        Console.WriteLine("[start] data: " + Application.dataPath + "  persistent: " + Application.persistentDataPath);

        // Unity brings a scene's objects each time it loads it: 1_Main holds MainFSM, 1_AgeGate AgeGateFSM.
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.name == "1_Main") new GameObject("MainFSM").AddComponent<MainFSM>();
        };
        if (args.Length > 0 && args[0] == "1_AgeGate")
        {
            HeadlessHost.OpenScene("1_AgeGate");
            new GameObject("AgeGateFSM").AddComponent<AgeGateFSM>();
        }
        else
        {
            HeadlessHost.OpenScene("1_Main");
            new GameObject("MainFSM").AddComponent<MainFSM>();
        }
        bool ready = HeadlessHost.RunUntil(() => ObnoNex.AppManager.DordaTo.isReady, 3000);
        HeadlessHost.Step(30);
        Console.WriteLine(ready ? "[start] ready" : "[start] not ready after 3000 frames");

        string line;
        while (!Application.HasQuit && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0) continue;
            string command = line.Split(' ')[0];
            string argument = line.Substring(command.Length).Trim();
            switch (command)
            {
                case "click":
                    Click(argument);
                    break;
                case "frames":
                    int n;
                    HeadlessHost.RunUntil(() => Application.HasQuit, int.TryParse(argument, out n) ? n : 1);
                    break;
                case "quit":
                    Application.Quit();
                    HeadlessHost.Step();
                    break;
                default:
                    Console.WriteLine("[start] commands: click <name or path>, frames <n>, quit");
                    break;
            }
        }
        if (!Application.HasQuit)
        {
            Application.Quit();
            HeadlessHost.Step();
        }
        HeadlessHost.Shutdown();
        return 0;
    }

    static void Click(string target)
    {
        Button button = UnityEngine.Object.FindObjectsOfType<Button>()
            .Where(b => b.name == target || PathOf(b.transform).EndsWith("/" + target) || PathOf(b.transform) == target)
            .FirstOrDefault();
        if (button == null)
        {
            Console.WriteLine("[start] no active button " + target);
            return;
        }
        Console.WriteLine("[start] click " + PathOf(button.transform));
        button.onClick.Invoke();
    }

    static string PathOf(Transform t)
    {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    static string FindSrc()
    {
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            if (File.Exists(Path.Combine(dir.FullName, "src", "Game.csproj"))) return Path.Combine(dir.FullName, "src");
        }
        return Path.Combine(Directory.GetCurrentDirectory(), "src");
    }
}

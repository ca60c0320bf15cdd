using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Starts the game in-process as its launcher would: the command line, a fresh save folder, the first scene.
static class Game
{
    public static string Launch(params string[] args)
    {
        return LaunchIn(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()), args);
    }

    // Launches with the game's folder at root/Game, so the save goes to root/Game/save (or where root/Game/save.dat says).
    public static string LaunchIn(string root, params string[] args)
    {
        string[] line = new[] { Environment.ProcessPath }.Concat(args).ToArray();
        typeof(Environment).GetField("s_commandLineArgs", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, line);
        EngineHost.Reset();
        Application.dataPath = Path.Combine(root, "Game", "Game_Data");
        Scenes.Start(args);
        return root;
    }

    public static GameManager Manager { get { return GameObject.Find("GameManager").GetComponent<GameManager>(); } }

    public static void Run(float seconds) { EngineHost.Run(seconds); }

    // Changes scene through the game's own SceneManager and runs until the new scene has had its first frame.
    public static void GoTo(int nScene)
    {
        if (Time.frameCount == 0) EngineHost.Step();
        string strBefore = EngineHost.SceneName;
        Manager.SceneChange(nScene);
        for (int i = 0; i < 600 && EngineHost.SceneName == strBefore; i++) EngineHost.Step();
        EngineHost.Step();
    }

    public static T Get<T>(string name) { return GameObject.Find(name).GetComponent<T>(); }

    // Holds a key for the given seconds of frames.
    public static void Hold(KeyCode key, float seconds)
    {
        Input.SetKey(key, true);
        Run(seconds);
        Input.SetKey(key, false);
    }

    public static void Click(string name) { Get<UnityEngine.UI.Button>(name).onClick.Invoke(); }

    // Every audio source of the active objects.
    public static AudioSource[] Sources() { return EngineHost.Objects.SelectMany(g => g.GetComponents<AudioSource>()).ToArray(); }

    // The clips of the sounds playing now.
    public static string[] Sounds() { return Sources().Where(a => a.isPlaying).Select(a => a.clip.name).ToArray(); }
}

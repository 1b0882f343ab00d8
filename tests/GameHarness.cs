using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the player does, steps its frames and serves a copy of the update server.
/// </summary>
internal static class GameHarness
{
    /// <summary>
    /// The client object of the current run; Stop destroys it.
    /// </summary>
    public static GameObject Client;
    /// <summary>
    /// Everything written to Console since the last Reset; tests search it for log lines and UI
    /// labels.
    /// </summary>
    public static StringWriter Output;

    /// <summary>
    /// Start resets first, so each run gets a new data folder; pass the same dataPath to let a
    /// later run see what an earlier run saved.
    /// </summary>
    public static PokerClient Start(string configUrl, string dataPath = null)
    {
        Reset(dataPath);
        // Set before the client component is created, so the url is already in place when it first
        // runs.
        PokerConst.HotUpdateInfoURL = configUrl;
        Client = new GameObject("PokerClient");
        return Client.AddComponent<PokerClient>();
    }

    /// <summary>A fresh engine, screen and persistentDataPath; console output is kept in Output.</summary>
    public static void Reset(string dataPath = null)
    {
        EngineLoop.Reset();
        GameLogUtil.CloseLogFile();
        IMO.OnRelease();
        PokerClient.updateProgress = null;
        // Defaults for every run: LAN network and Android; tests that need a carrier network, no
        // network or iPhone change these after Start.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Application.platform = RuntimePlatform.Android;
        Application.persistentDataPath = dataPath ?? NewDir();
        Output = new StringWriter();
        // Wrapped with TextWriter.Synchronized because download and server threads may write to
        // Console while the test thread reads Output.
        Console.SetOut(TextWriter.Synchronized(Output));
    }

    public static void Stop()
    {
        // Unity's Destroy is deferred, so one more step lets it take effect.
        UnityEngine.Object.Destroy(Client);
        EngineLoop.Step();
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            EngineLoop.Step();
        }
    }

    /// <summary>
    /// Checks done before each step and returns true as soon as it holds, or false once the time is
    /// up; RunUntil(() =&gt; false, 1) just runs frames for about a second. The 1 ms sleep gives
    /// background file and HTTP work time between steps.
    /// </summary>
    public static bool RunUntil(Func<bool> done, double seconds = 20)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!done())
        {
            if (clock.Elapsed.TotalSeconds > seconds)
            {
                return false;
            }
            EngineLoop.Step();
            Thread.Sleep(1);
        }
        return true;
    }

    public static bool InState(GameStateType state)
    {
        // CurState is null until the state machine has entered its first state.
        return PokerClient.Instance.FSM.CurState != null && PokerClient.Instance.FSM.CurState.ID == (uint)state;
    }

    /// <summary>Types a line into the player, as on its stdin: a button's name clicks it.</summary>
    public static void Click(string line)
    {
        Program.TypeLine(line);
    }

    public static int FreePort()
    {
        // Port 0 makes the OS choose a free port; the probe is stopped so an HttpListener can then
        // bind that port.
        System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        probe.Start();
        int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    public static string NewDir()
    {
        // A unique folder under temp/pokertest for each call, so runs never share files unless a
        // test passes the same path on.
        string dir = Path.Combine(Path.GetTempPath(), "pokertest", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>
    /// A copy of stubs/update-server with its zips made and its urls pointing at the copy
    /// (file://). Returns the config's url.
    /// </summary>
    public static string UpdateServer(Action<JObject> editConfig = null, [CallerFilePath] string here = null)
    {
        // here is this source file's path, filled in by CallerFilePath; two GetDirectoryName steps
        // go from tests/GameHarness.cs to the folder above tests, where stubs lives.
        string root = Path.GetDirectoryName(Path.GetDirectoryName(here));
        string dir = NewDir();
        foreach (string file in Directory.GetFiles(Path.Combine(root, "stubs", "update-server"), "*", SearchOption.AllDirectories))
        {
            string to = Path.Combine(dir, Path.GetRelativePath(Path.Combine(root, "stubs", "update-server"), file));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(file, to);
        }
        // make_zips.py builds the zip files inside the copy; WaitForExit makes sure they exist
        // before the url is returned.
        Process.Start("python3", new[] { Path.Combine(dir, "make_zips.py"), dir }).WaitForExit();
        string config = Path.Combine(dir, "client_update_config");
        string baseUrl = new Uri(dir + "/").AbsoluteUri;
        JObject json = JObject.Parse(File.ReadAllText(config).Replace("http://127.0.0.1:8000/", baseUrl));
        if (editConfig != null)
        {
            // editConfig sees the rewritten JSON and can change any field, e.g. c["SvnVersion"] =
            // 0.
            editConfig(json);
        }
        File.WriteAllText(config, json.ToString());
        return new Uri(config).AbsoluteUri;
    }
}

// The start: does the Unity player's part and no more. It points the hot-update url at its first
// argument, adds PokerClient to a new GameObject, runs frames until Application.Quit() and feeds
// the lines typed on stdin to the game as the device would.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        // The code's own url is a fixed address that no run may call; the default is the local stand-in.
        PokerConst.HotUpdateInfoURL = args.Length > 0 ? args[0] : "http://127.0.0.1:8000/client_update_config";
        ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                lines.Enqueue(line.Trim());
            }
        });
        reader.IsBackground = true;
        reader.Start();

        GameObject client = new GameObject("PokerClient");
        client.AddComponent<PokerClient>();
        Stopwatch clock = Stopwatch.StartNew();
        while (!Application.quitRequested)
        {
            // One typed line a frame, so a click's dialog is gone before the next line.
            string line;
            if (lines.TryDequeue(out line))
            {
                TypeLine(line);
            }
            EngineLoop.Step();
            int frameMs = 1000 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
            int wait = frameMs - (int)clock.ElapsedMilliseconds;
            if (wait > 0)
            {
                Thread.Sleep(wait);
            }
            clock.Restart();
        }
        UnityEngine.Object.Destroy(client);
        EngineLoop.Step();
    }

    /// <summary>
    /// pause / resume / quit, "Name.Method arg" as Android's UnitySendMessage, else a button's name.
    /// </summary>
    public static void TypeLine(string line)
    {
        if (line == "pause" || line == "resume")
        {
            EngineLoop.SendApplicationPause(line == "pause");
            return;
        }
        if (line == "quit")
        {
            Application.Quit();
            return;
        }
        int space = line.IndexOf(' ');
        string head = space < 0 ? line : line.Substring(0, space);
        int dot = head.IndexOf('.');
        if (dot > 0)
        {
            GameObject target = GameObject.Find(head.Substring(0, dot));
            if (target != null)
            {
                target.SendMessage(head.Substring(dot + 1), space < 0 ? string.Empty : line.Substring(space + 1));
            }
            else
            {
                Console.WriteLine("[Player] no GameObject named " + head.Substring(0, dot));
            }
            return;
        }
        GameObject go = GameObject.Find(line);
        UIButton button = go != null ? go.GetComponent<UIButton>() : null;
        if (button != null)
        {
            EventDelegate.Execute(button.onClick);
        }
        else if (line.Length > 0)
        {
            Console.WriteLine("[Player] no button named " + line);
        }
    }
}

using UnityEngine;

/// <summary>
/// Writes to the console and to the game's log file.
/// </summary>
public static class Logger
{
    public static void Infor(string msg)
    {
        Debug.Log(msg);
        GameLogUtil.WriteLine("[Infor] " + msg);
    }

    public static void Warning(string msg)
    {
        Debug.LogWarning(msg);
        GameLogUtil.WriteLine("[Warning] " + msg);
    }

    public static void Error(string msg)
    {
        Debug.LogError(msg);
        GameLogUtil.WriteLine("[Error] " + msg);
    }
}

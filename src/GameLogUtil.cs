/*
 * Appends timestamped lines to one game log file, keeping a single StreamWriter open between
 * calls.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's log file, Log/game.log under persistentDataPath; opened on the first line.
/// </summary>
public static class GameLogUtil
{
    private static StreamWriter writer;

    public static string LogFilePath
    {
        get { return Path.Combine(Application.persistentDataPath, "Log", "game.log"); }
    }

    public static void WriteLine(string line)
    {
        if (writer == null)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(LogFilePath));
            // true appends, so lines from earlier runs are kept.
            writer = new StreamWriter(LogFilePath, true);
        }
        writer.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + line);
        // Flushing every line keeps the file complete even if the process ends without
        // CloseLogFile.
        writer.Flush();
    }

    public static void CloseLogFile()
    {
        if (writer != null)
        {
            writer.Dispose();
            // Clearing the field lets a later WriteLine reopen the file.
            writer = null;
        }
    }
}

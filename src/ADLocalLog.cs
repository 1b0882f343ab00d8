using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using UnityEngine;

/// <summary>
/// 广告日志: timestamped lines in a file under persistentDataPath, sent to a log server on request.
/// </summary>
public class ADLocalLog : MonoBehaviour
{
    public const string LogFileName = "ad.log";
    public static ADLocalLog Instance;
    public static bool isEnable;
    public static string logUrl;
    private Dictionary<string, DateTime> mLastDates = new Dictionary<string, DateTime>();

    public static string LogDirectory
    {
        get { return Path.Combine(Application.persistentDataPath, "ADLog"); }
    }

    void Awake()
    {
        Instance = this;
    }

    public static bool IsCanLog()
    {
        return isEnable;
    }

    public static void AddLog(string text)
    {
        if (IsCanLog())
        {
            Directory.CreateDirectory(LogDirectory);
            File.AppendAllText(Path.Combine(LogDirectory, LogFileName), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + text + "\n");
        }
    }

    public static int GetFileLength(string fileName)
    {
        FileInfo file = new FileInfo(Path.Combine(LogDirectory, fileName));
        return file.Exists ? (int)file.Length : 0;
    }

    /// <summary>
    /// filePath may be relative to the log folder. True when the server answers 2xx.
    /// </summary>
    public static bool SendFileToServer(string upLoadURL, string filePath, string strNameToServer, string strParam)
    {
        return SendFileSegmentToServer(upLoadURL, filePath, strNameToServer, 0, int.MaxValue, strParam);
    }

    public static bool SendFileSegmentToServer(string upLoadURL, string filePath, string strNameToServer, int offset, int count, string strParam)
    {
        try
        {
            byte[] bytes = File.ReadAllBytes(Path.Combine(LogDirectory, filePath));
            offset = Math.Min(offset, bytes.Length);
            using (HttpClient client = new HttpClient())
            using (MultipartFormDataContent form = new MultipartFormDataContent())
            {
                form.Add(new StringContent(strParam ?? string.Empty), "param");
                form.Add(new ByteArrayContent(bytes, offset, Math.Min(count, bytes.Length - offset)), strNameToServer, Path.GetFileName(filePath));
                return client.PostAsync(upLoadURL, form).Result.IsSuccessStatusCode;
            }
        }
        catch (Exception e)
        {
            Logger.Warning("ADLocalLog send " + filePath + " failed: " + e.Message);
            return false;
        }
    }

    /// <summary>
    /// Sends the log file to logUrl in pieces of size bytes (param: the piece's offset); stops at the first refusal.
    /// </summary>
    public static void SendSegmentLogFile(string fileName, int size)
    {
        int length = GetFileLength(fileName);
        for (int offset = 0; size > 0 && offset < length; offset += size)
        {
            if (!SendFileSegmentToServer(logUrl, fileName, "file", offset, size, offset.ToString()))
            {
                break;
            }
        }
    }

    // Records date under name; after an earlier one, gives the whole minutes and the
    // remaining seconds since it.
    public bool GetTimeInterval(string name, DateTime date, ref int minutes, ref int seconds)
    {
        DateTime last;
        bool had = mLastDates.TryGetValue(name, out last);
        mLastDates[name] = date;
        if (had)
        {
            TimeSpan span = date - last;
            minutes = (int)span.TotalMinutes;
            seconds = span.Seconds;
        }
        return had;
    }
}

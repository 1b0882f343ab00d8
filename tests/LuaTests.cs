/*
 * Checks the Lua side of the client and the C# it calls. Scripts written as Main.lua call
 * ADLocalLog and AppData through their wraps, a real hot update is followed by pause and resume
 * reaching Lua, ADLocalLog uploads files as multipart posts, WWWFileUtil downloads and caches
 * files and textures, and LuaModule.CallFunction handles missing and failing functions. LogServer
 * is a small HttpListener that records each request body and can answer slowly or with an error;
 * FilePart cuts the uploaded file out of a recorded body so it can be compared with the log file
 * on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using LuaFramework;
using UnityEngine;
using Xunit;

public class LuaTests
{
    // A log server on 127.0.0.1: keeps each request body, answers Status after Delay ms.
    sealed class LogServer : IDisposable
    {
        /// <summary>
        /// Status and Delay are read for each request, so a test can change them while the server
        /// runs.
        /// </summary>
        readonly HttpListener listener = new HttpListener();
        public readonly List<string> Bodies = new List<string>();
        public int Status = 200;
        public int Delay;
        public string Url;

        public LogServer()
        {
            Url = "http://127.0.0.1:" + GameHarness.FreePort() + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            // Requests are served one at a time on a thread-pool task, in the order they arrive.
            Task.Run(Serve);
        }

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext c = await listener.GetContextAsync();
                string body = new StreamReader(c.Request.InputStream).ReadToEnd();
                // The lock covers the add, since the test thread reads Bodies while this task adds
                // to it.
                lock (Bodies)
                {
                    Bodies.Add(body);
                }
                // Delay holds the answer back, e.g. 300 ms to make a download slow.
                await Task.Delay(Delay);
                c.Response.StatusCode = Status;
                c.Response.OutputStream.Write(new byte[] { (byte)'o', (byte)'k' });
                c.Response.Close();
            }
        }

        public void Dispose()
        {
            // Close stops listening, so the serve loop stops taking requests.
            listener.Close();
        }
    }

    static string Out => GameHarness.Output.ToString();

    static LuaModule NewLua(string script)
    {
        // Reset gives a new data folder, so Main.lua is written into a new Lua folder before
        // Initialize loads it.
        GameHarness.Reset();
        File.WriteAllText(Path.Combine(Util.LuaDirectory, "Main.lua"), script);
        LuaModule lua = new LuaModule();
        Assert.True(lua.Initialize(null));
        return lua;
    }

    // The file part of a multipart body.
    static string FilePart(string body)
    {
        // Skips past the headers that follow filename= to the blank line, then takes text up to
        // the next boundary; "filename=\"a\"\r\nX: y\r\n\r\nabc\r\n--b" gives "abc".
        int start = body.IndexOf("\r\n\r\n", body.IndexOf("filename=")) + 4;
        return body.Substring(start, body.IndexOf("\r\n--", start) - start);
    }

    [Fact]
    public void PauseAndResumeReachLuaAfterHotUpdate()
    {
        GameHarness.Start(GameHarness.UpdateServer());
        // Waits until Lua has started; passing Out as the message shows the log if the wait fails.
        Assert.True(GameHarness.RunUntil(() => Out.Contains("LuaAPI.Tcp.OnStart")), Out);
        Assert.True(GameHarness.InState(GameStateType.AppRun));
        Assert.Contains("AppData.ChannelData.Version\t1.0.0", Out);
        // Lua's log lines are also written to ADLocalLog's file.
        Assert.Contains("LuaAPI.Tcp.OnStart", File.ReadAllText(Path.Combine(ADLocalLog.LogDirectory, ADLocalLog.LogFileName)));
        EngineLoop.SendApplicationPause(true);
        Thread.Sleep(300);
        EngineLoop.SendApplicationPause(false);
        // The pause report must come before the resume report, and the resume's last number must
        // fall between 0.3 and 5, around the 300 ms sleep.
        Match pause = Regex.Match(Out, @"LuaAPI.Tcp.OnSocket\t60004\t0\t([\d.]+)");
        Match resume = Regex.Match(Out, @"LuaAPI.Tcp.OnSocket\t60003\t0\t([\d.]+)");
        Assert.True(pause.Success && resume.Success, Out);
        Assert.True(pause.Index < resume.Index);
        Assert.InRange(double.Parse(resume.Groups[1].Value), 0.3, 5);
        GameHarness.Stop();
    }

    [Fact]
    public void LuaReachesADLocalLogAndAppDataThroughTheWraps()
    {
        // err runs a call under pcall and returns the error message if it fails, false if it
        // succeeds.
        LuaModule lua = NewLua(@"
local function err(f, ...) local ok, m = pcall(f, ...) return not ok and m end
function Run(d1, d2, url)
  ADLocalLog.isEnable = true
  ADLocalLog.logUrl = url
  ADLocalLog.AddLog('from lua')
  local i = ADLocalLog.Instance
  local f1, a1, b1 = i:GetTimeInterval('deal', d1, 1, 2)
  local f2, a2, b2 = i:GetTimeInterval('deal', d2, 1, 2)
  ADLocalLog.SendSegmentLogFile('ad.log', 1000)
  return ADLocalLog.IsCanLog(), ADLocalLog.logUrl, ADLocalLog.GetFileLength('ad.log'), i == ADLocalLog.Instance,
    f1, a1, b1, f2, a2, b2,
    ADLocalLog.SendFileToServer(url, 'ad.log', 'log', 'p'), ADLocalLog.SendFileSegmentToServer(url, 'ad.log', 'log', 0, 4, 'p'),
    AppData.ChannelData.Version, AppData.HotUpdateData.Version, tostring(AppData.New()),
    err(ADLocalLog.AddLog), err(ADLocalLog.GetFileLength, {}), err(function() ADLocalLog.isEnable = 1 end),
    err(AppData.New, 1), err(i.GetTimeInterval, i, 'deal', 'not a date', 1, 2)
end");
        // A live ADLocalLog component, which the script reaches as ADLocalLog.Instance.
        new GameObject("ad").AddComponent<ADLocalLog>();
        AppData.ChannelData = new LocalChannelData { Version = "9.8.7" };
        AppData.HotUpdateData = new HotUpdateData { Version = "9.9.0" };
        DateTime d1 = DateTime.Now;
        using (LogServer server = new LogServer())
        {
            object[] r = lua.CallFunction("Run", d1, d1.AddSeconds(150), server.Url);
            // The timestamp pattern has the same length as a real timestamp, so this is the length
            // of the one log line.
            int length = ("yyyy-MM-dd HH:mm:ss from lua\n").Length;
            // The first 15 results are plain values; the last five are error messages checked one
            // by one below.
            Assert.Equal(new object[] { true, server.Url, (long)length, true, false, 1L, 2L, true, 2L, 30L, true, true, "9.8.7", "9.9.0", "AppData" }, r[..15]);
            // Three uploads, in script order: the short file as one segment of up to 1000 bytes,
            // the whole file, then bytes 0 to 4.
            Assert.Equal(3, server.Bodies.Count);
            Assert.EndsWith("from lua\n", FilePart(server.Bodies[0]));
            Assert.Equal(4, FilePart(server.Bodies[2]).Length);
            // Wrong arguments raise Lua errors with typed messages instead of breaking the call.
            Assert.Contains("no overload", (string)r[15]);
            Assert.Contains("string expected, got table", (string)r[16]);
            Assert.Contains("boolean expected, got number", (string)r[17]);
            Assert.Contains("AppData.New", (string)r[18]);
            Assert.Contains("DateTime expected, got string", (string)r[19]);
        }
        lua.OnRelease();
    }

    [Fact]
    public void ADLocalLogSendsWholeAndInSegmentsAndFailsWhenRefused()
    {
        GameHarness.Reset();
        ADLocalLog.isEnable = true;
        for (int i = 0; i < 5; i++)
        {
            ADLocalLog.AddLog("line " + i);
        }
        string content = File.ReadAllText(Path.Combine(ADLocalLog.LogDirectory, ADLocalLog.LogFileName));
        using (LogServer server = new LogServer())
        {
            Assert.True(ADLocalLog.SendFileToServer(server.Url, ADLocalLog.LogFileName, "adlog", "whole"));
            Assert.Contains("name=adlog", server.Bodies[0]);
            Assert.Contains("whole", server.Bodies[0]);
            Assert.Equal(content, FilePart(server.Bodies[0]));
            ADLocalLog.logUrl = server.Url;
            ADLocalLog.SendSegmentLogFile(ADLocalLog.LogFileName, 40);
            // One whole upload plus one per 40-character segment, rounded up: for 135 characters
            // (135 + 39) / 40 = 4 segments, 5 bodies.
            Assert.Equal((content.Length + 39) / 40 + 1, server.Bodies.Count);
            // The segments joined in order give back the whole file.
            Assert.Equal(content, string.Concat(server.Bodies.GetRange(1, server.Bodies.Count - 1).ConvertAll(FilePart)));
            Assert.True(ADLocalLog.SendFileSegmentToServer(server.Url, ADLocalLog.LogFileName, "adlog", 10, 5, "x"));
            Assert.Equal(content.Substring(10, 5), FilePart(server.Bodies[^1]));
            // With status 500 both uploads report false.
            server.Status = 500;
            Assert.False(ADLocalLog.SendFileToServer(server.Url, ADLocalLog.LogFileName, "adlog", "whole"));
            Assert.False(ADLocalLog.SendFileSegmentToServer(server.Url, ADLocalLog.LogFileName, "adlog", 0, 5, "x"));
        }
    }

    [Fact]
    public void WWWFileUtilDownloadsReachTheLuaHandlers()
    {
        GameHarness.Start(GameHarness.UpdateServer());
        Assert.True(GameHarness.RunUntil(() => Out.Contains("LuaAPI.Tcp.OnStart")), Out);
        string dir = GameHarness.NewDir();
        string file = Path.Combine(dir, "a.txt");
        File.WriteAllText(file, "v1");
        string fileUrl = new Uri(file).AbsoluteUri;
        string png = Path.Combine(dir, "p.png");
        File.WriteAllBytes(png, new byte[] { 0x89, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 3, 0, 0, 0, 2, 8, 6, 0, 0, 0 });
        string pngUrl = new Uri(png).AbsoluteUri;
        string cache = Path.Combine(dir, "cache", "a.txt");
        string texCache = Path.Combine(dir, "cache", "p.png");
        WWWFileUtil util = WWWFileUtil.Instance;

        util.WWWDownloadFile(fileUrl, 1);
        Assert.True(GameHarness.RunUntil(() => Out.Contains("LuaAPI.Http.OnFileDownload\t" + fileUrl + "\ttrue\tnil")));

        // The first load saves the cache file; after the source is deleted, the second load still
        // succeeds with "v1" from the cache.
        util.WWWLoadFromCacheOrDownload(fileUrl, 1, cache);
        Assert.True(GameHarness.RunUntil(() => File.Exists(cache)));
        File.Delete(file);
        // The log is cleared so the wait only sees the new report.
        GameHarness.Output.GetStringBuilder().Clear();
        util.WWWLoadFromCacheOrDownload(fileUrl, 1, cache);
        Assert.True(GameHarness.RunUntil(() => Out.Contains("LuaAPI.Http.OnFileDownload\t" + fileUrl + "\ttrue\tnil")));
        Assert.Equal("v1", File.ReadAllText(cache));

        string texLine = "LuaAPI.Http.OnTextureDownload\t" + pngUrl + "\ttrue\t3x2";
        util.WWWLoadTextureFromCacheOrDownload(pngUrl, 1, texCache);
        Assert.True(GameHarness.RunUntil(() => Out.Contains(texLine) && File.Exists(texCache)));
        File.Delete(png);
        GameHarness.Output.GetStringBuilder().Clear();
        util.WWWLoadTextureFromCacheOrDownload(pngUrl, 1, texCache);
        Assert.True(GameHarness.RunUntil(() => Out.Contains(texLine)));
        UITexture shown = new GameObject("Avatar").AddComponent<UITexture>();
        // Applies the cached image; the test expects it to be 3 pixels wide.
        Assert.True(WWWFileUtil.SetTextureFromCache(shown, texCache));
        Assert.Equal(3, shown.mainTexture.width);

        // A cache file that is no image: no texture, and the file goes so the next load downloads.
        File.WriteAllText(texCache, "cut");
        Assert.False(WWWFileUtil.SetTextureFromCache(shown, texCache));
        // A failed set leaves the previous texture in place.
        Assert.Equal(3, shown.mainTexture.width);
        util.WWWLoadTextureFromCacheOrDownload(pngUrl, 1, texCache);
        // With the source gone and the bad cache removed, the load reports false.
        Assert.True(GameHarness.RunUntil(() => Out.Contains("LuaAPI.Http.OnTextureDownload\t" + pngUrl + "\tfalse\tnil")));
        Assert.False(File.Exists(texCache));

        using (LogServer server = new LogServer { Delay = 300 })
        {
            string slow = server.Url + "slow";
            // Against the slow server both a false and a true report appear for the url.
            util.WWWDownloadWithNotify(slow, 1);
            Assert.True(GameHarness.RunUntil(() => Out.Contains("LuaAPI.Http.OnFileDownload\t" + slow + "\ttrue\tnil")));
            Assert.Contains("LuaAPI.Http.OnFileDownload\t" + slow + "\tfalse\tnil", Out);

            string stopped = server.Url + "stopped";
            util.WWWDownloadFile(stopped, 1);
            // Removing the download right after starting it means no report for it, checked over
            // about a second of frames.
            util.RemoveDownloadCoroutine(stopped, true);
            GameHarness.RunUntil(() => false, 1);
            Assert.DoesNotContain(stopped, Out);
        }
        GameHarness.Stop();
    }

    [Fact]
    public void CallFunctionLogsMissingAndFailingFunctionsAndGivesNull()
    {
        LuaModule lua = NewLua("Api = { Fine = function(a) return a + 1 end, Boom = function() error('kaboom') end }");
        // A dotted name reaches a table field; Lua's number comes back as a long, 3L.
        Assert.Equal(new object[] { 3L }, lua.CallFunction("Api.Fine", 2));
        // A missing function and one that raises both log and return null rather than throwing.
        Assert.Null(lua.CallFunction("Api.Missing", 1));
        Assert.Contains("Api.Missing", Out);
        Assert.Null(lua.CallFunction("Api.Boom"));
        Assert.Contains("kaboom", Out);
        lua.OnRelease();
    }
}

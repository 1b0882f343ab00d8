/*
 * Runs the client end to end against copies of the stub update server to check the hot-update
 * flow: no update, a full download then none, the carrier-network prompt, app package updates,
 * retry after a failed download, loading prefabs from bundles in release mode, and removing
 * bundles no longer listed. Each test picks its path by editing the config through UpdateServer,
 * waits for the AppRun state or for a dialog, then clicks buttons by name. Passing one data folder
 * to several Runs checks what the client keeps between launches. VersionRules and GetMapByXml call
 * the version and XML helpers directly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Reflection;
using System.Threading;
using LuaFramework;
using Newtonsoft.Json.Linq;
using Telvirex;
using UnityEngine;
using Xunit;

public class HotUpdateTests
{
    /// <summary>
    /// Starts the client, sets the network, and fails the test unless until, or by default the
    /// AppRun state, is reached within RunUntil's 20 seconds; returns the log so far.
    /// </summary>
    static string Run(string url, string data = null, Func<bool> until = null, NetworkReachability net = NetworkReachability.ReachableViaLocalAreaNetwork)
    {
        GameHarness.Start(url, data);
        // Set after Start, because Start's Reset puts the network back to LAN.
        Application.internetReachability = net;
        Assert.True(GameHarness.RunUntil(until ?? (() => GameHarness.InState(GameStateType.AppRun))));
        return GameHarness.Output.ToString();
    }

    static bool Shown(string text)
    {
        // A dialog counts as shown when its text is in the log and an object named Confirm exists.
        return GameHarness.Output.ToString().Contains(text) && GameObject.Find("Confirm") != null;
    }

    static string Server(string url)
    {
        // The folder holding the config file, i.e. the root of the server copy.
        return Path.GetDirectoryName(new Uri(url).LocalPath);
    }

    static void ResetBundleConfig()
    {
        // Clears the private static instance field by reflection so the bundle config is built
        // again, e.g. after AppConst.DebugMode changes.
        typeof(FriendPokerAssetbundleConfig).GetField("s_instantce", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    [Fact]
    public void NoUpdateGoesStraightToAppRun()
    {
        // With SvnVersion 0 the server's data is not newer: no "MB/" progress line and no Lua
        // unpacked.
        string output = Run(GameHarness.UpdateServer(c => c["SvnVersion"] = 0));
        Assert.DoesNotContain("MB/", output);
        Assert.False(File.Exists(Path.Combine(Util.LuaDirectory, "Main.lua")));
        GameHarness.Stop();
    }

    [Fact]
    public void HotUpdateDownloadsEverythingOnceThenNothing()
    {
        string data = GameHarness.NewDir();
        string url = GameHarness.UpdateServer();
        string output = Run(url, data);
        // The progress label reads downloaded/total in MB; this stub's update totals 0.03MB.
        Assert.Contains("Loading/ContentPanel/Label] 0.02MB/0.03MB", output);
        Assert.True(File.Exists(Path.Combine(Util.LuaDirectory, "Main.lua")));
        Assert.True(File.Exists(Util.GetBundleLocalPathByName("ui")));
        Assert.True(File.Exists(Util.GetUnityBundleLocalPath("AssetBundle")));
        Assert.True(File.Exists(Util.GetBundleLocalPathByName("Info_Local")));
        // Only the kept list Info_Local stays on disk, not the server's Info.
        Assert.False(File.Exists(Util.GetBundleLocalPathByName("Info")));
        JObject versions = JObject.Parse(File.ReadAllText(Util.GetUnityBundleLocalPath("Info_Version")));
        // Info_Version holds one entry per downloaded item, in the order Main, AssetBundle, ui.
        Assert.Equal(new[] { "Main", "AssetBundle", "ui" }, new List<string>(((IDictionary<string, JToken>)versions).Keys));
        // The saved svn matches the stub config's SvnVersion.
        Assert.Equal(2, PersistentDataMgr.GetInt(PokerConst.SvnVersionKey, 0));
        GameHarness.Stop();

        // Second launch on the same data folder: nothing is downloaded.
        Assert.DoesNotContain("MB/", Run(url, data));
        GameHarness.Stop();

        // 新的svn但文件没变：比较列表后不下载
        Assert.DoesNotContain("MB/", Run(GameHarness.UpdateServer(c => { c["SvnVersion"] = 3; c["MinSvnVersion"] = 0; }), data));
        // The saved svn still moves to 3 though no file was fetched.
        Assert.Equal(3, PersistentDataMgr.GetInt(PokerConst.SvnVersionKey, 0));
        GameHarness.Stop();
    }

    [Fact]
    public void CarrierNetworkAsksUpdateOrSkip()
    {
        NetworkReachability carrier = NetworkReachability.ReachableViaCarrierDataNetwork;
        string data = GameHarness.NewDir();
        // The prompt text is built from the update size as a string; under the current culture it
        // reads "0.03".
        string tips = Localizable.GetHotUpgradeTips("0.03");
        // The server's sizes are read alike where the device writes a decimal comma.
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Run(GameHarness.UpdateServer(c => c["MinSvnVersion"] = 0), data, () => Shown(Localizable.GetHotUpgradeTips("0,03")), carrier);
        }
        finally
        {
            // Restored in finally so a failed wait doesn't leave German culture for later tests.
            CultureInfo.CurrentCulture = culture;
        }
        // With MinSvnVersion 0 the update is optional: Cancel reads Skip and leads to AppRun with
        // no Lua downloaded.
        Assert.Contains("Cancel/Label] Skip", GameHarness.Output.ToString());
        GameHarness.Click("Cancel");
        Assert.True(GameHarness.InState(GameStateType.AppRun));
        Assert.False(File.Exists(Path.Combine(Util.LuaDirectory, "Main.lua")));
        GameHarness.Stop();

        string url = GameHarness.UpdateServer();
        Run(url, data, () => Shown(tips), carrier);
        // With the stub's own MinSvnVersion the update is required: Cancel reads Exit, and Confirm
        // downloads and reaches AppRun.
        Assert.Contains("Cancel/Label] Exit", GameHarness.Output.ToString());
        GameHarness.Click("Confirm");
        Assert.True(GameHarness.RunUntil(() => GameHarness.InState(GameStateType.AppRun)));
        Assert.True(File.Exists(Path.Combine(Util.LuaDirectory, "Main.lua")));
        GameHarness.Stop();

        // A fresh data folder needs the update again; Cancel on the required update asks the app
        // to quit.
        Run(url, GameHarness.NewDir(), () => Shown(tips), carrier);
        GameHarness.Click("Cancel");
        Assert.True(Application.quitRequested);
        GameHarness.Stop();
    }

    [Fact]
    public void AppUpdateDownloadsTheApkOrSkipsToTheDataCheck()
    {
        // Filled in once the server copy exists; the thread reads it on each request.
        string apk = string.Empty;
        HttpListener http = new HttpListener();
        string host = "http://127.0.0.1:" + GameHarness.FreePort() + "/";
        http.Prefixes.Add(host);
        http.Start();
        // Serves the apk file for every request; http.Close in the finally makes GetContext throw
        // HttpListenerException, which ends the loop.
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    HttpListenerContext c = http.GetContext();
                    byte[] bytes = File.ReadAllBytes(apk);
                    c.Response.ContentLength64 = bytes.Length;
                    c.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    c.Response.Close();
                }
            }
            catch (HttpListenerException)
            {
            }
        }) { IsBackground = true }.Start();
        try
        {
            // A newer Version offers an app update; DownLoadURL points at the local HTTP server so
            // the apk is fetched over HTTP.
            string url = GameHarness.UpdateServer(c => { c["Version"] = "1.0.1"; c["DownLoadURL"] = host + "apk/FriendPoker.apk"; });
            apk = Path.Combine(Server(url), "apk", "FriendPoker.apk");
            Run(url, null, () => Shown(Localizable.NewVersionApp));
            GameHarness.Click("Confirm");
            // Confirm downloads the apk into persistentDataPath/apk, calls InstallApk with that
            // path and quits.
            Assert.True(GameHarness.RunUntil(() => Application.quitRequested));
            string saved = Path.Combine(Application.persistentDataPath, "apk", "FriendPoker.apk");
            Assert.Equal(File.ReadAllBytes(apk), File.ReadAllBytes(saved));
            Assert.Contains("[NativeToolkit] InstallApk " + saved, GameHarness.Output.ToString());
            GameHarness.Stop();

            // Cancel on the optional app update goes on to the data check, so the hot update still
            // runs.
            Run(url, null, () => Shown(Localizable.NewVersionApp));
            GameHarness.Click("Cancel");
            Assert.True(GameHarness.RunUntil(() => GameHarness.InState(GameStateType.AppRun)));
            Assert.True(File.Exists(Path.Combine(Util.LuaDirectory, "Main.lua")));
            GameHarness.Stop();

            // MinVersion 1.0.1 makes the app update required, so Cancel reads Exit.
            Run(GameHarness.UpdateServer(c => c["MinVersion"] = "1.0.1"), null, () => Shown(Localizable.NewVersionApp));
            Assert.Contains("Cancel/Label] Exit", GameHarness.Output.ToString());
            // On iPhone, Confirm opens DownLoadURL and quits instead of downloading.
            Application.platform = RuntimePlatform.IPhonePlayer;
            GameHarness.Click("Confirm");
            Assert.Contains("[OpenURL] " + AppData.HotUpdateData.DownLoadURL, GameHarness.Output.ToString());
            Assert.True(Application.quitRequested);
            GameHarness.Stop();
        }
        finally
        {
            http.Close();
        }
    }

    [Fact]
    public void FailedOrOfflineDownloadOffersRetry()
    {
        string url = GameHarness.UpdateServer();
        // Hiding Main.zip makes the Lua download fail until it is moved back.
        string lua = Path.Combine(Server(url), "lua", "Main.zip");
        File.Move(lua, lua + ".away");
        // Starting offline shows NetWorkError first; Confirm, once online, tries again.
        Run(url, null, () => Shown(Localizable.NetWorkError), NetworkReachability.NotReachable);
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        GameHarness.Click("Confirm");
        // The retry still fails because the zip is missing, so UpgradeError is shown with a Retry
        // button.
        Assert.True(GameHarness.RunUntil(() => Shown(Localizable.UpgradeError)));
        Assert.Contains("Confirm/Label] Retry", GameHarness.Output.ToString());

        // With the zip back, Retry completes the update.
        File.Move(lua + ".away", lua);
        GameHarness.Click("Confirm");
        Assert.True(GameHarness.RunUntil(() => GameHarness.InState(GameStateType.AppRun)));
        Assert.True(File.Exists(Path.Combine(Util.LuaDirectory, "Main.lua")));
        GameHarness.Stop();
    }

    [Fact]
    public void ReleaseBuildLoadsListedPrefabFromItsBundle()
    {
        string data = GameHarness.NewDir();
        string url = GameHarness.UpdateServer();
        // A first run downloads the bundles into data so the release-mode run can load from them.
        Run(url, data);
        GameHarness.Stop();
        // DebugMode false switches loading to bundles; the config is reset so it is built under
        // this mode.
        AppConst.DebugMode = false;
        ResetBundleConfig();
        try
        {
            Run(url, data);
            GameObject notice = IMO.ResourcesManager.Load("UI/Reservation/Prefab/Notice") as GameObject;
            Assert.Equal("Notice", notice.name);
            // Notice comes from its bundle; Resources has no such prefab.
            Assert.Null(Resources.Load("UI/Reservation/Prefab/Notice"));
            Assert.True(IMO.ResourcesManager.Load("UI/UIRoot") is GameObject);
            GameHarness.Stop();
        }
        finally
        {
            // Restored in finally so later tests run in debug mode with a fresh config.
            AppConst.DebugMode = true;
            ResetBundleConfig();
        }
    }

    [Fact]
    public void BundlesNoLongerListedAreDeleted()
    {
        string data = GameHarness.NewDir();
        // Set before writing files so the Util paths point into this folder; Run gets the same
        // folder and keeps them.
        Application.persistentDataPath = data;
        File.WriteAllText(Util.GetBundleLocalPathByName("old"), "stale");
        // A local list in the client's zip format with one BundleVersion entry that names "old"
        // and "ui".
        using (ZipArchive zip = ZipFile.Open(Util.GetBundleLocalPathByName("Info_Local"), ZipArchiveMode.Create))
        using (StreamWriter w = new StreamWriter(zip.CreateEntry("BundleVersion").Open()))
        {
            w.Write("<BundleVersion><Asset name=\"old\" Version=\"1\" size=\"0.01\" /><Asset name=\"ui\" Version=\"1\" size=\"0.01\" /></BundleVersion>");
        }
        Run(GameHarness.UpdateServer(), data);
        // "old" is not on the server's list, so its file is removed; "ui" stays.
        Assert.False(File.Exists(Util.GetBundleLocalPathByName("old")));
        Assert.True(File.Exists(Util.GetBundleLocalPathByName("ui")));
        // The rewritten Info_Local lists two assets, and "old" is not one of them.
        Assert.Equal(2, Util.GetMapByXml(ResourceManager.LoadTextAssetBundle(Util.GetBundleLocalPathByName("Info_Local"), "BundleVersion"), "Asset", "Version").Count);
        GameHarness.Stop();
    }

    [Fact]
    public void VersionRules()
    {
        // Missing parts count as 0, and parts compare as numbers: 2 < 10, so 1.2.9 < 1.10.0.
        Assert.Equal(0, CommonUtils.CompareVersion("1.0", "1.0.0"));
        Assert.Equal(-1, CommonUtils.CompareVersion("1.2.9", "1.10.0"));
        Assert.Equal(1, CommonUtils.CompareVersion("2", "1.99.99"));

        AppUpdateState state = new AppUpdateState();
        // CheckGameVersion is private, so it is called through reflection.
        MethodInfo check = typeof(AppUpdateState).GetMethod("CheckGameVersion", BindingFlags.NonPublic | BindingFlags.Instance);
        AppData.ChannelData = new LocalChannelData { Version = "1.2.0" };
        // Sets the local svn and the server's versions, then runs the check; the local app version
        // is 1.2.0.
        Func<string, string, int, int, int, AppVersionState> rule = (min, version, minSvn, svn, local) =>
        {
            AppData.ChannelData.Svn = local;
            AppData.HotUpdateData = new HotUpdateData { MinVersion = min, Version = version, MinSvnVersion = minSvn, SvnVersion = svn };
            return (AppVersionState)check.Invoke(state, null);
        };
        // MinVersion 1.3 is above the app, so the app update is required.
        Assert.Equal(AppVersionState.MustUpdateAPP, rule("1.3", "1.3", 0, 0, 0));
        // Version above the app but MinVersion below it: the app update is optional.
        Assert.Equal(AppVersionState.HaveNewerApp, rule("1.0", "1.2.1", 0, 0, 0));
        // A server Version below the app gives no hot update, whatever the svn numbers.
        Assert.Equal(AppVersionState.NotHotUpdate, rule("1.0", "1.1.9", 5, 9, 0));
        // Local svn equal to the server's: nothing to update.
        Assert.Equal(AppVersionState.NotHotUpdate, rule("1.2", "1.2", 5, 9, 9));
        // Local svn 4 is below MinSvnVersion 5, so the data update is required.
        Assert.Equal(AppVersionState.MustHotUpdateData, rule("1.2", "1.2", 5, 9, 4));
        // A local svn above the server's (10 > 9) also counts as required.
        Assert.Equal(AppVersionState.MustHotUpdateData, rule("1.2", "1.2", 5, 9, 10));
        // Local svn 5 lies between MinSvnVersion and SvnVersion: the data update is optional.
        Assert.Equal(AppVersionState.HaveNewerData, rule("1.2", "1.2", 5, 9, 5));
    }

    [Fact]
    public void GetMapByXmlMapsNameToAttribute()
    {
        string xml = "<BundleVersion><Asset name=\"a\" Version=\"3\" size=\"1.5\" /><Asset name=\"b\" Version=\"4\" /></BundleVersion>";
        // Each element's name maps to the chosen attribute; here "b" has no size, and only "a" is
        // asked for it.
        Assert.Equal(new Dictionary<string, string> { { "a", "3" }, { "b", "4" } }, Util.GetMapByXml(xml, "Asset", "Version"));
        Assert.Equal("1.5", Util.GetMapByXml(xml, "Asset", "size")["a"]);
    }
}

/*
 * Xunit tests that drive the game's device-facing code through GameHarness: native callbacks and
 * their handler registry, SDK wrappers, native utilities and purchase, input polling, microphone
 * recording, push notifications and the SDK setup at start. Most tests call Run first, which
 * starts the game and then hooks NativeModule.CallBackNotify to the got list. Other checks search
 * Out, the text the harness has gathered, for the exact lines that Java and plugin calls leave,
 * built on the Sdk and Ctr prefixes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class DeviceTests
{
    /// <summary>
    /// Start of each output line for a call on the Java SDK object; asserts add "." then the method
    /// name and its arguments in parentheses.
    /// </summary>
    const string Sdk = "[Java] com.secondfury.nativetoolkit.MainActivity.getSDkObj()";
    const string Ctr = "[Java] com.secondfury.nativetoolkit.NativeToolKitCtr.";

    /// <summary>
    /// Filled by the CallBackNotify hooks; xUnit builds a new DeviceTests for each test, so it
    /// starts empty.
    /// </summary>
    List<string> got = new List<string>();

    static string Out => GameHarness.Output.ToString();

    // The game started as the player does, run into AppRun where its modules live.
    void Run()
    {
        GameHarness.Start(GameHarness.UpdateServer());
        Assert.True(GameHarness.RunUntil(() => GameHarness.InState(GameStateType.AppRun)));
        // Hooked only after AppRun is reached, so startup callbacks never reach got; each entry is
        // the id, a space, then the comma-joined arguments.
        NativeModule.CallBackNotify = (id, args) => got.Add(id + " " + string.Join(",", args));
    }

    // A typed "SDKMgr.Method arg" line: Android's UnitySendMessage.
    static void Device(string method, string arg)
    {
        GameHarness.Click("SDKMgr." + method + " " + arg);
    }

    [Fact]
    public void NativeCallbacksReachTheRegisteredHandlers()
    {
        Run();
        SDKMgr sdk = SDKMgr.Instance;
        // Both handlers of one method get the whole JSON, in registration order.
        sdk.RegisterOperateType("OnLogin", "a");
        sdk.RegisterOperateType("OnLogin", "b");
        string json = "{\"Method\":\"OnLogin\",\"uid\":\"42\"}";
        Device("AndroidNotifyHandle", json);
        Assert.Equal(new[] { "a " + json, "b " + json }, got);

        got.Clear();
        // Handlers added or removed during a dispatch count only from the next one: this send
        // still reaches a and b, and the next reaches a and the new c but not b.
        NativeModule.CallBackNotify = (id, args) =>
        {
            got.Add(id);
            sdk.RegisterOperateType("OnLogin", "c");
            sdk.RemoveOperateType("OnLogin", "b");
        };
        Device("AndroidNotifyHandle", json);
        Assert.Equal(new[] { "a", "b" }, got);
        NativeModule.CallBackNotify = (id, args) => got.Add(id);
        Device("AndroidNotifyHandle", json);
        Assert.Equal(new[] { "a", "b", "a", "c" }, got);
        sdk.RemoveOperateType("OnLogin", "a");
        sdk.RemoveOperateType("OnLogin", "c");
        // No OnLogin handler is left, so got stays at 4.
        Device("AndroidNotifyHandle", json);
        Assert.Equal(4, got.Count);

        got.Clear();
        NativeModule.CallBackNotify = (id, args) => got.Add(id + " " + args[0]);
        Texture2D tex = new Texture2D(2, 2);
        sdk.RegisterOperateType("OnAvatar", "t");
        // The texture itself is args[0]; the null texture adds nothing, as the expected list has
        // only one "t" entry.
        sdk.TextureNotifyHandle("OnAvatar", tex);
        sdk.TextureNotifyHandle("OnAvatar", null);
        sdk.RegisterOperateType("OnDialog", "d");
        // Routed by its Method entry and passed on as JSON in insertion order; without Method it
        // reaches no handler.
        NativeUtils.CallBackToLua(new Dictionary<string, object> { { "Method", "OnDialog" }, { "button", "ok" } });
        NativeUtils.CallBackToLua(new Dictionary<string, object> { { "button", "ok" } });
        Assert.Equal(new[] { "t " + tex, "d {\"Method\":\"OnDialog\",\"button\":\"ok\"}" }, got);

        SDKModule module = new SDKModule();
        SDKModule.CallBackNotify = (id, args) => got.Add(id + " " + args[0]);
        module.RegisterOperationType("OnPay", "p");
        module.NotifyHandle("{\"Method\":\"OnPay\",\"order\":\"9\"}");
        Assert.Equal("p {\"Method\":\"OnPay\",\"order\":\"9\"}", got[2]);

        foreach (string m in new[] { "didReceiveConversionData", "didReceiveConversionDataWithError", "onAppOpenAttribution", "onAppOpenAttributionFailure" })
        {
            // Each message must write its argument after "= " in Out.
            Device(m, "v" + m);
            Assert.Contains("= v" + m, Out);
        }
    }

    [Fact]
    public void SdkWrappersReachTheJavaSideAndReportShares()
    {
        Run();
        SDKMgr.Instance.RegisterOperateType(NativeEventConst.SHARE_FINISH, "share");
        SDKForAndroid android = new SDKForAndroid();
        string plain = "{\"uid\":\"1\"}", ui = "{\"_runOnUiThread\":\"true\"}";
        foreach (string name in "InitSDK Login Logout Pay SubmitExtendData CreateFloatButton DestoryFloatButton ExitGame".Split(' '))
        {
            typeof(SDKForAndroid).GetMethod(name).Invoke(android, new object[] { plain });
            typeof(SDKForAndroid).GetMethod(name).Invoke(android, new object[] { ui });
            // The Java name drops "SDK", so InitSDK gives Init; the _runOnUiThread call must show
            // a runOnUiThread line right before its own call.
            string java = Sdk + "." + name.Replace("SDK", "") + "(";
            Assert.Contains(java + plain + ")", Out);
            Assert.Contains(Sdk + ".runOnUiThread(UnityEngine.AndroidJavaRunnable)\n" + java + ui + ")", Out);
        }

        Func<string, string> share = type => "{\"ShareType\":\"" + type + "\",\"Content\":\"Win\",\"Title\":\"Poker\",\"Url\":\"http://u\"}";
        android.Share(share("picture"));
        android.Share(share("text"));
        android.Share(share("url"));
        new SDKForIOS().Share(share("text"));
        // Three Android shares and one iOS share must each answer with the same OnShareFinish
        // JSON, stateCode 0.
        Assert.Equal(4, got.Count);
        Assert.All(got, s => Assert.Equal("share {\"stateCode\":\"0\",\"Method\":\"OnShareFinish\"}", s));
        Assert.Contains("[FriendPokerSocial] OpenShareWithImagePath FACEBOOK,TWITTER Poker Win", Out);
        Assert.Contains("[FriendPokerSocial] DirectShare FACEBOOK Win  Poker http://u", Out);

        // Closes ShareType, adds text and imagePath and opens Url, so each call below picks only
        // the type and the url.
        string custom = "\",\"text\":\"Join\",\"imagePath\":\"/p.png\",\"Url\":\"";
        android.CustomShare("{\"ShareType\":\"facebook" + custom + "http://u\"}");
        android.CustomShare("{\"ShareType\":\"whatsApp" + custom + "\"}");
        // whatsApp with an empty Url shares the text Join; with a Url, the url takes the text's
        // place.
        android.CustomShare("{\"ShareType\":\"whatsApp" + custom + "http://u\"}");
        string um = "[Java] com.umeng.socialsdk.UMSocialSDK.";
        Assert.Contains(um + "shareFacebook(Join, /p.png, http://u)", Out);
        Assert.Contains(um + "shareWhatsappText(Join, /p.png)", Out);
        Assert.Contains(um + "shareWhatsappText(http://u, /p.png)", Out);
        android.GotoScorePage("1");
        android.GetProductDetail("gold,chips");
        // The score page uses Application.identifier, not the "1" passed in.
        Assert.Contains("GoogleScore.GoScorePage(" + Application.identifier + ")", Out);
        Assert.Contains(Sdk + ".getProductDetail(gold,chips)", Out);

        new SDKForIOS().Login("{}");
        Assert.Contains("[NativeToolkit] LineLogin", Out);
        // Length is taken before the SDKBase calls, so the last assert proves they write nothing.
        int length = Out.Length;
        SDKBase none = new SDKBase();
        Assert.Equal(-1, none.InitSDK(ui));
        none.Login(ui);
        none.Share(ui);
        Assert.Equal(length, Out.Length);
    }

    [Fact]
    public void NativeUtilsAndIapReachTheJavaMethods()
    {
        GameHarness.Reset();
        NativeUtils.InitBattery();
        Assert.Equal(100, NativeUtils.GetBattleVal());
        NativeUtils.InitWifi();
        NativeUtils.GetWifiVal();
        NativeUtils.GetContact();
        NativeUtils.OpenPhoneMessage("555", "Come");
        NativeUtils.CopyToClipboard("ROOM7");
        NativeUtils.GetLocation();
        NativeUtils.GetSysLocation();
        Assert.False(NativeUtils.IsGpsEnable());
        NativeUtils.OpenGPS();
        NativeUtils.GetIDFA();
        NativeUtils.Vibrate();
        // Split on spaces, which works because no expected call holds one; GetIDFA shows as
        // getAndroidID().
        foreach (string call in "initBattery() getBattery() initWifi() getWifiState() getContact() CopyTextToClipboard(ROOM7) GetLocation() getSysLocation() isGpsEnable() openGPS() getAndroidID() openPhoneMessage({\"number\":\"555\",\"content\":\"Come\"})".Split(' '))
        {
            Assert.Contains(Ctr + call, Out);
        }
        Assert.Contains("[Vibrate]", Out);
        Assert.Equal((SystemInfo.deviceModel + "-" + SystemInfo.operatingSystem).Replace(" ", ""), NativeUtils.GetSystemInfo());

        IAPManager iap = IAPManager.Instance();
        iap.IAPInit("[\"gold\"]");
        // IAPInit without a key sends an empty one, hence the ", )" below.
        iap.IAPInit("[\"gold\"]", "KEY");
        iap.IAPPay("gold");
        Assert.Contains(Sdk + ".initIAP([\"gold\"], )", Out);
        Assert.Contains(Sdk + ".initIAP([\"gold\"], KEY)", Out);
        Assert.Contains(Sdk + ".googlePay(gold)", Out);
    }

    [Fact]
    public void InputFiresRegisteredKeysAndAxes()
    {
        Run();
        InputManager.Instance.RegisterKey("escape", "back");
        InputManager.Instance.RegisterInputAxis("Horizontal", "move");
        Input.SetKeyUp("escape");
        Input.SetAxis("Horizontal", 0.5f);
        // Frame one sees the single release and fires "back" with empty text; the 0.5 axis fires
        // "move 0.5" in all three frames, and at 0 the next two frames add nothing.
        GameHarness.Frames(3);
        Input.SetAxis("Horizontal", 0);
        GameHarness.Frames(2);
        Assert.Equal(new[] { "back ", "move 0.5", "move 0.5", "move 0.5" }, got);

        InputManager.Instance.RemoveKey("escape", "back");
        InputManager.Instance.RemoveInputAxis("Horizontal", "move");
        Input.SetKeyUp("escape");
        Input.SetAxis("Horizontal", 1);
        // Once removed, neither the release nor the axis at 1 reaches got.
        GameHarness.Frames(2);
        Assert.Equal(4, got.Count);

        // A key or axis that another event still listens to stays polled.
        InputManager.Instance.RegisterKey("escape", "a");
        InputManager.Instance.RegisterKey("escape", "b");
        InputManager.Instance.RemoveKey("escape", "a");
        InputManager.Instance.RegisterInputAxis("Horizontal", "x");
        InputManager.Instance.RegisterInputAxis("Horizontal", "y");
        InputManager.Instance.RemoveInputAxis("Horizontal", "x");
        Input.SetKeyUp("escape");
        // The axis still holds 1, so y fires in both frames and b fires once for the one release;
        // the removed a and x get nothing.
        GameHarness.Frames(2);
        Assert.Equal(new[] { "b ", "y 1", "y 1" }, got.GetRange(4, got.Count - 4));
    }

    [Fact]
    public void MicrophoneRecordsDecodesAndCancels()
    {
        Run();
        List<object> data = new List<object>();
        NativeModule.CallBackNotify = (id, args) => data.Add(args[0]);
        SDKMgr.Instance.RegisterOperateType("OnRecordingStart", "start");
        SDKMgr.Instance.RegisterOperateType("OnRecordingFinish", "finish");
        MicrophoneManager mic = MicrophoneManager.Instance();

        // Level 1, narrow and capped at 1 s, must end by itself; level 3, capped at 60 s, is
        // finished by hand after about 1 s.
        foreach (int level in new[] { 1, 3 })
        {
            data.Clear();
            mic.SetMicphoneRecordingMode(level);
            mic.SetMaxRecordingTime(level == 1 ? 1 : 60);
            mic.TryStartRecording();
            // The start callback arrives inside TryStartRecording, before any frame.
            Assert.Equal("{\"stateCode\":\"0\",\"Method\":\"OnRecordingStart\"}", data[0]);
            float end = Time.realtimeSinceStartup + 1.0f;
            if (level == 3)
            {
                GameHarness.RunUntil(() => Time.realtimeSinceStartup > end);
                mic.FinishRecording();
            }
            Assert.True(GameHarness.RunUntil(() => data.Count == 2, 5));
            VoiceData voice = (VoiceData)data[1];
            Assert.Equal(1, voice.length);
            if (level == 1)
            {
                int samples = 0;
                // The data is a chain of blocks: a block's first byte is its size and the step to
                // the next, and the Int32 at offset 6 counts its samples, which must total 8000.
                for (int i = 0; i < voice.byteData.Length; i += voice.byteData[i])
                {
                    samples += BitConverter.ToInt32(voice.byteData, i + 6);
                }
                Assert.Equal(8000, samples);
            }
            AudioClip clip = mic.Decode(voice.length, voice.byteData);
            // Decoded as 1 s of audio, so samples equal frequency: 8000 at level 1 and 32000 at
            // level 3.
            Assert.Equal(level == 1 ? 8000 : 32000, clip.frequency);
            Assert.Equal(clip.frequency, clip.samples);
        }
        Assert.Contains("[Microphone] StartRecording Narrow max 1s", Out);

        data.Clear();
        mic.TryStartRecording();
        GameHarness.Frames(5);
        mic.CancelRecording();
        GameHarness.Frames(5);
        // Once cancelled, the recording gives the start callback only.
        Assert.Single(data);
    }

    [Fact]
    public void PushNotificationsReachPokerClientsHandlers()
    {
        GameHarness.Start(GameHarness.UpdateServer());
        // One push must reach both the received and the opened handler, which log its message and
        // additionalData as JSON.
        OneSignal.Deliver("Chips", new Dictionary<string, object> { { "room", "7" } }, "play");
        Assert.Contains("displayType: Notification", Out);
        Assert.Contains("[HandleNotificationReceived] message Chips, additionalData: {\"room\":\"7\"}", Out);
        Assert.Contains("[HandleNotificationOpened] message Chips, additionalData: {\"room\":\"7\"}", Out);
    }

    [Fact]
    public void StartGivesTheSdksTheirIdsAndFixesAndroidOOnce()
    {
        GameHarness.Start(GameHarness.UpdateServer());
        GameHarness.RunUntil(() => Time.realtimeSinceStartup > 1.5f);
        foreach (string call in new[] { "[TalkingDataGA] OnStart YOUR_TALKINGDATA_APP_ID TeenPatti", "[FBToolKit] FacebookInit",
            "[OneSignal] StartInit YOUR_ONESIGNAL_APP_ID", "[BuglyAgent] InitWithAppId YOUR_BUGLY_APP_ID",
            "[BuglyAgent] EnableExceptionHandler", "[NativeToolkit] GetAPILevel 26", "FixAndroidOCrash Suceecss" })
        {
            Assert.Contains(call, Out);
        }
        // Exactly one output line must be this call alone, however many frames ran.
        Assert.Single(Out.Split('\n'), line => line == "[NativeToolkit] FixAndroidOCrash");
    }
}

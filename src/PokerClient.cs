/*
 * Boots the client as a Unity MonoBehaviour and hosts its global services: it publishes itself as
 * a static instance, starts the analytics, push, crash-report and social SDKs, and builds a state
 * machine that Update advances every frame. Game modules are kept in a name-keyed dictionary
 * through the IGameModuleManager methods and are released on destroy before the state machine and
 * TCP client. Pause and resume are reported to the Lua module through FindModule. ReLoadRes
 * downloads a resource, shares byte and speed counters across calls, and reports progress through
 * the static UpdateProgress overloads to whatever handler is set in updateProgress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Telvirex;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public sealed class PokerClient : MonoBehaviour, IGameModuleManager
{
    /// <summary>
    /// Starts true and Initialize sets it false, so OnApplicationPause only reacts to real changes
    /// of state.
    /// </summary>
    private bool mIsPause = true;
    /// <summary>
    /// Stays -1 until the first pause; a resume only reports elapsed time once this is positive.
    /// </summary>
    private float mPauseTime = -1;
    public FriendPokerFSMStateMachine FSM;
    /// <summary>
    /// Keyed by IGameModule.Name; AddModule refuses a second module with the same name.
    /// </summary>
    public Dictionary<string, IGameModule> modules = new Dictionary<string, IGameModule>();
    private static PokerClient _instance;
    /// <summary>
    /// Remembered so the overload of UpdateProgress without a label can reuse the last one.
    /// </summary>
    private static string lastInfo = string.Empty;
    /// <summary>
    /// These four fields live on the instance, so they carry over between ReLoadRes calls: a batch
    /// total and a speed sample span several files.
    /// </summary>
    private string curNetSpeed = string.Empty;
    private float curTotalSize = 0f;
    private float passTime;
    private float hasLoadSize;
    /// <summary>
    /// Receives every progress update; when it is null, updates only refresh lastInfo.
    /// </summary>
    public static FriendPokerDelegates.UpdateProgressDelegate updateProgress;
    public static PokerClient Instance => _instance;
    public const string NativeModuleName = "NativeModule";
    public const string LuaModuleName = "LuaModule";

	private void Awake()
	{
		// The logger is on or off according to AppConst.DebugMode.
		UnityEngine.Debug.logger.logEnabled = AppConst.DebugMode;
		// Set before Initialize so that code run during start-up can already reach
		// PokerClient.Instance.
		_instance = this;
		this.Initialize();
	}
	public PokerClient()
	{
	}
	void Initialize()
	{
		mIsPause = false;
		Application.targetFrameRate = 30;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		InitThirdSDK();
		InitGameState();


        // From API level 26 up, BeginFix polls until the native call succeeds or throws.
        if(NativeToolkit.Instance.GetAPILevel()>=26){
             CoroutineManager.AddCoroutine(BeginFix());
        }
		
	}
	public void InitThirdSDK()
	{
		if (!string.IsNullOrEmpty("YOUR_TALKINGDATA_APP_ID") && !string.IsNullOrEmpty("TeenPatti"))
		{
			TalkingDataGA.OnStart("YOUR_TALKINGDATA_APP_ID", "TeenPatti");
		}

		// 添加广告日志系统
		gameObject.AddComponent<ADLocalLog>();

		FBToolKit.FacebookInit();

		InitOneSignalPush();

		InitBugly();
	}
    private void InitBugly()
    {
        BuglyAgent.ConfigDebugMode(true);
        BuglyAgent.InitWithAppId("YOUR_BUGLY_APP_ID");
        BuglyAgent.EnableExceptionHandler();
    }

    private void InitGameState()
	{
		FSM = new FriendPokerFSMStateMachine();
		// AppStartupState is the only state added with the true flag; the update and run states
		// are registered for later ChangeState calls.
		FSM.AddState(new AppStartupState(), true);
		FSM.AddState(new AppUpdateState(), false);
		FSM.AddState(new FriendPokerAppRunState(), false);
	}

	// Update is called once per frame
	void Update()
	{
		// Passes both the scaled and the unscaled frame time, so states can keep running while
		// timeScale is changed.
		FSM.Update(Time.deltaTime, Time.unscaledDeltaTime);
	}
	void OnDestroy()
	{
        // The log file is closed last, so the module, state-machine and socket teardown above can
        // still write to it.
        Logger.Infor("------OnDestroy------");
        RemoveAllModules();
		FSM.Release();
		Telvirex.Net.TcpClient.getInstance().disConnect();
        GameLogUtil.CloseLogFile();
    }
	#region 更新
	public static void UpdateProgress(string info, float progress)
	{
		UpdateProgress(info, progress, false, string.Empty, string.Empty);
	}

	/// <summary>
	/// Stores the label before notifying, so later calls that pass no label show the same text.
	/// </summary>
	public static void UpdateProgress(string info, float progress, bool isDownload, string sizeStr, string speedStr)
	{
		lastInfo = info;
		if (updateProgress != null)
		{
			updateProgress(info, progress, isDownload, sizeStr, speedStr);
		}
	}
	public static void UpdateProgress(float progress, bool isDownload, string sizeStr, string speedStr)
	{
		UpdateProgress(lastInfo, progress, isDownload, sizeStr, speedStr);
	}
	#endregion

	public void OnRelease()
	{
		if (!string.IsNullOrEmpty("YOUR_TALKINGDATA_APP_ID") && !string.IsNullOrEmpty("TeenPatti"))
		{
			TalkingDataGA.OnEnd();
		}
	}

	public void ChangeState(uint state)
	{
		FSM.ChangeState(state);
	}
	private void OnApplicationPause(bool isPause)
    {
        // Duplicate callbacks with the same value are ignored.
        if (isPause != mIsPause)
        {
            mIsPause = isPause;
            if (mIsPause)
            {
                mPauseTime = Time.realtimeSinceStartup;
                Debug.Log("暂停" + mPauseTime);
                LuaModule mLuaModuleTemp = FindModule<LuaModule>("LuaModule");
                if (mLuaModuleTemp != null)
                {
                    // Tells the Lua TCP layer, with event code 60004, that the app paused, passing
                    // the pause time in seconds since start-up.
                    mLuaModuleTemp.CallFunction("LuaAPI.Tcp.OnSocket", 60004, 0, mPauseTime.ToString());
                }
            }
            else
            {
                Debug.Log("运行" + Time.realtimeSinceStartup);
                // Sends event code 60003 with the seconds spent paused; for example, a pause at
                // 100 s and a resume at 130 s send "30".
                if (mPauseTime > 0 && (Time.realtimeSinceStartup - mPauseTime) > 0)
                {
                    LuaModule mLuaModuleTemp = FindModule<LuaModule>("LuaModule");
                    if (mLuaModuleTemp != null)
                    {
                        mLuaModuleTemp.CallFunction("LuaAPI.Tcp.OnSocket", 60003, 0, (Time.realtimeSinceStartup - mPauseTime).ToString());
                    }
                }
            }
        }
	}
	#region  IGameModuleManager

	public bool AddModule(IGameModule module)
	{
		// A duplicate name is logged and rejected, and the module already registered is kept.
		if (HasModule(module.Name))
		{
			Logger.Error(string.Format("PokerClient.AddModule Failed ,{0} always added", module.Name));
			return false;
		}
		modules.Add(module.Name, module);
		return true;
	}

	public void RemoveModule(string name)
	{
		IGameModule module = FindModule(name);
		if (module != null)
		{
			// The module is released before it leaves the dictionary, so it can still be found
			// while it releases.
			module.OnRelease();
			modules.Remove(name);
		}
	}

	public void RemoveAllModules()
	{
		// Every module is released first and the dictionary is cleared afterwards; this loop must
		// not add or remove modules.
		foreach (var item in modules)
		{
			item.Value.OnRelease();
		}
		modules.Clear();
	}

	public IGameModule FindModule(string name)
	{
		IGameModule module = null;
		modules.TryGetValue(name, out module);
		return module;
	}

	public T FindModule<T>(string name) where T : class, IGameModule
	{
		IGameModule outObj;
		// Gives null both when the name is missing and when the module is not of type T.
		if (modules.TryGetValue(name, out outObj))
		{
			return outObj as T;
		}
		return null;
	}

	public bool HasModule(string name)
	{
		// A name that maps to a null module counts as absent.
		return FindModule(name) != null ? true : false;
	}

	public int ModuleCount
	{
		get
		{
			return modules.Count;
		}
	}

	#endregion


	private void InitOneSignalPush()
	{
		OneSignal.SetLogLevel(OneSignal.LOG_LEVEL.NONE, OneSignal.LOG_LEVEL.NONE);

		// Registers both notification callbacks and shows notifications even while the app is in
		// focus.
		OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID")
		.HandleNotificationReceived(HandleNotificationReceived)
                .HandleNotificationOpened(HandleNotificationOpened)
                .InFocusDisplaying(OneSignal.OSInFocusDisplayOption.Notification)
                .EndInit();
	}

        static string extraMessage;
        private static void HandleNotificationOpened(OSNotificationOpenedResult result)
        {
            OSNotificationPayload payload = result.notification.payload;
            string messageBody = payload.body;
            string actionID = result.action.actionID;

            UnityEngine.Debug.Log("GameControllerExample:HandleNotificationOpened: " + messageBody);
            extraMessage = "Notification opened with text: " + messageBody;

            var additionalData = payload.additionalData;
            if (additionalData != null)
            {
                UnityEngine.Debug.Log("[HandleNotificationOpened] message " + messageBody + ", additionalData: " + OneSignalPush.MiniJSON.Json.Serialize (additionalData));
            }
            else
                UnityEngine.Debug.Log("[HandleNotificationOpened] Additional Data == null") ;

            // A non-null action id replaces the text stored above with the pressed button's id.
            if (actionID != null)
            {
                // actionSelected equals the id on the button the user pressed.
                // actionSelected will equal "__DEFAULT__" when the notification itself was tapped when buttons were present.

                extraMessage = "Pressed ButtonId: " + actionID;
            }
        }

        // Typically called when app is in focus
        // Called when a notification is received if "content-available" is 1 and the app is not alive.
        // content-available is true: When the user opens the app or taps a button on the notification.
        // content-available is false: When the user taps notification body or a button that opens the url.
        private static void HandleNotificationReceived(OSNotification notification)
        {
            var messageBody = notification.payload.body;

            UnityEngine.Debug.Log("GameControllerExample:HandleNotificationReceived: " + messageBody);

            UnityEngine.Debug.Log("displayType: " + notification.displayType);

            extraMessage = "Notification received with text: " + messageBody;

            var additionalData = notification.payload.additionalData;
            if (additionalData != null)
            {
                UnityEngine.Debug.Log("[HandleNotificationReceived] message " + messageBody + ", additionalData: " + OneSignalPush.MiniJSON.Json.Serialize(additionalData));
            }
            else
                UnityEngine.Debug.Log("[HandleNotificationReceived] Additional Data == null");
        }


	#region Download Asset For Lua

	/// <summary>
	/// Downloads url and hands the WWW to finishEvent; curSize is this file's size and totalSize
	/// the batch size, both in MB, and totalSize -1 turns off progress reporting. Each retry starts
	/// this coroutine again from the beginning.
	/// </summary>
	public IEnumerator ReLoadRes(string url, Dictionary<string, object> args, Action<WWW, Dictionary<string, object>> finishEvent, Action errorEvent = null, float curSize = 0f, float totalSize = -1f)
	{
		Caching.CleanCache();
		WWW www = null;
		bool success = false;
		float totalProgress = 0f;
		float deltaTimeDownSize = 0f;
		float curFileHasLoadSize = 0f;
        string urlByRandom = url;
		// With no network, a tip offers to retry the whole call or to quit; errorEvent is not
		// called on this path.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			SingletonMonoBehaviour<TipsManager>.Instance.Push(
				"DownLoadRes",
				Localizable.NetWorkError,
				() =>
				{
					CoroutineManager.AddCoroutine(ReLoadRes(url, args, finishEvent, errorEvent, curSize, totalSize));
				},
				() =>
				{
					Application.Quit();
				},
				Localizable.Retry,
				string.Empty
			);
		}
		else
		{
			www = new WWW(urlByRandom);
			while (true)
			{
				if (totalSize != -1)
				{
					// Converts this file's progress fraction into MB and keeps only what is new
					// since the last frame; for example, with curSize 2, progress going from 0.25
					// to 0.4 adds 0.3 MB.
					deltaTimeDownSize = (curSize * www.progress) - curFileHasLoadSize;
					curFileHasLoadSize = curSize * www.progress;
					// The batch total is clamped so it never goes past totalSize.
					curTotalSize = curTotalSize + deltaTimeDownSize > totalSize ? totalSize : curTotalSize + deltaTimeDownSize;
					hasLoadSize += deltaTimeDownSize;
					passTime += Time.deltaTime;
					// Speed is sampled about every half second from the MB gathered in that
					// window; subtracting 0.5 keeps the leftover time for the next window.
					if (passTime - 0.5f > 0)
					{
						passTime -= 0.5f;
						curNetSpeed = TransformNetSpeedStr(hasLoadSize, 0.5f);
						hasLoadSize = 0f;
					}
					else if (passTime == 0)
					{
						// No time has passed, so there is no speed to show yet.
						curNetSpeed = string.Empty;
					}
					// With totalSize 0 it falls back to this file's own progress, which avoids
					// dividing by zero.
					totalProgress = totalSize > 0 ? curTotalSize / totalSize : www.progress;
					UpdateDownloadProgress(totalProgress, totalSize, curNetSpeed);
				}
				if (www.isDone)
				{
					if (totalSize != -1)
					{
						// Forces a full bar when the download ends, whatever the last sampled
						// fraction was.
						UpdateDownloadProgress(1, totalSize, string.Empty);
					}
					break;
				}
				yield return null;
			}
			if (www.error == null)
			{
				success = true;
			}
			else
			{
				// 更新资源时，如果发现下载资源失败，提示调用方下载该资源
				Logger.Infor($"ReLoadRes. Download Error. url = {urlByRandom} ,error = {www.error} ");
                BuglyAgent.ReportException("下载资源出错",
                    $"ReLoadRes. Download Error. url = {urlByRandom} ,error = {www.error} ", "PokerClient.ReLoadRes()");
            }
			if (!success)
			{
				// The failed attempt's share leaves the batch total, as a retry loads the file anew.
				curTotalSize -= curFileHasLoadSize;
				www.Dispose();
				if (errorEvent != null)
				{
					errorEvent();
				}
				else
				{
					SingletonMonoBehaviour<TipsManager>.Instance.Push(
						"loadError",
						Localizable.UpgradeError,
						() =>
						{
							CoroutineManager.AddCoroutine(ReLoadRes(url, args, finishEvent, errorEvent, curSize, totalSize));
						},
						() =>
						{
							Application.Quit();
						},
						Localizable.Retry,
						string.Empty
					);
				}
			}
			else
			{
				if (finishEvent != null)
				{
					// finishEvent must read the WWW's data before it returns, because the WWW is
					// disposed right after.
					finishEvent(www, args);
				}
				www.Dispose();
			}
		}
	}

	private void UpdateDownloadProgress(float totalProgress, float totalSize, string netSpeed)
	{
		// Shows the size done out of the total; for example, progress 0.4 of 10 MB gives
		// "4.00MB/10.00MB".
		string sizeStr = string.Format(
			"{0}MB/{1}MB",
			(totalProgress * totalSize).ToString("0.00"),
			totalSize.ToString("0.00")
		);
		UpdateProgress
		(
			Localizable.GetGameStateStr(GameStateType.AppUpdate),
			totalProgress,
			true,
			sizeStr,
			string.Format("{0}", netSpeed)
		);
	}
	/// <summary>
	/// Turns MB moved in a given time into text: 0.6 MB in 0.5 s is 1.2 → "1.2MB/s"; 0.05 MB gives
	/// 0.1 → "102KB/s"; 0.0002 MB gives 0.0004 → "419B/s". Values are truncated, not rounded.
	/// </summary>
	public static string TransformNetSpeedStr(float distance, float time)
	{
		string speed = string.Empty;
		float speedValue = distance / time;
		if (speedValue > 1)
		{
			speed = string.Format("{0}MB/s", (int)(speedValue * 10) / 10f);
		}
		else if (speedValue > 0.001)
		{
			speed = string.Format("{0}KB/s", (int)(speedValue * 1024));
		}
		else
		{
			speed = string.Format("{0}B/s", (int)(speedValue * 1024 * 1024));
		}
		return speed;
	}

    #region temp solution for android O
    private IEnumerator BeginFix(){
        while(true){
            try
            {
                // Tries once per second; it stops on the first success or on the first exception,
                // so one throw ends all retries.
                if (NativeToolkit.FixAndroidOCrash())
                {
                    Debug.Log("FixAndroidOCrash Suceecss");
                    break;
                }
            }
            catch (Exception e)
            {
                Debug.Log("FixAndroidOCrash Error ! " + e);
                break;
            }
            yield return new WaitForSeconds(1);
        }
    }
    #endregion
	#endregion

}

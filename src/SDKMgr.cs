/*
 * Singleton entry point that passes native SDK traffic to the NativeModule that PokerClient has
 * registered, which it looks up lazily. Operation-type registration and notifications are
 * forwarded only while that module exists; otherwise they are dropped, and a JSON notification
 * also logs a warning. The conversion and attribution callbacks only print what they receive.
 */
using UnityEngine;

public class SDKMgr : SingletonMonoBehaviour<SDKMgr>
{
    NativeModule _nativeMoudle;
    NativeModule nativeMoudle
    {
        get
        {
            if (_nativeMoudle == null)
            {
                _nativeMoudle = PokerClient.Instance.FindModule<NativeModule>("NativeModule");
            }
            return _nativeMoudle;
        }
    }

    public override void Initialize()
    {
    }
    public void RegisterOperateType(string type, string id)
    {
        // Calls made before NativeModule is registered are dropped.
        if (nativeMoudle != null)
        {
            nativeMoudle.RegisterOperationType(type, id);
        }
    }
    public void RemoveOperateType(string type, string id)
    {
        if (nativeMoudle != null)
        {
            nativeMoudle.RemoveOperationType(type, id);
        }
    }

    public void AndroidNotifyHandle(string jsonStr)
    {
        if (nativeMoudle != null)
        {
            // The raw JSON string goes through unparsed, so its format is whatever
            // NativeModule.NotifyHandle expects.
            nativeMoudle.NotifyHandle(jsonStr);
        }
        else
        {
            Debug.LogWarning(string.Format(
                "AndroidNotifyHandle :: not intit SDKMoudle ? notifyInfo = {0} ",
                jsonStr
                  ));
        }
    }

    public void TextureNotifyHandle(string isSuc, Texture2D tex)
    {
        if (nativeMoudle != null)
        {
            // The status string and the texture are passed together to the texture overload of
            // NotifyHandle.
            nativeMoudle.NotifyHandle(isSuc, tex);
        }
    }

    public void didReceiveConversionData(string conversionData)
    {
        print("AppsFlyerTrackerCallbacks:: got conversion data = " + conversionData);
    }

    public void didReceiveConversionDataWithError(string error)
    {
        print("AppsFlyerTrackerCallbacks:: got conversion data error = " + error);
    }

    public void onAppOpenAttribution(string validateResult)
    {
        print("AppsFlyerTrackerCallbacks:: got onAppOpenAttribution  = " + validateResult);
    }

    public void onAppOpenAttributionFailure(string error)
    {
        print("AppsFlyerTrackerCallbacks:: got onAppOpenAttributionFailure error = " + error);
    }
    public void SetDebugLevel(int level)
    {
    }
}

/*
 * Gives the iOS version of the SDK calls. It overrides only login and share, and keeps empty
 * bodies for custom share and the rating page. Share parses the same JSON keys as the Android
 * version and reports the result to the cached NativeModule as a SHARE_FINISH notification.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;
using System.Runtime.InteropServices;

public class SDKForIOS : SDKBase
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
    public SDKForIOS()
    {
    }

    public override void Login(string jsonData)
    {
        // jsonData is not used; the login goes straight to NativeToolkit.
        NativeToolkit.Instance.LineLogin();
    }

    public override void Share(string jsonData)
    {
        Platform[] mPlatforms = new Platform[] { Platform.FACEBOOK, Platform.TWITTER };
        // A status code of 200 maps to stateCode "0"; any other code maps to "-1" with errorMsg.
        FriendPokerSocial.ShareDelegate dele = delegate(Platform platform, int stCode, string errorMsg)
        {
            if (stCode == 200)
            {
                Dictionary<string, object> notifyDic = new Dictionary<string, object>();
                notifyDic["stateCode"] = "0";
                notifyDic["Method"] = NativeEventConst.SHARE_FINISH;
                UnityEngine.Debug.Log(Json.Serialize(notifyDic));
                this.nativeMoudle.NotifyHandle(Json.Serialize(notifyDic));
            }
            else
            {
                Dictionary<string, object> notifyDic = new Dictionary<string, object>();
                notifyDic["stateCode"] = "-1";
                notifyDic["errorMsg"] = errorMsg;
                notifyDic["Method"] = NativeEventConst.SHARE_FINISH;
                this.nativeMoudle.NotifyHandle(Json.Serialize(notifyDic));
            }
        };
        var dict = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonData);
        // A missing key throws; an unknown ShareType shares nothing and sends no notification.
        string type = dict["ShareType"].ToString();
        string text = dict["Content"].ToString();
        string title = dict["Title"].ToString();
        switch (type)
        {
            case "picture":
                FriendPokerSocial.OpenShareWithImagePath(mPlatforms, title, text, string.Empty, string.Empty, dele);
                break;
            case "text":
                FriendPokerSocial.DirectShare(Platform.FACEBOOK, text, string.Empty, title, string.Empty, dele);
                break;
            case "url":
                string url = dict["Url"].ToString();
                FriendPokerSocial.DirectShare(Platform.FACEBOOK, text, string.Empty, title, url, dele);
                break;

        }
    }

    public override void CustomShare(string jsonData)
    {
        
    }

    public override void GotoScorePage(string appId)
    {
    }

    /// <summary>
    /// "__Internal" binds these externs to native functions linked into the iOS app binary.
    /// </summary>
    [DllImport("__Internal")] private static extern void ShareFacebook(string text, string imagePath, string url);
    [DllImport("__Internal")] private static extern void ShareFacebookMessage(string text, string imagePath, string url);
    [DllImport("__Internal")] private static extern void ShareSMS(string text, string imagePath, string url);
    [DllImport("__Internal")] private static extern void ShareWhatsApp(string text, string imagePath, string url);
    [DllImport("__Internal")] private static extern void GoScorePage(string appId);
}

/*
 * Forwards SDK calls from the game to an Android Java object, which it gets from a static getter
 * on a Java class when it is constructed. Most calls take a JSON string and pass it on unchanged;
 * when that JSON has "_runOnUiThread" set to "true", the call is posted to the Android UI thread
 * instead of running at once. Share results and a failed store rating are turned into JSON
 * notifications for the NativeModule that PokerClient has registered. Custom shares and the rating
 * page go to separate static Java classes.
 */
using UnityEngine;
using MiniJSON;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using Newtonsoft.Json;

public class SDKForAndroid : SDKBase
{
    public AndroidJavaClass javaClass;
    public AndroidJavaObject javaObj;
    NativeModule _nativeMoudle;
    /// <summary>
    /// The module is looked up once and cached; a null result is looked up again on the next
    /// access.
    /// </summary>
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
    static AndroidJavaClass UMSocialSDK = null;
    static AndroidJavaClass FpSDK;

    /// <summary>
    /// The two static Java classes are set again by each new instance and shared by all of them.
    /// </summary>
    public SDKForAndroid()
    {
        javaClass = new AndroidJavaClass("com.secondfury.nativetoolkit.MainActivity");
        javaObj = javaClass.CallStatic<AndroidJavaObject>("getSDkObj");

        UMSocialSDK = new AndroidJavaClass("com.umeng.socialsdk.UMSocialSDK");

        FpSDK = new AndroidJavaClass("com.friendpokerol.play.sdk.GoogleScore");
    }

    public class AndroidSDKHelper
    {
    }

    public override void SetDebugLevel(int _level)
    {
    }

    /// <summary>
    /// 初始化SDK 页面初始化时调用
    /// </summary>
    public override int InitSDK(string jsonData)
    {
        if (javaObj != null)
        {
            var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonData);
            // The JSON must deserialize into string values only. Only the exact string "true"
            // selects the UI thread.
            if (dict != null && dict.ContainsKey("_runOnUiThread") && dict["_runOnUiThread"] == "true")
            {
                javaObj.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                {
                    javaObj.Call<int>("Init", jsonData);
                }));
                // The Java result cannot be waited for once the call is posted, so 0 is returned
                // at once.
                return 0;
            }
            else
            {
                return javaObj.Call<int>("Init", jsonData);
            }
        }
        else
        {
            Logger.Warning("[SDKForAndroid.Init]javaObj is null!");
            // -1 matches the base class default when there is no Java object.
            return -1;
        }
    }

    public override void Login(string jsonData)
    {
        if (javaObj != null)
        {
            var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonData);
            if (dict != null && dict.ContainsKey("_runOnUiThread") && dict["_runOnUiThread"] == "true")
            {
                javaObj.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                {
                    javaObj.Call("Login", jsonData);
                }));
            }
            else
            {
                javaObj.Call("Login", jsonData);
            }
        }
        else
        {
            Logger.Warning("[SDKForAndroid.Login]javaObj is null!");
        }
    }

    public override void Logout(string jsonData)
    {
        if (javaObj != null)
        {
            var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonData);
            if (dict != null && dict.ContainsKey("_runOnUiThread") && dict["_runOnUiThread"] == "true")
            {
                javaObj.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                {
                    javaObj.Call("Logout", jsonData);
                }));
            }
            else
            {
                javaObj.Call("Logout", jsonData);
            }
        }
        else
        {
            Logger.Warning("[SDKForAndroid.LogOut]javaObj is null!");
        }
    }

    public override void Pay(string jsonData)
    {
        if (javaObj != null)
        {
            var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonData);
            if (dict != null && dict.ContainsKey("_runOnUiThread") && dict["_runOnUiThread"] == "true")
            {
                javaObj.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                {
                    javaObj.Call("Pay", jsonData);
                }));
            }
            else
            {
                javaObj.Call("Pay", jsonData);
            }
        }
        else
        {
            Logger.Warning("[SDKForAndroid.Pay]javaObj is null!");
        }
    }

    /// <summary>
    /// 提交用户相关信息
    /// </summary>
    /// <param name="jsonData">用户相关信息</param>
    public override void SubmitExtendData(string jsonData)
    {
        if (javaObj != null)
        {
            var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonData);
            if (dict != null && dict.ContainsKey("_runOnUiThread") && dict["_runOnUiThread"] == "true")
            {
                javaObj.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                {
                    javaObj.Call("SubmitExtendData", jsonData);
                }));
            }
            else
            {
                javaObj.Call("SubmitExtendData", jsonData);
            }
        }
        else
        {
            Logger.Warning("[SDKForAndroid.SubmitExtendData]javaObj is null!");
        }
    }

    /// <summary>
    /// 弹出之前游戏本有的客服
    /// </summary>
    /// <param name="jsonData">  { "UID":"游戏内玩家ID","Name":"游戏内玩家名字","Phone":"游戏内玩家手机号码，以逗号“，”分割","Email":"游戏内玩家邮箱，多个邮箱以逗号“，”分割"}</param>
    public override void CreateFloatButton(string jsonData)
    {
        if (javaObj != null)
        {
            var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonData);
            if (dict != null && dict.ContainsKey("_runOnUiThread") && dict["_runOnUiThread"] == "true")
            {
                javaObj.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                {
                    javaObj.Call("CreateFloatButton", jsonData);
                }));
            }
            else
            {
                javaObj.Call("CreateFloatButton", jsonData);
            }

        }
        else
        {
            Logger.Warning("[SDKForAndroid.CreateFloatButton]javaObj is null!");
        }
    }

    /// <summary>
    /// 关闭邮箱界面
    /// </summary>
    public override void DestoryFloatButton(string jsonData)
    {
        if (javaObj != null)
        {
            var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonData);
            if (dict != null && dict.ContainsKey("_runOnUiThread") && dict["_runOnUiThread"] == "true")
            {
                javaObj.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                {
                    javaObj.Call("DestoryFloatButton", jsonData);
                }));
            }
            else
            {
                javaObj.Call("DestoryFloatButton", jsonData);
            }
        }
        else
        {
            Logger.Warning("[SDKForAndroid.DestoryFloatButton]javaObj is null!");
        }
    }

    /// <summary>
    /// Not an override, so it is only reachable through an SDKForAndroid reference.
    /// </summary>
    public void ExitGame(string jsonData)
    {
        if (javaObj != null)
        {
            var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonData);
            if (dict != null && dict.ContainsKey("_runOnUiThread") && dict["_runOnUiThread"] == "true")
            {
                javaObj.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                {
                    javaObj.Call("ExitGame", jsonData);
                }));
            }
            else
            {
                javaObj.Call("ExitGame", jsonData);
            }
        }
        else
        {
            Logger.Warning("[SDKForAndroid.ExitGame]javaObj is null!");
        }
    }

    /// <summary>
    /// 分享
    /// </summary>
    public override void Share(string jsonData)
    {
        Platform[] mPlatforms = new Platform[] { Platform.FACEBOOK, Platform.TWITTER };
        // A status code of 200 becomes stateCode "0"; any other code becomes "-1" along with the
        // error text. Both are sent as SHARE_FINISH notifications.
        FriendPokerSocial.ShareDelegate dele = delegate(Platform platform, int stCode, string errorMsg)
        {
            if (stCode == 200)
            {
                Dictionary<string, object> notifyDic = new Dictionary<string, object>();
                notifyDic["stateCode"] = "0";
                notifyDic["Method"] = NativeEventConst.SHARE_FINISH;
                Debug.Log(Json.Serialize(notifyDic));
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
        var dict = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonData);
        // Missing ShareType, Content or Title keys throw KeyNotFoundException from the dictionary
        // indexer.
        string type = dict["ShareType"].ToString();
        string text = dict["Content"].ToString();
        string title = dict["Title"].ToString();
        switch (type)
        {
            case "picture":
                // Only "picture" offers both platforms; "text" and "url" share straight to
                // Facebook. An unknown type shares nothing, and the callback never runs.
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
        var dict = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonData);
        // All four keys are read before the switch, so Url must be present even for types that do
        // not use it.
        string type = dict["ShareType"].ToString();
        string text = dict["text"].ToString();
        string imagePath = dict["imagePath"].ToString();
        string url = dict["Url"].ToString();

        switch (type)
        {
            case "facebook":
                UMSocialSDK.CallStatic("shareFacebook", text, imagePath, url);
                break;
            case "facebookMessage":
                UMSocialSDK.CallStatic("shareFacebookMessage", text, imagePath, url);
                break;
            case "SMS":
                UMSocialSDK.CallStatic("shareSMS", text, imagePath, url);
                break;
            case "whatsApp":
                // WhatsApp gets a single text argument: the url replaces the text whenever the url
                // is not empty.
                if (string.IsNullOrEmpty(url))
                {
                    UMSocialSDK.CallStatic("shareWhatsappText", text, imagePath);
                }
                else
                {
                    UMSocialSDK.CallStatic("shareWhatsappText", url, imagePath);
                }
                break;
        }
    }

    public override void GotoScorePage(string appId)
    {
        // Uses Application.identifier, not appId. Only the exact reply "false" sends a
        // GOOGLESCORE_REPLY notification.
        string status = FpSDK.CallStatic<string>("GoScorePage", Application.identifier);
        if (status == "false")
        {
            Dictionary<string, object> notifyDic = new Dictionary<string, object>();
            notifyDic["Method"] = NativeEventConst.GOOGLESCORE_REPLY;
            this.nativeMoudle.NotifyHandle(Json.Serialize(notifyDic));
        }
    }

    public override void GetProductDetail(string productNos)
    {
        if (javaObj != null)
        {
            // Always runs on the calling thread, and does nothing when the Java object is missing.
            javaObj.Call("getProductDetail", productNos);
        }
    }
}

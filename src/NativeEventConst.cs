/*
 * Names the string event ids that native code puts in its callback JSON and that the modules
 * dispatch on. EVENT_ID_KEY names the field that carries the id. The other fields are the values
 * expected in that field, grouped by feature.
 */
using UnityEngine;

public class NativeEventConst
{
    /// <summary>
    /// NativeUtils.CallBackToLua rejects arguments that lack this key. NativeModule and SDKModule
    /// read the same "Method" key literally.
    /// </summary>
    public static readonly string EVENT_ID_KEY = "Method";
    //支付
    public static readonly string PRODUCT_LIST = "ProductList";

    public static readonly string PAY = "Pay";

    public static readonly string IAP = "IAP";

    //图片截屏
    public static readonly string SCREEN_SHOT = "OnScreenShot";

    //图片
    public static readonly string IMAGE_SAVE = "OnImageSave";

    public static readonly string IMAGE_PICKED = "OnImagePicked";
    //联系人
    public static readonly string PICK_CONTACT = "OnPickContact";

    //dialog 事件
    public static readonly string DIALOG_PRESS = "OnDialogPress";

    //Rate 事件
    public static readonly string RATE_PRESS = "OnRatePress";

    //fb
    public static readonly string FB_INIT = "OnFBInit";

    public static readonly string FB_HIDE_UNITY = "OnFBHideUnity";

    public static readonly string FB_LOGIN = "OnFBLogin";

    public static readonly string FB_REFRESH_ACCESS_TOKEN = "OnFBRefreshAccessToken";

    public static readonly string FB_POST_TO_WALL = "OnFBPostToWall";

    public static readonly string FB_UPLOAD_IMAGE = "OnFBUploadImage";

    public static readonly string FB_SHARE_WITH_FRIENDS = "OnFBShareWithFriends";

    public static readonly string FB_GET_PROFILE_PIC = "OnFBGetProfilePic";

    public static readonly string FB_GET_USER_DETAILS = "OnFBGetUserDetail";

    public static readonly string FB_APP_INVITE = "OnFBAppInvite";

    public static readonly string FB_APP_LINK = "OnFBAppLink";

    public static readonly string FB_DEFERRED_APP_LINK = "OnFBDeferredAppLink";

    public static readonly string FB_DEL_APP_REQUEST = "OnFBDelAppRequest";
    //SHARE
    public static readonly string SHARE_FINISH = "OnShareFinish";

    //iOS 
    public static readonly string IOS_CONTACT = "IosContactReply";

    public static readonly string RECEIVE_MESSAGE = "UrlReceiveMessage";

    //google score
    public static readonly string GOOGLESCORE_REPLY = "GoogleScoreReply";

    public static readonly string SDK_LOGIN = "OnSdkLogin";

    /// <summary>
    /// These values are used as string dictionary keys, which match exactly and case-sensitively.
    /// This one begins lowercase unlike most of the others, so native code must send it exactly
    /// this way.
    /// </summary>
    public static readonly string GET_PRODUCT_DETAILS = "getProductDetails";

}

using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

public class NativeUtils
{
    //电池
    public static void InitBattery()
    {
        NativeUtilsForAndroid.InitBattery();

    }

    public static float GetBattleVal()
    {
        float voltage = 100;
        NativeUtilsForAndroid.GetBattleVal();
        return voltage;
    }
    //WIFI
    public static void InitWifi()
    {
        NativeUtilsForAndroid.InitWifi();
    }

    public static void GetWifiVal()
    {
        NativeUtilsForAndroid.GetWifiVal();
    }

    //获取联系人
    public static string GetContact()
    {
        return NativeUtilsForAndroid.GetContact();
    }

    //打开短信界面
    public static void OpenPhoneMessage(string number, string content)
    {
        NativeUtilsForAndroid.OpenPhoneMessage(number, content);
    }

    //拍照
    public static void TakePhoto()
    {
    }

    //打开相册
    public static void LocalPhoto()
    {
    }

    //震动
    public static void Vibrate()
    {
        Handheld.Vibrate();
    }


    //获取系统信息
    public static string GetSystemInfo()
    {
        return (SystemInfo.deviceModel + "-" + SystemInfo.operatingSystem).Replace(" ", string.Empty);
    }

    //复制到粘贴板
    public static void CopyToClipboard(string input)
    {
        NativeUtilsForAndroid.CopyTextToClipboard(input);
    }

    //获取GPS位置
    public static void GetLocation()
    {
        NativeUtilsForAndroid.GetLocation();
    }

    //获取系统定位
    public static void GetSysLocation()
    {
        NativeUtilsForAndroid.GetSysLocation();
    }

    //GPs是否可用
    public static bool IsGpsEnable()
    {
        return NativeUtilsForAndroid.IsGpsEnable();
    }

    //打开GPs
    public static void OpenGPS()
    {
        NativeUtilsForAndroid.OpenGPS();
    }
    //native 点击dialog调用回调事件
    public static void CallBackToLua(Dictionary<string, object> args)
    {
#if UNITY_ANDROID
        try
        {
            if (!args.ContainsKey(NativeEventConst.EVENT_ID_KEY))
            {
                Debug.LogWarning("当前回调参数中找不到NativeEventConst.EVENT_ID_KEY， 回调失败！");
                return;
            }
            string argsStr = JsonConvert.SerializeObject(args);
            SDKMgr.Instance.AndroidNotifyHandle(argsStr);
        }
        catch (System.Exception e)
        {
            Debug.LogWarning(e.ToString());
        }
       
#endif
    }

    public static string GetIDFA()
    {
        string idfaStr = string.Empty;
		idfaStr = NativeUtilsForAndroid.GetIDFA();
        return idfaStr;
    }
    
}

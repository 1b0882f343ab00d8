/*
 * Wraps static Java methods of a single Android class, one method per native feature. Each call
 * creates the class handle and disposes it through using. Only GetContact, IsGpsEnable and GetIDFA
 * read a value back. The other methods only trigger the Java side.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;

public class NativeUtilsForAndroid
{
    //电池
    public static void InitBattery()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.secondfury.nativetoolkit.NativeToolKitCtr"))
        {
            jc.CallStatic("initBattery");
        }
    }

    /// <summary>
    /// Any value the Java getBattery method returns is not read, since CallStatic is used without a
    /// return type.
    /// </summary>
    public static void GetBattleVal()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.secondfury.nativetoolkit.NativeToolKitCtr"))
        {
            jc.CallStatic("getBattery");
        }
    }

    //WIFI
    public static void InitWifi()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.secondfury.nativetoolkit.NativeToolKitCtr"))
        {
            jc.CallStatic("initWifi");
        }
    }

    public static void GetWifiVal()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.secondfury.nativetoolkit.NativeToolKitCtr"))
        {
            jc.CallStatic("getWifiState");
        }
    }

    //获取联系人
    public static string GetContact()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.secondfury.nativetoolkit.NativeToolKitCtr"))
        {
            string content = jc.CallStatic<string>("getContact");
            // The returned text is logged at error level before it is returned.
            Debug.LogError(content);
            return content;
        }
    }

    //打开短信界面
    public static void OpenPhoneMessage(string number, string content)
    {

        using (AndroidJavaClass jc = new AndroidJavaClass("com.secondfury.nativetoolkit.NativeToolKitCtr"))
        {

            // Both values are packed into one JSON string and passed as a single argument. For
            // example, number "123" and content "hi" become {"number":"123","content":"hi"}.
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict["number"] = number;
            dict["content"] = content;
            string dictJson = JsonConvert.SerializeObject(dict);
            jc.CallStatic("openPhoneMessage", dictJson);
        }
    }


    //复制到粘贴板
    public static void CopyTextToClipboard(string input)
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.secondfury.nativetoolkit.NativeToolKitCtr"))
        {
            // Java method names are matched exactly, and this one is capitalised unlike most
            // others called here.
            jc.CallStatic("CopyTextToClipboard", input);
        }
    }

    //获取位置
    public static void GetLocation()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.secondfury.nativetoolkit.NativeToolKitCtr"))
        {
            jc.CallStatic("GetLocation");
        }
    }

    //获取系统定位
    public static void GetSysLocation()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.secondfury.nativetoolkit.NativeToolKitCtr"))
        {
            jc.CallStatic("getSysLocation");
        }
    }

    public static bool IsGpsEnable()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.secondfury.nativetoolkit.NativeToolKitCtr"))
        {
            return jc.CallStatic<bool>("isGpsEnable");
        }
    }

    //打开GPs
    public static void OpenGPS()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.secondfury.nativetoolkit.NativeToolKitCtr"))
        {
            jc.CallStatic("openGPS");
        }
    }

    public static string GetIDFA()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.secondfury.nativetoolkit.NativeToolKitCtr"))
        {
            // The value returned is whatever the Java getAndroidID method gives.
            return jc.CallStatic<string>("getAndroidID");
        }
    }

}

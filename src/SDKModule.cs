/*
 * Dispatches SDK callbacks sent as JSON to the ids registered for the value of their "Method"
 * field. The whole JSON text is passed on. It works like NativeModule's JSON path but parses into
 * a string-to-string dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Telvirex;
using FriendPokerDelegates;
using Newtonsoft.Json;

public class SDKModule : ToolBaseModule<string>
{
    public static MultiArgsDelegate CallBackNotify;

    public override string Name
    {
        get
        {
            return "SDKModule";
        }
    }

    public void NotifyHandle(string jsonData)
    {
        Dictionary<string, string> datas = JsonConvert.DeserializeObject<Dictionary<String, String>>(jsonData);
        if (datas.ContainsKey("Method"))
        {
            Execute(CallBackNotify, datas["Method"], jsonData);
        }
    }
}

/*
 * Receives native results and dispatches them, by a type string, to the ids registered in
 * ToolBaseModule. JSON results are keyed by their "Method" value. Voice data and textures come
 * with an explicit id.
 */
using System.Collections.Generic;
using UnityEngine;
using Telvirex;
using FriendPokerDelegates;
using Newtonsoft.Json;

public class NativeModule : ToolBaseModule<string>
{
    public static MultiArgsDelegate CallBackNotify;
    public override string Name
    {
        get
        {
            return "NativeModule";
        }
    }

    public void NotifyHandle(string jsonData)
    {
        Dictionary<string, object> datas = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonData);
        if (datas.ContainsKey("Method"))
        {
            // The raw JSON text is passed on, not the parsed dictionary.
            Execute(CallBackNotify, datas["Method"].ToString(), jsonData);
        }
    }

    public void NotifyHandle(string csID, VoiceData data)
    {
        if (!string.IsNullOrEmpty(csID))
        {
            Execute(CallBackNotify, csID, data);
        }
    }

    public void NotifyHandle(string csID, Texture2D tex)
    {
        // A null or destroyed texture tests false here and is dropped.
        if (tex)
        {
            Execute(CallBackNotify, csID, tex);
        }
    }
}

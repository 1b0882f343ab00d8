/*
 * First state of the start-up machine. On entry it fills AppData.ChannelData from Resources, opens
 * the loading panel at zero progress and starts fetching PokerConst.HotUpdateInfoURL. The reply
 * text becomes AppData.HotUpdateData, and only then does the machine switch to AppUpdate.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Telvirex;

public sealed class AppStartupState : FriendPokerFSMState
{
    public AppStartupState() : base((uint)GameStateType.AppStartup, "AppStartup")
    {
    }

    public override void Update(float deltaTime, float unscaleTime)
    {
    }

    public override void OnEnter(FriendPokerFSMState pre)
    {
        // Loading的版本号在Awake里读渠道数据
        AppData.ChannelData = JsonConvert.DeserializeObject<LocalChannelData>(ResourceManager.LoadTextAsset("Data/Channel"));
        IMO.PanelManager.CreatePanel(PokerConst.LoadingViewPath, "Loading", false);
        PokerClient.UpdateProgress(Localizable.GetGameStateStr(GameStateType.AppStartup), 0);

        CoroutineManager.AddCoroutine(PokerClient.Instance.ReLoadRes(PokerConst.HotUpdateInfoURL, null, delegate (WWW www, Dictionary<string, object> args)
        {
            // Newtonsoft throws on text that is not valid JSON, and it leaves any field missing
            // from the reply at its default.
            AppData.HotUpdateData = JsonConvert.DeserializeObject<HotUpdateData>(www.text);
            PokerClient.Instance.ChangeState((uint)GameStateType.AppUpdate);
        }));
    }

    public override void OnLeave(FriendPokerFSMState next)
    {
    }
}

/*
 * Runs the game once updating is done. Entering it closes the loading view, marks the app as
 * running and adds the native, input, Lua and net modules in that order before initializing each.
 * Every frame it updates the modules and then drains received TCP packets and HTTP messages.
 * Leaving it removes all modules.
 */
using UnityEngine;
using Telvirex.Net;
using Telvirex;



public sealed class FriendPokerAppRunState : FriendPokerFSMState
{
    public FriendPokerAppRunState() : base((uint)GameStateType.AppRun , "AppRun")
    {
    }

    public override void Update(float deltaTime, float unscaledDeltaTime)
    {
        var instance = PokerClient.Instance;
        foreach (var item in instance.modules)
        {
            // Both arguments receive the unscaled delta.
            item.Value.OnUpdate(unscaledDeltaTime, unscaledDeltaTime);
        }

        //处理Tcp收上来的消息
        TcpClient.getInstance().releasePackets();

        //处理Http收上来的消息
        FriendPokerHttpClient.getInstance().releaseMessage();

    }

    public override void OnEnter(FriendPokerFSMState pre)
    {
        PokerClient.UpdateProgress(Localizable.GetGameStateStr(GameStateType.AppRun), 1);
        IMO.PanelManager.OnDestroy(PokerConst.LoadingViewPath);
        PersistentDataMgr.SetInt(PokerConst.RunningKey, 1);
        Logger.Infor("游戏开始运行");


        PokerClient client = PokerClient.Instance;
        client.AddModule(new NativeModule());
        client.AddModule(new InputModule());
        client.AddModule(new LuaModule());
        client.AddModule(new NetModule());

        foreach (var item in client.modules)
        {
            // A module that fails to initialize is only logged; it stays registered and still
            // receives updates.
            if (!item.Value.Initialize(client))
            {
                Logger.Error("Error : GameModule("+item.Value.Name+") Initialize false.");
            }
        }

        SDKMgr sdkMgr = SDKMgr.Instance;
    }
    


    public override void OnLeave(FriendPokerFSMState next)
    {
        PokerClient.Instance.RemoveAllModules();
    }
}

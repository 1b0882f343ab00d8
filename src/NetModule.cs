/*
 * Bridges the TCP and HTTP clients to Lua. TCP packets go to LuaAPI.Tcp.OnSocket and HTTP commands
 * go to LuaAPI.Http.OnNotify. Error handlers only record the error, and OnUpdate later reports it.
 * Initialize attaches the four handlers and OnRelease detaches the same four. The Lua module is
 * looked up on first use and cached.
 */
using System.ComponentModel.Design;
using UnityEngine;
using Telvirex.Net;
using Telvirex;
using System;
using FriendPokerDelegates;
using System.Security.Cryptography;

public sealed class NetModule : IGameModule
{
    private LuaModule _lua;
    private string TcpNetworkErorr = string.Empty;
    private string HttpErrorUrl = string.Empty;
    private string HttpNetError = string.Empty;

    public string Name
    {
        get { return "NetModule"; }
    }
    LuaModule lua
    {
        get
        {
            if (_lua == null)
            {
                _lua = PokerClient.Instance.FindModule<LuaModule>("LuaModule");
            }
            return _lua;
        }
        set
        {
            _lua = value;
        }
    }

    public bool Initialize(IGameModuleManager owner)
    {
        // OnStart reaches Lua before any handler is attached, so it precedes every packet or error
        // callback.
        TcpCallMethod("OnStart");
        TcpClient.getInstance().ReceiveTcpHanler += TcpCallMethod;
        TcpClient.getInstance().TcpErrorHandler += TcpErrorHandler;
        FriendPokerHttpClient.getInstance().ReceiveHttpHandler += HandleHttpCmd;
        FriendPokerHttpClient.getInstance().HttpErrorHandler += OnHttpError;
        return true;
    }

    public void OnRelease()
    {
        TcpClient.getInstance().ReceiveTcpHanler -= TcpCallMethod;
        TcpClient.getInstance().TcpErrorHandler -= TcpErrorHandler;
        FriendPokerHttpClient.getInstance().ReceiveHttpHandler -= HandleHttpCmd;
        FriendPokerHttpClient.getInstance().HttpErrorHandler -= OnHttpError;
    }

    public void OnUpdate(float deltaTime, float uncaleTime)
    {
        // An error is held until the next update, and only the last one recorded since then is
        // sent. An empty error string looks like no error and is never reported.
        if (TcpNetworkErorr != string.Empty)
        {
            TcpCallMethod("OnSocket", 60002, 0, TcpNetworkErorr);
            TcpNetworkErorr = string.Empty;
        }
        if (HttpNetError != string.Empty)
        {
            // HTTP errors also go to LuaAPI.Tcp.OnSocket, with code 60005 and the failing URL,
            // where TCP errors send 0 in that slot.
            TcpCallMethod("OnSocket", 60005, HttpErrorUrl, HttpNetError);
            HttpNetError = string.Empty;
        }
    }

    public void HandleHttpCmd(string id, object json)
    {
        HttpCallMethod("OnNotify", id, json);
    }

    public void TcpCallMethod(InputPacket pack)
    {
        lua.CallFunction("LuaAPI.Tcp.OnSocket", pack);
    }

    public object[] TcpCallMethod(string func, params object[] args)
    {
        return lua.CallFunction("LuaAPI.Tcp." + func, args);
    }

    public object[] HttpCallMethod(string func, params object[] args)
    {
        return lua.CallFunction("LuaAPI.Http." + func, args);
    }

    public void OnHttpError(string url, string error)
    {
        HttpErrorUrl = url;
        HttpNetError = error;
    }

    public void TcpErrorHandler(String error)
    {
        TcpNetworkErorr = error;
    }
}

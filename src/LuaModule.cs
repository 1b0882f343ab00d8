using System.IO;
using LuaFramework;
using LuaInterface;
using Telvirex;
using UnityEngine;

/// <summary>
/// Runs the hot-updated Lua scripts (Main.lua in Util.LuaDirectory) and hands events to their global functions.
/// </summary>
public sealed class LuaModule : IGameModule
{
    private LuaState mLuaState;

    public string Name
    {
        get { return "LuaModule"; }
    }

    public bool Initialize(IGameModuleManager owner)
    {
        mLuaState = new LuaState();
        ADLocalLogWrap.Register(mLuaState);
        AppDataWrap.Register(mLuaState);
        string mainFile = Path.Combine(Util.LuaDirectory, "Main.lua");
        if (!File.Exists(mainFile))
        {
            Logger.Warning("LuaModule: no Main.lua in " + Util.LuaDirectory);
            return true;
        }
        try
        {
            mLuaState.DoFile(mainFile);
        }
        catch (LuaException e)
        {
            Logger.Error("LuaModule: " + e.Message);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Calls the global function with this dotted name; a missing function or a Lua error is logged and gives null.
    /// </summary>
    public object[] CallFunction(string name, params object[] args)
    {
        try
        {
            return mLuaState.Call(name, args);
        }
        catch (LuaException e)
        {
            Logger.Error("LuaModule.CallFunction(" + name + "): " + e.Message);
            return null;
        }
    }

    public void HandleFileDownload(string url, WWW www)
    {
        CallFunction("LuaAPI.Http.OnFileDownload", url, www);
    }

    public void HandleTextureDownload(string url, bool ok, Texture2D tex)
    {
        CallFunction("LuaAPI.Http.OnTextureDownload", url, ok, tex);
    }

    public void OnUpdate(float deltaTime, float uncaleTime)
    {
    }

    public void OnRelease()
    {
        if (mLuaState != null)
        {
            mLuaState.Dispose();
            mLuaState = null;
        }
    }
}

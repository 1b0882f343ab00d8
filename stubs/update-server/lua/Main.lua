-- Entry script of the hot-updated Lua: the LuaAPI handlers the client calls, each printing what it gets.
LuaAPI = { Tcp = {}, Http = {} }

function LuaAPI.Tcp.OnStart(...)
    print("LuaAPI.Tcp.OnStart", ...)
    ADLocalLog.isEnable = true
    ADLocalLog.AddLog("LuaAPI.Tcp.OnStart")
    print("AppData.ChannelData.Version", AppData.ChannelData.Version)
end

function LuaAPI.Tcp.OnSocket(...)
    print("LuaAPI.Tcp.OnSocket", ...)
end

function LuaAPI.Http.OnNotify(...)
    print("LuaAPI.Http.OnNotify", ...)
end

function LuaAPI.Http.OnFileDownload(url, www)
    print("LuaAPI.Http.OnFileDownload", url, www.isDone, www.error)
end

function LuaAPI.Http.OnTextureDownload(url, ok, tex)
    print("LuaAPI.Http.OnTextureDownload", url, ok, tex and tex.width .. "x" .. tex.height)
end

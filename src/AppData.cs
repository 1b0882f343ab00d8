/// <summary>
/// 本地渠道数据和服务器热更配置
/// </summary>
public class AppData
{
    public static LocalChannelData ChannelData;
    public static HotUpdateData HotUpdateData;
}

/// <summary>
/// Resources/Data/Channel 的内容；Svn 取自本地记录
/// </summary>
public class LocalChannelData
{
    public string ChannelID;
    public string Version;
    public string Branch;
    public int Svn;
    public string LuaSvnVersion;
}

/// <summary>
/// 服务器 client_update_config 的内容
/// </summary>
public class HotUpdateData
{
    public string MinVersion;
    public string Version;
    public int SvnVersion;
    public int MinSvnVersion;
    public string DownLoadURL;
    public string ResURL;

    public string GetLuaPath()
    {
        return ResURL + "lua/";
    }

    public string GetBundlePath()
    {
        return ResURL + "bundle/";
    }
}

/// <summary>
/// Lua_MD5 列表的一项，size 单位 MB
/// </summary>
public class FileVersionStruct
{
    public string name;
    public string md5;
    public string size;
}

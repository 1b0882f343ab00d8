/// <summary>
/// Names of preference keys, files and bundles shared by the update and language loaders.
/// </summary>
public sealed class PokerConst
{
	public static string SvnVersionKey = "SvnVersionKey";
	public static string UseLuaHotUpdateKey = "UseLuaHotUpdateKey";
	public static string HotUpdateStringKey = "HotUpdateStringKey";

	/// <summary>
	/// 文件名字
	/// </summary>
	public static string LuaInfoFileName = "LuaVersionFile.txt";


	public static string LuaVersionFileName = "Lua_MD5";
	public static string ServerInfoBundleName = "Info";
	public static string LocalInfoBundleName = "Info_Local";
	public static string LocalFileVersionName = "Info_Version";
	public static string LanguageBundleName = "language";

	public static string CSLanguageZipName = "CSLanguage.zip";
	public static string SupportLanguage = "SupportLanguage";
	public static string SupportLanguageFileName = "SupportLanguage.txt";
	public static string CSLanguageVersionFileName = "CSLanguageVersion.txt";
	public static string SupportLanguageBundleName = "Language/SupportLanguage";
	/// <summary>
	/// {0} is a format placeholder for string.Format.
	/// </summary>
	public static string PrefabLabelLanguage = "PrefabLabelIn_{0}";
	/// <summary>
	/// Same pattern as PrefabLabelLanguage, with the Language folder prefix added.
	/// </summary>
	public static string PrefabLabelLanguageBundleName = "Language/PrefabLabelIn_{0}";

	public static string DeviceTimeStampKey = "DeviceTimeStampKey";
	public static string RunningKey = "RunningKey";
	public static string LoadingViewPath = "UI/Reservation/Prefab/Loading";

	/// <summary>
	/// CS language version number
	/// </summary>
	public static string CSLanguageVersionKey = "CSLanguageVersionKey";

	/// <summary>
	/// 前端热更新远程服务端
	/// </summary>
	public static string HotUpdateInfoURL = "http://203.0.113.10/version/upgrade/client_update_config";
}

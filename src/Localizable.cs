/// <summary>
/// The UI strings of the start-up and hot update screens.
/// </summary>
public static class Localizable
{
    /// <summary>
    /// These are writable fields, so code can replace them with another language's text at run
    /// time.
    /// </summary>
    public static string Confirm = "Confirm";
    public static string Cancel = "Cancel";
    public static string Retry = "Retry";
    public static string Skip = "Skip";
    public static string ExitGame = "Exit";
    public static string Update = "Update";
    public static string NetWorkError = "No network connection. Please check your network and retry.";
    public static string UpgradeError = "Download failed. Please retry.";
    public static string NewVersionApp = "A new version of the game is available.";
    public static string DownLoadTips = "You are not on Wi-Fi. Download the new version with mobile data?";
    public static string UseFlow = "Use mobile data";
    public static string PCConnectAdministrator = "A new version is available. Please contact the administrator.";
    public static string GoDownLoad = "Download";

    /// <summary>
    /// Only AppStartup and AppUpdate have their own text; AppRun and any other value fall to the
    /// default.
    /// </summary>
    public static string GetGameStateStr(GameStateType state)
    {
        switch (state)
        {
            case GameStateType.AppStartup:
                return "Starting...";
            case GameStateType.AppUpdate:
                return "Updating resources...";
            default:
                return "Entering the game...";
        }
    }

    public static string GetHotUpgradeTips(string sizeMB)
    {
        // sizeMB is inserted exactly as given, with no rounding: "12.5" reads "An update of 12.5MB
        // is available...".
        return string.Format("An update of {0}MB is available. You are not on Wi-Fi. Download it now?", sizeMB);
    }
}

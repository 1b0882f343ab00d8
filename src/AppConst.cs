/// <summary>
/// Build settings. DebugMode is a development build; false loads views from the asset bundles.
/// </summary>
public static class AppConst
{
    public static bool DebugMode = true;
}

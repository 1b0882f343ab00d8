/// <summary>
/// States of the start-up machine and results of the version check.
/// </summary>
public enum GameStateType
{
    AppStartup,
    AppUpdate,
    AppRun,
}

public enum AppVersionState
{
    MustUpdateAPP,
    HaveNewerApp,
    MustHotUpdateData,
    HaveNewerData,
    NotHotUpdate,
}

// Stand-in for the Bugly crash-report SDK: prints what it is given.
using System;

public static class BuglyAgent
{
    public static void ConfigDebugMode(bool enable)
    {
        Console.WriteLine("[BuglyAgent] ConfigDebugMode " + enable);
    }

    public static void InitWithAppId(string appId)
    {
        Console.WriteLine("[BuglyAgent] InitWithAppId " + appId);
    }

    public static void EnableExceptionHandler()
    {
        Console.WriteLine("[BuglyAgent] EnableExceptionHandler");
    }

    public static void ReportException(string name, string reason, string stackTrace)
    {
        // This stub only prints the report, where the Bugly SDK uploads it.
        Console.WriteLine("[BuglyAgent] ReportException " + name + ": " + reason + " at " + stackTrace);
    }
}

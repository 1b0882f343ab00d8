// Stand-in for the native toolkit plugin on an Android 8 device (API 26): prints each call.
using System;

public class NativeToolkit
{
    public static readonly NativeToolkit Instance = new NativeToolkit();

    public int GetAPILevel()
    {
        Console.WriteLine("[NativeToolkit] GetAPILevel 26");
        return 26;
    }

    public static bool FixAndroidOCrash()
    {
        Console.WriteLine("[NativeToolkit] FixAndroidOCrash");
        return true;
    }

    public void InstallApk(string path)
    {
        Console.WriteLine("[NativeToolkit] InstallApk " + path);
    }

    public void LineLogin()
    {
        Console.WriteLine("[NativeToolkit] LineLogin");
    }
}

// Stand-in for the Facebook SDK helper: prints the call.
using System;

public static class FBToolKit
{
    public static void FacebookInit()
    {
        Console.WriteLine("[FBToolKit] FacebookInit");
    }
}

// Stand-in for the TalkingData analytics SDK: prints what it is given.
using System;

public static class TalkingDataGA
{
    public static void OnStart(string appId, string channelId)
    {
        Console.WriteLine("[TalkingDataGA] OnStart " + appId + " " + channelId);
    }

    public static void OnEnd()
    {
        Console.WriteLine("[TalkingDataGA] OnEnd");
    }
}

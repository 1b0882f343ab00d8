// Stand-in for the social share service: prints the share and calls back with status 200.
using System;

public enum Platform
{
    FACEBOOK,
    TWITTER,
}

public static class FriendPokerSocial
{
    public delegate void ShareDelegate(Platform platform, int stCode, string errorMsg);

    // The user shares to the first platform offered.
    public static void OpenShareWithImagePath(Platform[] platforms, string title, string text, string imagePath, string targetUrl, ShareDelegate callback)
    {
        Console.WriteLine("[FriendPokerSocial] OpenShareWithImagePath " + string.Join(",", platforms) + " " + title + " " + text + " " + imagePath + " " + targetUrl);
        callback(platforms[0], 200, string.Empty);
    }

    public static void DirectShare(Platform platform, string text, string imagePath, string title, string targetUrl, ShareDelegate callback)
    {
        Console.WriteLine("[FriendPokerSocial] DirectShare " + platform + " " + text + " " + imagePath + " " + title + " " + targetUrl);
        callback(platform, 200, string.Empty);
    }
}

/*
 * Converts a Unix timestamp in seconds to local time. The seconds are multiplied into
 * 100-nanosecond ticks in a long, added to the 1970 UTC epoch, then shifted to the local zone.
 */
using UnityEngine;
using System;

public class DateUtils  {

    /**
     * 时间戳转成时间
     * 
     */
    public static DateTime GetDateTime(int timeStamp)
    {
        DateTime dtStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        long lTime = ((long)timeStamp * 10000000);
        TimeSpan toNow = new TimeSpan(lTime);
        return TimeZone.CurrentTimeZone.ToLocalTime(dtStart.Add(toNow)); // 当地时区
    }

}

/*
 * Converts between milliseconds since the Unix epoch in UTC and DateTime values, using the epoch's
 * tick count as the base.
 */
using System;

using UnityEngine;

public class TimerTool
{
    /// <summary>
    /// Eight hours in milliseconds, added only by getDateTime; both getters return a DateTime of
    /// unspecified kind.
    /// </summary>
    const long ChinaUtcOffsetMillis = 28800000L;

    public static long currentTimeMillis()
    {
        long nowTicks = DateTime.UtcNow.Ticks - startTicks;
        return nowTicks / TimeSpan.TicksPerMillisecond;
    }

    static long startTicks = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks;
    public static DateTime getDateTime(long timeMillis)
    {
        return new DateTime((timeMillis + ChinaUtcOffsetMillis) * TimeSpan.TicksPerMillisecond + startTicks);
    }
    public static DateTime getDateTimeUTC(long timeMillis)
    {
        return new DateTime(timeMillis * TimeSpan.TicksPerMillisecond + startTicks);
    }
}

/*
 * Gives times as milliseconds since the Unix epoch in UTC. getTime converts its argument with
 * ToUniversalTime first, and the two helpers turn hours or days into milliseconds.
 */
using System;

public static class TimeUtilsMS
{
    private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static long Now
    {
        get { return getTime(DateTime.UtcNow); }
    }

    public static long getTime(DateTime time)
    {
        return (long)(time.ToUniversalTime() - Epoch).TotalMilliseconds;
    }

    public static long hoursToMs(long hours)
    {
        return hours * 3600000L;
    }

    public static long daysToMs(long days)
    {
        return days * 86400000L;
    }
}

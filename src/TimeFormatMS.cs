/// <summary>
/// Formats millisecond durations for display. Each method first truncates to whole seconds and
/// clamps negatives to zero. formatTime adds days only when there is at least one,
/// millisecondsToTime can force hours, and formatTimeSingleComponent keeps only the largest whole
/// unit with a translated suffix. For example, 3,723,999 ms is 3,723 s: formatTime gives "1:02:03",
/// millisecondsToTime with showHours false gives "01:02:03", and formatTimeSingleComponent gives
/// "1h".
/// </summary>
public static class TimeFormatMS
{
    // "1:02:03" with hours, "02:03" without; days come first as "2d 03:04:05".
    public static string formatTime(long ms)
    {
        long secs = System.Math.Max(0L, ms / 1000);
        long days = secs / 86400, hours = secs / 3600 % 24, minutes = secs / 60 % 60, seconds = secs % 60;
        if (days > 0) return string.Format("{0}{1} {2:00}:{3:00}:{4:00}", days, Translation._("d"), hours, minutes, seconds);
        if (hours > 0) return string.Format("{0}:{1:00}:{2:00}", hours, minutes, seconds);
        return string.Format("{0:00}:{1:00}", minutes, seconds);
    }

    public static string millisecondsToTime(long ms, bool showHours)
    {
        long secs = System.Math.Max(0L, ms / 1000);
        long hours = secs / 3600, minutes = secs / 60 % 60, seconds = secs % 60;
        if (showHours || hours > 0) return string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
        return string.Format("{0:00}:{1:00}", minutes, seconds);
    }

    // The largest whole unit only: "2d", "3h", "15m", "40s".
    public static string formatTimeSingleComponent(long ms)
    {
        long secs = System.Math.Max(0L, ms / 1000);
        if (secs >= 86400) return (secs / 86400) + Translation._("d");
        if (secs >= 3600) return (secs / 3600) + Translation._("h");
        if (secs >= 60) return (secs / 60) + Translation._("m");
        return secs + Translation._("s");
    }
}

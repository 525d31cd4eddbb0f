/*
 * Formats a long with invariant digits, grouped by threes with a plain space as the group
 * separator.
 */
using System.Globalization;

public static class NumbersFormat
{
    // 1234567 -> "1 234 567"
    public static string formatLongNumber(long number)
    {
        var format = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
        format.NumberGroupSeparator = " ";
        return number.ToString("#,0", format);
    }
}

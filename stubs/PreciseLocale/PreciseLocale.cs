// Stand-in for the Precise Locale plug-in (global PreciseLocale), written for this project's callers
// (Api.cs, Translation.cs): it answers the machine's culture.
using System.Globalization;

public static class PreciseLocale
{
    public static string GetRegion()
    {
        return RegionInfo.CurrentRegion.TwoLetterISORegionName;
    }

    public static string GetLanguage()
    {
        return CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
    }
}

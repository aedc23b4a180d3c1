// Stand-in for the PreciseLocale plugin: the system's region code.
using System;
using System.Globalization;

public static class PreciseLocale
{
    public static string GetRegion()
    {
        try
        {
            return new RegionInfo(CultureInfo.CurrentCulture.Name).TwoLetterISORegionName;
        }
        catch (ArgumentException)
        {
            return RegionInfo.CurrentRegion.TwoLetterISORegionName;
        }
    }
}

/*
 * Picks a seasonal theme from today's date and applies it to shared materials: Christmas turns on
 * the winter shader keyword, and every other season turns it off. The season is computed once,
 * either lazily by the Season property or in Start, and cached in the season field, which
 * ApplySeason reads. Each holiday is active within a window of half its range in days on either
 * side of the holiday date.
 */
using UnityEngine;
using VoxelBusters.DesignPatterns;
using Sirenix.OdinInspector;

public class SeasonsManager : SingletonPattern<SeasonsManager>
{

    private Seasons season = Seasons.None;
    
    [System.Serializable]
    public struct DateRange
    {

        [HorizontalGroup("Date Range", 0.5f)]
        public System.DateTime from;
        [HorizontalGroup("Date Range", 0.5f)]
        public System.DateTime to;
    }

    /// <summary>
    /// Built from the year at load time, so the windows are computed around this year's holidays.
    /// </summary>
    System.DateTime christmasDate = new System.DateTime(System.DateTime.Today.Year, 12, 25);  // The christmas day for the current year

    [PropertyTooltip("How much days to celebrate Christmas")]
    public int christmasRange = 30; // How much days to decorate christmas

    System.DateTime halloweenDate = new System.DateTime(System.DateTime.Today.Year, 10, 31);   // The halloween day for the current year

    [PropertyTooltip("How much days to celebrate Halloween")]
    public int halloweenRange = 14; // How much days to decorate halloween

    public Seasons Season 
    {
        get
        {
            // None means not computed yet; the first read computes and caches the season, so later
            // reads return the same value.
            if (season == Seasons.None)
            {
                return DetermineSeason();
            }
            else
            {
                return season;
            }
        }
    }

    void Start()
    {
        // Ensures the season field is set before ApplySeason, which reads the field directly.
        if (season == Seasons.None)
        {
            DetermineSeason();
        }
        ApplySeason();
    }

    private void ApplySeason()
    {
        foreach (Material seasonsMaterialToChange in  Style.Instance.style.seasonsMaterialsToChange)
        {
            // Only Christmas enables the winter variant. The keyword pair is always set in
            // opposition, so exactly one of the two is on.
            switch (season)
            {
                case Seasons.Normal:
                case Seasons.Halloween:
                    seasonsMaterialToChange.EnableKeyword("_WINTER_OFF");
                    seasonsMaterialToChange.DisableKeyword("_WINTER_ON");
                    break;
                case Seasons.Christmas:
                    seasonsMaterialToChange.EnableKeyword("_WINTER_ON");
                    seasonsMaterialToChange.DisableKeyword("_WINTER_OFF");
                    break;
                default:
                    seasonsMaterialToChange.EnableKeyword("_WINTER_OFF");
                    seasonsMaterialToChange.DisableKeyword("_WINTER_ON");
                    break;
            }
        }
    }

    /// <summary> Determine current season and return it </summary>
   private Seasons DetermineSeason() 
    {
        // Seasons are Normal by default
        season = Seasons.Normal;

        // Last year's Christmas is also checked so that early January still counts. With range 30,
        // last year's window runs up to, but excluding, January 9.
        var lastChristmasDate = christmasDate.AddYears(-1);
        if (IsDateInRange(christmasDate, christmasRange) || IsDateInRange(lastChristmasDate, christmasRange))
        {
            season = Seasons.Christmas;
        }
        // Checked after Christmas, so Halloween wins if the two windows ever overlap.
        if (IsDateInRange(halloweenDate, halloweenRange))
        {
            season = Seasons.Halloween;
        }
        return season;
    }

    private bool IsDateInRange(System.DateTime date, int range)
    {
        // range / 2 is integer division. Range 30 gives Dec 10 up to, but excluding, Jan 9;
        // Halloween's 14 gives Oct 24 up to, but excluding, Nov 7; an odd 31 also gives 15 days on
        // each side.
        var rangedDateFirst = date.AddDays(-range / 2);
        var rangedDateLast = date.AddDays(range / 2);
        return System.DateTime.Today >= rangedDateFirst && System.DateTime.Today < rangedDateLast;
    }
}

using FenvaLin.Player.Localization;

namespace FenvaLin.Player.Core.Scheduling;

/// <summary>
/// Localized weekday/month words and the day-index-mask → text
/// helpers (a range like "Mon - Fri" is computed, never a resource
/// string).
/// </summary>
public static class CalendarWords
{
    /// <summary>Localized short weekday name (e.g. Monday → "Mon").</summary>
    public static string Weekday(ILocalizationService loc, DayOfWeek day)
    {
        PlayerScope.Player_ScheduleScope.Player_Schedule_WeekdayScope c = loc.Current.Player.Schedule.Weekday;
        // Any unmatched value, including an out-of-range DayOfWeek, falls through to Sunday.
        return day switch
        {
            DayOfWeek.Monday => c.Mon,
            DayOfWeek.Tuesday => c.Tue,
            DayOfWeek.Wednesday => c.Wed,
            DayOfWeek.Thursday => c.Thu,
            DayOfWeek.Friday => c.Fri,
            DayOfWeek.Saturday => c.Sat,
            _ => c.Sun
        };
    }

    /// <summary>Localized full weekday name (Monday → "Monday").</summary>
    public static string WeekdayName(ILocalizationService loc, DayOfWeek day)
    {
        PlayerScope.Player_ScheduleScope.Player_Schedule_WeekdayNameScope c = loc.Current.Player.Schedule.WeekdayName;
        return day switch
        {
            DayOfWeek.Monday => c.Mon,
            DayOfWeek.Tuesday => c.Tue,
            DayOfWeek.Wednesday => c.Wed,
            DayOfWeek.Thursday => c.Thu,
            DayOfWeek.Friday => c.Fri,
            DayOfWeek.Saturday => c.Sat,
            _ => c.Sun
        };
    }

    /// <summary>
    /// The days a <c>DaysActive</c> mask activates, in weekday order.
    /// </summary>
    public static IReadOnlyList<DayOfWeek> DaysOf(int mask) =>
        Enumerable.Range(0, 7)
            .Where(i => (mask & (1 << i)) != 0)
            .Select(DayAt)
            .ToList();

    /// <summary>
    /// The mask day-cell index (Mon=0 … Sun=6) of the lowest set bit
    /// (<c>7</c> for an empty mask, which callers treat as
    /// out-of-range).
    /// </summary>
    public static int FirstDayIndex(int mask)
    {
        for (int i = 0; i < 7; i++)
        {
            // Bits above 6 are never examined, so they cannot change the result.
            if ((mask & (1 << i)) != 0) return i;
        }
        return 7;
    }

    /// <summary>
    /// Collapses a day-index mask (bit0=Mon … bit6=Sun) to text: the
    /// common sets get their own words, everything else a
    /// comma/dash range of localized short names.
    /// </summary>
    public static string Days(ILocalizationService loc, int mask)
    {
        PlayerScope.Player_ScheduleScope.Player_Schedule_ScheduleScope dayText = loc.Current.Player.Schedule.Schedule;
        // Only bits 0–6 are read, and indexes come out ascending, which the run grouping below
        // relies on.
        List<int> indexes = Enumerable.Range(0, 7).Where(i => (mask & (1 << i)) != 0).ToList();
        switch (indexes.Count)
        {
            case 0:
                return "";
            case 7:
                return dayText.EveryDay;
            case 6:
            {
                // Exactly one gap → "Every day but <that gap's day>".
                int missing = Enumerable.Range(0, 7).Except(indexes).Single();
                // Six set bits leave exactly one index unset, so Single cannot throw here.
                return string.Format(dayText.EveryDayButFormat, Weekday(loc, DayAt(missing)));
            }
        }

        // Masked to the low seven bits, 31 (bits 0–4) matches exactly Mon–Fri.
        if ((mask & ((1 << 7) - 1)) == (1 << 5) - 1) return dayText.Weekdays;
        // 96 is bits 5 and 6, exactly Saturday and Sunday; both checks run only after the 0, 6 and
        // 7 counts are handled.
        if ((mask & ((1 << 7) - 1)) == (1 << 6) + (1 << 5)) return dayText.Weekend;

        var runs = new List<List<int>>();
        foreach (int index in indexes)
        {
            // A run grows only while indexes are consecutive, and Sunday (6) never joins Monday
            // (0), so Sat, Sun, Mon gives "Mon, Sat, Sun" rather than a wrapped range.
            if (runs.Count > 0 && runs[^1][^1] == index - 1)
            {
                runs[^1].Add(index);
            }
            else
            {
                runs.Add([index]);
            }
        }

        // Runs of one or two days are listed by name, and three or more become a dash range: Mon,
        // Tue, Wed, Fri gives "Mon - Wed, Fri".
        return string.Join(", ", runs.Select(run => run.Count switch
        {
            1 or 2 => string.Join(", ", run.Select(d => Weekday(loc, DayAt(d)))),
            _ => Weekday(loc, DayAt(run[0])) + " - " + Weekday(loc, DayAt(run[^1]))
        }));
    }

    /// <summary>
    /// Collapses a set of calendar weekdays to day-block text — "Every
    /// day", "Every weekday", a comma list, or a dash range of short
    /// weekday names: the same text a timeline day-block shows.
    /// </summary>
    public static string Days(ILocalizationService loc, IEnumerable<DayOfWeek> days) =>
        Days(loc, days.Aggregate(0, (mask, day) => mask | (1 << (((int)day + 6) % 7))));

    /// <summary>
    /// The comma-separated full weekday names of the set bits, for
    /// dialog and spoken text.
    /// </summary>
    public static string DayNames(ILocalizationService loc, int mask) =>
        string.Join(", ", DaysOf(mask).Select(d => WeekdayName(loc, d)));

    /// <summary>Bit index (Mon=0 … Sun=6) → calendar weekday.</summary>
    private static DayOfWeek DayAt(int index) => (DayOfWeek)((index + 1) % 7);

    /// <summary>Localized single-letter weekday (for column headers).</summary>
    public static string WeekdayLetter(ILocalizationService loc, DayOfWeek day)
    {
        PlayerScope.Player_ScheduleScope.Player_Schedule_WeekdayLetterScope c = loc.Current.Player.Schedule.WeekdayLetter;
        return day switch
        {
            DayOfWeek.Monday => c.Mon,
            DayOfWeek.Tuesday => c.Tue,
            DayOfWeek.Wednesday => c.Wed,
            DayOfWeek.Thursday => c.Thu,
            DayOfWeek.Friday => c.Fri,
            DayOfWeek.Saturday => c.Sat,
            _ => c.Sun
        };
    }

    /// <summary>Localized abbreviated month name (1–12).</summary>
    public static string Month(ILocalizationService loc, int month)
    {
        PlayerScope.Player_ScheduleScope.Player_Schedule_MonthsScope c = loc.Current.Player.Schedule.Months;
        // Any month outside 1–11, including 0 or 13, yields the December word.
        return month switch
        {
            1 => c.Jan, 2 => c.Feb, 3 => c.Mar, 4 => c.Apr,
            5 => c.May, 6 => c.Jun, 7 => c.Jul, 8 => c.Aug,
            9 => c.Sep, 10 => c.Oct, 11 => c.Nov, _ => c.Dec
        };
    }
}

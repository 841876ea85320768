using System.Globalization;
using static FenvaLin.Player.Localization.PlayerScope.Player_ScheduleScope;

namespace FenvaLin.Player.Core.Scheduling;

/// <summary>
/// Schedules store a range as a start time and an end time (<c>00:00</c> both for an
/// all day schedule). This renders such a range for display:
///
///   start = 00:00 and end = 00:00             -> all day
///   start > end                               -> overnight, read 18:00 - 02:00
///   otherwise                                 -> start - end, end of day rendered as 24:00
/// </summary>
public static class TimeRangeText
{
    public const string DefaultSeparator = " - ";

    /// <summary>A time of day for display. Everything is 24 hour.</summary>
    public static string Clock(TimeOnly t) => t.ToString("HH:mm", CultureInfo.InvariantCulture);

    /// <summary>End of day is rendered as 24:00.</summary>
    public static string EndClock(TimeOnly t) => ScheduleTime.IsEndOfDay(t) ? "24:00" : Clock(t);

    /// <summary>00:00 to 00:00 only.</summary>
    public static bool IsAllDay(TimeOnly start, TimeOnly end)
        => start == TimeOnly.MinValue && end == TimeOnly.MinValue;

    /// <summary>A start later than the end is shown as an overnight range.</summary>
    public static string Of(Player_Schedule_ScheduleScope s, TimeOnly start, TimeOnly end, string separator = DefaultSeparator)
    {
        if (IsAllDay(start, end)) return s.AllDay;
        // Overnight needs no branch of its own: 18:00 and 02:00 already read 18:00 - 02:00.
        return Clock(start) + separator + EndClock(end);
    }

    /// <summary>Lenient parse, so display never throws on a row this code did not write.</summary>
    public static string Of(Player_Schedule_ScheduleScope s, string start, string end,
        string separator = DefaultSeparator)
    {
        // If either side fails to parse, both raw strings are shown joined by the separator.
        if (!TimeOnly.TryParse(start, CultureInfo.InvariantCulture, out var a)
         || !TimeOnly.TryParse(end, CultureInfo.InvariantCulture, out var b))
            return start + separator + end;
        return Of(s, a, b, separator);
    }

    /// <summary>For a window which stores one 'HH:mm' per column.</summary>
    public static string OfWindow(Player_Schedule_ScheduleScope s, string start, string end)
    {
        // An unreadable column falls back to 00:00, so two unreadable columns render as all day.
        var startTime = TimeOnly.TryParse(start, CultureInfo.InvariantCulture, out var parsedStart) ? parsedStart : TimeOnly.MinValue;
        var endTime = TimeOnly.TryParse(end, CultureInfo.InvariantCulture, out var parsedEnd) ? parsedEnd : TimeOnly.MinValue;
        return Of(s, startTime, endTime, DefaultSeparator);
    }

    /// <summary>The wire arrives as minutes since midnight, with 1440 standing for 24:00.</summary>
    public static string OfMinutes(Player_Schedule_ScheduleScope s, int startMinute, int endMinute)
        => startMinute == 0 && endMinute == 1440
            ? s.AllDay
            : Minute(startMinute) + DefaultSeparator + Minute(endMinute);

    /// <summary>
    /// Only 1440 is read as 24:00. For example, 570 gives 09:30 because 570 / 60 = 9 and 570 % 60 =
    /// 30.
    /// </summary>
    private static string Minute(int minute)
        => minute == 1440 ? "24:00" : $"{minute / 60:00}:{minute % 60:00}";
}

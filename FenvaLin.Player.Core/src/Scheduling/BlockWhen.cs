using System.Globalization;
using FenvaLin.Player.Localization;

namespace FenvaLin.Player.Core.Scheduling;

/// <summary>
/// A schedule block's "when" — calendar days + time range — ready to
/// render as one booklet (or printed) line, plus a spoken form.
/// </summary>
public sealed record BlockWhen(
    string Days,
    string Time,
    bool IsAllDay,
    bool EndsNextDay,
    string NextDay,
    string Spoken)
{
    /// <summary>True when the block has a time range rather than running all day.</summary>
    public bool IsTimed => !IsAllDay;

    /// <summary>Parses a block's "when" into day list + time range.</summary>
    public static BlockWhen Of(ILocalizationService loc, int daysActive, string startTime, string endTime)
    {
        PlayerScope.Player_ScheduleScope.Player_Schedule_ScheduleScope ui = loc.Current.Player.Schedule.Schedule;
        // Non-short-circuit & runs both parses, so start and end are both definitely assigned for
        // the checks below even when the first parse fails.
        bool parsed = TimeOnly.TryParse(startTime, CultureInfo.InvariantCulture, out TimeOnly start)
            & TimeOnly.TryParse(endTime, CultureInfo.InvariantCulture, out TimeOnly end);
        bool isAllDay = parsed && TimeRangeText.IsAllDay(start, end);
        // Unlike DailyWindow.EndsNextDay, the end-of-day sentinel does not count here, so a block
        // ending at the sentinel gets no next-day label.
        bool endsNextDay = parsed && !isAllDay && end < start && !ScheduleTime.IsEndOfDay(end);
        string time = TimeRangeText.Of(ui, startTime, endTime, " - ");

        return new BlockWhen(
            Days: CalendarWords.Days(loc, daysActive),
            Time: time,
            IsAllDay: isAllDay,
            EndsNextDay: endsNextDay,
            NextDay: ui.NextDay,
            Spoken: CalendarWords.DayNames(loc, daysActive) + ". " + time + (endsNextDay ? ", " + ui.NextDay : ""));
    }
}

using System.Text.Json;

namespace FenvaLin.Player.Core.Scheduling;

/// <summary>
/// The state of working hours at an instant, with the opening that applies and the day its
/// occurrence began. For a running opening the end of that occurrence is taken from the day
/// it began.
/// </summary>
public sealed record WorkingHoursStatus(
    WorkingHoursState State,
    DailyWindow? Window = default,
    DateOnly? WindowDay = default,
    DateTimeOffset? NextChange = default)
{
    /// <summary>
    /// Unreadable hours allow playback just as no limit does, so only a readable schedule can stop
    /// it.
    /// </summary>
    public bool AllowsPlayback => State is WorkingHoursState.NoLimit or WorkingHoursState.Open or WorkingHoursState.Unreadable;

    /// <summary>
    /// How many chained openings to follow when looking for the instant a running opening closes.
    /// </summary>
    private const int ClosingHorizonDays = 8;

    /// <summary>
    /// Evaluates <paramref name="workingHoursJson"/> at <paramref name="now"/> in <paramref name="zone"/>.
    /// </summary>
    public static WorkingHoursStatus At(string? workingHoursJson, DateTimeOffset now, TimeZoneInfo zone)
    {
        // Null or empty means no limit, but whitespace reaches the parser and comes back
        // Unreadable.
        if (string.IsNullOrEmpty(workingHoursJson))
            return new(WorkingHoursState.NoLimit, null, null, null);

        var parsed = WorkingHoursParser.Parse(workingHoursJson);
        if (parsed is null)
            return new(WorkingHoursState.Unreadable, null, null, null);
        // Readable JSON with no usable day, such as {}, closes the venue all week.
        if (parsed.Count == 0)
            return new(WorkingHoursState.ClosedAllWeek, null, null, null);

        var openings = parsed
            .Select(h => new Opening(new DailyWindow(h.open, h.close), h.day))
            .ToList();

        // When overlapping openings cover now, the one ending latest is reported.
        if (Covering(openings, now, zone).MaxBy(c => c.End) is { } running)
            return new(WorkingHoursState.Open, running.Opening.Window, running.StartDay,
                ClosingAfter(openings, running.End, zone));

        // Today is the calendar date in the venue's zone, not on the player's clock.
        var today = DateOnly.FromDateTime(TimeZoneInfo.ConvertTime(now, zone).DateTime);
        // An opening from an earlier day that still covers now was handled above. Here only
        // occurrences that begin today and end after they start count.
        var todays = openings
            .Where(o => o.Day == today.DayOfWeek)
            .Select(o => (o.Window, Occurrence: o.Window.OccurrenceOn(today, zone)))
            .Where(o => o.Occurrence.Start < o.Occurrence.End)
            .OrderBy(o => o.Occurrence.Start)
            .ToList();

        if (todays.Count == 0)
            return new(WorkingHoursState.ClosedToday, null, null, null);

        // Nothing covers now, so the first start after now is the next opening.
        foreach (var (window, occurrence) in todays)
            if (occurrence.Start > now)
                return new(WorkingHoursState.NotOpenYet, window, today, occurrence.Start);

        // Every opening today has already passed, so the latest is reported with no next change.
        return new(WorkingHoursState.ClosedForToday, todays[^1].Window, today, null);
    }

    /// <summary>
    /// The non-empty openings configured for <paramref name="day"/>, ordered by start time.
    /// </summary>
    public static IReadOnlyList<DailyWindow> OpeningsOn(string? workingHoursJson, DayOfWeek day)
    {
        if (string.IsNullOrEmpty(workingHoursJson))
            return Array.Empty<DailyWindow>();

        // Unlike At, unreadable JSON and no JSON both give an empty list here.
        var parsed = WorkingHoursParser.Parse(workingHoursJson);
        if (parsed is null)
            return Array.Empty<DailyWindow>();

        return parsed
            .Where(h => h.day == day)
            .Select(h => new DailyWindow(h.open, h.close))
            .Where(w => w.EndsNextDay || w.End > w.Start)
            .OrderBy(w => w.Start)
            .ToList();
    }

    private sealed record Opening(DailyWindow Window, DayOfWeek Day);
    private sealed record Covered(Opening Opening, DateOnly StartDay, DateTimeOffset End);

    private static IEnumerable<Covered> Covering(
        List<Opening> openings, DateTimeOffset at, TimeZoneInfo zone)
    {
        foreach (var opening in openings)
        {
            var day = opening.Window.CoveringStartDay(at, zone,
                d => d.DayOfWeek == opening.Day);
            if (day is { } startDay)
                yield return new(opening, startDay, opening.Window.OccurrenceOn(startDay, zone).End);
        }
    }

    private static DateTimeOffset? ClosingAfter(
        List<Opening> openings, DateTimeOffset end, TimeZoneInfo zone)
    {
        // An opening may cover the instant the previous one ends, such as Monday until 24:00
        // followed by Tuesday from 00:00. Those links are followed. When nothing covers that
        // instant, it is the closing.
        for (var i = 0; i < ClosingHorizonDays; i++)
        {
            if (Covering(openings, end, zone).MaxBy(c => c.End) is not { } next)
                return end;
            end = next.End;
        }
        // All eight links continued, so no closing time is reported.
        return null;
    }
}

/*
 * Rates how urgently a file is needed from the daily windows that use it and when that rating
 * should be recomputed. Schedule blocks are combined: the most urgent rating wins, with the
 * earliest expiry. Announcements are rated alone. Classify compares each window with the current
 * instant in the given time zone. Expiry instants are returned as wall-clock times in that zone.
 */
using FenvaLin.Player.Core.Data.Entities;
using FenvaLin.Player.Core.Scheduling;

namespace FenvaLin.Player.Core.Download;

public static class PriorityCalculator
{
    /// <summary>
    /// A window that starts within this span ranks High. Example: at 09:30 a 10:15 start is 45
    /// minutes away, so it is High until 10:15.
    /// </summary>
    static readonly TimeSpan Soon = TimeSpan.FromHours(1);

    public static (DownloadPriority Priority, DateTime? ExpiresAt) Calculate(
        IEnumerable<CachedScheduleBlock> scheduleBlocks, DateTimeOffset now, TimeZoneInfo zone)
    {
        var best = DownloadPriority.Low;
        DateTimeOffset? soonest = null;

        foreach (var block in scheduleBlocks)
        {
            if (!block.IsActive) continue;
            // Blocks whose times do not parse are ignored rather than failing the whole
            // calculation.
            if (!TimeOnly.TryParse(block.StartTime, out var startTime)
                || !TimeOnly.TryParse(block.EndTime, out var endTime))
                continue;

            var (priority, expires) = Classify(
                new DailyWindow(startTime, endTime),
                day => ScheduleResolver.StartsOn(day, block.DaysActive, block.DateFrom, block.DateUntil),
                block.DateUntil, now, zone);
            // Keeps the smallest enum value seen, starting from Low. With no usable active block,
            // the result stays Low with no expiry.
            if (priority < best) best = priority;
            if (expires is not null && (soonest is null || expires.Value < soonest.Value))
                soonest = expires;
        }

        return (best, ToWallClock(soonest, zone));
    }

    public static (DownloadPriority Priority, DateTime? ExpiresAt) CalculateForAnnouncement(
        CachedAnnouncement announcement, DateTimeOffset now, TimeZoneInfo zone)
    {
        if (!announcement.IsActive)
            return (DownloadPriority.Low, null);

        var (priority, expires) = Classify(
            ScheduleResolver.AnnouncementWindow(announcement.StartTime, announcement.EndTime),
            day => ScheduleResolver.StartsOn(day, announcement.DaysActive,
                announcement.StartDate, announcement.EndDate),
            announcement.EndDate, now, zone);

        // A Critical announcement is returned with no expiry, unlike a Critical schedule block,
        // which expires when its occurrence ends.
        return priority != DownloadPriority.Critical
            ? (priority, ToWallClock(expires, zone))
            : (priority, null);
    }

    static (DownloadPriority Priority, DateTimeOffset? ExpiresAt) Classify(
        DailyWindow window, Func<DateOnly, bool> startsOn, string? lastDay,
        DateTimeOffset now, TimeZoneInfo zone)
    {
        // An occurrence covering now is Critical and expires at that occurrence's end.
        var covering = window.CoveringStartDay(now, zone, startsOn);
        if (covering is { } day)
            return (DownloadPriority.Critical, window.OccurrenceOn(day, zone).End);

        var next = window.NextStart(now, zone, startsOn);
        if (next is { } start && start - now < Soon)
            return (DownloadPriority.High, start);

        // Today is the calendar date in the target zone, not in UTC.
        var today = DateOnly.FromDateTime(TimeZoneInfo.ConvertTime(now, zone).DateTime);
        // Today's occurrence has started but does not cover now, because covering was already
        // checked, so it is already over. The file is Low until the next start.
        if (startsOn(today) && window.OccurrenceOn(today, zone).Start <= now)
            return (DownloadPriority.Low, next);

        // Past the last active date, no occurrence remains, so the file is Low with nothing to
        // wait for.
        if (!string.IsNullOrEmpty(lastDay)
            && DateOnly.TryParse(lastDay, out var last) && today > last)
            return (DownloadPriority.Low, null);

        // Any other case is Normal until the next start, or with no expiry if NextStart finds
        // none.
        return (DownloadPriority.Normal, next);
    }

    static DateTime? ToWallClock(DateTimeOffset? instant, TimeZoneInfo zone)
        => instant is { } value ? TimeZoneInfo.ConvertTime(value, zone).DateTime : null;
}

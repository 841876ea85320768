using System.Globalization;
using FenvaLin.Player.Core.Data.Entities;

namespace FenvaLin.Player.Core.Scheduling;

/// <summary>
/// The schedule engine's single reading of blocks, working hours and announcement cadence. The
/// engine, the download queue and every schedule view ask here, so none of them can tell a
/// different story of the same minute. The wall-clock math itself is <see cref="DailyWindow"/>'s.
/// </summary>
public static class ScheduleResolver
{
    /// <summary>
    /// Whether an occurrence may begin on <paramref name="day"/>: its weekday bit is set in
    /// <paramref name="daysActive"/> (bit0 = Monday … bit6 = Sunday) and the day lies inside
    /// the date range. A missing or unreadable range end leaves that side open.
    /// </summary>
    public static bool StartsOn(DateOnly day, int daysActive, string? dateFrom, string? dateUntil)
    {
        // Monday is bit 0: Sunday (0) gives 6, Wednesday (3) gives 2.
        if ((daysActive & (1 << (((int)day.DayOfWeek + 6) % 7))) == 0) return false;
        if (ParseDate(dateFrom) is { } from && day < from) return false;
        return ParseDate(dateUntil) is not { } until || day <= until;
    }

    /// <summary>
    /// The per-day parts of a block's occurrences that touch <paramref name="day"/>, as
    /// <see cref="DailyWindow.PartsOn"/> gives them. A block whose times do not parse has none.
    /// </summary>
    public static IEnumerable<DailyWindow.DayPart> BlockPartsOn(
        string startTime, string endTime, int daysActive, string? dateFrom, string? dateUntil, DateOnly day)
        => BlockWindow(startTime, endTime) is { } window
            ? window.PartsOn(day, d => StartsOn(d, daysActive, dateFrom, dateUntil))
            : [];

    /// <summary>The per-day parts of an announcement's window that touch <paramref name="day"/>.</summary>
    public static IEnumerable<DailyWindow.DayPart> AnnouncementPartsOn(
        string? startTime, string? endTime, int daysActive, string? startDate, string? endDate, DateOnly day)
        => AnnouncementWindow(startTime, endTime)
            .PartsOn(day, d => StartsOn(d, daysActive, startDate, endDate));

    /// <summary>
    /// The day whose occurrence of the block covers <paramref name="at"/> (today's, or
    /// yesterday's past-midnight tail); null when none does or the times do not parse.
    /// </summary>
    public static DateOnly? BlockStartDayAt(
        string startTime, string endTime, int daysActive, string? dateFrom, string? dateUntil,
        DateTimeOffset at, TimeZoneInfo zone)
        => BlockWindow(startTime, endTime)?.CoveringStartDay(
            at, zone, d => StartsOn(d, daysActive, dateFrom, dateUntil));

    /// <summary>Whether one of the block's occurrences covers <paramref name="at"/>.</summary>
    public static bool IsBlockActiveAt(
        string startTime, string endTime, int daysActive, string? dateFrom, string? dateUntil,
        DateTimeOffset at, TimeZoneInfo zone)
        => BlockStartDayAt(startTime, endTime, daysActive, dateFrom, dateUntil, at, zone) is not null;

    /// <summary>
    /// The zone's active blocks whose occurrence covers <paramref name="at"/>, in play order:
    /// the earliest started first, ties by block id.
    /// </summary>
    public static IReadOnlyList<CachedScheduleBlock> CoveringBlocks(
        IEnumerable<CachedScheduleBlock> blocks, Guid zoneId, DateTimeOffset at, TimeZoneInfo zone)
    {
        var covering = new List<(CachedScheduleBlock Block, DateTimeOffset Start)>();
        foreach (var block in blocks)
        {
            if (block.ZoneId != zoneId || !block.IsActive) continue;
            if (BlockWindow(block.StartTime, block.EndTime) is not { } window) continue;
            if (window.CoveringStartDay(at, zone,
                    d => StartsOn(d, block.DaysActive, block.DateFrom, block.DateUntil)) is { } day)
                covering.Add((block, window.OccurrenceOn(day, zone).Start));
        }

        return covering.OrderBy(c => c.Start).ThenBy(c => c.Block.Id).Select(c => c.Block).ToList();
    }

    /// <summary>
    /// The blocks the zone hears at <paramref name="at"/>, in play order. A covering priority
    /// block silences every block without priority; of several heard blocks on one playlist only
    /// the first is heard, the others sound through it.
    /// </summary>
    public static IReadOnlyList<CachedScheduleBlock> HeardBlocks(
        IEnumerable<CachedScheduleBlock> blocks, Guid zoneId, DateTimeOffset at, TimeZoneInfo zone)
    {
        var covering = CoveringBlocks(blocks, zoneId, at, zone);
        var priority = covering.Any(b => b.HasPriority);
        return covering
            .Where(b => !priority || b.HasPriority)
            .DistinctBy(b => b.PlaylistId)
            .ToList();
    }

    /// <summary>
    /// Whether the working hours let the zone play at <paramref name="at"/>: no hours, or hours
    /// that cannot be read, never stop it (see <see cref="WorkingHoursStatus.AllowsPlayback"/>).
    /// </summary>
    public static bool IsWithinWorkingHours(string? workingHoursJson, DateTimeOffset at, TimeZoneInfo zone)
        => WorkingHoursStatus.At(workingHoursJson, at, zone).AllowsPlayback;

    /// <summary>
    /// The first opening or closing edge of the working hours strictly after
    /// <paramref name="after"/>; null with no readable hours or no edge within the horizon.
    /// </summary>
    public static DateTimeOffset? NextWorkingHoursBoundary(
        string? workingHoursJson, DateTimeOffset after, TimeZoneInfo zone)
    {
        if (string.IsNullOrEmpty(workingHoursJson) || WorkingHoursParser.Parse(workingHoursJson) is not { } week)
            return null;

        DateTimeOffset? best = null;
        foreach (var (dow, open, close) in week)
        {
            if (new DailyWindow(open, close).NextBoundary(after, zone, d => d.DayOfWeek == dow) is { } edge
                && (best is null || edge < best))
                best = edge;
        }
        return best;
    }

    /// <summary>
    /// An announcement's daily window. A missing or unreadable time reads as 00:00, so two of
    /// them give the whole day.
    /// </summary>
    public static DailyWindow AnnouncementWindow(string? startTime, string? endTime)
        => new(ParseTime(startTime) ?? TimeOnly.MinValue, ParseTime(endTime) ?? TimeOnly.MinValue);

    /// <summary>
    /// Whether the announcement is switched on and one of its window's occurrences, on a day of
    /// its days and date range, covers <paramref name="at"/>.
    /// </summary>
    public static bool IsAnnouncementActiveAt(CachedAnnouncement announcement, DateTimeOffset at, TimeZoneInfo zone)
        => announcement.IsActive
           && AnnouncementWindow(announcement.StartTime, announcement.EndTime).CoveringStartDay(
               at, zone, AnnouncementDays(announcement)) is not null;

    /// <summary>
    /// The announcement's next interval tick strictly after <paramref name="after"/>: its window
    /// start plus whole intervals, inside an occurrence on one of its days. Null when it is
    /// switched off, has no positive interval, or no tick falls within the horizon.
    /// </summary>
    public static DateTimeOffset? NextAnnouncementFire(
        CachedAnnouncement announcement, DateTimeOffset after, TimeZoneInfo zone)
    {
        if (!announcement.IsActive || announcement.IntervalMinutes is not { } minutes || minutes <= 0) return null;
        return AnnouncementWindow(announcement.StartTime, announcement.EndTime).NextTick(
            after, TimeSpan.FromMinutes(minutes), zone, AnnouncementDays(announcement));
    }

    /// <summary>A block's daily window; null when either time does not parse.</summary>
    internal static DailyWindow? BlockWindow(string startTime, string endTime)
        => ParseTime(startTime) is { } start && ParseTime(endTime) is { } end
            ? new DailyWindow(start, end)
            : null;

    private static Func<DateOnly, bool> AnnouncementDays(CachedAnnouncement a)
        => d => StartsOn(d, a.DaysActive, a.StartDate, a.EndDate);

    private static TimeOnly? ParseTime(string? text)
        => TimeOnly.TryParse(text, CultureInfo.InvariantCulture, out var t) ? t : null;

    private static DateOnly? ParseDate(string? text)
        => !string.IsNullOrEmpty(text) && DateOnly.TryParse(text, CultureInfo.InvariantCulture, out var d) ? d : null;
}

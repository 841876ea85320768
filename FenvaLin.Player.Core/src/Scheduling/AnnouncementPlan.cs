using FenvaLin.Player.Core.Data.Entities;
using FenvaLin.Player.Core.Sync;

namespace FenvaLin.Player.Core.Scheduling;

/// <summary>Does this announcement cover its tick.</summary>
public static class AnnouncementPlan
{
    /// <summary>How late a tick may still fire.</summary>
    public static readonly TimeSpan FireTolerance = TimeSpan.FromMinutes(1);

    /// <summary>How far ahead <see cref="Next"/> looks for a tick.</summary>
    private static readonly TimeSpan Horizon = TimeSpan.FromDays(8);

    /// <summary>Whether a tick that is still within the fire tolerance plays.</summary>
    public static bool TickPlays(CachedAnnouncement announcement, string? workingHoursJson,
        DateTimeOffset tick, DateTimeOffset now, TimeZoneInfo zone)
    {
        return now - tick <= FireTolerance
            && WithinPlan(announcement, workingHoursJson, tick, now, zone);
    }

    public static bool TickMissed(CachedAnnouncement announcement, string? workingHoursJson,
        DateTimeOffset tick, DateTimeOffset now, TimeZoneInfo zone)
    {
        // A tick exactly one minute late still plays; one tick later it counts as missed. For
        // example, a 10:00 tick plays at 10:01 and is missed after that.
        return now - tick > FireTolerance
            && WithinPlan(announcement, workingHoursJson, tick, now, zone);
    }

    private static bool WithinPlan(CachedAnnouncement announcement, string? workingHoursJson,
        DateTimeOffset tick, DateTimeOffset now, TimeZoneInfo zone)
    {
        // Both the tick and the present must fall in working hours. The date range is checked at
        // now, not at the tick.
        return ScheduleResolver.IsWithinWorkingHours(workingHoursJson, tick, zone)
            && ScheduleResolver.IsWithinWorkingHours(workingHoursJson, now, zone)
            && ScheduleResolver.IsAnnouncementActiveAt(announcement, now, zone);
    }

    /// <summary>
    /// The first tick of <paramref name="announcement"/> after <paramref name="after"/> that
    /// falls in working hours, looked for within the horizon; null when there is none.
    /// </summary>
    public static DateTimeOffset? Next(CachedAnnouncement announcement, string? workingHoursJson,
        DateTimeOffset after, TimeZoneInfo zone)
    {
        DateTimeOffset limit = after + Horizon;
        DateTimeOffset from = after;
        while (ScheduleResolver.NextAnnouncementFire(announcement, from, zone) is { } fire
            && fire < limit)
        {
            if (ScheduleResolver.IsWithinWorkingHours(workingHoursJson, fire, zone))
                return fire;

            // A fire outside working hours jumps to the next boundary. If there is no boundary
            // inside the horizon, no tick is found.
            if (ScheduleResolver.NextWorkingHoursBoundary(workingHoursJson, fire, zone) is not { } boundary
                || boundary >= limit)
            {
                return null;
            }

            // Back off one tick so a fire landing exactly on the opening boundary is not skipped.
            from = boundary - TimeSpan.FromTicks(1);
        }

        return null;
    }

    /// <summary>
    /// Whether <paramref name="announcement"/> plays on <paramref name="day"/> — whether its
    /// next working-hours tick falls inside that day.
    /// </summary>
    public static bool PlaysOn(CachedAnnouncement announcement, string? workingHoursJson,
        DateOnly day, TimeZoneInfo zone)
    {
        // One tick before midnight, so a fire at midnight counts for that day. Only the next tick
        // after midnight is checked.
        DateTimeOffset start = DailyWindow.ToInstant(day.ToDateTime(TimeOnly.MinValue), zone);
        return Next(announcement, workingHoursJson, start - TimeSpan.FromTicks(1), zone) is { } fire
            && DateOnly.FromDateTime(TimeZoneInfo.ConvertTime(fire, zone).DateTime) == day;
    }

    /// <summary>
    /// Where <paramref name="announcement"/> stands at <paramref name="now"/> — scheduled, else
    /// expired, without interval, not started, out of hours, or with no tick left or none at all.
    /// </summary>
    public static AnnouncementOutlook OutlookAt(CachedAnnouncement announcement,
        string? workingHoursJson, DateTimeOffset now, TimeZoneInfo zone)
    {
        // Any working-hours tick within the horizon means on air. The states below apply only when
        // there is none.
        if (Next(announcement, workingHoursJson, now, zone) is { } on)
            return new AnnouncementOutlook(AnnouncementState.Scheduled, Next: on);

        DateOnly today = DateOnly.FromDateTime(TimeZoneInfo.ConvertTime(now, zone).DateTime);
        // An end date that does not parse is ignored.
        if (!string.IsNullOrEmpty(announcement.EndDate)
            && DateOnly.TryParse(announcement.EndDate, out DateOnly endDay)
            && today > endDay)
        {
            return new AnnouncementOutlook(AnnouncementState.Expired);
        }

        // A null or non-positive interval counts as disabled. It is checked after the end date, so
        // an ended announcement reports over.
        if (announcement.IntervalMinutes is not > 0)
            return new AnnouncementOutlook(AnnouncementState.NoInterval);

        // One whose date range opens later.
        if (!string.IsNullOrEmpty(announcement.StartDate)
            && DateOnly.TryParse(announcement.StartDate, out DateOnly startDay)
            && today < startDay)
        {
            return new AnnouncementOutlook(AnnouncementState.NotStarted, StartDate: startDay);
        }

        // It still fires, but not in working hours within the horizon.
        if (ScheduleResolver.NextAnnouncementFire(announcement, now, zone) is not null)
            return new AnnouncementOutlook(AnnouncementState.OutOfHours);

        return string.IsNullOrEmpty(announcement.EndDate)
            ? new AnnouncementOutlook(AnnouncementState.NoOccurrence)
            : new AnnouncementOutlook(AnnouncementState.NoTicksLeft);
    }

    /// <summary>Zone-targeted, by id.</summary>
    public static bool Targets(CachedAnnouncement announcement, Guid zoneId)
    {
        Guid[]? targets = AnnouncementTargets.Parse(announcement.TargetZoneIds);
        return targets is not null && targets.Contains(zoneId);
    }
}

/*
 * Unit tests that pin the pure rules without starting a player. Schedule blocks are built with a
 * shared helper, and time-dependent cases are checked against one fixed instant on a UTC clock, so
 * site time equals UTC. They cover weekday and date gating, block windows, block selection,
 * download ranking, retry counting, working-hours parsing and the order of a revision catch-up.
 */
using FenvaLin.Player.Core.Data.Entities;
using FenvaLin.Player.Core.Delivery;
using FenvaLin.Player.Core.Download;
using FenvaLin.Player.Core.Scheduling;
using FenvaLin.Player.Core.Sync;
using Microsoft.Extensions.Logging.Abstractions;

namespace FenvaLin.Player.Tests;

/// <summary>The rules the schedule, the download queue and the catch-up rest on.</summary>
public class PlaybackRulesTests
{
    // Wednesday 16 December 2026, noon, on a UTC site clock.
    private static readonly DateTimeOffset Noon = new(2026, 12, 16, 12, 0, 0, TimeSpan.Zero);
    /// <summary>
    /// Every block from Block belongs to this one zone, so the zone filter in CoveringBlocks and
    /// HeardBlocks keeps them all.
    /// </summary>
    private static readonly Guid Zone = Guid.NewGuid();

    /// <summary>
    /// The default mask 127 sets bits 0–6, so the block runs every day of the week. The block is
    /// active, has no last day and no priority. It gets a fresh playlist unless one is passed, so
    /// two blocks share a playlist only when a test passes the same Guid.
    /// </summary>
    private static CachedScheduleBlock Block(string start, string end, int days = 127, bool active = true,
        string? until = null, bool priority = false, Guid? playlist = null) => new()
    {
        Id = Guid.NewGuid(), ZoneId = Zone, PlaylistId = playlist ?? Guid.NewGuid(), StartTime = start, EndTime = end,
        DaysActive = days, IsActive = active, DateUntil = until, HasPriority = priority,
    };

    [Fact]
    public void A_block_starts_only_on_its_weekdays_and_inside_its_dates()
    {
        var monday = new DateOnly(2026, 12, 14);
        Assert.True(ScheduleResolver.StartsOn(monday, 1, null, null));            // bit 0 is Monday
        Assert.False(ScheduleResolver.StartsOn(monday.AddDays(1), 1, null, null));
        Assert.True(ScheduleResolver.StartsOn(monday.AddDays(6), 64, null, null)); // bit 6 is Sunday
        Assert.False(ScheduleResolver.StartsOn(monday.AddDays(6), 63, null, null));
        // The third argument acts as a first day: with it set to the Tuesday, the Monday before it
        // is excluded.
        Assert.False(ScheduleResolver.StartsOn(monday, 127, "2026-12-15", null));
        // The fourth argument is a last day that still counts when it equals the day itself.
        Assert.True(ScheduleResolver.StartsOn(monday, 127, null, "2026-12-14"));
        Assert.False(ScheduleResolver.StartsOn(monday.AddDays(1), 127, null, "2026-12-14"));
    }

    [Fact]
    public void A_block_covers_its_window_and_an_overnight_block_its_tail_after_its_start_day()
    {
        var utc = TimeZoneInfo.Utc;
        Assert.True(ScheduleResolver.IsBlockActiveAt("11:00", "13:00", 127, null, null, Noon, utc));
        // A block starting at 12:30 has not begun at noon.
        Assert.False(ScheduleResolver.IsBlockActiveAt("12:30", "13:00", 127, null, null, Noon, utc));
        Assert.False(ScheduleResolver.IsBlockActiveAt("11:00", "12:00", 127, null, null, Noon, utc)); // the end is not in it
        // 22:00–02:00 on Mondays only: Tuesday 01:00 is Monday's tail, Monday 01:00 is nobody's.
        var tuesday1am = new DateTimeOffset(2026, 12, 15, 1, 0, 0, TimeSpan.Zero);
        // The end is before the start, so the window wraps midnight. Tuesday 01:00 counts because
        // it belongs to the Monday start, which mask 1 allows.
        Assert.True(ScheduleResolver.IsBlockActiveAt("22:00", "02:00", 1, null, null, tuesday1am, utc));
        // Monday 01:00 would be Sunday's tail, and Sunday's bit is not in mask 1.
        Assert.False(ScheduleResolver.IsBlockActiveAt("22:00", "02:00", 1, null, null, tuesday1am.AddDays(-1), utc));
        // Tuesday 23:00 is inside 22:00–02:00 by the clock, but a Tuesday start is not in the
        // mask.
        Assert.False(ScheduleResolver.IsBlockActiveAt("22:00", "02:00", 1, null, null, tuesday1am.AddHours(22), utc));
    }

    [Fact]
    public void A_priority_block_silences_the_others_and_one_playlist_is_heard_once()
    {
        var utc = TimeZoneInfo.Utc;
        var shared = Guid.NewGuid();
        var early = Block("08:00", "18:00", playlist: shared);
        var late = Block("11:00", "18:00", playlist: shared);
        var other = Block("10:00", "18:00");
        var inactive = Block("09:00", "18:00", active: false);
        // The inactive block covers noon yet is dropped. The rest come back ordered by start time
        // (08:00, 10:00, 11:00), not in input order.
        Assert.Equal([early, other, late], ScheduleResolver.CoveringBlocks([late, other, early, inactive], Zone, Noon, utc));
        // late plays the same playlist as early, so only the earlier-starting early is kept.
        Assert.Equal([early, other], ScheduleResolver.HeardBlocks([late, other, early], Zone, Noon, utc));
        var priority = Block("11:30", "12:30", priority: true);
        // One covering priority block leaves only itself, whatever else covers the moment.
        Assert.Equal([priority], ScheduleResolver.HeardBlocks([late, other, early, priority], Zone, Noon, utc));
    }

    [Fact]
    public void Downloads_are_ranked_by_how_soon_a_block_needs_them()
    {
        var utc = TimeZoneInfo.Utc;
        // Only the rank is compared here; the expiry is checked separately below.
        DownloadPriority Of(params CachedScheduleBlock[] blocks) => PriorityCalculator.Calculate(blocks, Noon, utc).Priority;
        Assert.Equal(DownloadPriority.Critical, Of(Block("11:00", "13:00")));
        Assert.Equal(DownloadPriority.High, Of(Block("12:40", "14:00")));
        Assert.Equal(DownloadPriority.Normal, Of(Block("13:30", "15:00")));
        Assert.Equal(DownloadPriority.Low, Of(Block("08:00", "10:00")));                       // over for today
        Assert.Equal(DownloadPriority.Low, Of(Block("13:30", "15:00", until: "2026-12-15"))); // past its last day
        Assert.Equal(DownloadPriority.Low, Of(Block("11:00", "13:00", active: false)));
        // With several blocks, the most urgent one decides.
        Assert.Equal(DownloadPriority.Critical, Of(Block("13:30", "15:00"), Block("11:00", "13:00")));
        // The priority holds until the soonest block changes it: the in-block start, the next start.
        Assert.Equal(new DateTime(2026, 12, 16, 12, 40, 0), PriorityCalculator.Calculate([Block("12:40", "14:00")], Noon, utc).ExpiresAt);
    }

    [Fact]
    public void Failed_downloads_retry_temporary_faults_without_giving_up_and_count_the_rest_to_the_limit()
    {
        // Stalls and HTTP 503 and 429 count as temporary; a 404 and a null message do not.
        Assert.True(DownloadRules.IsTransient("Stalled after 30 s"));
        Assert.True(DownloadRules.IsTransient("HTTP 503"));
        Assert.True(DownloadRules.IsTransient("HTTP 429"));
        Assert.False(DownloadRules.IsTransient("HTTP 404"));
        Assert.False(DownloadRules.IsTransient(null));
        // Requeue after 3, give up at 6: a temporary fault stops counting at the requeue level.
        Assert.Equal(2, DownloadRules.NextRetryCount(1, "HTTP 503", 3, 6));
        // Once the count reaches the requeue level, a temporary fault leaves it unchanged.
        Assert.Equal(3, DownloadRules.NextRetryCount(3, "Connection lost", 3, 6));
        // Above the requeue level, a temporary fault also leaves the count where it is.
        Assert.Equal(4, DownloadRules.NextRetryCount(4, "Stalled", 3, 6));
        // A lasting fault always counts; 5 becomes 6 and reaches the give-up level.
        Assert.Equal(6, DownloadRules.NextRetryCount(5, "HTTP 404", 3, 6));
        // The cap stays under the give-up even when the requeue level is not.
        Assert.Equal(2, DownloadRules.NextRetryCount(2, "HTTP 500", 3, 3));
    }

    [Fact]
    public void Working_hours_are_read_in_both_wire_forms_and_decide_whether_the_site_plays()
    {
        // The short key with open/close and the full day name with IsOpen/OpenTime/CloseTime are
        // both read. The Friday marked not open and the unknown "xyz" key are both dropped.
        var hours = WorkingHoursParser.Parse("""{"wed":{"open":"09:00","close":"18:00"},"Thursday":{"IsOpen":true,"OpenTime":"10:00:00","CloseTime":"20:00:00"},"Friday":{"IsOpen":false,"OpenTime":"10:00:00","CloseTime":"20:00:00"},"xyz":{}}""");
        Assert.Equal([(DayOfWeek.Wednesday, new TimeOnly(9, 0), new TimeOnly(18, 0)), (DayOfWeek.Thursday, new TimeOnly(10, 0), new TimeOnly(20, 0))], hours);
        // Malformed JSON gives null rather than an empty list.
        Assert.Null(WorkingHoursParser.Parse("{not json"));

        var utc = TimeZoneInfo.Utc;
        // Noon on a Wednesday is the moment for every case below.
        WorkingHoursState At(string? json) => WorkingHoursStatus.At(json, Noon, utc).State;
        Assert.Equal(WorkingHoursState.Open, At("""{"wed":{"open":"09:00","close":"18:00"}}"""));
        Assert.Equal(WorkingHoursState.NotOpenYet, At("""{"wed":{"open":"13:00","close":"18:00"}}"""));
        Assert.Equal(WorkingHoursState.ClosedForToday, At("""{"wed":{"open":"08:00","close":"10:00"}}"""));
        // Other days are listed but Wednesday is not, so the site is closed today rather than all
        // week.
        Assert.Equal(WorkingHoursState.ClosedToday, At("""{"mon":{"open":"09:00","close":"18:00"}}"""));
        // An empty object lists no open day at all.
        Assert.Equal(WorkingHoursState.ClosedAllWeek, At("{}"));
        // Standby only on hours that say closed: none, or unreadable ones, never silence the site.
        Assert.True(ScheduleResolver.IsWithinWorkingHours(null, Noon, utc));
        Assert.True(ScheduleResolver.IsWithinWorkingHours("{not json", Noon, utc));
        // Hours that do parse and say "not open yet" do put the site on standby.
        Assert.False(ScheduleResolver.IsWithinWorkingHours("""{"wed":{"open":"13:00","close":"18:00"}}""", Noon, utc));
    }

    [Fact]
    public async Task A_catch_up_refetches_each_kind_it_is_behind_on_once_zones_first_and_survives_a_failing_step()
    {
        Guid a = Guid.NewGuid(), b = Guid.NewGuid(), location = Guid.NewGuid();
        var calls = new List<string>();
        // Each delegate records its call by kind and zone. Hours throws to show that a failing
        // step does not end the run, and Status answers false.
        var actions = new CatchUpActions(
            Schedule: z => { calls.Add("schedule " + (z == a ? "a" : "b")); return Task.CompletedTask; },
            Announcements: z => { calls.Add("announcements " + (z == a ? "a" : "b")); return Task.CompletedTask; },
            Hours: () => { calls.Add("hours"); throw new HttpRequestException("down"); },
            PrayerTimes: () => { calls.Add("prayer"); return Task.CompletedTask; },
            Status: () => { calls.Add("status"); return Task.FromResult(false); },
            ZoneList: () => { calls.Add("zones"); return Task.CompletedTask; });

        // Schedule for zone a appears at revisions 4 and 5, and Hours appears for the location and
        // for b. The TimeZone entry is the one that leads to the status refetch, and the unknown
        // kind matches no action.
        await RevisionCatchUp.RunAsync([
            new(SyncKinds.Schedule, a, 4), new(SyncKinds.Hours, location, 2), new(SyncKinds.Schedule, a, 5),
            new(SyncKinds.Announcement, b, 1), new(SyncKinds.TimeZone, location, 3), new(SyncKinds.Zones, location, 7),
            new(SyncKinds.Hours, b, 2), new("unknown", a, 1),
        ], actions, NullLogger.Instance);

        // There is one call per kind even where entries repeat, and zones comes first. Schedule
        // and announcements still run after hours threw, and prayer times are never fetched
        // because no entry asks for them.
        Assert.Equal(["zones", "status", "hours", "schedule a", "announcements b"], calls);
    }
}

/*
 * Tests interval announcements, zones with announcements muted, prayer-time ducking and the shell
 * banners end to end, then checks the schedule, timing and level helpers directly. The end-to-end
 * tests edit the backend's data before the player starts, using ShortAnnouncement, OpensShortly or
 * an adhan edit. They subscribe to PlayerEventBus events, record mixer volumes with a VolumeTrace,
 * and poll with PlayerHost.WaitUntil until an event has fired. Only then do they assert on
 * volumes, the play-log table, the activity feed and the backend's uploaded records. The remaining
 * tests call ScheduleResolver, AnnouncementPlan, AnnouncementTiming, AnnouncementLevels and
 * PrayerDuckTracker with fixed Athens times.
 */
using System.Text.Json.Nodes;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using FenvaLin.Player.Core.Activity;
using FenvaLin.Player.Core.Control;
using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Data.Entities;
using FenvaLin.Player.Core.PlayHistory;
using FenvaLin.Player.Core.Scheduling;
using FenvaLin.Player.Desktop;
using FenvaLin.Player.Desktop.Layout;
using FenvaLin.Player.Host.DeviceHealth;
using FenvaLin.Player.Host.Shell;
using FenvaLin.Player.Tests.Support;
using static FenvaLin.Player.Tests.Support.StandInData;
using FenvaLin.Player.UI.Avalonia;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using static FenvaLin.Player.Tests.Support.AnnouncementRun;

namespace FenvaLin.Player.Tests;

/// <summary>Interval announcements and prayer-time ducking over the music.</summary>
public class AnnouncementTests
{

    // A one-second announcement and short duck, hold and restore keep the runs short.
    private static void ShortAnnouncement(JsonObject data)
    {
        // The null-forgiving chain needs the backend data to hold at least one announcement with
        // at least one track; otherwise this throws before the player starts.
        data["announcements"]![0]!["tracks"]![0]!["durationSeconds"] = 1;
        // Duck 1, hold 0 and restore 1 are all inside the limits checked in the timing test below,
        // so AnnouncementTiming.Of keeps them rather than falling back to Initial (1, 1, 2).
        data["announcementTiming"] = new JsonObject { ["duckSeconds"] = 1, ["holdSeconds"] = 0, ["restoreSeconds"] = 1 };
    }

    // The announcement's window opens a few seconds from now, with a one-minute interval: the
    // engine memoises that start and fires on it, as it would on any later gridline.
    private static Action<JsonObject> OpensShortly(int seconds = 4) => a =>
    {
        // The start carries seconds, so the first fire lands `seconds` after the data is built
        // rather than on a whole minute.
        a["startTime"] = LocalNow.AddSeconds(seconds).ToString("HH:mm:ss");
        a["endTime"] = "23:59:59";
        a["intervalMinutes"] = 1;
    };

    [Fact]
    public async Task Interval_announcement_ducks_the_music_to_its_level_plays_and_is_logged()
    {
        await OnlineAsync(ShortAnnouncement, async (backend, player) =>
        {
            var bus = player.Get<PlayerEventBus>();
            string? started = null;
            var ended = false;
            // The handlers only set captured locals, and the WaitUntil predicates below poll those
            // locals.
            bus.AnnouncementStarted += name => started = name;
            bus.AnnouncementEnded += () => ended = true;

            using var trace = new VolumeTrace(player);
            await PutAnnouncementAsync(backend, OpensShortly());
            // The 30-second budget covers the four-second opening plus the duck, the one-second
            // track and the restore.
            await PlayerHost.WaitUntil(() => ended, TimeSpan.FromSeconds(30), "the announcement to end");
            // AnnouncementEnded can arrive before the restore ramp finishes, so this waits for
            // every music channel to be heard above 0.95 again.
            await PlayerHost.WaitUntil(() => Music(player).All(c => c.HeardVolume > 0.95f), TimeSpan.FromSeconds(5),
                "the music to come back");
            // Disposing here stops sampling, so Samples does not change while the assertions read
            // it.
            trace.Dispose();

            Assert.Equal("Welcome", started);
            Assert.Contains(trace.Samples, s => s.Announcing);
            // Each zone's music went down to the announcement's 30 % of its level (100, the
            // stand-in's zone state), never below, and came back.
            var mixers = trace.Samples.Select(s => s.Mixer).Distinct().ToList();
            // One mixer per zone, so two distinct mixers mean both zones were sampled.
            Assert.Equal(2, mixers.Count);
            // A zone level of 100 with a 30 % duck gives AnnouncementLevels.Music(100, 30) = 30,
            // heard as 0.30. Rounding to two places absorbs small ramp errors.
            Assert.All(mixers, m => Assert.Equal(0.30f, MathF.Round(trace.Min(m), 2)));

            // Each zone's play is in the play log, and the log reaches the server.
            using (var scope = player.Services.CreateScope())
            {
                // A fresh scope gives its own PlayerDbContext, which is disposed with the scope.
                var logs = await scope.ServiceProvider.GetRequiredService<PlayerDbContext>().PlayLogs
                    .Where(p => p.Source == "announcement").ToListAsync();
                // One play-log row per zone that played the announcement.
                Assert.Equal(2, logs.Count);
                Assert.All(logs, l => Assert.Equal("Welcome", l.TrackTitle));
            }
            // The activity feed shows the plays.
            Assert.Equal(2, player.Get<ActivityFeedStore>().Snapshot()
                .Count(e => e.Type == ActivityEventType.AnnouncementPlayed && e.Name == "Welcome"));
            // Stopping and starting the uploader comes after the rows are written; the wait below
            // then looks for the expected record in the backend's play-logs.
            var uploader = player.Get<PlayLogUploader>();
            await uploader.StopAsync(CancellationToken.None);
            await uploader.StartAsync(CancellationToken.None);
            // This matches the serialised JSON as a string instead of parsing each record.
            await PlayerHost.WaitUntil(async () => (await backend.RecordsAsync("play-logs")).ToJsonString()
                .Contains("2dc7c15f-163c-52e7-833b-e9731446579f"), TimeSpan.FromSeconds(10), "the play log upload");
        });
    }

    [Fact]
    public async Task Zone_with_announcements_muted_keeps_its_music_and_takes_none()
    {
        await OnlineAsync(ShortAnnouncement, async (backend, player) =>
        {
            var ended = false;
            player.Get<PlayerEventBus>().AnnouncementEnded += () => ended = true;
            // Terrace is muted on the device before the announcement is put, so only MainFloor
            // should take it.
            player.Get<ZoneStateStore>().ChangeOnDevice(Terrace, new ZoneStateChange(AnnouncementsMuted: true));

            using var trace = new VolumeTrace(player);
            // Handles that exist before the announcement are excluded, so only announcements
            // started by this run count as heard.
            var before = Announcements(player).Select(a => a.Handle).ToHashSet();
            var heard = new HashSet<int>();
            await PutAnnouncementAsync(backend, OpensShortly());
            await PlayerHost.WaitUntil(() =>
            {
                // Handles are gathered inside the poll because an announcement's handle may be
                // gone by the time `ended` is true.
                foreach (var a in Announcements(player)) if (!before.Contains(a.Handle)) heard.Add(a.Handle);
                return ended;
            }, TimeSpan.FromSeconds(30), "the announcement to end");
            trace.Dispose();

            // One zone announced and ducked (100 → 30); the muted one kept its level.
            Assert.Single(heard);
            // Each mixer's minimum, sorted ascending: mins[0] is the ducked zone (0.30) and
            // mins[1] is the muted zone, which stays near 1.
            var mins = trace.Samples.Select(s => s.Mixer).Distinct().Select(trace.Min).Order().ToList();
            Assert.Equal(0.30f, MathF.Round(mins[0], 2));
            Assert.True(mins[1] > 0.95f);
            using var scope = player.Services.CreateScope();
            var logged = await scope.ServiceProvider.GetRequiredService<PlayerDbContext>().PlayLogs
                .Where(p => p.Source == "announcement").Select(p => p.ZoneId).ToListAsync();
            // Only MainFloor has a row; the muted Terrace logged nothing.
            Assert.Equal(new[] { MainFloor }, logged.ToArray());
        });
    }

    [Fact]
    public async Task Prayer_time_ducks_the_music_from_pause_before_and_raises_the_prayer_banner()
    {
        // Adhan on, with today's Dhuhr in the next minute: its pause-before (2 min) has begun,
        // so the first pass online ducks the music.
        await using var backend = await BackendHost.StartAsync(paid: true, data =>
        {
            data["adhan"]!["enabled"] = true;
            // The other prayers far from now, so only Dhuhr's window is open whatever the hour.
            foreach (var prayer in new[] { "fajr", "sunrise", "asr", "maghrib", "isha" })
                data["prayerTimes"]![0]![prayer] = LocalNow.AddHours(-3).ToString("HH:mm");
            // "HH:mm" drops the seconds, so Dhuhr lands between zero and sixty seconds from now.
            // That is always inside its two-minute pause-before.
            data["prayerTimes"]![0]!["dhuhr"] = LocalNow.AddMinutes(1).ToString("HH:mm");
        });
        var player = PlayerHost.Create(backend);
        try
        {
            (string Name, int ResumeAfter)? prayer = null;
            player.Get<PlayerEventBus>().PrayerStarted += (name, resumeAfter) => prayer = (name, resumeAfter);
            await AnnouncementRun.PairThroughCodeFlowAndStartAsync(backend, player);

            await PlayerHost.WaitUntil(() => prayer is not null, TimeSpan.FromSeconds(30), "the prayer to start");
            // The resume-after of 5 comes from the backend's prayer data, not from this edit.
            Assert.Equal(("Dhuhr", 5), prayer!.Value);
            // Unlike an announcement's 30 % duck, a prayer takes the heard volume to about zero
            // (below 0.01).
            await PlayerHost.WaitUntil(() => PlaybackSupport.Playing(player) is { Count: > 0 } m && m.All(c => c.HeardVolume < 0.01f), TimeSpan.FromSeconds(15), "the music to be silent");
        }
        finally
        {
            // Services is disposed through IAsyncDisposable, which shuts the player down even when
            // an assertion fails.
            await ((IAsyncDisposable)player.Services).DisposeAsync();
        }
    }

    [AvaloniaFact]
    public void Shell_shows_the_announcement_and_prayer_banners_while_they_last()
    {
        // AppHost is initialised before MainShell is constructed, and the shell and this test
        // share the same PlayerEventBus.
        AppHost.Initialize(App.Services);
        var bus = App.Services.GetRequiredService<PlayerEventBus>();
        var shell = new MainShell();
        var window = new Window { Width = 1400, Height = 900, Content = shell };
        window.Show();
        try
        {
            (bool Shown, string? Text) Banner(string name)
            {
                // RunJobs drains the UI dispatcher, so the banner changes queued by a bus event
                // are applied before they are read.
                Dispatcher.UIThread.RunJobs();
                // Each banner is a Border named `name`, with its text in a TextBlock named `name`
                // + "Text".
                return (shell.FindControl<Border>(name)!.IsVisible, shell.FindControl<TextBlock>(name + "Text")!.Text);
            }

            bus.RaiseAnnouncementStarted("Welcome");
            // The text must end with " - Welcome"; what comes before the dash is not checked.
            Assert.True(Banner("AnnouncementBanner") is (true, { } a) && a.EndsWith(" - Welcome"));
            bus.RaiseAnnouncementEnded();
            Assert.False(Banner("AnnouncementBanner").Shown);

            bus.RaisePrayerStarted("Dhuhr", 5);
            // Only the prayer name and the resume-after digit are checked, not the full wording.
            Assert.True(Banner("PrayerBanner") is (true, { } p) && p.Contains("Dhuhr") && p.Contains('5'));
            bus.RaisePrayerEnded();
            Assert.False(Banner("PrayerBanner").Shown);
        }
        finally
        {
            window.Close();
            // Draining the dispatcher after Close lets the close jobs finish before the next
            // headless test starts.
            Dispatcher.UIThread.RunJobs();
        }
    }

    [Fact]
    public void Interval_ticks_fall_on_the_window_start_plus_whole_intervals_inside_days_and_dates()
    {
        var athens = AnnouncementRun.Athens;
        var a = new CachedAnnouncement
        {
            StartTime = "09:00", EndTime = "10:00", IntervalMinutes = 25, DaysActive = 0b0011111, // Mon–Fri
            StartDate = "2026-12-01", EndDate = "2026-12-31",
        };
        DateTimeOffset At(string local) =>
            new(DateTime.Parse(local), athens.GetUtcOffset(DateTime.Parse(local)));
        // The expected values show that a time already on a gridline returns the next gridline, so
        // the result is strictly later.
        DateTimeOffset? Next(string local) => ScheduleResolver.NextAnnouncementFire(a, At(local), athens);

        // Mon 14 Dec: before the window the start; then 09:25, 09:50; past the last gridline the
        // next weekday's start.
        Assert.Equal(At("2026-12-14 09:00"), Next("2026-12-14 08:00"));
        // Gridlines are 09:00, 09:25 and 09:50; from exactly 09:00 the next one is 09:25.
        Assert.Equal(At("2026-12-14 09:25"), Next("2026-12-14 09:00"));
        Assert.Equal(At("2026-12-14 09:50"), Next("2026-12-14 09:30"));
        // 09:50 + 25 gives 10:15, which is past the 10:00 end, so the next fire is Tuesday's
        // start.
        Assert.Equal(At("2026-12-15 09:00"), Next("2026-12-14 09:50"));
        // Fri 18 Dec after the window: the weekend is skipped.
        Assert.Equal(At("2026-12-21 09:00"), Next("2026-12-18 11:00"));
        // Before the date range: its first weekday; after it: none.
        Assert.Equal(At("2026-12-01 09:00"), Next("2026-11-28 12:00"));
        // 31 Dec is the last date and its window has closed, so there is no later fire.
        Assert.Null(Next("2026-12-31 11:00"));
        a.IntervalMinutes = 0;
        // A zero interval gives no fire, even before the window opens.
        Assert.Null(Next("2026-12-14 08:00"));
        a.IntervalMinutes = 25;
        a.IsActive = false;
        // An inactive announcement gives no fire, even with a valid window.
        Assert.Null(Next("2026-12-14 08:00"));
    }

    [Fact]
    public void A_tick_plays_up_to_a_minute_late_inside_working_hours_and_is_missed_after()
    {
        var athens = AnnouncementRun.Athens;
        var a = new CachedAnnouncement { StartTime = "00:00", EndTime = "23:59", IntervalMinutes = 10 };
        // Working hours are raw JSON, open 09:00–18:00 on Monday.
        const string hours = """{"mon":{"open":"09:00","close":"18:00"}}""";
        // +2 h is Athens' winter offset, so 10:00 here is 10:00 local.
        var tick = new DateTimeOffset(2026, 12, 14, 10, 0, 0, TimeSpan.FromHours(2)); // Monday

        Assert.True(AnnouncementPlan.TickPlays(a, hours, tick, tick, athens));
        // The grace is inclusive: one minute late still plays.
        Assert.True(AnnouncementPlan.TickPlays(a, hours, tick, tick.AddMinutes(1), athens));
        Assert.False(AnnouncementPlan.TickMissed(a, hours, tick, tick.AddMinutes(1), athens));
        // One minute and one second late, the tick no longer plays and counts as missed instead.
        Assert.False(AnnouncementPlan.TickPlays(a, hours, tick, tick.AddMinutes(1).AddSeconds(1), athens));
        Assert.True(AnnouncementPlan.TickMissed(a, hours, tick, tick.AddMinutes(1).AddSeconds(1), athens));
        // Outside working hours a tick neither plays nor counts as missed.
        var closed = new DateTimeOffset(2026, 12, 14, 19, 0, 0, TimeSpan.FromHours(2));
        // 19:00 is after the 18:00 close.
        Assert.False(AnnouncementPlan.TickPlays(a, hours, closed, closed, athens));
        Assert.False(AnnouncementPlan.TickMissed(a, hours, closed, closed.AddMinutes(5), athens));
    }

    [Fact]
    public void Duck_hold_and_restore_keep_their_limits_and_the_music_stays_at_most_half()
    {
        DeviceConfig Config(int? duck, int? hold, int? restore) => new()
        { Id = "x", AnnouncementDuckSeconds = duck, AnnouncementHoldSeconds = hold, AnnouncementRestoreSeconds = restore };

        // Values inside their limits are kept as given.
        Assert.Equal(new AnnouncementTiming(5, 10, 10), AnnouncementTiming.Of(Config(5, 10, 10)));
        // Zero is allowed for all three.
        Assert.Equal(new AnnouncementTiming(0, 0, 0), AnnouncementTiming.Of(Config(0, 0, 0)));
        // One value out of its limit, or missing, and the first-install timing (1 · 1 · 2) holds.
        Assert.Equal(AnnouncementTiming.Initial, AnnouncementTiming.Of(Config(6, 1, 2)));
        Assert.Equal(AnnouncementTiming.Initial, AnnouncementTiming.Of(Config(1, 11, 2)));
        Assert.Equal(AnnouncementTiming.Initial, AnnouncementTiming.Of(Config(1, 1, 11)));
        Assert.Equal(AnnouncementTiming.Initial, AnnouncementTiming.Of(Config(-1, 1, 2)));
        Assert.Equal(AnnouncementTiming.Initial, AnnouncementTiming.Of(Config(null, 1, 2)));
        Assert.Equal(new AnnouncementTiming(1, 1, 2), AnnouncementTiming.Initial);

        // The music ducks to its share of the zone's music level, never above half of it.
        Assert.Equal(24, AnnouncementLevels.Music(80, 30));
        // 90 % of 80 would be 72, but the result is capped at half, which is 40.
        Assert.Equal(40, AnnouncementLevels.Music(80, 90));
        Assert.Equal(0, AnnouncementLevels.Music(80, 0));
        // 25 % of 70 is 17.5, which comes out as 18.
        Assert.Equal(18, AnnouncementLevels.Announcement(70, 25));
    }

    [Fact]
    public void A_prayer_ducks_once_from_pause_before_and_is_restored_once_after_resume_after()
    {
        // The tracker remembers which prayers it has ducked and which restores are pending, across
        // calls.
        var tracker = new PrayerDuckTracker();
        var day = new DateOnly(2026, 12, 14);
        (string, TimeOnly)[] prayers = [("Dhuhr", new TimeOnly(12, 30)), ("Asr", new TimeOnly(15, 0))];
        // Passes pause-before 5 and resume-after 10. Dhuhr at 12:30 therefore ducks from 12:25 and
        // restores at 12:40.
        IReadOnlyList<PrayerDuckTracker.Duck> Due(int h, int m) =>
            tracker.TakeDue(day.ToDateTime(new TimeOnly(h, m)), day, prayers, 5, 10);

        // 12:24 is one minute before Dhuhr's pause-before opens at 12:25.
        Assert.Empty(Due(12, 24));                              // before pause-before
        var duck = Assert.Single(Due(12, 25));
        Assert.Equal(("Dhuhr", day.ToDateTime(new TimeOnly(12, 40))), (duck.Name, duck.RestoreAt));
        // Dhuhr was already taken at 12:25, so it is not due again the same day.
        Assert.Empty(Due(12, 26));                              // once a day
        Assert.Empty(tracker.TakeRestores(day.ToDateTime(new TimeOnly(12, 39))));
        // The restore comes out exactly at 12:40, and only once.
        Assert.Single(tracker.TakeRestores(day.ToDateTime(new TimeOnly(12, 40))));
        Assert.Empty(tracker.TakeRestores(day.ToDateTime(new TimeOnly(12, 41))));
        // A plan first read after the whole span (Asr 14:55–15:10) ducks nothing.
        Assert.Empty(Due(15, 11));
        // The next day the prayers are due again.
        var next = day.AddDays(1);
        // A new date resets the once-a-day rule, so Dhuhr is due again at 12:30 the next day.
        Assert.Single(tracker.TakeDue(next.ToDateTime(new TimeOnly(12, 30)), next, prayers, 5, 10));
    }
}

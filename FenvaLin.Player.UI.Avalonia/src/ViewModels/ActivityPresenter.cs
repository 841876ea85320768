/*
 * Builds the Activity screen's display state from feed events, a device-health reading and
 * per-zone broadcast readings. The status card comes from the health level, a list of open
 * problems built from the same reading, and the open rows in the feed. The broadcast strip places
 * today's played spans, closed hours and problem marks as percentages of the local day. The feed
 * filters events, groups them by local day, folds misses, multi-zone announcements and track runs,
 * then pages the folded rows. Every time shown is converted through the clock's local zone, so one
 * injected TimeProvider controls both the current moment and the zone.
 */
namespace FenvaLin.Player.UI.Avalonia.ViewModels;

using System.Collections.Generic;
using System.Globalization;
using FenvaLin.Player.Core.Activity;
using FenvaLin.Player.Core.Scheduling;
using FenvaLin.Player.Core.Services;
using FenvaLin.Player.Host.DeviceHealth;
using FenvaLin.Player.Localization;

/// Turns the activity events and the per-zone broadcast readings into the Activity screen's state: the status
/// card, one row per zone for today, and the feed with its folding. Raw rows in, displayable state out; no
/// controls. Times show in the clock's own time zone (TimeProvider.LocalTimeZone).
public sealed class ActivityPresenter
{
    /// <summary>
    /// Source of every visible string; each text property reads loc.Current on every call.
    /// </summary>
    private ILocalizationService loc;
    /// <summary>
    /// Supplies both the current instant and the local zone, so a test clock fixes the time and the
    /// day boundaries together.
    /// </summary>
    private TimeProvider clock;

    /// <summary>
    /// Number of folded feed rows per page, counted after folding and before grouping by day.
    /// </summary>
    public const int PageSize = 25;

    /// <summary>
    /// Largest gap between per-zone announcement events that Merge still joins into one row.
    /// </summary>
    private static readonly TimeSpan SameFire = TimeSpan.FromSeconds(5);

    public ActivityPresenter(ILocalizationService loc, TimeProvider clock)
    {
        this.loc = loc;
        this.clock = clock;
    }

    private PlayerScope.Player_DeviceHealthScope.Player_DeviceHealth_ActivityScope Text =>
        loc.Current.Player.DeviceHealth.Activity;

    private PlayerScope.Player_SyncScope.Player_Sync_ActivityScope SyncText =>
        loc.Current.Player.Sync.Activity;

    private TimeZoneInfo Location => clock.LocalTimeZone;

    /// <summary>
    /// Wall-clock time in the local zone with the offset dropped; every comparison by date and
    /// every percent of the day goes through this.
    /// </summary>
    private DateTime LocalOf(DateTimeOffset at) =>
        TimeZoneInfo.ConvertTime(at, Location).DateTime;

    /// <summary>
    /// Always 24-hour HH:mm with the invariant culture, whatever the screen language.
    /// </summary>
    private string Clock(DateTimeOffset at) => LocalOf(at).ToString("HH:mm", CultureInfo.InvariantCulture);

    /// <summary>
    /// The local calendar date of now, used as the boundary for "today" in the card, the strip and
    /// the feed.
    /// </summary>
    private DateTime Today => LocalOf(clock.GetUtcNow()).Date;

    /// <summary>
    /// The date part uses the screen language's culture, the time part the invariant 24-hour clock.
    /// </summary>
    public string HeaderDate()
    {
        DateTime local = LocalOf(clock.GetUtcNow());
        return string.Format(Text.BroadcastMetaFormat,
            local.ToString("dddd d MMMM", LanguageCulture.For(loc)), Clock(clock.GetUtcNow()));
    }

    // The status card

    /// What the card says. `health` is the synthesizer's reading; without one the screen says it is checking
    /// rather than claiming everything is normal.
    public ActivityStatusView Status(DeviceHealth? health, IReadOnlyList<ActivityFeedEvent> events)
    {
        PlayerScope.Player_DeviceHealthScope.Player_DeviceHealth_ActivityScope t = Text;
        // With no reading there is nothing to judge, so the card shows the neutral checking state.
        if (health == null)
        {
            return Checking();
        }

        switch (health.Level)
        {
            case HealthLevel.Checking:
                // Checking while reconnecting gets its own neutral card; plain checking matches
                // the no-reading case.
                if (!health.IsReconnecting)
                {
                    return Checking();
                }
                return new ActivityStatusView(ActivityStatusTone.Neutral, "refresh-cw",
                    t.StatusReconnectingTitle, t.StatusReconnectingDesc, new ViewList<ActivityStatusItem>());

            case HealthLevel.NoZones:
                return new ActivityStatusView(ActivityStatusTone.Neutral, "map-pin",
                    t.StatusNoZonesTitle, t.StatusNoZonesDesc, new ViewList<ActivityStatusItem>());

            case HealthLevel.Healthy:
                return Healthy(events);

            default:
                // Every DeviceMissing zone becomes an item here, including quiet zones that are
                // later left out of the count.
                List<ActivityStatusItem> items = OpenItems(health, events);
                // Outside hours a quiet zone only counts while its lost-device row is still open.
                ILookup<bool, string> quiet = health.Zones
                    .Where(z => z.State == ZoneAudioState.DeviceMissing)
                    .ToList()
                    .ToLookup(z => !health.OutsideHours || HasOpenRow(z.ZoneId, events), z => z.ZoneName);
                // Key true means the zone counts: either it is within hours, or it is outside
                // hours but still has an open lost-device row.
                List<string> missing = quiet[true].ToList();
                List<string> notCounted = quiet[false].ToList();
                // Quiet zones outside hours with no open row; they stay in the list but are
                // subtracted from the title count.
                var uncounted = notCounted.Count;

                ViewList<ActivityStatusItem> list = new ViewList<ActivityStatusItem>(items);

                // A playback block outranks every other state, including a lost connection, and
                // its body depends on the block reason.
                if (health.Block != PlaybackBlockReason.None)
                {
                    string body = health.Block == PlaybackBlockReason.SubscriptionExpired
                        ? t.StatusBlockedSubscriptionDesc
                        : t.StatusBlockedLocationDesc;
                    return new ActivityStatusView(ActivityStatusTone.Bad, "ban",
                        t.PlaybackBlockedTitle, body, list);
                }

                if (health.Connection == ConnectionHealth.Lost)
                {
                    return new ActivityStatusView(ActivityStatusTone.Bad, "wifi-off",
                        t.StatusConnectionTitle, t.StatusConnectionDesc, list);
                }

                // When every open item is an uncounted quiet zone, the card is a warning about
                // closed zones, not a count of problems.
                if (uncounted > 0 && items.Count == uncounted)
                {
                    return new ActivityStatusView(ActivityStatusTone.Warning, "volume-x",
                        t.StatusClosedDeviceTitle, t.StatusClosedDeviceDesc, list);
                }

                // Example: one failed-downloads item plus two missing zones, one of them
                // uncounted: items is 3, uncounted is 1, the title counts 2, and the tone is Bad
                // because one counted zone is missing.
                return new ActivityStatusView(missing.Count > 0 ? ActivityStatusTone.Bad : ActivityStatusTone.Warning,
                    "alert-triangle",
                    CountText.Format(items.Count - uncounted, t.StatusOpenTitleOneFormat, t.StatusOpenTitleFormat),
                    OpenText(missing, notCounted), list);
        }
    }

    // The sentence, naming the zone whose sound is actually missing rather than "a zone".
    private string OpenText(List<string> missing, List<string> notCounted)
    {
        PlayerScope.Player_DeviceHealthScope.Player_DeviceHealth_ActivityScope t = Text;
        // With no counted zone there is no zone to name, so only the closed-device sentence, or
        // nothing, remains.
        if (missing.Count == 0)
        {
            return notCounted.Count > 0 ? t.StatusClosedDeviceDesc : "";
        }
        // Example: missing ["Bar"] and notCounted ["Patio"] gives the open-zone sentence naming
        // Bar, followed by the closed-other sentence naming Patio.
        var body = string.Format(t.StatusOpenZoneDescFormat, string.Join(", ", missing));
        return notCounted.Count > 0
            ? body + " " + string.Format(t.StatusClosedOtherFormat, string.Join(", ", notCounted))
            : body;
    }

    /// <summary>
    /// True only for an open AudioDeviceLost event on this exact zone; rows that are resolved or
    /// belong to another zone do not count.
    /// </summary>
    private static bool HasOpenRow(Guid zoneId, IReadOnlyList<ActivityFeedEvent> events) =>
        events.Any(e => e.Type == ActivityEventType.AudioDeviceLost && e.IsOpen && e.ZoneId == zoneId);

    private ActivityStatusView Checking() =>
        new ActivityStatusView(ActivityStatusTone.Neutral, "activity",
            Text.StatusCheckingTitle, Text.StatusCheckingDesc,
            new ViewList<ActivityStatusItem>());

    // "All systems normal" over a day that was not normal would mislead, so today's resolved problems and
    // missed announcements are named.
    private ActivityStatusView Healthy(IReadOnlyList<ActivityFeedEvent> events)
    {
        PlayerScope.Player_DeviceHealthScope.Player_DeviceHealth_ActivityScope t = Text;
        // Only events whose local date is today feed the resolved and missed counts.
        DateTime today = Today;
        var todays = events.Where(e => LocalOf(e.Timestamp).Date == today).ToList();
        var resolved = todays.Count(e => e.IsProblem && !e.IsOpen);
        // Only missing-file and failed announcements count as missed here; muted, paused and late
        // ones do not.
        var missed = todays.Count(e => e.Type is ActivityEventType.AnnouncementNoFile
            or ActivityEventType.AnnouncementFailed);

        if (resolved > 0 || missed > 0)
        {
            // Order is resolved count, missed count, then the pointer to the feed, joined by
            // spaces.
            var parts = new List<string>();
            if (resolved > 0)
            {
                parts.Add(CountText.Format(resolved, t.StatusResolvedDescOneFormat, t.StatusResolvedDescFormat));
            }
            if (missed > 0)
            {
                parts.Add(CountText.Format(missed, t.StatusMissedDescOneFormat, t.StatusMissedDescFormat));
            }
            parts.Add(t.StatusSeeFeed);
            return new ActivityStatusView(ActivityStatusTone.Ok, "shield-check", t.StatusNoProblemNowTitle,
                string.Join(" ", parts), new ViewList<ActivityStatusItem>());
        }

        // Healthy with events but none from today shows the no-record card; Healthy with no events
        // at all shows the neutral new-install card.
        return events.Count > 0
            ? new ActivityStatusView(ActivityStatusTone.Ok, "shield-check", t.StatusNoRecordTitle,
                t.StatusNoRecordDesc, new ViewList<ActivityStatusItem>())
            // Right after an update or an install the ledger is still empty: that is not "no incidents", it is
            // no record yet.
            : new ActivityStatusView(ActivityStatusTone.Neutral, "activity", t.StatusNewTitle, t.StatusNewDesc,
                new ViewList<ActivityStatusItem>());
    }

    // Each open thing gets its own row: the connection and the device link to the System tab, the downloads and
    // the sync to the Downloads tab.
    private List<ActivityStatusItem> OpenItems(DeviceHealth health, IReadOnlyList<ActivityFeedEvent> events)
    {
        PlayerScope.Player_DeviceHealthScope.Player_DeviceHealth_ActivityScope t = Text;
        PlayerScope.Player_ShellScope.Player_Shell_TabsScope tab = loc.Current.Player.Shell.Tabs;
        // Items are added in a fixed order: block, connection, each missing zone, downloads, sync.
        var items = new List<ActivityStatusItem>();

        if (health.Block != PlaybackBlockReason.None)
        {
            items.Add(new ActivityStatusItem(t.PlaybackBlockedTitle, OpenSince(ActivityEventType.PlaybackBlocked), "",
                ActivityLink.None));
        }

        if (health.Connection == ConnectionHealth.Lost)
        {
            // The since time comes from the health reading, not from the feed, and is left blank
            // when the reading has none.
            items.Add(new ActivityStatusItem(t.ConnectionLostTitle,
                health.DisconnectedSince is { } since ? string.Format(t.SinceFormat, Clock(since)) : "",
                tab.System, ActivityLink.System));
        }

        // Every DeviceMissing zone gets a row, whether or not it is outside hours; Status decides
        // which of them count.
        foreach (ZoneAudioHealth zone in health.Zones.Where(z => z.State == ZoneAudioState.DeviceMissing))
        {
            items.Add(new ActivityStatusItem(t.AudioDeviceLostTitle + " · " + zone.ZoneName,
                OpenSince(ActivityEventType.AudioDeviceLost, zone.ZoneId), tab.System, ActivityLink.System));
        }

        // Failed is a count, formatted with the singular or plural format.
        if (health.Downloads.Failed > 0)
        {
            items.Add(new ActivityStatusItem(
                CountText.Format(health.Downloads.Failed, t.DownloadsFailedOneFormat, t.DownloadsFailedFormat),
                OpenSince(ActivityEventType.DownloadsFailed), tab.Downloads, ActivityLink.Downloads));
        }

        // Sync is only listed while connected, so a lost connection shows its own row without an
        // extra sync row.
        if (!health.LastSyncReachedServer && health.Connection == ConnectionHealth.Connected)
        {
            items.Add(new ActivityStatusItem(t.SyncFailedTitle,
                OpenSince(ActivityEventType.SyncFailed), tab.Downloads, ActivityLink.Downloads));
        }

        return items;

        // zoneId defaults to null, and the match compares ZoneId exactly, so zone-less types match
        // only events whose ZoneId is null.
        string OpenSince(ActivityEventType type, Guid? zoneId = null)
        {
            // The first open row of that type.
            var row = events.FirstOrDefault(e => e.Type == type && e.IsOpen && e.ZoneId == zoneId);
            // "First" follows the order of the events list; with no open row of that type the item
            // has no since text.
            return row is null ? "" : string.Format(t.SinceFormat, Clock(row.Timestamp));
        }
    }

    // When the sound played

    /// One row per zone across today: when its sound played, the closed hours, and today's problems as marks.
    public ActivityBroadcastView Broadcast(IReadOnlyList<ZoneBroadcast> zones, string workingHoursJson,
        IReadOnlyList<ActivityFeedEvent> events, Guid? zoneId)
    {
        // A null zoneId keeps every zone; otherwise only the chosen zone's reading is used.
        var rows = zones
            .Where(z => zoneId is null || z.ZoneId == zoneId)
            .ToList();

        // When nothing played and no announcement ran in the kept zones, the view is empty and
        // both flags are false.
        if (!rows.Any(z => z.PlayedSeconds > 0 || z.AnnouncementCount > 0))
        {
            return new ActivityBroadcastView(new ViewList<ActivityBroadcastRow>(), false, false);
        }

        DateTimeOffset now = clock.GetUtcNow();
        // Today is read once here, so every row uses the same day and the same closed spans.
        DateTime today = Today;
        // The screen asks about today, so the closed hours are today's.
        ViewList<ScheduleSpan> closed = new ViewList<ScheduleSpan>(SchedulePresenter.ClosedSpans(
            DaySound.For(System.Array.Empty<FenvaLin.Player.Core.Data.Entities.CachedScheduleBlock>(),
                Guid.Empty, workingHoursJson, DateOnly.FromDateTime(today), Location)));

        // Today's own problems, by time of day, drawn as small marks.
        var todays = events.Where(e => e.IsProblem && LocalOf(e.Timestamp).Date == today).ToList();

        var list = rows.Select(zone =>
        {
            // Seconds are rounded to whole minutes with Math.Round's default to-even rule: 5400 s
            // gives 90 minutes, shown as 1 h 30.
            var duration = Duration((int)Math.Round(zone.PlayedSeconds / 60.0));
            // A zone's marks are its own events, plus connection-lost and playback-blocked events
            // at or after the zone was first seen; with no FirstSeenAt, every one of them applies.
            var marks = todays
                .Where(e => e.ZoneId == zone.ZoneId
                            || ((e.Type is ActivityEventType.ConnectionLost or ActivityEventType.PlaybackBlocked)
                                && e.Timestamp >= (zone.FirstSeenAt ?? DateTimeOffset.MinValue)))
                .Select(e => new ActivityMark(PercentOf(e.Timestamp)));
            // The now marker is the same for every row, since it comes from the single now read
            // above.
            return new ActivityBroadcastRow(zone.ZoneName, duration,
                CountText.Format(zone.TrackCount, Text.TracksOneFormat, Text.TracksFormat),
                string.Format(Text.BroadcastAccessibleFormat, zone.ZoneName, duration), PercentOf(now),
                closed,
                new ViewList<ScheduleSpan>(zone.Spans.Select(s => Span(s.Start, s.End))),
                new ViewList<ActivityMark>(marks));
        }).ToList();

        // The second flag says whether any closed hours exist today, the third whether any row has
        // a mark.
        return new ActivityBroadcastView(
            new ViewList<ActivityBroadcastRow>(list), closed.Count > 0,
            list.Any(r => r.Marks.Count > 0));
    }

    /// <summary>
    /// Converts a played span to a left offset and a width, both in percent of the local day.
    /// </summary>
    private ScheduleSpan Span(DateTimeOffset start, DateTimeOffset end)
    {
        double left = PercentOf(start);
        // A span that runs past midnight fills to the end of the day.
        double right = LocalOf(end).Date > LocalOf(start).Date ? 100 : PercentOf(end);
        // The width is held at zero or above, so an end before the start draws nothing instead of
        // a negative bar.
        return new ScheduleSpan(left, Math.Max(0, right - left));
    }

    // Percent of the local day, counted from midnight.
    private double PercentOf(DateTimeOffset at) =>
        LocalOf(at).TimeOfDay.TotalMinutes / DayClock.MinutesInDay * 100;

    /// <summary>
    /// Example: 45 gives the minutes format; 135 gives the hours format with 2 and 15.
    /// </summary>
    private string Duration(int minutes) => minutes < 60
        ? string.Format(Text.DurationMinutesFormat, minutes)
        : string.Format(Text.DurationHoursFormat, minutes / 60, minutes % 60);

    // The feed

    /// The events grouped by day and paged, with repeated misses, announcements played in several zones at
    /// once, and (under the All filter) runs of tracks folded into single rows.
    public ActivityFeedView Feed(IReadOnlyList<ActivityFeedEvent> events, ActivityFilter filter, Guid? zoneId,
        int page, IReadOnlySet<string> expanded)
    {
        // With a zone chosen, events that have no zone, such as connection or sync, stay in the
        // feed next to that zone's events.
        var scoped = events.Where(e => zoneId is null || e.ZoneId is null || e.ZoneId == zoneId).ToList();

        // Days, then the fold beneath it, so two runs on either side of midnight are two rows, not one.
        var rows = new List<(DateTime Day, ActivityRow Row)>();
        // GroupBy keeps the order in which days first appear, so the feed follows the order of the
        // incoming events.
        foreach (var day in scoped.GroupBy(e => LocalOf(e.Timestamp).Date))
        {
            // The filter runs before Merge, so folding only joins events that are shown under this
            // filter.
            List<Entry> entries = Merge(day.Where(e => Matches(e, filter)));
            foreach (var row in Rows(entries, filter == ActivityFilter.All, expanded))
            {
                rows.Add((day.Key, row));
            }
        }

        DateTime today = Today;
        // The badge counts today's warnings after merging, so a folded run of misses counts once,
        // whatever filter is active.
        var problems = Merge(scoped.Where(e => LocalOf(e.Timestamp).Date == today && Matches(e, ActivityFilter.Problems))).Count;
        // Always at least one page, even with no rows: 60 rows make 3 pages, and 0 rows make 1.
        var pages = Math.Max(1, (int)Math.Ceiling(rows.Count / (double)PageSize));
        // An out-of-range page is clamped: asking for page 5 of 3 gives page index 2, and a
        // negative page gives 0.
        var current = Math.Clamp(page, 0, pages - 1);

        // Grouping by day again after slicing means a day split across two pages gets a header on
        // each page.
        var groups = rows.Skip(current * PageSize).Take(PageSize)
            .GroupBy(r => r.Day)
            .Select(g => new ActivityDayGroup(DayHeader(g.Key), new ViewList<ActivityRow>(g.Select(r => r.Row))))
            .ToList();

        var (icon, problemsEmpty, title, body) = Empty(filter);
        return new ActivityFeedView(new ViewList<ActivityDayGroup>(groups), current, pages, problems, icon,
            problemsEmpty, title, body);
    }

    /// <summary>
    /// Any filter not listed, including All, matches every event.
    /// </summary>
    private static bool Matches(ActivityFeedEvent e, ActivityFilter filter) => filter switch
    {
        ActivityFilter.Playback => e.Kind is ActivityKind.Music || IsAnnouncement(e),
        ActivityFilter.Problems => e.Kind == ActivityKind.Warning,
        ActivityFilter.Device => e.Kind == ActivityKind.System && !IsAnnouncement(e),
        _ => true,
    };

    /// <summary>An announcement that played, or was skipped by its zone's own settings (not a warning).</summary>
    private static bool IsAnnouncement(ActivityFeedEvent e) => e.Type is ActivityEventType.AnnouncementPlayed
        or ActivityEventType.AnnouncementZoneMuted or ActivityEventType.AnnouncementZonePaused;

    /// <summary>
    /// Only Playback and Problems have their own empty texts; the Device filter falls back to the
    /// All text.
    /// </summary>
    private (string Icon, bool IsProblems, string Title, string Body) Empty(ActivityFilter filter)
    {
        PlayerScope.Player_DeviceHealthScope.Player_DeviceHealth_ActivityScope t = Text;
        return filter switch
        {
            ActivityFilter.Playback => ("music", false, t.EmptyPlaybackTitle, t.EmptyPlaybackDesc),
            ActivityFilter.Problems => ("shield-check", true, t.EmptyProblemsTitle, t.EmptyProblemsDesc),
            _ => ("activity", false, t.EmptyAllTitle, t.EmptyAllDesc),
        };
    }

    private string DayHeader(DateTime day)
    {
        CultureInfo culture = LanguageCulture.For(loc);
        var dateText = day.ToString("ddd d MMM", culture);
        // A day one before today reads as yesterday; today reads as today; any other gap,
        // including a future day, shows the date alone.
        var label = (Today - day).Days switch
        {
            0 => Text.Today + " · " + dateText,
            1 => Text.Yesterday + " · " + dateText,
            _ => dateText,
        };
        // The screen writes day headers in capitals, cased for the screen's language.
        return LanguageCulture.ToUpper(label, culture);
    }

    /// <summary>
    /// Late announcements count as misses here but not in Healthy's missed count.
    /// </summary>
    private static bool IsMissType(ActivityEventType type) => type is
        ActivityEventType.AnnouncementNoFile or ActivityEventType.AnnouncementFailed
        or ActivityEventType.AnnouncementZoneMuted or ActivityEventType.AnnouncementZonePaused
        or ActivityEventType.AnnouncementLate;

    // Folding: consecutive misses of the same kind, announcement and zone are one row, and one announcement
    // played in several zones within the same fire is one row. Adjacency is in the order the events arrive.
    private static List<Entry> Merge(IEnumerable<ActivityFeedEvent> events)
    {
        // At most one miss run and one announcement run are open at a time; each new event either
        // extends one of them or ends it.
        var list = new List<Entry>();
        Entry? missRun = null;
        Entry? announcementRun = null;

        foreach (ActivityFeedEvent e in events)
        {
            if (IsMissType(e.Type))
            {
                // Comparing with Newest is enough, because each event in a run matches the run's
                // first event on type, announcement and zone.
                if (missRun != null && missRun.Newest.Type == e.Type && SameAnnouncement(missRun.Newest, e) && missRun.Newest.ZoneId == e.ZoneId)
                {
                    missRun.Count++;
                    missRun.Oldest = e;
                }
                else
                {
                    // A new miss run also ends any announcement run, so later announcements start
                    // a new row.
                    missRun = new Entry(e);
                    announcementRun = null;
                    list.Add(missRun);
                }
            }
            else if (e.Type == ActivityEventType.TrackPlayed)
            {
                // A track adds its own entry and ends neither run, so misses with tracks between
                // them still fold into one row.
                list.Add(new Entry(e));
            }
            else
            {
                // Any other event ends the miss run, so the next miss starts a new row.
                missRun = null;
                if (e.Type == ActivityEventType.AnnouncementPlayed)
                {
                    // The same announcement played in several zones logs one event per zone; those within
                    // SameFire of each other become one row listing the zones.
                    if (announcementRun != null && SameAnnouncement(announcementRun.Newest, e) && announcementRun.Oldest.Timestamp - e.Timestamp <= SameFire)
                    {
                        announcementRun.Count++;
                        announcementRun.Oldest = e;
                        // Zones without a name and repeated zones are not added again, but Count
                        // still counts every event.
                        if (!string.IsNullOrEmpty(e.ZoneName) && !announcementRun.Zones.Contains(e.ZoneName!))
                        {
                            announcementRun.Zones.Add(e.ZoneName!);
                        }
                    }
                    else
                    {
                        announcementRun = new Entry(e);
                        list.Add(announcementRun);
                    }
                }
                else
                {
                    // Any other event ends the announcement run.
                    announcementRun = null;
                    list.Add(new Entry(e));
                }
            }
        }

        return list;
    }

    /// <summary>
    /// Ids are compared only when both events have one; otherwise names decide, and two missing
    /// names count as the same announcement.
    /// </summary>
    private static bool SameAnnouncement(ActivityFeedEvent a, ActivityFeedEvent b) =>
        a.AnnouncementId is { } first && b.AnnouncementId is { } second ? first == second : a.Name == b.Name;

    /// <summary>
    /// One folded feed entry: Newest stays the event that opened it, while Oldest and Count move as
    /// later events join.
    /// </summary>
    private sealed class Entry
    {
        public Entry(ActivityFeedEvent first)
        {
            Newest = first;
            Oldest = first;
            Count = 1;
            // The zone list starts with the first event's zone when it has one; Merge adds other
            // zones for announcement runs.
            Zones = string.IsNullOrEmpty(first.ZoneName) ? new List<string>() : new List<string> { first.ZoneName! };
        }

        public ActivityFeedEvent Newest { get; }
        public ActivityFeedEvent Oldest { get; set; }
        public int Count { get; set; }
        public List<string> Zones { get; }
        public bool IsMiss => IsMissType(Newest.Type);
    }

    private IEnumerable<ActivityRow> Rows(List<Entry> entries, bool collapseTracks, IReadOnlySet<string> expanded)
    {
        // Consecutive tracks fold into one expandable row, and only under the All filter.
        var run = new List<Entry>();
        // A track entry waits in the run; any other entry first flushes the waiting tracks, so the
        // output keeps its order.
        foreach (Entry entry in entries)
        {
            if (collapseTracks && entry.Newest.Type == ActivityEventType.TrackPlayed)
            {
                run.Add(entry);
                continue;
            }
            foreach (ActivityRow r in FlushRun(run, expanded)) { yield return r; }
            yield return RowOf(entry);
        }
        // Tracks left waiting at the end of the day still become rows.
        foreach (ActivityRow r in FlushRun(run, expanded)) { yield return r; }
    }

    private IEnumerable<ActivityRow> FlushRun(List<Entry> run, IReadOnlySet<string> expanded)
    {
        if (run.Count == 0)
        {
            yield break;
        }

        // The rows are built with ToList before the run list is cleared, so clearing it does not
        // change them.
        var trackRows = run.Select(RowOf).ToList();

        // A run of one track stays a plain track row with no expander.
        if (run.Count == 1)
        {
            yield return trackRows[0];
            run.Clear();
            yield break;
        }

        // run[0] is the first entry added and run[^1] the last, named newest and oldest to match
        // the order Merge receives.
        var newest = run[0].Newest;
        var oldest = run[^1].Newest;
        // Whether a run is open is kept by the screen, keyed by the oldest track's time.
        var id = oldest.Timestamp.UtcTicks.ToString(CultureInfo.InvariantCulture);
        var opened = expanded.Contains(id);
        // Child rows are built only when the run is open; a closed run carries an empty list.
        yield return new ActivityRow(id, Clock(newest.Timestamp), "music", ActivityTone.Track,
            string.Format(Text.TracksPlayedFormat, run.Count),
            Clock(oldest.Timestamp) + "–" + Clock(newest.Timestamp),
            string.Join(", ", run.Select(e => e.Newest.ZoneName).Where(z => !string.IsNullOrEmpty(z)).Distinct()),
            "", false, false, false,
            true,
            opened,
            opened ? new ViewList<ActivityRow>(trackRows) : new ViewList<ActivityRow>());
        // The run list is shared with Rows and reused for the next run; this line runs because
        // Rows enumerates this method to the end.
        run.Clear();
    }

    private ActivityRow RowOf(Entry entry)
    {
        // For a folded entry the time, name and type shown come from its newest event.
        ActivityFeedEvent e = entry.Newest;
        PlayerScope.Player_DeviceHealthScope.Player_DeviceHealth_ActivityScope t = Text;
        var zone = string.Join(", ", entry.Zones);

        // Problems take precedence: any event marked as a problem gets a problem row, even if its
        // type is a miss type.
        if (e.IsProblem)
        {
            return ProblemRow(e, zone);
        }

        if (entry.IsMiss)
        {
            // A miss is only highlighted when its kind is Problem; a skip while the music was still
            // playing is not.
            var problem = e.Kind == ActivityKind.Warning;
            var reason = e.Type switch
            {
                ActivityEventType.AnnouncementNoFile => t.MissNoFile,
                ActivityEventType.AnnouncementFailed => t.MissFailed,
                ActivityEventType.AnnouncementZoneMuted => t.MissZoneMuted,
                ActivityEventType.AnnouncementZonePaused => t.MissZonePaused,
                _ => t.MissLate,
            };
            // Example: three misses from 09:00 to 09:20 give the count title and meta of name,
            // reason and "09:00–09:20".
            var meta = entry.Count > 1
                ? Join(e.Name, reason, Clock(entry.Oldest.Timestamp) + "–" + Clock(e.Timestamp))
                : Join(e.Name, reason);
            return Row(e, "megaphone-off", problem ? ActivityTone.Warning : ActivityTone.None,
                entry.Count > 1 ? string.Format(t.AnnouncementsMissedFormat, entry.Count) : t.AnnouncementMissedTitle,
                meta, zone, wraps: true);
        }

        // Types not listed get a row with an empty title and the generic icon.
        return e.Type switch
        {
            ActivityEventType.TrackPlayed => Row(e, "music", ActivityTone.Track,
                e.Name ?? loc.Current.Player.Shell.Common.Unknown, e.Artist ?? "", zone),
            ActivityEventType.AnnouncementPlayed => Row(e, "megaphone", ActivityTone.Announcement,
                t.AnnouncementPlayedTitle, e.Name ?? "", zone),
            ActivityEventType.PrayerStarted => Row(e, "moon", ActivityTone.None,
                string.Format(t.PrayerStartedTitleFormat, PrayerNameCatalog.Localized(loc, e.Name)),
                string.Format(t.PrayerStartedMetaFormat, e.Number), ""),
            ActivityEventType.PrayerEnded => Row(e, "moon", ActivityTone.None,
                t.PrayerEndedTitle, t.PrayerEndedMeta, ""),
            ActivityEventType.ScheduleSync => Row(e, "refresh-cw", ActivityTone.None, SyncText.ScheduleSyncTitle),
            ActivityEventType.AnnouncementsSync => Row(e, "refresh-cw", ActivityTone.None, SyncText.AnnouncementsSyncTitle),
            ActivityEventType.HoursSync => Row(e, "refresh-cw", ActivityTone.None, SyncText.HoursSyncTitle),
            ActivityEventType.PrayerSync => Row(e, "refresh-cw", ActivityTone.None, SyncText.PrayerSyncTitle),
            ActivityEventType.AppStarted => Row(e, "power", ActivityTone.None, t.AppStartedTitle),
            ActivityEventType.ZonePaused => Row(e, "pause", ActivityTone.None, t.ZonePausedTitle, "", zone),
            ActivityEventType.ZoneResumed => Row(e, "play", ActivityTone.None, t.ZoneResumedTitle, "", zone),
            _ => Row(e, "activity", ActivityTone.None, "", "", zone),
        };
    }

    // A problem row: a resolved problem shows when it began and ended and how long it lasted; an ongoing one
    // shows how long it has lasted so far.
    private ActivityRow ProblemRow(ActivityFeedEvent e, string zone)
    {
        PlayerScope.Player_DeviceHealthScope.Player_DeviceHealth_ActivityScope t = Text;
        // Any type not listed, PlaybackBlocked included, takes the default branch.
        var (icon, title, code) = e.Type switch
        {
            ActivityEventType.ConnectionLost => ("wifi-off", t.ConnectionLostTitle, ""),
            ActivityEventType.AudioDeviceLost => ("volume-x", t.AudioDeviceLostTitle, e.Name ?? ""),
            ActivityEventType.SyncFailed => ("refresh-cw-off", t.SyncFailedTitle, ""),
            ActivityEventType.DownloadsFailed => ("file-warning", CountText.Format(e.Number, t.DownloadsFailedOneFormat,
                t.DownloadsFailedFormat), ""),
            // The PlaybackBlocked row's name carries the block reason.
            _ => (
                "ban",
                t.PlaybackBlockedTitle,
                e.Name switch
                {
                    "SubscriptionExpired" => t.BlockSubscriptionExpired,
                    "LocationQuotaClosed" => t.BlockLocationClosed,
                    _ => ""
                }),
        };

        if (e.EndedAt is { } ended)
        {
            // Duration is rounded and at least 1: a 20-second outage shows 1 minute, and 89.6
            // minutes shows as 90.
            var minutes = Math.Max(1, (int)Math.Round((ended - e.Timestamp).TotalMinutes));
            return Row(e, icon, ActivityTone.Done, title,
                Join(code, Clock(e.Timestamp) + "–" + Clock(ended), Duration(minutes)), zone, t.StateResolved,
                resolved: true, wraps: true);
        }

        // Sync and download failures are a warning; a lost connection, device or a block is an alert.
        var amber = e.Type is ActivityEventType.SyncFailed or ActivityEventType.DownloadsFailed;
        // An ongoing problem is measured from its start to now, so each rebuild shows a longer
        // time.
        return Row(e, icon, amber ? ActivityTone.Warning : ActivityTone.Alert, title,
            Join(code, Lasting(clock.GetUtcNow() - e.Timestamp)), zone, t.StateOngoing, ongoing: true, wraps: true);
    }

    private string Lasting(TimeSpan span)
    {
        // Minutes are truncated with a floor of 1; from one hour up, only whole hours show, so 119
        // minutes reads as 1 hour.
        var minutes = Math.Max(1, (int)span.TotalMinutes);
        return minutes < 60 ? string.Format(Text.LastingMinutesFormat, minutes) : string.Format(Text.LastingHoursFormat, minutes / 60);
    }

    /// <summary>
    /// Plain rows have an empty id and are never expandable; only track runs from FlushRun carry an
    /// id and children.
    /// </summary>
    private ActivityRow Row(ActivityFeedEvent e, string icon, ActivityTone tone, string title,
        string meta = "", string zone = "", string state = "", bool ongoing = false,
        bool resolved = false, bool wraps = false) =>
        new ActivityRow("", Clock(e.Timestamp), icon, tone, title, meta, zone, state, ongoing, resolved, wraps,
            false, false, new ViewList<ActivityRow>());

    /// <summary>
    /// Empty and null parts are dropped before joining: ("", "10:00–10:20", "20 min") gives
    /// "10:00–10:20 · 20 min".
    /// </summary>
    private static string Join(params string?[] parts) =>
        string.Join(" · ", parts.Where(p => !string.IsNullOrEmpty(p)));
}

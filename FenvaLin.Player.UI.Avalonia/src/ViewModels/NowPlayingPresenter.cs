using FenvaLin.Player.Core.Scheduling;
using FenvaLin.Player.Core.Sync;
using FenvaLin.Player.Localization;

namespace FenvaLin.Player.UI.Avalonia.ViewModels;

/// <summary>The "What's Playing" hero headline — comforting, never an alarm.</summary>
public sealed record NowPlayingHero(string Title, string Sub);

/// <summary>
/// Read-only views over the synced state: "what's on?" and "what's next?".
/// Time-of-day is against the player's wall clock.
/// </summary>
public sealed class NowPlayingPresenter
{
    private readonly ILocalizationService _loc;
    private readonly TimeProvider _clock;

    public NowPlayingPresenter(ILocalizationService loc, TimeProvider clock)
    {
        _loc = loc;
        _clock = clock;
    }

    // Wall-clock local time, used for day and time-of-day display.
    private DateTime LocalNow => _clock.GetLocalNow().DateTime;

    /// <summary>
    /// Checks run in priority order: no zones, blocked, playing, inside a block window, a start
    /// later today, a start within the next seven days, then quiet hours. The blocked check comes
    /// before the playing count, so a blocked player never shows as playing smoothly.
    /// </summary>
    public NowPlayingHero Hero(SyncState state, int zoneCount, int playingCount, bool playbackBlocked)
    {
        var hero = _loc.Current.Player.Playback.Hero;
        var scheduleHero = _loc.Current.Player.Schedule.Hero;
        if (zoneCount == 0) return new NowPlayingHero(hero.NoZones, hero.WaitingForZones);

        // Billing/blocked playback: counts reflect the blocked stance, not configured playback.
        if (playbackBlocked)
            return new NowPlayingHero(_loc.Current.Player.DeviceHealth.Hero.SubscriptionExpired,
                                      string.Format(hero.ZonesActive, playingCount, zoneCount));

        // Music is actually playing right now?
        if (playingCount > 0)
            return new NowPlayingHero(hero.PlayingSmoothly,
                                      string.Format(hero.ZonesActive, playingCount, zoneCount));

        // Inside a block window right now?
        if (HasBlockNow(state))
            return new NowPlayingHero(hero.PlayingSmoothly,
                                      string.Format(hero.ZonesActive, 0, zoneCount));

        // Quiet hours — provide a time countdown or provide a future broadcast context.
        var nextFire = NextFire(state);
        // The countdown runs from now to the start. For example, a start at 21:30 seen at 19:05
        // reads as 2 hours 25 minutes.
        if (nextFire is { } at)
            return new NowPlayingHero(string.Format(scheduleHero.MusicStartsAt, at.ToString("HH:mm")),
                                      string.Format(scheduleHero.InTimeRemaining, Duration(at - LocalNow)));
        // This is reached only when no playable block starts later today.
        var nextBroadcast = NextBroadcast(state, LocalNow);
        return nextBroadcast is { } nb
            ? new NowPlayingHero(scheduleHero.NextBroadcastTitle, FormatNextBroadcast(nb))
            : new NowPlayingHero(scheduleHero.QuietHours, scheduleHero.NoMoreToday);
    }

    // Uses the single shared runtime interpretation (no per-presenter duplicate).
    public DateOnly? StartDayAt(ScheduleBlockDto b, DateTimeOffset now)
        => ScheduleResolver.BlockStartDayAt(b.StartTime, b.EndTime, b.DaysActive, b.DateFrom, b.DateUntil, now, _clock.LocalTimeZone);

    /// <summary>
    /// A block whose zone has not synced into state.Zones is never playable.
    /// </summary>
    private static bool IsPlayable(SyncState state, ScheduleBlockDto b) =>
        b.IsActive && state.Zones.TryGetValue(b.ZoneId, out var z) && z.IsActive;

    private bool HasBlockNow(SyncState state)
    {
        var now = _clock.GetUtcNow();
        return state.Schedules.Values.Where(b => b is not null).SelectMany(b => b)
            .Any(b => IsPlayable(state, b) && ScheduleResolver.IsBlockActiveAt(
                b.StartTime, b.EndTime, b.DaysActive, b.DateFrom, b.DateUntil, now, _clock.LocalTimeZone));
    }

    /// <summary>
    /// All parts of active blocks' windows on TODAY's date as (block, part), in schedule order.
    /// A block may yield more than one part.
    /// </summary>
    public IEnumerable<(ScheduleBlockDto Block, DailyWindow.DayPart Part)> TodayParts(SyncState state)
    {
        var today = DateOnly.FromDateTime(LocalNow);
        // A null block list is treated as empty. Inactive zones are not filtered here, so callers
        // that need playable blocks apply IsPlayable themselves.
        foreach (var blocks in state.Schedules.Values)
            foreach (var b in blocks ?? new List<ScheduleBlockDto>())
                if (b.IsActive)
                    foreach (var part in ScheduleResolver.BlockPartsOn(b.StartTime, b.EndTime,
                              b.DaysActive, b.DateFrom, b.DateUntil, today))
                        yield return (b, part);
    }

    private DateTime? NextFire(SyncState state)
    {
        var localNow = LocalNow;
        var today = DateOnly.FromDateTime(localNow);
        DateTime? nextFire = null;
        foreach (var (b, part) in TodayParts(state).Where(t => IsPlayable(state, t.Block)))
        {
            // Parts carried over from a window that started on an earlier day have already begun,
            // so they are not upcoming starts.
            if (part.StartDay != today) continue;
            // StartMinute counts minutes from local midnight. For example, 450 gives 07:30.
            var fireAt = today.ToDateTime(TimeOnly.MinValue).AddMinutes(part.StartMinute);
            // A start at exactly the current time does not count as upcoming.
            if (fireAt <= localNow) continue;
            if (nextFire is null || fireAt < nextFire) nextFire = fireAt;
        }
        return nextFire;
    }

    /// <summary>
    /// Next broadcast once today has no more: the earliest block START on one of the following
    /// seven days (active block, active zone, day/date filter via ScheduleResolver.StartsOn).
    /// Returns the start time and the block's display context (label, falling back to playlist).
    /// </summary>
    private static (DateTime At, string Label)? NextBroadcast(SyncState state, DateTime from)
    {
        // Today is excluded because NextFire already covers it. Day 7 is the same weekday one week
        // ahead.
        for (var dayOffset = 1; dayOffset <= 7; dayOffset++) // bounded search
        {
            var day = DateOnly.FromDateTime(from).AddDays(dayOffset);
            (DateTime At, string Label)? best = null;
            foreach (var b in state.Schedules.Values.Where(b => b is not null).SelectMany(b => b))
            {
                // A block whose StartTime does not parse is skipped, not treated as an error.
                if (!IsPlayable(state, b)
                    || !ScheduleResolver.StartsOn(day, b.DaysActive, b.DateFrom, b.DateUntil)
                    || !TimeOnly.TryParse(b.StartTime, System.Globalization.CultureInfo.InvariantCulture, out var startTod))
                    continue;
                var candidate = day.ToDateTime(startTod);
                // The strict comparison keeps the first block in schedule order when start times
                // tie.
                if (best is null || candidate < best.Value.At)
                    best = (candidate, !string.IsNullOrEmpty(b.Label) ? b.Label! :
                                       !string.IsNullOrEmpty(b.PlaylistName) ? b.PlaylistName! : "");
            }
            // The nearest day with any start wins, even if a later day starts earlier in its day.
            if (best is not null) return best;
        }
        return null;
    }

    private string FormatNextBroadcast((DateTime At, string Label) nb)
    {
        var scheduleHero = _loc.Current.Player.Schedule.Hero;
        var day = LocalizedDayLabel(nb.At);
        var time = nb.At.ToString("HH:mm");
        return string.IsNullOrEmpty(nb.Label)
            ? string.Format(scheduleHero.NextBroadcastTimeFormat, day, time)
            : string.Format(scheduleHero.NextBroadcastFormat, day, time, nb.Label);
    }

    /// <summary>Localized "Tomorrow" / just the weekday for further out —
    /// never a hard-coded locale.</summary>
    private string LocalizedDayLabel(DateTime when) =>
        when.Date == LocalNow.Date.AddDays(1)
            ? _loc.Current.Player.Shell.Common.Tomorrow
            : CalendarWords.Weekday(_loc, when.DayOfWeek);

    /// <summary>
    /// Values under a minute, negative ones included, use the seconds format. Whole minutes are
    /// truncated, so 59m59s shows as 59 minutes. 2h25m shows as hours plus minutes, and exactly 3h
    /// shows hours only.
    /// </summary>
    public string Duration(TimeSpan d)
    {
        var activity = _loc.Current.Player.DeviceHealth.Activity;
        if (d.TotalSeconds < 60) return string.Format(activity.SecondsShortFormat, (int)d.TotalSeconds);
        if (d.TotalMinutes < 60) return string.Format(activity.MinutesShortFormat, (int)d.TotalMinutes);
        var h = (int)d.TotalHours;
        var m = d.Minutes;
        return m == 0 ? string.Format(activity.HoursShortFormat, h)
                      : string.Format(activity.HoursShortFormat, h) + " " + string.Format(activity.MinutesShortFormat, m);
    }

    /// <summary>
    /// Today's block rows for the Today's-schedule card, ordered by start minute and capped with
    /// max. Rows show the time window, the optional custom label (falling back to playlist), the
    /// zone name, plus a flag when the block is playing right now. Zones not yet synced yield an
    /// empty zone name; the row still renders without it.
    /// </summary>
    public IEnumerable<TodayBlockRowViewModel> TodayRows(SyncState state, int max)
    {
        var now = _clock.GetUtcNow();
        var scheduleTexts = _loc.Current.Player.Schedule.Schedule;

        // Current broadcast highlight: use the configured active-state label.
        var activeLabel = _loc.Current.Player.Schedule.WorkingHours.Active;

        // OrderBy is stable, so parts with equal start minutes keep schedule order. Take applies
        // after sorting, so the earliest max rows are kept.
        return TodayParts(state)
            .OrderBy(t => t.Part.StartMinute)
            .Take(max)
            .Select(t => new TodayBlockRowViewModel
            {
                TimeRangeText = TimeRangeText.Of(scheduleTexts, t.Block.StartTime, t.Block.EndTime, " - "),
                PlaylistName = !string.IsNullOrEmpty(t.Block.Label) ? t.Block.Label! :
                               !string.IsNullOrEmpty(t.Block.PlaylistName) ? t.Block.PlaylistName! : scheduleTexts.BlockFallback,
                ZoneName = state.Zones.TryGetValue(t.Block.ZoneId, out var zone) ? zone.Name : "",
                // Current broadcast highlight: only where the block's current occurrence started
                // on this part's start day.
                IsActiveNow = IsPlayable(state, t.Block)
                    && StartDayAt(t.Block, now) == t.Part.StartDay,
                ActiveLabel = activeLabel
            });
    }
}

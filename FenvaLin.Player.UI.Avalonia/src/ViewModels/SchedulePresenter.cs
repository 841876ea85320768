/*
 * Builds the view models for the player's schedule screen from cached program data: the header
 * date and now marker, the zone list, the working-hours badge, a zone's block cards, its
 * Monday-first week timeline with lanes and bars, and its announcement rows. Every time-dependent
 * value comes from the injected TimeProvider's UTC now, converted into that provider's local time
 * zone, so "now" and "today" follow the player's clock. Texts are read from the current
 * localization scope on each call, so a language change shows on the next build. Blocks and Week
 * both colour blocks from the whole program's block list, so one key keeps one colour across
 * zones. Callers read Hours once and pass it into Week.
 */
using System.Globalization;
using FenvaLin.Player.Core.Audio;
using FenvaLin.Player.Core.Data.Entities;
using FenvaLin.Player.Core.Scheduling;
using FenvaLin.Player.Core.Sync;
using FenvaLin.Player.Localization;
using static FenvaLin.Player.Localization.PlayerScope;

namespace FenvaLin.Player.UI.Avalonia.ViewModels;

/// <summary>
/// Holds no state besides the localization service and the clock, so its public methods can be
/// called in any order and each builds its result afresh.
/// </summary>
public sealed class SchedulePresenter
{
    /// <summary>A bar at least this many minutes long is wide enough to show its range.</summary>
    private const int MinutesForRange = 360;

    /// <summary>The day, in minutes, as the timeline and every bar is drawn over it.</summary>
    private const double MinutesPerDay = 1440d;

    /// <summary>
    /// Monday-first week: index i is both the column order of the timeline and bit i of a day mask
    /// in Chips.
    /// </summary>
    private static readonly DayOfWeek[] WeekOrder =
    [
        DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday,
        DayOfWeek.Friday, DayOfWeek.Saturday, DayOfWeek.Sunday,
    ];

    private readonly ILocalizationService _loc;
    private readonly TimeProvider _clock;

    /// <summary>
    /// Stores both dependencies as given; they are used on every call, not copied into local state.
    /// </summary>
    public SchedulePresenter(ILocalizationService loc, TimeProvider clock)
    {
        _loc   = loc;
        _clock = clock;
    }

    private DateTimeOffset Now => _clock.GetUtcNow();

    /// <summary>
    /// The zone is the clock's own LocalTimeZone, so whoever supplies the TimeProvider decides
    /// which zone counts as local.
    /// </summary>
    private TimeZoneInfo Location => _clock.LocalTimeZone;

    /// <summary>
    /// Converts the UTC instant into the player's zone and keeps the wall-clock DateTime. Each read
    /// asks the clock again, so methods that need hour and minute together read it once into a
    /// local.
    /// </summary>
    private DateTime LocalNow => TimeZoneInfo.ConvertTime(Now, Location).DateTime;

    private DateOnly Today => DateOnly.FromDateTime(LocalNow);

    /// <summary>
    /// "Terça-feira, 13 de outubro · 09:40" for the header bar.
    ///
    /// Read from the player's clock and its time zone, not the machine's.
    /// </summary>
    public string HeaderDate()
    {
        // The day is not zero-padded; on the 13th of October at 09:40 this gives the weekday name,
        // "13", the month name and "09:40".
        DateTime local = LocalNow;
        return $"{WeekdayName(local.DayOfWeek)}, {local.Day} {MonthName(local.Month)} · {local:HH:mm}";
    }

    /// <summary>Where "now" falls on the day, as a percentage.</summary>
    public double NowPercent()
    {
        DateTime local = LocalNow;
        // Seconds are dropped: 09:40 is 580 minutes, and 580 / 1440 * 100 ≈ 40.28.
        return (local.Hour * 60 + local.Minute) / MinutesPerDay * 100d;
    }

    /// <summary>The tooltip on the now-line in the week timeline, e.g. "Now (08:41)".</summary>
    public string NowTip()
    {
        // The time is formatted with the invariant culture, so the tooltip always shows 24-hour
        // digits whatever the UI language.
        return string.Format(_loc.Current.Player.Schedule.Schedule.NowTimeFormat, LocalNow.ToString("HH:mm", CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// The zones this account programmed, ordered by name. The block count is
    /// from the cache, so a zone with none still appears with a count of nought.
    /// </summary>
    public IReadOnlyList<ScheduleZone> Zones(IReadOnlyDictionary<Guid, string> known, IReadOnlyList<CachedScheduleBlock> blocks)
    {
        // Used for any zone whose known name is missing or empty.
        string fallback = _loc.Current.Player.Shell.Common.Zone;
        // The union keeps a zone that appears only in blocks, under the fallback name, and a known
        // zone with no blocks, with a count of 0. Ties in name are broken by id so the order stays
        // the same between calls.
        return known.Keys.Union(blocks.Select(b => b.ZoneId))
            .Select(id =>
            {
                string name = known.TryGetValue(id, out string? n) && !string.IsNullOrEmpty(n) ? n : fallback;
                return new ScheduleZone(id, name, blocks.Count(b => b.ZoneId == id));
            })
            .OrderBy(z => z.Name, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(z => z.Id)
            .ToList();
    }

    /// <summary>
    /// The working-hours badge: pending while no hours were fetched yet,
    /// otherwise read from the company's hours at the player's clock.
    /// </summary>
    public ScheduleHoursView Hours(string workingHoursJson, bool fetched)
    {
        Player_ScheduleScope.Player_Schedule_ScheduleScope s = _loc.Current.Player.Schedule.Schedule;

        // The pending badge needs both an empty string and no fetch yet; once fetched, even an
        // empty string goes on to WorkingHoursStatus.At.
        if (string.IsNullOrEmpty(workingHoursJson) && !fetched)
        {
            return new ScheduleHoursView(s.SyncPendingBadge, s.SyncPendingHint, "", false, false);
        }

        // Evaluates the hours at the current instant in the player's zone and hands the result to
        // the overload below.
        return Hours(WorkingHoursStatus.At(workingHoursJson, Now, Location));
    }

    /// <summary>
    /// What the player says about the company's hours today: whether it is
    /// open, and when it next opens or closes.
    /// </summary>
    public ScheduleHoursView Hours(WorkingHoursStatus status)
    {
        Player_ScheduleScope.Player_Schedule_ScheduleScope s = _loc.Current.Player.Schedule.Schedule;

        switch (status.State)
        {
            case WorkingHoursState.Unreadable:
                // The company sent something and taught no valid window.
                return new ScheduleHoursView(s.HoursUnreadableBadge, s.HoursUnreadableTitle, s.HoursUnreadableHint, false, true);
            case WorkingHoursState.NoLimit:
                return new ScheduleHoursView(s.NoWorkingHoursBadge, s.NoWorkingHoursTitle, s.NoWorkingHoursHint, false, false);
            case WorkingHoursState.ClosedAllWeek:
                return new ScheduleHoursView(s.StatusClosed, s.ClosedAllWeekTitle, s.ClosedAllWeekHint, false, false);
            case WorkingHoursState.ClosedToday:
                return new ScheduleHoursView(s.StatusClosed, s.TodayClosedTitle, "", false, false);
            // NotOpenYet must carry both NextChange and Window; the text is the window, then how
            // long until it opens.
            case WorkingHoursState.NotOpenYet:
                return new ScheduleHoursView(s.StatusBeforeOpen,
                    Join(WindowText(status), string.Format(s.OpensInFormat, Until(status.NextChange!.Value))),
                    "", false, false);
            case WorkingHoursState.ClosedForToday:
                return new ScheduleHoursView(s.StatusAfterClose,
                    Join(WindowText(status), s.WindowClosed),
                    "", false, false);
            // Three cases: no next change means the window plus "always open"; an all-day window
            // shows the window alone; otherwise the window plus the time until closing. The second
            // and third read Window, which must be set.
            case WorkingHoursState.Open:
                string open = status.NextChange is null ? Join(WindowText(status), s.AlwaysOpen)
                            : IsAllDay(status.Window!.Value) ? WindowText(status)
                            : Join(WindowText(status), string.Format(s.ClosesInFormat, Until(status.NextChange.Value)));
                return new ScheduleHoursView(s.StatusOpen, open, "", true, false);
            // Any state not listed falls back to the same view as ClosedToday.
            default:
                return new ScheduleHoursView(s.StatusClosed, s.TodayClosedTitle, "", false, false);
        }
    }

    /// <summary>
    /// Needs status.Window set. When WindowDay is today the "today" wording is used; otherwise the
    /// weekday is taken from WindowDay.
    /// </summary>
    private string WindowText(WorkingHoursStatus status)
    {
        Player_ScheduleScope.Player_Schedule_ScheduleScope s = _loc.Current.Player.Schedule.Schedule;
        DailyWindow w = status.Window!.Value;

        if (IsAllDay(w))
        {
            return status.WindowDay == Today ? s.Open24HoursToday : WeekdayName(status.WindowDay!.Value.DayOfWeek) + " " + s.Open24h;
        }

        // The start goes through Clock and the end through EndClock, so an end is formatted by its
        // own rule rather than as a plain time.
        string start = Clock(w.Start);
        string end = EndClock(w.End);
        return status.WindowDay == Today ? string.Format(s.TodayHoursFormat, start, end) : string.Format(s.DayHoursFormat, WeekdayName(status.WindowDay!.Value.DayOfWeek), start, end);
    }

    /// <summary>The time left until <paramref name="at"/>, in minutes, or in hours and minutes.</summary>
    private string Until(DateTimeOffset at)
    {
        // Minutes are rounded up before splitting: 59.2 minutes left gives 60, so 1 hour and 0
        // rest uses the hour-only format; 125.5 gives 126, so 2 hours 6 minutes; 0.3 gives 1
        // minute. When at is not in the future the count is zero or negative and takes the
        // minute-only format.
        Player_ScheduleScope.Player_Schedule_ScheduleScope s = _loc.Current.Player.Schedule.Schedule;
        TimeSpan left = at - Now;
        int minutes = (int)Math.Ceiling(left.TotalMinutes);
        int hours = minutes / 60;
        int rest = minutes % 60;
        return hours <= 0 ? string.Format(s.DurationMinuteFormat, rest) : rest == 0 ? string.Format(s.DurationHourFormat, hours) : string.Format(s.DurationHourMinuteFormat, hours, rest);
    }

    private string NameOf(CachedScheduleBlock b) => BlockHearing.NameOf(b, _loc);

    /// <summary>
    /// The seven faces of the toggle, Monday first: bit 0 of the mask is
    /// Monday, while <see cref="DayOfWeek"/> numbers Sunday nought.
    /// </summary>
    private IEnumerable<ScheduleDayChip> Chips(int mask)
    {
        DayOfWeek today = Today.DayOfWeek;
        // The shift binds tighter than the &, so this tests bit i. A mask of 65 (1 + 64) lights
        // Monday and Sunday; the chip for the player's current weekday is flagged as today.
        return WeekOrder.Select((day, i) => new ScheduleDayChip(CalendarWords.WeekdayLetter(_loc, day), (mask & 1 << i) != 0, day == today));
    }

    /// <summary>
    /// "02 mai", or "02 mai - 30 jun" for a campaign with an end, or "Sem
    /// previsão de término" for one without. Both dates absent means it runs
    /// until someone stops it, which is worth saying: an empty cell could mean
    /// either that or that the player failed to load it.
    /// </summary>
    private string DateRange(string? from, string? until)
    {
        // Absent and unparseable-but-empty dates both count as missing. With only an end date set,
        // the fourth arm gives the "ends on" format.
        Player_ScheduleScope.Player_Schedule_ScheduleScope s = _loc.Current.Player.Schedule.Schedule;
        string start = ShortDate(from);
        string end = ShortDate(until);
        return (start.Length == 0, end.Length == 0) switch
        {
            (true, true) => s.Indefinite,
            (false, false) => start + " - " + end,
            (false, true) => string.Format(s.StartsOnFormat, start),
            _ => string.Format(s.EndsOnFormat, end),
        };
    }

    /// <summary>
    /// Parses with the invariant culture; a non-empty string that does not parse is shown as it
    /// stands, and null becomes "", which DateRange treats as absent.
    /// </summary>
    private string ShortDate(string? date) => DateOnly.TryParse(date, CultureInfo.InvariantCulture, out DateOnly d) ? ShortDate(d) : date ?? "";

    // "13 de outubro" would be wrong here: this sits in a table cell, not prose.
    private string ShortDate(DateOnly d) => $"{d.Day} {MonthName(d.Month)}";

    private string WeekdayName(DayOfWeek day) => CalendarWords.Weekday(_loc, day);

    private string MonthName(int month) => CalendarWords.Month(_loc, month);

    private IEnumerable<DateOnly> ThisWeek()
    {
        // Steps back to Monday: Sunday (0) gives (0 + 6) % 7 = 6 days back, Monday gives 0,
        // Wednesday (3) gives 2.
        DateOnly monday = Today.AddDays(-(((int)Today.DayOfWeek + 6) % 7));
        return Enumerable.Range(0, 7).Select(monday.AddDays);
    }

    /// <summary>
    /// Minute of the local day, 0 to 1439, read from a single clock read.
    /// </summary>
    private int NowMinute()
    {
        DateTime local = LocalNow;
        return local.Hour * 60 + local.Minute;
    }

    /// <summary>One colour per playlist, keyed by playlist and block id.</summary>
    private static Dictionary<Guid, string> ColorsOf(IEnumerable<CachedScheduleBlock> blocks) =>
        PlaylistPalette.Assign(blocks.Select(ColorKey));

    /// <summary>
    /// Both ColorsOf and every colour lookup use this key, so a lookup succeeds only for a block
    /// that was in the set passed to ColorsOf; here that set is always the whole program's blocks.
    /// </summary>
    private static Guid ColorKey(CachedScheduleBlock b) => PlaylistPalette.KeyOf(b.PlaylistId, b.Id);

    /// <summary>
    /// Minutes as a share of the day: 360 minutes gives 25.
    /// </summary>
    private static double Percent(int minutes) => minutes / MinutesPerDay * 100d;

    private static string Clock(TimeOnly t) => TimeRangeText.Clock(t);

    private static ShuffleRule Rule(CachedScheduleBlock b) => new(b.ShuffleOnLoad, b.ShuffleOnEnd);

    private static string EndClock(TimeOnly t) => TimeRangeText.EndClock(t);

    private string Range(int startMinute, int endMinute) => TimeRangeText.OfMinutes(_loc.Current.Player.Schedule.Schedule, startMinute, endMinute);

    private static bool IsAllDay(DailyWindow window) => TimeRangeText.IsAllDay(window.Start, window.End);

    /// <summary>
    /// Every multi-part sentence and badge title on this screen is joined with " · ".
    /// </summary>
    private static string Join(params string[] parts) => string.Join(" · ", parts);

    /// <summary>
    /// A start time that does not parse sorts as midnight, so such a block comes first in the
    /// legend.
    /// </summary>
    private static TimeOnly StartOf(CachedScheduleBlock b) =>
        TimeOnly.TryParse(b.StartTime, CultureInfo.InvariantCulture, out TimeOnly t) ? t : TimeOnly.MinValue;

    // ── the zone's blocks, as cards

    /// <summary>
    /// The zone's blocks as cards: those that can still play, and apart from
    /// them the ones paused or expired.
    /// </summary>
    public ScheduleBlocksView Blocks(ScheduleProgramData data, Guid zoneId)
    {
        Player_ScheduleScope.Player_Schedule_ScheduleScope s = _loc.Current.Player.Schedule.Schedule;
        // Colours come from all blocks, not just this zone's, so a block's colour matches the one
        // it has in the week view.
        Dictionary<Guid, string> colors = ColorsOf(data.Blocks);
        List<CachedScheduleBlock> zoneBlocks = data.Blocks.Where(b => b.ZoneId == zoneId).ToList();
        List<(DayOfWeek Day, IReadOnlyList<DaySoundSegment> Segments)> week = BlockHearing.Week(data.Blocks, zoneId, data.WorkingHoursJson, Today, Location);
        // Takes today's segments from the week and asks which blocks are in the loop at the
        // current minute; the week must contain an entry for today's weekday, or First throws.
        IReadOnlyList<CachedScheduleBlock> current = BlockHearing.InLoopAt(week.First(d => d.Day == Today.DayOfWeek).Segments, NowMinute());
        // Each block is paired with its state once, in BlockOrder's sequence, and both groups
        // below keep that sequence.
        List<(CachedScheduleBlock Block, BlockState State)> states = BlockOrder.Sort(zoneBlocks).Select(b => (b, StateOf(b))).ToList();
        // More than one block sharing the current minute means they play in turn, which adds a
        // detail to the "now" tag.
        bool inTurn = current.Count > 1;

        ScheduleBlockCard Card((CachedScheduleBlock Block, BlockState State) c) =>
            BlockCard(c.Block, c.State, current.Contains(c.Block), inTurn, colors, data, week);

        // Inactive and expired blocks are split out into their own group; Future and EmptyWindow
        // blocks stay with the live ones.
        IEnumerable<ScheduleBlockCard> live = states.Where(c => c.State is not (BlockState.Inactive or BlockState.Expired)).Select(Card);
        List<ScheduleBlockCard> disabled = states.Where(c => c.State is BlockState.Inactive or BlockState.Expired).Select(Card).ToList();
        // The count text is empty when the zone has no blocks, while the disabled-group heading is
        // formatted even for a count of 0.
        return new ScheduleBlocksView(
            zoneBlocks.Count == 0 ? "" : CountText.Format(zoneBlocks.Count, s.ZoneBlockCountOneFormat, s.ZoneBlockCountFormat),
            new ViewList<ScheduleBlockCard>(live),
            string.Format(s.DisabledGroupFormat, disabled.Count),
            new ViewList<ScheduleBlockCard>(disabled),
            zoneBlocks.Count == 0);
    }

    /// <summary>
    /// The checks run in order and the first match wins: a paused block shows as Inactive even if
    /// its dates have also run out.
    /// </summary>
    private BlockState StateOf(CachedScheduleBlock b)
    {
        if (!b.IsActive)
        {
            return BlockState.Inactive;
        }

        // Past its last date, and no part of it still running from the day before.
        if (DateOnly.TryParse(b.DateUntil, CultureInfo.InvariantCulture, out DateOnly until) && Today > until
            && ScheduleResolver.BlockStartDayAt(b.StartTime, b.EndTime, b.DaysActive, b.DateFrom, b.DateUntil, Now, Location) is null)
        {
            return BlockState.Expired;
        }

        // A start date that does not parse never makes a block Future.
        if (DateOnly.TryParse(b.DateFrom, CultureInfo.InvariantCulture, out DateOnly from) && Today < from)
        {
            return BlockState.Future;
        }

        // Both times must parse; equal start and end, such as 10:00 to 10:00, is an empty window
        // unless the end counts as end of day. Unparseable times fall through to Live.
        if (TimeOnly.TryParse(b.StartTime, CultureInfo.InvariantCulture, out TimeOnly start)
            && TimeOnly.TryParse(b.EndTime, CultureInfo.InvariantCulture, out TimeOnly end)
            && start == end && !ScheduleTime.IsEndOfDay(end))
        {
            return BlockState.EmptyWindow;
        }

        return BlockState.Live;
    }

    private ScheduleBlockCard BlockCard(CachedScheduleBlock b, BlockState state, bool isNow, bool inTurn, Dictionary<Guid, string> colors,
        ScheduleProgramData data, List<(DayOfWeek Day, IReadOnlyList<DaySoundSegment> Segments)> week)
    {
        Player_ScheduleScope.Player_Schedule_ScheduleScope s = _loc.Current.Player.Schedule.Schedule;
        // Inactive and expired blocks are drawn as switched off and lose their priority tag.
        bool off = state is BlockState.Inactive or BlockState.Expired;

        var tags = new List<ScheduleTag>();
        if (isNow)
        {
            // The in-turn detail is filled only when more than one block is in the loop right now.
            tags.Add(new ScheduleTag("audio-lines", s.CurrentBlock, ScheduleTagKind.Now, inTurn ? s.InTurn : ""));
        }

        if (b.HasPriority && !off)
        {
            tags.Add(new ScheduleTag("zap", s.Priority, ScheduleTagKind.Priority));
        }

        // Live gets no state tag; each other state gets exactly one.
        switch (state)
        {
            case BlockState.Inactive:
                tags.Add(new ScheduleTag("", s.Inactive, ScheduleTagKind.Off));
                break;
            case BlockState.Expired:
                tags.Add(new ScheduleTag("", s.Expired, ScheduleTagKind.Off));
                break;
            case BlockState.Future:
                tags.Add(new ScheduleTag("calendar-clock", string.Format(s.StartsOnFormat, ShortDate(b.DateFrom)), ScheduleTagKind.Planned));
                break;
            case BlockState.EmptyWindow:
                tags.Add(new ScheduleTag("alert-circle", s.EmptyWindow, ScheduleTagKind.Bad));
                break;
        }

        BlockWhen on = BlockWhen.Of(_loc, b.DaysActive, b.StartTime, b.EndTime);
        string color = colors[ColorKey(b)];
        // A playlist missing from the cache leaves playlist null, and BlockContent builds the
        // content from the block's label and playlist name alone.
        data.Playlists.TryGetValue(b.PlaylistId, out PlaylistContent? playlist);
        BlockContent content = BlockContent.Of(_loc, b.Label, b.PlaylistName, playlist);

        // Hear lines are built only for Live blocks; every other state gets an empty list. The
        // shuffle flag is set when either shuffle rule is on.
        return new ScheduleBlockCard(
            on.Days, on.Time, on.IsAllDay, on.EndsNextDay, on.NextDay, on.Spoken,
            NameOf(b), PlaylistPalette.Tint(color), PlaylistPalette.Edge(color),
            new ViewList<ScheduleTag>(tags),
            PlayModeText.Label(Rule(b), s),
            Rule(b) is { OnLoad: true } or { OnEnd: true },
            DateRange(b.DateFrom, b.DateUntil),
            content,
            new ViewList<ScheduleHearLine>(state == BlockState.Live ? BlockHearing.Lines(b, week, _loc) : new List<ScheduleHearLine>()),
            isNow,
            off);
    }

    // ── the zone's week

    /// <summary>
    /// The zone's week, day by day: what plays, when, and what is heard, with
    /// the company's hours beside it. "Today" is highlighted.
    ///
    /// <paramref name="hours"/> is read once by the caller, so that the hint
    /// above the timeline and the badge on it cannot disagree.
    /// </summary>
    public ScheduleWeekView Week(ScheduleProgramData data, Guid zoneId, ScheduleHoursView hours)
    {
        Player_ScheduleScope.Player_Schedule_ScheduleScope s = _loc.Current.Player.Schedule.Schedule;
        string json = data.WorkingHoursJson;

        // The state is read from the clock here, not from the passed-in hours, which serves only
        // for the hint; NoLimit and Unreadable hours mean there is nothing to draw against.
        WorkingHoursState hoursState = WorkingHoursStatus.At(json, Now, Location).State;
        bool hasHours = hoursState != WorkingHoursState.NoLimit && hoursState != WorkingHoursState.Unreadable;
        Dictionary<Guid, string> colors = ColorsOf(data.Blocks);
        List<CachedScheduleBlock> zoneBlocks = data.Blocks.Where(b => b.ZoneId == zoneId).ToList();
        // Silent-gap ranges grouped by identical range text, with the weekdays that share each
        // one.
        var hoursRows = new List<(string Range, List<DayOfWeek> Days)>();
        // Blocks with at least one heard or out-of-hours piece on any day this week; only these
        // reach the legend.
        var sayBare = new HashSet<CachedScheduleBlock>();
        var rows = new List<ScheduleDayRow>();
        var hasWindow = false;
        // Each flag is set once any day of the week shows that case and is never cleared.
        var overlap = new ScheduleOverlapKeys(false, false, false, false);

        // Walks the seven dates of the current Monday-to-Sunday week.
        foreach (DateOnly day in ThisWeek())
        {
            IReadOnlyList<DaySoundSegment> segments = DaySound.For(data.Blocks, zoneId, json, day, Location);
            // Silent gaps are collected only when the company has hours and the zone has at least
            // one block.
            foreach (DaySoundSegment gap in segments.Where(x => x.IsSilentGap && hasHours && zoneBlocks.Count > 0))
            {
                AddDay(hoursRows, Range(gap.StartMinute, gap.EndMinute), day.DayOfWeek);
            }

            // What is actually heard, window by window, with the blocks that
            // share a window named in turn.
            var windows = new List<string>();
            // Each merged run becomes text such as a range followed by one name, or by the in-turn
            // format naming all blocks sharing it.
            foreach ((int start, int end, IReadOnlyList<CachedScheduleBlock> playing) in Playing(segments))
            {
                hasWindow = true;
                List<string> names = playing.Select(NameOf).ToList();
                windows.Add(Range(start, end) + " " + (names.Count > 1 ? string.Format(s.SayInTurnFormat, JoinNames(names)) : names[0]));
            }

            // Every block, placed on its own lane in the minutes its days give it.
            List<List<LanePart>> layout = Lanes(zoneBlocks, day);

            // Bars are built lane by lane in layout order, and flat keeps that same order.
            List<List<ScheduleBar>> bars = layout
                .Select(lane => lane.Select(x => LaneBar(x.Block, x.Part, x.Lane, segments, colors)).ToList()).ToList();
            var flat = bars.SelectMany(l => l).ToList();

            // Because flat follows layout.SelectMany exactly, Zip pairs every lane part with the
            // bar built from it.
            foreach ((LanePart item, ScheduleBar bar) in layout.SelectMany(l => l).Zip(flat))
            {
                if (bar.Pieces.Any(static p => p.IsHeard || p.IsOutOfHours))
                {
                    sayBare.Add(item.Block);
                }
            }

            // ORs this day's cases into the week's flags with a copy of the record.
            overlap = overlap with
            {
                InTurn = overlap.InTurn || segments.Any(static x => x.IsInTurn),
                Priority = overlap.Priority || flat.Any(static b => b.HasPriority),
                NotHeard = overlap.NotHeard || flat.Any(static b => b.HasNotHeard),
                Paused = overlap.Paused || flat.Any(static b => b.IsPaused),
            };

            // The day's opening hours are shown only when the company has hours; otherwise the
            // cell is empty.
            string dayHours = hasHours ? HoursOn(json, day.DayOfWeek) : "";
            string said = windows.Count > 0 ? string.Join(", ", windows) : s.NoBroadcast;
            // The last text joins weekday, the day's hours when present and what is heard, giving
            // one sentence per row.
            rows.Add(new ScheduleDayRow(
                WeekdayName(day.DayOfWeek), $"{day.Day} {MonthName(day.Month)}", dayHours,
                day == Today,
                (dayHours.Length > 0 ? WeekdayName(day.DayOfWeek) + ", " + dayHours : WeekdayName(day.DayOfWeek)) + ": " + said,
                new ViewList<ScheduleSpan>(ClosedSpans(segments)),
                new ViewList<ScheduleLane>(bars.Select(l => new ScheduleLane(new ViewList<ScheduleBar>(l))))));
        }

        // The legend lists the blocks that sound, in order of when they start.
        var legend = new List<ScheduleLegendChip>();
        // Tracks colour keys already shown, so blocks sharing a key yield a single chip.
        var shown = new HashSet<Guid>();
        foreach (CachedScheduleBlock b in zoneBlocks.Where(sayBare.Contains).OrderBy(StartOf))
        {
            Guid key = ColorKey(b);
            if (shown.Add(key))
            {
                legend.Add(new ScheduleLegendChip(NameOf(b), PlaylistPalette.Tint(colors[key]), PlaylistPalette.Edge(colors[key])));
            }
        }

        // Silent-gap hours are listed only when some window plays this week; each group reads like
        // "Monday, Tuesday 00:00 - 08:00", and the groups are joined with " · ".
        string hoursNote = hasWindow ? Join(hoursRows.Select(g => string.Join(", ", g.Days.Select(WeekdayName)) + " " + g.Range).ToArray()) : "";
        // The lane rule text appears when any day has blocks in turn or not heard.
        return new ScheduleWeekView(
            new ViewList<ScheduleDayRow>(rows), new ViewList<ScheduleLegendChip>(legend), ShowKeys: hasHours, hoursNote, hours.Hint,
            overlap, overlap.InTurn || overlap.NotHeard ? s.LaneRule : "");
    }

    /// <summary>
    /// Splits each block into its parts on this date and drops parts with no length, so every bar
    /// has a positive width; LaneLayout then assigns each part a lane.
    /// </summary>
    private static List<List<LanePart>> Lanes(List<CachedScheduleBlock> blocks, DateOnly day)
    {
        List<LanePart> placed = LaneLayout
            .Assign(
                blocks.SelectMany(b => ScheduleResolver.BlockPartsOn(b.StartTime, b.EndTime, b.DaysActive, b.DateFrom, b.DateUntil, day)
                                                  .Where(p => p.EndMinute > p.StartMinute)
                                                  .Select(p => (Block: b, Part: p))),
                x => x.Part, x => x.Block.Id)
            .Select(x => new LanePart(x.Item1.Block, x.Item1.Part, x.Item2))
            .ToList();
        // At least one lane always exists, so an empty day still gets one empty row; lanes 0 and 2
        // in use gives 3 lanes with lane 1 empty.
        int lanes = Math.Max(placed.Select(x => x.Lane + 1).DefaultIfEmpty(1).Max(), 1);
        return Enumerable.Range(0, lanes)
            .Select(i => placed.Where(x => x.Lane == i).ToList()).ToList();
    }

    /// <summary>The closed stretches of the day, merged, as percentages of it.</summary>
    internal static IEnumerable<ScheduleSpan> ClosedSpans(IReadOnlyList<DaySoundSegment> segments)
    {
        // Consecutive closed segments are merged from the first start to the last end; an open
        // segment ends the run. Closed 0 to 480 and 480 to 540, then open, gives a span at 0% with
        // width 37.5%.
        int? start = null;
        int end = 0;
        foreach (DaySoundSegment seg in segments)
        {
            if (!seg.IsOpen)
            {
                start ??= seg.StartMinute;
                end = seg.EndMinute;
                continue;
            }

            if (start is int from)
            {
                yield return new ScheduleSpan(Percent(from), Percent(end - from));
            }

            start = null;
        }

        // A closed run reaching the end of the list is emitted here; closed from 1080 to 1440
        // gives a span at 75% with width 25%.
        if (start is int last)
        {
            yield return new ScheduleSpan(Percent(last), Percent(end - last));
        }
    }

    /// <summary>
    /// The stretches where something plays, adjacent segments that hear the
    /// same blocks merged into one.
    /// </summary>
    private static IEnumerable<(int Start, int End, IReadOnlyList<CachedScheduleBlock> Heard)> Playing(IReadOnlyList<DaySoundSegment> segments)
    {
        (int Start, int End, IReadOnlyList<CachedScheduleBlock> Heard)? run = null;
        // A segment that plays nothing ends the current run.
        foreach (DaySoundSegment seg in segments)
        {
            if (!seg.IsPlaying)
            {
                if (run is { } done)
                {
                    yield return done;
                }

                run = null;
                continue;
            }

            // Merges only when touching and hearing the same blocks in the same order: 480 to 600
            // hearing A, then 600 to 720 hearing A, gives 480 to 720; 720 to 780 hearing A and B
            // starts a new run.
            if (run is { } open && open.End == seg.StartMinute && open.Heard.SequenceEqual(seg.Heard))
            {
                run = (open.Start, seg.EndMinute, open.Heard);
                continue;
            }

            if (run is { } previous)
            {
                yield return previous;
            }

            run = (seg.StartMinute, seg.EndMinute, seg.Heard);
        }

        if (run is { } last)
        {
            yield return last;
        }
    }

    private ScheduleBar LaneBar(CachedScheduleBlock b, DailyWindow.DayPart part, int lane, IReadOnlyList<DaySoundSegment> segments, Dictionary<Guid, string> colors)
    {
        Player_ScheduleScope.Player_Schedule_ScheduleScope s = _loc.Current.Player.Schedule.Schedule;
        string color = colors[ColorKey(b)];
        string tint = PlaylistPalette.Tint(color);
        string edge = PlaylistPalette.Edge(color);

        var runs = new List<(int Start, int End, SchedulePieceKind Kind)>();
        var inTurn = new List<CachedScheduleBlock>();
        var notHeard = new List<CachedScheduleBlock>();
        // A paused block is one single Paused piece over its whole part, whatever the segments
        // say.
        if (!b.IsActive)
        {
            runs.Add((part.StartMinute, part.EndMinute, SchedulePieceKind.Paused));
        }
        else
        {
            // Takes the segments that overlap this part and cover this block.
            foreach (DaySoundSegment seg in segments.Where(x => x.StartMinute < part.EndMinute && x.EndMinute > part.StartMinute && x.Covering.Contains(b)))
            {
                // A closed segment is out of hours; an open one is heard when the block sounds in
                // it, and not heard otherwise.
                var kind = !seg.IsOpen ? SchedulePieceKind.OutOfHours : seg.Sounds(b) ? SchedulePieceKind.Heard : SchedulePieceKind.NotHeard;
                if (kind == SchedulePieceKind.Heard)
                {
                    // Partners exclude the block itself and blocks of the same playlist; AddNew
                    // keeps each once, in first-seen order.
                    AddNew(inTurn, seg.Heard.Where(h => h != b && h.PlaylistId != b.PlaylistId));
                }
                if (kind == SchedulePieceKind.NotHeard)
                {
                    // While not heard, records which priority blocks were heard instead.
                    AddNew(notHeard, seg.PriorityHeard);
                }

                // Clip the segment to this block's part so the pieces tile the
                // bar. Coalesce adjacency only within this block.
                int start = Math.Max(seg.StartMinute, part.StartMinute);
                int end = Math.Min(seg.EndMinute, part.EndMinute);
                // Runs of the same kind that touch are joined: heard 480 to 600, then heard 600 to
                // 660, becomes heard 480 to 660.
                if (runs.Count > 0 && runs[^1].Kind == kind && runs[^1].End == start)
                {
                    (int previousStart, _, SchedulePieceKind previousKind) = runs[^1];
                    runs[^1] = (previousStart, end, previousKind);
                }
                else
                {
                    runs.Add((start, end, kind));
                }
            }
        }

        // Pieces are placed as shares of this bar, not of the day: a part from 480 to 720 is 240
        // wide, so a run from 600 to 720 sits at 50% with width 50%.
        double width = part.EndMinute - part.StartMinute;
        var pieces = runs.Select((r, i) => new ScheduleBarPiece((r.Start - part.StartMinute) / width * 100d, (r.End - r.Start) / width * 100d, r.Kind,
            i == 0, i == runs.Count - 1, tint, edge)).ToList();

        string name = NameOf(b);
        string range = Range(part.StartMinute, part.EndMinute);
        var notHeardRuns = runs.Where(static r => r.Kind == SchedulePieceKind.NotHeard).ToList();
        var outOfHoursRuns = runs.Where(static r => r.Kind == SchedulePieceKind.OutOfHours).ToList();
        // All not heard means active, at least one not-heard run and no heard run; out-of-hours
        // runs may still be present.
        bool allNotHeard = b.IsActive && notHeardRuns.Count > 0 && runs.All(r => r.Kind != SchedulePieceKind.Heard);
        string notHeardRanges = string.Join(", ", notHeardRuns.Select(r => Range(r.Start, r.End)));
        // The tooltip starts with the name, marked as priority when it has it, and the range; the
        // notes below are added in order.
        var sentence = new List<string> { b.HasPriority ? name + ", " + s.Priority : name, range };
        if (!b.IsActive)
        {
            sentence.Add(s.PausedNote);
        }

        if (inTurn.Count > 0)
        {
            sentence.Add(string.Format(s.TipInTurnFormat, JoinNames(inTurn.Select(NameOf))));
        }

        if (notHeardRuns.Count > 0)
        {
            sentence.Add(PriorityText(s.HearNotHeardFormat, s.HearNotHeardManyFormat, notHeardRanges, notHeard));
        }

        // Out of hours is said plainly when every run is out of hours, and with its ranges when
        // only some are.
        if (outOfHoursRuns.Count == runs.Count && runs.Count > 0)
        {
            sentence.Add(s.OutOfHours);
        }
        else if (outOfHoursRuns.Count > 0)
        {
            sentence.Add(string.Format(s.OutOfHoursRangesFormat, string.Join(", ", outOfHoursRuns.Select(r => Range(r.Start, r.End)))));
        }

        // The range is shown on the bar only when the part lasts at least 360 minutes. The
        // not-heard text is empty with no such run, the short form when all is not heard, and the
        // ranges otherwise.
        return new ScheduleBar(
            Lane: lane, LeftPercent: Percent(part.StartMinute), WidthPercent: Percent(part.EndMinute - part.StartMinute),
            Name: name, Range: range,
            NotHeard: notHeardRuns.Count == 0 ? "" : allNotHeard ? s.NotHeard : string.Format(s.NotHeardRangesFormat, notHeardRanges),
            Tip: Join(sentence.ToArray()), ShowRange: (part.EndMinute - part.StartMinute) >= MinutesForRange,
            HasPriority: b.HasPriority, IsPaused: !b.IsActive, IsAllNotHeard: allNotHeard,
            Tint: tint, Edge: edge, Pieces: new ViewList<ScheduleBarPiece>(pieces));
    }

    /// <summary>
    /// The order of the checks in StateOf, not the order here, decides which state a block gets.
    /// </summary>
    private enum BlockState
    {
        Live,
        Inactive,
        Expired,
        Future,
        EmptyWindow
    }

    /// <summary>
    /// One block's part on a given day, together with the lane it was placed in.
    /// </summary>
    private sealed record LanePart(CachedScheduleBlock Block, DailyWindow.DayPart Part, int Lane);

    /// <summary>Singular or plural as the count demands.</summary>
    private string PriorityText(string one, string many, string ranges, IReadOnlyCollection<CachedScheduleBlock> who)
        => BlockHearing.PriorityText(_loc, one, many, ranges, who);

    private string JoinNames(IEnumerable<string> names) => BlockHearing.JoinNames(_loc, names);

    /// <summary>
    /// Appends only blocks not already present, so the list keeps first-seen order without
    /// duplicates.
    /// </summary>
    private static void AddNew(List<CachedScheduleBlock> into, IEnumerable<CachedScheduleBlock> blocks)
    {
        foreach (CachedScheduleBlock b in blocks)
        {
            if (!into.Contains(b))
            {
                into.Add(b);
            }
        }
    }

    /// <summary>
    /// No openings that day reads as closed; an all-day window reads as open 24 hours, and several
    /// openings are joined with ", ".
    /// </summary>
    private string HoursOn(string json, DayOfWeek day)
    {
        Player_ScheduleScope.Player_Schedule_ScheduleScope s = _loc.Current.Player.Schedule.Schedule;
        IReadOnlyList<DailyWindow> openings = WorkingHoursStatus.OpeningsOn(json, day);
        return openings.Count == 0 ? s.StatusClosed : string.Join(", ", openings.Select(w => IsAllDay(w) ? s.Open24h : Clock(w.Start) + " - " + EndClock(w.End)));
    }

    /// <summary>
    /// Groups weekdays by identical range text: Monday and Tuesday both silent from 00:00 to 08:00
    /// share one entry, and a day is never added twice.
    /// </summary>
    private static void AddDay(List<(string Range, List<DayOfWeek> Days)> rows, string range, DayOfWeek day)
    {
        (_, List<DayOfWeek>? days) = rows.FirstOrDefault(r => r.Range == range);
        // FirstOrDefault on a tuple list gives a default tuple with a null list when no entry has
        // this range.
        if (days is null)
        {
            rows.Add((range, [day]));
        }
        else if (!days.Contains(day))
        {
            days.Add(day);
        }
    }

    // ── the announcements the zone hears, and what each one is waiting for

    /// <summary>
    /// The zone's announcements, whichever playlist carries them, with the
    /// scheduled ones first and then in order of their next airing.
    /// </summary>
    public ScheduleAnnouncementsView Announcements(ScheduleProgramData data, Guid zoneId, IReadOnlyList<ScheduleZone> zones)
    {
        Player_AnnouncementScope.Player_Announcement_AnnouncementScope announcements = _loc.Current.Player.Announcement.Announcement;
        string json = data.WorkingHoursJson;
        // Keeps announcements that target this zone, whichever playlist carries them.
        List<CachedAnnouncement> ours = data.Announcements.Where(x => AnnouncementPlan.Targets(x, zoneId)).ToList();
        // Counts those that play at any time on the player's current date.
        int today = ours.Count(x => AnnouncementPlan.PlaysOn(x, json, Today, Location));
        string todayCount = today > 0 ? string.Format(announcements.TodayCountFormat, today) : announcements.TodayNoneScheduled;

        // Scheduled rows come first, then not-yet-started, then the rest; within each group rows
        // are ordered by next airing.
        IEnumerable<ScheduleAnnouncementRow> rows = ours
            .Select(x => (Item: x, Outlook: AnnouncementPlan.OutlookAt(x, json, Now, Location)))
            .OrderBy(x => x.Outlook.State switch { AnnouncementState.Scheduled => 0, AnnouncementState.NotStarted => 1, _ => 2 })
            .ThenBy(x => x.Outlook.Next)
            .Select(x => AnnouncementRow(x.Item, x.Outlook, zones));
        return new ScheduleAnnouncementsView(todayCount, new ViewList<ScheduleAnnouncementRow>(rows));
    }

    private ScheduleAnnouncementRow AnnouncementRow(CachedAnnouncement announcement, AnnouncementOutlook outlook, IReadOnlyList<ScheduleZone> zones)
    {
        Player_ScheduleScope.Player_Schedule_ScheduleScope s = _loc.Current.Player.Schedule.Schedule;
        Player_AnnouncementScope.Player_Announcement_AnnouncementScope announcements = _loc.Current.Player.Announcement.Announcement;

        string when = "";
        bool nextIsToday = false;
        ScheduleTag? tag = null;
        switch (outlook.State)
        {
            case AnnouncementState.Scheduled:
                // Scheduled must carry Next; it is converted into the player's zone before the
                // date and time are read.
                DateTime local = TimeZoneInfo.ConvertTime(outlook.Next!.Value, Location).DateTime;
                nextIsToday = DateOnly.FromDateTime(local) == Today;
                string time = local.ToString("HH:mm", CultureInfo.InvariantCulture);
                // An airing today uses the "next" pill format with the time; a later one shows
                // weekday and time.
                when = nextIsToday ? string.Format(announcements.NextPillFormat, time) : WeekdayName(local.DayOfWeek) + " " + time;
                break;

            case AnnouncementState.NotStarted:
                // NotStarted must carry StartDate, shown as a short date.
                tag = new ScheduleTag("calendar-clock", string.Format(s.StartsOnFormat, ShortDate(outlook.StartDate!.Value)), ScheduleTagKind.Planned);
                break;

            case AnnouncementState.Expired:
                tag = new ScheduleTag("", s.Expired, ScheduleTagKind.Off);
                break;

            case AnnouncementState.NoInterval:
                tag = new ScheduleTag("", announcements.NoInterval, ScheduleTagKind.Off);
                break;

            case AnnouncementState.OutOfHours:
                tag = new ScheduleTag("", s.OutOfHours, ScheduleTagKind.Off);
                break;

            case AnnouncementState.NoTicksLeft:
                tag = new ScheduleTag("", announcements.NoTicksLeft, ScheduleTagKind.Off);
                break;

            case AnnouncementState.NoOccurrence:
                tag = new ScheduleTag("", announcements.NoOccurrence, ScheduleTagKind.Off);
                break;

            // Any other state leaves both the time and the tag empty.
            default:
                break;
        }

        var sentence = new List<string> { WindowOf(announcement) };
        // The pattern is false for null as well as for zero or less, so no interval note is added
        // then.
        if (announcement.IntervalMinutes is > 0)
        {
            sentence.Add(string.Format(announcements.EveryMinFormat, announcement.IntervalMinutes));
        }

        sentence.Add(CountText.Format(announcement.TrackCount, announcements.FilesCountOneFormat, announcements.FilesCountFormat));
        sentence.Add(DateRange(announcement.StartDate, announcement.EndDate));

        // The zones it speaks in, said only when the account has more than one.
        if (zones.Count > 1)
        {
            // When the target list does not parse, no zone names are added.
            Guid[] targets = AnnouncementTargets.Parse(announcement.TargetZoneIds) ?? [];
            // Names keep the order of zones, so they follow Zones' name order when that list came
            // from Zones.
            List<string> where = zones.Where(z => targets.Contains(z.Id)).Select(z => z.Name).ToList();
            if (where.Count > 0)
            {
                sentence.Add(string.Join(", ", where));
            }
        }

        // Only Scheduled and NotStarted announcements are shown as on; every other state is drawn
        // as switched off.
        return new ScheduleAnnouncementRow(announcement.Name, when, nextIsToday, tag, Join(sentence.ToArray()), new ViewList<ScheduleDayChip>(Chips(announcement.DaysActive)),
            IsOff: outlook.State is not AnnouncementState.Scheduled and not AnnouncementState.NotStarted);
    }

    /// <summary>The announcement's daily window, in plain words: "Every day, 00:00-23:59".</summary>
    private string WindowOf(CachedAnnouncement a) => TimeRangeText.OfWindow(_loc.Current.Player.Schedule.Schedule, a.StartTime, a.EndTime);
}

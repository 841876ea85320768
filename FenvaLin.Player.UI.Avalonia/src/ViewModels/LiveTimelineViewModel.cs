/*
 * Builds a bindable view of today's schedule: one row per zone, with blocks placed as percentages
 * of a trimmed hour span. Refresh clears every collection and reads the sync state. It builds the
 * zone rows, lanes and colors, then computes the visible span. It then fills hour markers, axis
 * labels, blocks and legend, all of which read the span fields. A 30-second dispatcher timer moves
 * the now-line and, once the local date changes, calls Refresh again with the sync and
 * localization kept from the last call. Dispose sets a flag that the tick checks, then stops the
 * timer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Avalonia.Media;
using Avalonia.Threading;
using FenvaLin.Player.Core.Scheduling;
using FenvaLin.Player.Core.Sync;
using FenvaLin.Player.Localization;
using DayPart = FenvaLin.Player.Core.Scheduling.DailyWindow.DayPart;

namespace FenvaLin.Player.UI.Avalonia.ViewModels;

/// <summary>
/// Colored timeline — schedule blocks placed on a 24-hour grid.
/// </summary>
public sealed class LiveTimelineViewModel : ObservableObject, IDisposable
{
    private readonly TimeProvider _clock;
    /// <summary>
    /// Every date, label and now-line calculation reads this, so a supplied TimeProvider controls
    /// all of them.
    /// </summary>
    private DateTime LocalNow => _clock.GetLocalNow().DateTime;

    public ObservableCollection<TimelineZoneRowViewModel> Zones { get; } = [];
    public ObservableCollection<TimelineHourMarkerViewModel> Hours { get; } = [];
    public ObservableCollection<TimelineLegendItemViewModel> Legend { get; } = [];
    public ObservableCollection<TimelineHourMarkerViewModel> AxisHours { get; } = [];
    /// <summary>
    /// BuildAxisHours divides the span into AxisLabelCount - 1 intervals, so at most this many
    /// labels appear.
    /// </summary>
    private const int AxisLabelCount = 5;

    private string _titleLabel = "";

    private string _dateLabel = "";

    private string _metaLabel = "";

    private double _nowPercent;

    private string _nowClockLabel = "";

    private bool _showNowLine;

    private bool _hasContent;

    private TimelineInTurnLegend? _inTurnLegend;

    /// <summary>
    /// Composite format taking the current HH:mm as {0}; replaced by the localized format on each
    /// Refresh that has sync data.
    /// </summary>
    private string _nowTimeFormat = "{0}";
    /// <summary>
    /// Width of each hour label box in percent of the row; Marker uses it to keep labels inside
    /// 0–100.
    /// </summary>
    private const double MarkerWidth = 8.0;

    public string TitleLabel
    {
        get => _titleLabel;
        set => SetField(ref _titleLabel, value);
    }

    public string DateLabel
    {
        get => _dateLabel;
        set => SetField(ref _dateLabel, value);
    }

    public string MetaLabel
    {
        get => _metaLabel;
        set => SetField(ref _metaLabel, value);
    }

    public double NowPercent
    {
        get => _nowPercent;
        set => SetField(ref _nowPercent, value);
    }

    public string NowClockLabel
    {
        get => _nowClockLabel;
        set => SetField(ref _nowClockLabel, value);
    }

    public bool ShowNowLine
    {
        get => _showNowLine;
        set => SetField(ref _showNowLine, value);
    }

    /// <summary>
    /// Whether the timeline has visible blocks.
    /// </summary>
    public bool HasContent
    {
        get => _hasContent;
        set => SetField(ref _hasContent, value);
    }

    public TimelineInTurnLegend? InTurnLegend
    {
        get => _inTurnLegend;
        set => SetField(ref _inTurnLegend, value);
    }

    /// <summary>Bounds of the visible span, in hours.</summary>
    private double _maxHour = 24;
    /// <summary>
    /// Defaults of 0 and 24 describe a full day until SetSpan runs.
    /// </summary>
    private double _minHour;

    /// <summary>Total hours on the shared time axis; used as the header time-label scale.</summary>
    private double _totalHours = 24;

    /// <summary>Colors by playlist (or, without a playlist, by block).</summary>
    private readonly Dictionary<Guid, string> _playlistColor = [];
    private DispatcherTimer? _nowTimer;
    private bool _disposed;
    /// <summary>Sync and language retained from the latest refresh — rows and titles rebuild from these in the day rollover.</summary>
    private SyncState? _lastSync;
    private ILocalizationService? _lastLoc;
    /// <summary>Day the rows were built for.</summary>
    private DateOnly _lastRefreshDay;

    public LiveTimelineViewModel(TimeProvider? clock = null)
    {
        // Without a clock, the system clock is used.
        _clock = clock ?? TimeProvider.System;
    }

    /// <summary>Rebuilds the timeline.</summary>
    public void Refresh(SyncState? sync, ILocalizationService loc)
    {
        // Stored before the null check, so the midnight rollover in UpdateNowLine can call Refresh
        // again even after a null sync.
        _lastSync = sync;
        _lastLoc = loc;
        Zones.Clear();
        Hours.Clear();
        AxisHours.Clear();
        Legend.Clear();
        _playlistColor.Clear();
        var sched = loc.Current.Player.Schedule.Schedule;
        TitleLabel = sched.LiveTimeline;
        _lastRefreshDay = DateOnly.FromDateTime(LocalNow);

        // With no sync data the collections stay empty, and the now-line and any running timer are
        // left as they were.
        if (sync is null)
        {
            HasContent = false;
            return;
        }

        _nowTimeFormat = sched.NowTimeFormat;
        UpdateDateLabel();

        var today = DateOnly.FromDateTime(LocalNow);
        _lastRefreshDay = today;

        // Rows, lanes and Zones share one index order, sorted by name; BuildBlocks pairs Zones[i]
        // with lanes[i] on that basis.
        var rows = ZoneRows(sync, loc, today);

        AssignColors(sync);

        // Lane assignment is per zone row — zones overlap independently.
        var lanes = rows
            .Select(row => TimelineLanes.Of(row.Id, row.All, row.Blocks, today, _clock.LocalTimeZone))
            .ToList();
        for (var i = 0; i < rows.Count; i++)
        {
            // An empty row still gets one lane; otherwise the count is the highest lane index plus
            // one.
            Zones.Add(new TimelineZoneRowViewModel
            {
                ZoneId = rows[i].Id,
                ZoneName = rows[i].Name,
                LaneCount = lanes[i].Count == 0 ? 1 : lanes[i].Max(x => x.Lane) + 1
            });
        }

        // The span must be set before the builders below, which all read _minHour and _totalHours.
        SetSpan(rows, sync, today);
        BuildHours();
        BuildAxisHours(MarkerWidth);
        BuildBlocks(lanes, loc);
        BuildLegend(rows, sched.PlaylistFallback);

        // Counts today's day-parts, so a block split into two parts counts twice.
        var blockCount = rows.Sum(r => r.Blocks.Count);
        MetaLabel = string.Format(sched.TimelineMetaFormat, Zones.Count, blockCount);

        // Zones with no parts today still leave HasContent false.
        HasContent = Zones.Count > 0 && blockCount > 0;
        UpdateNowLine();
        // Restarting resets the 30-second phase to the moment of this refresh.
        RestartNowTimer();
    }

    private sealed record ZoneParts(Guid Id, string Name,
        List<(ScheduleBlockDto Block, DayPart Part)> Blocks,
        IReadOnlyList<ScheduleBlockDto> All);

    /// <summary>
    /// One row per zone, sorted by name — a zone without blocks today still
    /// appears, empty.
    /// </summary>
    private static List<ZoneParts> ZoneRows(SyncState sync, ILocalizationService loc, DateOnly today)
    {
        // Zones from the zone map come first, then schedule keys not already listed.
        var zoneIds = new List<Guid>();
        if (sync.Zones is not null)
        {
            zoneIds.AddRange(sync.Zones.Keys);
        }

        if (sync.Schedules is not null)
        {
            zoneIds.AddRange(sync.Schedules.Keys.Where(id => !zoneIds.Contains(id)));
        }

        // Blocks holds today's active parts, while All holds every block of the zone for the lane
        // calculation.
        return zoneIds
            .Select(id => new ZoneParts(
                id,
                ZoneNameOf(id, sync, loc),
                sync.Schedules is not null && sync.Schedules.TryGetValue(id, out var blocks) && blocks is not null
                    ? PartsOn(blocks, today)
                    : [],
                sync.Schedules is not null && sync.Schedules.TryGetValue(id, out var allBlocks) && allBlocks is not null
                    ? allBlocks
                    : []))
            .OrderBy(z => z.Name, StringComparer.CurrentCultureIgnoreCase)
            .ToList();
    }

    /// <summary>
    /// Takes the colors from the shared playlist palette, so a playlist keeps
    /// its color wherever it appears.
    /// </summary>
    private void AssignColors(SyncState sync)
    {
        foreach (var (playlistId, color) in PlaylistPalette.Of(sync))
        {
            _playlistColor[playlistId] = color;
        }
    }

    /// <summary>
    /// The visible span — from the earliest block start through the latest finish,
    /// one hour of margin each side. The 24-hour day is mostly empty off hours;
    /// the grid shows only the span the schedule uses.
    /// </summary>
    private void SetSpan(List<ZoneParts> rows, SyncState sync, DateOnly today)
    {
        // Starting inverted means any part widens the range. With no parts at all, first ends as
        // max(0, 23) = 23 and last as min(24, 1) = 1, which the check below resets to 0–24.
        double first = 24, last = 0;
        foreach (var (_, part) in rows.SelectMany(r => r.Blocks))
        {
            first = Math.Min(first, part.StartMinute / 60.0);
            last = Math.Max(last, part.EndMinute / 60.0);
        }

        // Active announcements widen the span even though they are not drawn as blocks here.
        if (sync.Announcements is not null)
        {
            foreach (var a in sync.Announcements)
            {
                if (!a.IsActive)
                {
                    continue;
                }

                foreach (var part in ScheduleResolver.AnnouncementPartsOn(
                             a.StartTime, a.EndTime, a.DaysActive, a.StartDate, a.EndDate, today))
                {
                    first = Math.Min(first, part.StartMinute / 60.0);
                    last = Math.Max(last, part.EndMinute / 60.0);
                }
            }
        }

        // Example: parts from 09:30 to 17:15 give floor(9.5) - 1 = 8 and ceil(17.25) + 1 = 19, so
        // the span is 8–19 and _totalHours is 11.
        first = Math.Max(0, Math.Floor(first) - 1);
        last = Math.Min(24, Math.Ceiling(last) + 1);
        if (last <= first)
        {
            first = 0;
            last = 24;
        }

        _minHour = first;
        _maxHour = last;
        _totalHours = last - first;
    }

    private void BuildHours()
    {
        // SetSpan leaves whole-hour bounds, so both ends get a marker; a span of 8–19 gives 12
        // markers.
        for (var h = (int)_minHour; h <= (int)_maxHour; h++)
        {
            Hours.Add(Marker(h, first: h == (int)_minHour, last: h == (int)_maxHour, markerWidth: MarkerWidth));
        }
    }

    private TimelineHourMarkerViewModel Marker(int hour, bool first, bool last, double markerWidth)
    {
        // Edge labels hug their gridline; interior labels center on it.
        double left;
        TextAlignment align;
        if (first)
        {
            left = 0;
            align = TextAlignment.Left;
        }
        else if (last)
        {
            left = 100 - markerWidth;
            align = TextAlignment.Right;
        }
        else
        {
            // Example: hour 10 in span 8–19 gives 2 * 100 / 11 ≈ 18.18, minus half the 8% width,
            // so left is about 14.18%. The clamp keeps the box inside the row.
            left = Math.Clamp(((hour - _minHour) * 100.0 / _totalHours) - markerWidth / 2, 0, 100 - markerWidth);
            align = TextAlignment.Center;
        }

        return new TimelineHourMarkerViewModel
        {
            Label = $"{hour:00}:00",
            LeftPercent = left,
            WidthPercent = markerWidth,
            Alignment = align,
        };
    }

    private void BuildBlocks(List<List<TimelineLanePart>> rows, ILocalizationService loc)
    {
        // Block width = the minutes it airs, mapped onto the visible span.
        var fallback = loc.Current.Player.Schedule.Schedule.BlockFallback;
        for (var i = 0; i < rows.Count; i++)
        {
            var zone = Zones[i];
            foreach (var lanePart in rows[i])
            {
                // The fourth element of the lane part is not needed here.
                var (b, p, lane, _, isAllNotHeard) = lanePart;
                var startMinute = p.StartMinute;
                var endMinute = p.EndMinute;
                // Example: 09:30–10:30 in span 8–19 gives left 1.5 * 100 / 11 ≈ 13.64% and width
                // 100 / 11 ≈ 9.09%. Below, left is floored at 0 and width at 0.5% so very short
                // parts stay visible.
                var left = ((startMinute / 60.0) - _minHour) * 100 / _totalHours;
                var width = ((endMinute - startMinute) / 60.0) * 100 / _totalHours;
                var name = ZoneListNames.NameOf(b, fallback);
                zone.Blocks.Add(new TimelineBlockViewModel
                {
                    PlaylistId = b.PlaylistId,
                    StartMinute = startMinute,
                    EndMinute = endMinute,
                    Name = $"{name}, {TimeRangeText.Of(loc.Current.Player.Schedule.Schedule, b.StartTime, b.EndTime, " - ")}",
                    Label = $"{name} · {TimeRangeText.Of(loc.Current.Player.Schedule.Schedule, b.StartTime, b.EndTime, " - ")}",

                    LeftPercent = Math.Max(0, left),
                    WidthPercent = Math.Max(0.5, width),
                    ColorBrush = SolidColorBrush.Parse(ColorOf(b)),
                    IsInactive = !b.IsActive,
                    HasPriority = b.HasPriority,
                    Lane = lane,
                    NotHeard = lanePart.NotHeardPercent()
                        .Select(piece => new TimelinePieceViewModel(piece.Item1, piece.Item2))
                        .ToList(),
                    IsAllNotHeard = isAllNotHeard
                });
            }
        }
    }

    /// <summary>
    /// One entry per distinct color key, in the order the blocks are read.
    /// </summary>
    private void BuildLegend(List<ZoneParts> rows, string playlistFallback)
    {
        // Keyed by ColorKey, so blocks of one playlist give one entry, named after the first such
        // block read.
        var seen = new HashSet<Guid>();
        foreach (var (b, _) in rows.SelectMany(r => r.Blocks))
        {
            if (seen.Add(ColorKey(b)))
            {
                Legend.Add(new TimelineLegendItemViewModel
                {
                    Color = SolidColorBrush.Parse(ColorOf(b)),
                    Name = ZoneListNames.NameOf(b, playlistFallback)
                });
            }
        }
    }

    /// <summary>
    /// Playlist blocks share a playlist's color. Blocks without a playlist
    /// each keep their own block's color.
    /// </summary>
    private static Guid ColorKey(ScheduleBlockDto b)
        => b.PlaylistId != Guid.Empty ? b.PlaylistId : b.Id;

    /// <summary>
    /// Keys missing from the palette fall back to gray.
    /// </summary>
    private string ColorOf(ScheduleBlockDto b)
        => _playlistColor.TryGetValue(ColorKey(b), out var c) ? c : "#888";

    private void RestartNowTimer()
    {
        if (_nowTimer is null)
        {
            // Created once and reused; the Tick handler is attached only here.
            _nowTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(30) };
            _nowTimer.Tick += (_, _) => UpdateNowLine();
        }

        _nowTimer.Stop();
        _nowTimer.Start();
    }

    /// <summary>
    /// Evenly spaced time labels across the visible span, always including the
    /// first and last; a repeated hour is skipped.
    /// </summary>
    private void BuildAxisHours(double markerWidth)
    {
        AxisHours.Clear();
        // No labels for an empty span.
        if (_totalHours <= 0)
        {
            return;
        }

        const int intervals = AxisLabelCount - 1;
        var seen = new HashSet<int>();
        for (var i = 0; i <= intervals; i++)
        {
            // Example: span 8–19 (11 hours) gives 8, 10.75→11, 13.5→14 (Math.Round rounds halves
            // to even), 16.25→16 and 19.
            var hour = (int)Math.Round(_minHour + (_totalHours * i / intervals));
            if (seen.Add(hour))
            {
                AxisHours.Add(Marker(hour, first: i == 0, last: i == intervals, markerWidth: markerWidth));
            }
        }
    }

    private void UpdateDateLabel()
    {
        // HH:mm is a 24-hour clock, formatted with the current culture.
        var time = LocalNow.ToString("HH:mm");
        DateLabel = string.Format(_nowTimeFormat, time);
        NowClockLabel = time;
    }

    private void UpdateNowLine()
    {
        if (_disposed)
        {
            return; // the timer can still tick after Dispose
        }

        // Crossing midnight rebuilds the rows and their day-parts onto the new date.
        if (DateOnly.FromDateTime(LocalNow) != _lastRefreshDay && _lastLoc is not null)
        {
            // Refresh recomputes the rows and span and calls UpdateNowLine itself, so this tick
            // stops here.
            Refresh(_lastSync, _lastLoc);
            return;
        }

        UpdateDateLabel();
        var now = LocalNow;
        // Minute precision. Example: 14:45 is 14.75 hours, which in span 8–19 gives (6.75 * 100) /
        // 11 ≈ 61.36%.
        var hours = now.Hour + (now.Minute / 60.0);
        var percent = (hours - _minHour) * 100 / _totalHours;
        // Outside the visible span the line is hidden.
        if (percent is < 0 or > 100)
        {
            ShowNowLine = false;
            return;
        }

        NowPercent = percent;
        ShowNowLine = true;
    }

    private static string ZoneNameOf(Guid zid, SyncState? sync, ILocalizationService loc)
    {
        if (sync?.Zones is null)
        {
            // Without a zone map, the first eight characters of the GUID plus an ellipsis serve as
            // the name.
            return zid.ToString()[..8] + "…";
        }

        // A known zone with no name gets the localized generic zone label; an unknown id gets the
        // shortened GUID.
        return sync.Zones.TryGetValue(zid, out var z) ? (z.Name ?? loc.Current.Player.Shell.Common.Zone) : zid.ToString()[..8] + "…";
    }

    /// <summary>The active blocks' parts that fall on <paramref name="today"/>.</summary>
    private static List<(ScheduleBlockDto Block, DayPart Part)> PartsOn(IEnumerable<ScheduleBlockDto> blocks, DateOnly today)
        => blocks.Where(b => b.IsActive)
            .SelectMany(b => ScheduleResolver.BlockPartsOn(
                b.StartTime, b.EndTime, b.DaysActive, b.DateFrom, b.DateUntil, today)
                .Select(part => (b, part)))
            .ToList();

    public void Dispose()
    {
        // The Tick handler stays attached, so this flag is what turns late ticks into no-ops.
        _disposed = true;
        _nowTimer?.Stop();
    }
}

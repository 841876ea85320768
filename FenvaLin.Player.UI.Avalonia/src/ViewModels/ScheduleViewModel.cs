using Avalonia.Threading;
using FenvaLin.Player.Core.Download;
using FenvaLin.Player.Core.Scheduling;
using FenvaLin.Player.Core.Sync;
using FenvaLin.Player.Host.Sync;
using FenvaLin.Player.Localization;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.UI.Avalonia.ViewModels;

/// <summary>
/// The Program tab. Reads the schedule data and presents what the player can actually see, at a
/// glance: whether it is open, what block is on now and which are next that day, what plays, and
/// the announcement windows. One screen, no drill-down.
/// </summary>
public sealed class ScheduleViewModel : ObservableObject, IDisposable
{
    private static readonly TimeSpan TickInterval = TimeSpan.FromSeconds(30);
    private const string MusicStream = "music";

    private readonly ScheduleProgramReader _reader;
    private readonly ISyncService _sync;
    private readonly DownloadProgressBridge _progress;
    private readonly ILocalizationService _loc;
    private readonly ILogger<ScheduleViewModel> _logger;
    private readonly SchedulePresenter _presenter;
    private readonly CancellationTokenSource _disposed = new();

    private readonly DispatcherTimer _timer;
    private ScheduleProgramData? _data;
    private Guid? _zoneId;
    private bool _visible = true;
    private bool _refreshing;
    private bool _refreshAgain;
    private bool _readFailed;
    private DownloadProgressInfo? _lastMusic;

    private bool _isPending = true;
    private string _headerDate;
    private double _nowPercent;
    private string _nowTip;
    private ScheduleHoursView _hours;
    private ScheduleWeekView _week;
    private ScheduleBlocksView _blocks;
    private ScheduleAnnouncementsView _announcements;
    private IReadOnlyList<ScheduleZoneTab> _zoneTabs = Array.Empty<ScheduleZoneTab>();

    /// <summary>Localized strings for this page.</summary>
    public PlayerScope.Player_ScheduleScope.Player_Schedule_ScheduleScope Labels { get; }

    /// <summary>Announcement labels.</summary>
    public PlayerScope.Player_AnnouncementScope.Player_Announcement_AnnouncementScope AnnouncementLabels { get; }

    /// <summary>The heading over the announcements window, reusing the Downloads page's
    /// <c>Player.Sync.Downloads.Announcements</c> wording for the same list.</summary>
    public string AnnouncementsTitle { get; }

    /// <summary>Today's prayer timeline, separate from Program so one clock does not redo the other.</summary>
    public PrayerTimelineViewModel Prayer { get; }

    public ScheduleViewModel(
        ScheduleProgramReader reader,
        ISyncService sync,
        DownloadProgressBridge progress,
        ILocalizationService loc,
        ILogger<ScheduleViewModel> logger,
        LocationClock? clock = null)
    {
        _reader = reader;
        _sync = sync;
        _progress = progress;
        // Seeded with the latest report so the first event after construction compares against it
        // instead of forcing a redraw.
        _lastMusic = progress.Latest(MusicStream);
        _loc = loc;
        _logger = logger;
        var timeProvider = clock ?? TimeProvider.System;
        _presenter = new SchedulePresenter(loc, timeProvider);
        Labels = loc.Current.Player.Schedule.Schedule;
        AnnouncementLabels = loc.Current.Player.Announcement.Announcement;
        AnnouncementsTitle = loc.Current.Player.Sync.Downloads.Announcements;
        Prayer = new PrayerTimelineViewModel(timeProvider);

        // Filled from the clock and the sync state before any read, so the page binds to real
        // values rather than nulls while the first read runs.
        _headerDate = _presenter.HeaderDate();
        _nowPercent = _presenter.NowPercent();
        _nowTip = _presenter.NowTip();
        _hours = _presenter.Hours(sync.State.WorkingHoursJson, sync.State.HasFetchedWorkingHours);
        RefreshPrayer();

        // Subscribed only after every field is set, since handlers may run as soon as they are
        // attached.
        _sync.OnSyncDataChanged += OnSyncChanged;
        _progress.DownloadProgress += OnDownloadProgress;

        _timer = new DispatcherTimer { Interval = TickInterval };
        _timer.Tick += OnTick;
        _timer.Start();

        RequestRefresh();
    }

    /// <summary>The header's date, formatted in the tenant's clock.</summary>
    public string HeaderDate
    {
        get => _headerDate;
        private set => SetField(ref _headerDate, value);
    }

    /// <summary>0..100: how far through the working day the local clock is.</summary>
    public double NowPercent
    {
        get => _nowPercent;
        private set => SetField(ref _nowPercent, value);
    }

    /// <summary>The header's help tip, naming the tenant's clock.</summary>
    public string NowTip
    {
        get => _nowTip;
        private set => SetField(ref _nowTip, value);
    }

    /// <summary>True until the first block, working-hours day or announcement arrives.</summary>
    public bool IsPending
    {
        get => _isPending;
        private set
        {
            if (SetField(ref _isPending, value))
            {
                RaisePropertyChanged(nameof(IsReady));
            }
        }
    }

    public bool IsReady => !_isPending;

    /// <summary>The header status.</summary>
    public ScheduleHoursView Hours
    {
        get => _hours;
        private set => SetField(ref _hours, value);
    }

    /// <summary>The week, one row to a day, or the reason it is not decided.</summary>
    public ScheduleWeekView Week
    {
        get => _week;
        private set => SetField(ref _week, value);
    }

    /// <summary>Today's play for the selected zone, or the reason there is none.</summary>
    public ScheduleBlocksView Blocks
    {
        get => _blocks;
        private set => SetField(ref _blocks, value);
    }

    /// <summary>This zone's announcement windows, or the reason there are none.</summary>
    public ScheduleAnnouncementsView Announcements
    {
        get => _announcements;
        private set => SetField(ref _announcements, value);
    }

    /// <summary>The zone switcher, best filled first.</summary>
    public IReadOnlyList<ScheduleZoneTab> ZoneTabs
    {
        get => _zoneTabs;
        private set
        {
            if (SetField(ref _zoneTabs, value))
            {
                RaisePropertyChanged(nameof(ShowZoneTabs));
            }
        }
    }

    /// <summary>Whether there is more than one zone to choose between. One zone is the common case and
    /// a switcher with one choice is noise.</summary>
    public bool ShowZoneTabs => _zoneTabs.Count > 1;

    private void OnSyncChanged(string reason)
    {
        // Other reasons carry nothing this page shows.
        if (reason is not ("schedule" or "cache-hydrated" or "sync-completed" or "zones" or "hours" or "announcements" or "prayer-times"))
        {
            return;
        }

        // The event can be raised off the UI thread. While hidden it is dropped; showing the page
        // again reads fresh anyway.
        Dispatcher.UIThread.Post(() =>
        {
            if (_disposed.IsCancellationRequested || !_visible)
            {
                return;
            }

            // Prayer times live in the sync state, not in the reader's data, so they are redrawn
            // separately.
            if (reason == "prayer-times")
            {
                RefreshPrayer();
            }

            RequestRefresh();
        });
    }
    private void RefreshPrayer()
    {
        try
        {
            Prayer.Refresh(_sync.State, _loc);
        }
        catch (Exception ex)
        {
            // A prayer failure is logged quietly and leaves the program part of the page working.
            _logger.LogDebug(ex, "Prayer.Refresh failed");
        }
    }

    private void OnDownloadProgress(DownloadProgressInfo info)
    {
        if (!string.Equals(info.Type, MusicStream, StringComparison.OrdinalIgnoreCase))
        {
            return;
        }

        Dispatcher.UIThread.Post(() => ApplyMusicProgress(info));
    }

    /// <summary>
    /// Redraws only when the information itself moves: a changed file count or current file, not
    /// every byte reported in between.
    /// </summary>
    internal void ApplyMusicProgress(DownloadProgressInfo info)
    {
        var previous = _lastMusic;
        // Stored even while hidden or disposed, so the next comparison is against the newest
        // report, not the last one drawn.
        _lastMusic = info;

        if (_disposed.IsCancellationRequested || !_visible)
        {
            return;
        }

        // The first report, or one that changes files or the current file, redraws. Byte-level
        // progress on the same file does not.
        if (previous is null
            || previous.DownloadedFiles != info.DownloadedFiles
            || previous.TotalFiles != info.TotalFiles
            || previous.CurrentFileName != info.CurrentFileName)
        {
            RequestRefresh();
        }
    }

    private void OnTick(object? sender, EventArgs e) => Tick();

    /// <summary>
    /// The clock again, on whatever the reader last gave us, so the day-start percentage bar moves.
    /// A fresh read follows only while some playlist still has content pending.
    /// </summary>
    internal void Tick()
    {
        if (_disposed.IsCancellationRequested || !_visible)
        {
            return;
        }

        if (_data is not null)
        {
            Apply();
        }

        // Apply above only moves the clock on the last data. A new read is needed only while
        // downloads can still change the counts.
        if (!_readFailed && _data is { } data && data.Playlists.Values.Any(p => p.Pending > 0))
        {
            RequestRefresh();
        }
    }

    /// <summary>
    /// Selected again only. Nothing reads the data while hidden, and there is no work to cancel:
    /// whatever the next read brings is what the screen then shows.
    /// </summary>
    public void SetVisible(bool visible)
    {
        if (_visible == visible || _disposed.IsCancellationRequested)
        {
            return;
        }

        _visible = visible;

        // Hidden pages do no timed work. Sync and progress handlers already ignore them.
        if (!visible)
        {
            _timer.Stop();
            return;
        }

        _timer.Start();
        // Events were dropped while hidden, so both prayer and program are read again here.
        RefreshPrayer();
        RequestRefresh();
    }

    /// <summary>One read at a time. Arriving twice would run two reads at once for no new
    /// information, and whichever finished last, not the later read, would end up drawn.</summary>
    private async void RequestRefresh()
    {
        if (_disposed.IsCancellationRequested)
        {
            return;
        }

        if (_refreshing)
        {
            _refreshAgain = true;
            return;
        }

        _refreshing = true;
        try
        {
            do
            {
                // Cleared before the read, so a request that lands during the await sets it again
                // and earns one more pass with fresher data.
                _refreshAgain = false;
                var token = _disposed.Token;
                // The read runs on the thread pool; the continuation comes back to the UI thread
                // because every caller is on it, so the fields below are only touched there.
                var data = await Task.Run(() => _reader.ReadAsync(token), token);
                // Dispose may have run during the read; nothing is drawn or stored after that.
                if (_disposed.IsCancellationRequested)
                {
                    return;
                }

                _data = data;
                _readFailed = false;
                Apply();
            }
            while (_refreshAgain);
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            // Stops the timer from retrying a failing reader every 30 seconds. The next sync
            // event, music change or return to the screen still tries again.
            _readFailed = true;
            _logger.LogWarning(ex, "Program tab could not read its data");
        }
        finally
        {
            _refreshing = false;
        }
    }

    private void PickZone(Guid zoneId)
    {
        // Reselecting the shown zone does nothing. Without data yet, the choice is kept for the
        // first Word, which keeps it only if that zone exists.
        if (_zoneId == zoneId)
        {
            return;
        }

        _zoneId = zoneId;

        if (_data is not null)
        {
            Apply();
        }
    }

    private void Apply()
    {
        try
        {
            // Only called once _data is set. A failure here is logged rather than left to escape
            // the timer or a posted callback.
            Word(_data!);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Program tab could not word its data");
        }
    }

    private void Word(ScheduleProgramData data)
    {
        var sync = _sync.State;
        var names = sync.Zones.ToDictionary(z => z.Key, z => z.Value.Name);
        var zones = _presenter.Zones(names, data.Blocks);

        // A zone that has disappeared, or a first read with nothing chosen, lands on the best filled one
        // rather than on an empty screen saying 0 blocks.
        if (_zoneId is null || zones.All(z => z.Id != _zoneId))
        {
            _zoneId = zones.FirstOrDefault()?.Id;
        }

        var zoneId = _zoneId ?? Guid.Empty;

        // Rebuilt only on a real change, so an unchanged set of zones keeps the same tabs.
        if (!_zoneTabs.Select(t => t.Zone).SequenceEqual(zones))
        {
            ZoneTabs = zones.Select(z => new ScheduleZoneTab(z, z.Id == zoneId, PickZone)).ToList();
        }

        HeaderDate = _presenter.HeaderDate();
        NowPercent = _presenter.NowPercent();
        NowTip = _presenter.NowTip();

        // Pending only while none of the three sources has given anything: no fetched hours, no
        // blocks and no hours text.
        IsPending = !sync.HasFetchedWorkingHours && data.Blocks.Count == 0 && string.IsNullOrEmpty(data.WorkingHoursJson);

        // Set before Week, which reads it.
        Hours = _presenter.Hours(data.WorkingHoursJson, sync.HasFetchedWorkingHours);
        Week = _presenter.Week(data, zoneId, Hours);
        Blocks = _presenter.Blocks(data, zoneId);
        Announcements = _presenter.Announcements(data, zoneId, zones);
    }

    public void Dispose()
    {
        // Cancelled first, so in-flight reads and already posted callbacks see it and stop before
        // anything is torn down.
        _disposed.Cancel();
        _timer.Stop();
        _timer.Tick -= OnTick;
        _sync.OnSyncDataChanged -= OnSyncChanged;
        _progress.DownloadProgress -= OnDownloadProgress;
        Prayer.Dispose();
        // Disposed last; the callbacks above only read IsCancellationRequested, which still
        // answers after this.
        _disposed.Dispose();
    }
}

/// <summary>
/// A tenant zone for the strip's switcher. A record, so re-reading the same schedule does not look
/// like a new list and rebuild the tabs under anyone using them.
/// </summary>
public sealed record ScheduleZone(Guid Id, string Name, int BlockCount);

/// <summary>
/// One tab of the switcher. Checking it is the choice; the count reads the same under either tab.
/// </summary>
public sealed class ScheduleZoneTab : ObservableObject
{
    private readonly Action<Guid> _pick;
    private bool _isSelected;

    public ScheduleZoneTab(ScheduleZone zone, bool isSelected, Action<Guid> pick)
    {
        Zone = zone;
        _isSelected = isSelected;
        _pick = pick;
    }

    public ScheduleZone Zone { get; }

    public string Name => Zone.Name;

    /// <summary>How much the zone plays, as a bare number: the tab's context.</summary>
    public string Count => Zone.BlockCount.ToString(System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>The tab's mark of being the displayed one. Becoming selected picks its zone.</summary>
    public bool IsSelected
    {
        get => _isSelected;

        set
        {
            // Only a tab becoming checked picks. The other tab being unchecked in the same switch
            // does nothing.
            if (!SetField(ref _isSelected, value) || !value)
            {
                return;
            }

            _pick(Zone.Id);
        }
    }
}

/// <summary>The header's status over the working-hours data.</summary>
public sealed record ScheduleHoursView(string Badge, string Text, string Hint, bool IsOpen, bool IsBad)
{
    /// <summary>Whether the status carries a hint. Empty where it says nothing the badge did not.</summary>
    public bool HasHint => Hint.Length > 0;
}

/// <summary>Where a block sits on day-start to day-end: left edge and width, both percent.</summary>
public sealed record ScheduleSpan(double LeftPercent, double WidthPercent);

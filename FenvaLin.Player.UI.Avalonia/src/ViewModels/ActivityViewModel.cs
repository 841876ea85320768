/*
 * Reads device health and today's per-zone broadcast asynchronously, then rebuilds the presenter's
 * views (header date, status, broadcast, feed and zone tabs) and publishes them through
 * change-notifying properties. The constructor, the timer tick, SetVisible and store or health
 * events all funnel into RequestRefresh, which merges requests that arrive during a running pass
 * into one follow-up pass. Filter, page, run-expansion and zone choices re-render from the cached
 * `_health`, `_zones` and store snapshot without reading again. Zone buttons reach back into
 * PickZone through a delegate. Dispose cancels in-flight reads and unhooks every handler it
 * attached.
 */
using Avalonia.Threading;
using FenvaLin.Player.Core.Activity;
using FenvaLin.Player.Core.Scheduling;
using FenvaLin.Player.Core.Sync;
using FenvaLin.Player.Host.DeviceHealth;
using FenvaLin.Player.Host.Shell;
using FenvaLin.Player.Localization;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.UI.Avalonia.ViewModels;

/// <summary>
/// The Activity tab: device health, today's broadcast per zone and the event feed,
/// all rendered for the active language by <see cref="ActivityPresenter"/>.
///
/// The tab refreshes every thirty seconds and whenever the store or the health
/// reader reports a change. Neither runs while the tab is not shown, nor after
/// <see cref="Dispose"/>.
/// </summary>
public sealed class ActivityViewModel : ObservableObject, IDisposable
{
    private static readonly TimeSpan TickInterval = TimeSpan.FromSeconds(30);

    private readonly ActivityFeedStore _store;
    private readonly DeviceHealthReader _healthReader;
    private readonly TodayBroadcastReader _broadcastReader;
    private readonly ISyncService _sync;
    private readonly PlayerEventBus _bus;
    private readonly ILocalizationService _loc;
    private readonly ILogger<ActivityViewModel> _logger;
    private readonly ActivityPresenter _presenter;
    private readonly DispatcherTimer _timer;
    private readonly CancellationTokenSource _disposed = new();
    /// <summary>
    /// Keys of runs the user has expanded. They are passed to the presenter on every render, so
    /// expansion survives refreshes. Only ToggleRun adds or removes keys.
    /// </summary>
    private readonly HashSet<string> _expanded = [];

    private DeviceHealth? _health;
    private IReadOnlyList<ZoneBroadcast> _zones = [];
    private ActivityFilter _filter = ActivityFilter.All;
    /// <summary>
    /// Null means all zones. ApplyZoneTabs resets it to null when the picked zone no longer appears
    /// in the latest broadcast read.
    /// </summary>
    private Guid? _zoneId;
    /// <summary>
    /// ApplyFeed overwrites this with the page the presenter reports. A value past either end, set
    /// by PreviousPage or NextPage, is therefore replaced by the page actually rendered.
    /// </summary>
    private int _page;
    private bool _visible = true;
    /// <summary>
    /// `_refreshing` marks a pass in progress. `_refreshAgain` records that another request arrived
    /// during that pass.
    /// </summary>
    private bool _refreshing;
    private bool _refreshAgain;

    private string _headerDate;
    private ActivityStatusView _status;
    private ActivityBroadcastView _broadcast;
    private ActivityFeedView _feed;
    private IReadOnlyList<ActivityZoneTab> _zoneTabs = [];

    public ActivityViewModel(
        ActivityFeedStore store,
        DeviceHealthReader healthReader,
        TodayBroadcastReader broadcastReader,
        ISyncService sync,
        PlayerEventBus bus,
        ILocalizationService loc,
        ILogger<ActivityViewModel> logger,
        LocationClock? clock = null)
    {
        _store = store;
        _healthReader = healthReader;
        _broadcastReader = broadcastReader;
        _sync = sync;
        _bus = bus;
        _loc = loc;
        _logger = logger;
        // Without a venue clock the presenter falls back to the system time provider.
        _presenter = new ActivityPresenter(loc, clock ?? TimeProvider.System);
        Labels = loc.Current.Player.DeviceHealth.Activity;
        PagerLabels = loc.Current.Player.Sync.Downloads;

        _headerDate = _presenter.HeaderDate();
        // Placeholder views give bindings values before the first read completes: a status with no
        // health and an empty broadcast.
        _status = _presenter.Status(null, []);
        _broadcast = new ActivityBroadcastView(new ViewList<ActivityBroadcastRow>([]), false, false);
        _feed = _presenter.Feed(_store.Snapshot(), _filter, _zoneId, _page, _expanded);

        // Both handlers marshal to the UI thread themselves.
        _store.EventAdded += OnStoreEventAdded;
        _store.FeedReloaded += OnSourceChanged;
        _healthReader.Changed += OnSourceChanged;

        _timer = new DispatcherTimer { Interval = TickInterval };
        _timer.Tick += OnTick;
        _timer.Start();
        // Starts the first read at once rather than waiting a full timer interval.
        RequestRefresh();
    }

    public PlayerScope.Player_DeviceHealthScope.Player_DeviceHealth_ActivityScope Labels { get; }

    public PlayerScope.Player_SyncScope.Player_Sync_DownloadsScope PagerLabels { get; }

    public string HeaderDate
    {
        get => _headerDate;
        private set => SetField(ref _headerDate, value);
    }

    public ActivityStatusView Status
    {
        get => _status;
        private set => SetField(ref _status, value);
    }

    public ActivityBroadcastView Broadcast
    {
        get => _broadcast;
        private set => SetField(ref _broadcast, value);
    }

    public ActivityFeedView Feed
    {
        get => _feed;
        private set => SetField(ref _feed, value);
    }

    public IReadOnlyList<ActivityZoneTab> ZoneTabs
    {
        get => _zoneTabs;
        private set
        {
            if (SetField(ref _zoneTabs, value))
            {
                // ShowZoneTabs is computed from `_zoneTabs`, so it must be re-announced whenever a
                // different list is assigned.
                RaisePropertyChanged(nameof(ShowZoneTabs));
            }
        }
    }

    /// <summary>More than one zone plus "All zones"; a lone zone gets no rail at all.</summary>
    public bool ShowZoneTabs => _zoneTabs.Count > 2;

    public bool IsAllFilter
    {
        get => _filter == ActivityFilter.All;
        set
        {
            // Writing false is ignored, so unchecking an option leaves the filter alone. Only
            // checking one changes it.
            if (value)
            {
                SetFilter(ActivityFilter.All);
            }
        }
    }

    public bool IsPlaybackFilter
    {
        get => _filter == ActivityFilter.Playback;
        set
        {
            if (value)
            {
                SetFilter(ActivityFilter.Playback);
            }
        }
    }

    public bool IsProblemsFilter
    {
        get => _filter == ActivityFilter.Problems;
        set
        {
            if (value)
            {
                SetFilter(ActivityFilter.Problems);
            }
        }
    }

    public bool IsDeviceFilter
    {
        get => _filter == ActivityFilter.Device;
        set
        {
            if (value)
            {
                SetFilter(ActivityFilter.Device);
            }
        }
    }

    /// <summary>
    /// At page 0 this passes -1. ApplyFeed then stores whatever page the presenter returns.
    /// </summary>
    public void PreviousPage() => GoToPage(_page - 1);

    public void NextPage() => GoToPage(_page + 1);

    public void ToggleRun(string key)
    {
        // HashSet.Add returns false when the key is already present, so a second call removes it
        // and the pair acts as a toggle.
        if (!_expanded.Add(key))
        {
            _expanded.Remove(key);
        }

        ApplyFeed();
    }

    public void OpenLink(ActivityLink link)
    {
        // Link values other than Downloads and System do nothing.
        if (link == ActivityLink.Downloads)
        {
            _bus.RaiseTabRequested(PlayerTab.Downloads);
            return;
        }

        if (link == ActivityLink.System)
        {
            _bus.RaiseTabRequested(PlayerTab.System);
        }
    }

    private void GoToPage(int page)
    {
        _page = page;
        ApplyFeed();
    }

    private void SetFilter(ActivityFilter filter)
    {
        // Re-selecting the current filter returns early, so the page is not reset to 0.
        if (_filter == filter)
        {
            return;
        }

        _filter = filter;
        // A new filter changes the set of rows, so paging restarts at the first page.
        _page = 0;
        ApplyFeed();
        RaisePropertyChanged(nameof(IsAllFilter));
        RaisePropertyChanged(nameof(IsPlaybackFilter));
        RaisePropertyChanged(nameof(IsProblemsFilter));
        RaisePropertyChanged(nameof(IsDeviceFilter));
    }

    private void PickZone(Guid? zoneId)
    {
        if (_zoneId == zoneId)
        {
            return;
        }

        _zoneId = zoneId;
        _page = 0;

        // Only the other tabs are cleared. Their setters receive false, which does not call back
        // into PickZone, so this loop cannot re-enter.
        foreach (var tab in _zoneTabs.Where(t => t.Id != zoneId))
        {
            tab.IsSelected = false;
        }

        ApplyFeed();
        // The broadcast view depends on the picked zone too, so it is rebuilt along with the feed.
        ApplyBroadcast();
    }

    private void OnStoreEventAdded(ActivityFeedEvent _) => OnSourceChanged();

    /// <summary>
    /// Posting queues RequestRefresh on the UI thread. This keeps the unsynchronized `_refreshing`
    /// and `_refreshAgain` flags and the property setters on that one thread.
    /// </summary>
    private void OnSourceChanged() =>
        Dispatcher.UIThread.Post(RequestRefresh);

    private void OnTick(object? sender, EventArgs e) => RequestRefresh();

    /// <summary>
    /// Pauses or resumes the thirty-second Tick. A hidden tab must not spin.
    /// </summary>
    public void SetVisible(bool visible)
    {
        // The disposed check stops a hidden-then-shown tab from restarting a timer that Dispose
        // has stopped.
        if (_visible == visible || _disposed.IsCancellationRequested)
        {
            return;
        }

        _visible = visible;
        if (!visible)
        {
            _timer.Stop();
            return;
        }

        _timer.Start();
        // Data may have gone stale while the tab was hidden, so showing it reads again
        // immediately.
        RequestRefresh();
    }

    internal void RequestRefreshForTest() => RequestRefresh();

    internal bool IsTimerRunning => _timer.IsEnabled;

    private async void RequestRefresh()
    {
        if (_disposed.IsCancellationRequested || !_visible)
        {
            return;
        }

        // For example, if a tick and a store event both land during a pass, both set this flag and
        // exactly one more pass follows.
        if (_refreshing)
        {
            _refreshAgain = true;
            return;
        }

        _refreshing = true;
        try
        {
            // The flag is cleared before each pass, so requests arriving during that pass trigger
            // another loop. The loop also stops once the tab is hidden or disposed.
            do
            {
                _refreshAgain = false;
                await RefreshOnceAsync();
            }
            while (_refreshAgain && _visible && !_disposed.IsCancellationRequested);
        }
        catch (OperationCanceledException)
        {
            // disposed mid-read
        }
        finally
        {
            _refreshing = false;
        }
    }

    /// <summary>
    /// Both reads run one after the other. A failed read keeps the previous `_health` or `_zones`
    /// value, or the initial null or empty one, and the page still renders.
    /// </summary>
    internal async Task RefreshOnceAsync()
    {
        // A failed read must not take the whole tab with it; the page is rendered
        // with whatever could be read.
        try
        {
            _health = await _healthReader.ReadAsync(_disposed.Token);
        }
        catch (OperationCanceledException)
        {
            // Cancellation is rethrown so that RequestRefresh ends its loop rather than rendering
            // after Dispose.
            throw;
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Device health could not be read");
        }

        try
        {
            _zones = await _broadcastReader.ReadAsync(_disposed.Token);
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Today's broadcast could not be read");
        }

        // Dispose may have run while a read was awaited. Returning here keeps the properties
        // untouched afterwards.
        if (_disposed.IsCancellationRequested)
        {
            return;
        }

        HeaderDate = _presenter.HeaderDate();
        // This runs before the broadcast and feed are built because it may clear `_zoneId`, which
        // both of those read.
        ApplyZoneTabs();
        Status = _presenter.Status(_health, _store.Snapshot());
        ApplyBroadcast();
        ApplyFeed();
    }

    private void ApplyZoneTabs()
    {
        var zones = _zones.Select(z => (z.ZoneId, z.ZoneName)).ToList();

        // Say zone A is picked and the new read returns only zone B. The pick is dropped and the
        // views fall back to all zones.
        if (_zoneId is { } picked && zones.All(z => z.ZoneId != picked))
        {
            _zoneId = null;
        }

        // Skip(1) drops the "All zones" tab, whose Id is null. The remaining tabs were all built
        // with a zone Id, so `.Value` holds. Unchanged zones keep the existing tab instances.
        var existing = _zoneTabs.Skip(1).Select(t => (t.Id!.Value, t.Name)).ToList();
        if (existing.SequenceEqual(zones))
        {
            return;
        }

        // The leading tab carries a null Id and is selected when no zone is picked.
        var tabs = new List<ActivityZoneTab>
        {
            new(null, Labels.AllZones, _zoneId is null, PickZone),
        };
        tabs.AddRange(zones.Select(z => new ActivityZoneTab(
            z.ZoneId, z.ZoneName, _zoneId == z.ZoneId, PickZone)));
        ZoneTabs = tabs;
    }

    private void ApplyBroadcast() =>
        Broadcast = _presenter.Broadcast(_zones, _sync.State.WorkingHoursJson, _store.Snapshot(), _zoneId);

    private void ApplyFeed()
    {
        var feed = _presenter.Feed(_store.Snapshot(), _filter, _zoneId, _page, _expanded);
        // The presenter's page replaces the requested one, so later Previous/Next steps count from
        // the page actually shown.
        _page = feed.Page;
        Feed = feed;
    }

    public void Dispose()
    {
        // Cancelling first makes awaited reads throw OperationCanceledException and makes the
        // IsCancellationRequested checks stop further rendering before handlers are removed.
        _disposed.Cancel();
        _timer.Stop();
        _timer.Tick -= OnTick;
        _store.EventAdded -= OnStoreEventAdded;
        _store.FeedReloaded -= OnSourceChanged;
        _healthReader.Changed -= OnSourceChanged;
        _disposed.Dispose();
    }
}

/// <summary>
/// One zone button in the Activity tab's rail. <see cref="Id"/> is null only for the
/// "All zones" row.
/// </summary>
public sealed class ActivityZoneTab : ObservableObject
{
    /// <summary>
    /// The owning view model's PickZone, called with this tab's Id when the tab becomes checked.
    /// </summary>
    private readonly Action<Guid?> _pick;
    private bool _isSelected;

    public ActivityZoneTab(Guid? id, string name, bool isSelected, Action<Guid?> pick)
    {
        Id = id;
        Name = name;
        _isSelected = isSelected;
        _pick = pick;
    }

    public Guid? Id { get; }

    public string Name { get; }

    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            // Only checking fires the pick; unchecking is just Avalonia flipping the
            // previously-checked sibling off while the click lands, not a fresh choice.
            if (SetField(ref _isSelected, value) && value)
            {
                _pick(Id);
            }
        }
    }
}

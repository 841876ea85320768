/*
 * Keeps the Downloads sub-view's bindable state in step with three sources: live per-stream
 * progress events from the bridge, sync-data and last-sync change events, and a five-second timer
 * that runs only while the view is visible. Event handlers post their work onto the Avalonia UI
 * thread, and repository reads run on the thread pool. RequestRefresh and RefreshAsync merge
 * overlapping requests into one read loop and space reads at least a second apart. Each snapshot
 * updates the counts, picks a default list until the user chooses one, pages the rows, and then
 * ApplyLive rebuilds the hero, summary, stream cards and per-row in-flight bars. Dispose cancels
 * the shared token and unhooks every handler that the constructor attached.
 */
namespace FenvaLin.Player.UI.Avalonia.ViewModels;

using System.Collections.ObjectModel;
using System.Linq;
using global::Avalonia.Threading;
using FenvaLin.Player.Core.Delivery;
using FenvaLin.Player.Core.Download;
using FenvaLin.Player.Core.Scheduling;
using FenvaLin.Player.Core.Sync;
using FenvaLin.Player.Host.Sync;
using FenvaLin.Player.Localization;
using Microsoft.Extensions.Logging;

/// <summary>
/// The Sync screen's Downloads sub-view. Live progress rides the host's
/// <see cref="DownloadProgressBridge"/>; queued/done/failed lists come from a
/// modest <see cref="DispatcherTimer"/> while this view is the visible one.
/// </summary>
public sealed class DownloadsViewModel : ObservableObject, IDisposable
{
    /// <summary>
    /// Matched case-insensitively against DownloadProgressInfo.Type; ApplyProgress stores any type
    /// that is not music in the announcement slot.
    /// </summary>
    private const string MusicStream = "music";
    private const string AnnouncementStream = "announcement";
    /// <summary>
    /// PollInterval paces the timer while the view is visible; RefreshGap is the minimum spacing
    /// between the starts of two repository reads.
    /// </summary>
    private static readonly TimeSpan PollInterval = TimeSpan.FromSeconds(5);
    private static readonly TimeSpan RefreshGap = TimeSpan.FromSeconds(1);

    private readonly DownloadStatusReader _reader;
    private readonly SyncStatusReader _syncReader;
    private readonly ISyncService _sync;
    private readonly DownloadProgressBridge _progress;
    private readonly ILogger<DownloadsViewModel> _logger;
    private readonly LastSyncState? _lastSync;
    private readonly TimeProvider _clock;
    private readonly DownloadsPresenter _presenter;
    private readonly DispatcherTimer _poll;
    /// <summary>
    /// Also works as the disposed flag: every entry point checks IsCancellationRequested, and its
    /// token cancels any read or delay that is still running.
    /// </summary>
    private readonly CancellationTokenSource _disposed = new();

    private DownloadStatusSnapshot? _snapshot;
    private DownloadProgressInfo? _music;
    private DownloadProgressInfo? _announcement;
    /// <summary>
    /// Arrival times of the last event for each stream; DownloadsPresenter.Fresh compares them with
    /// now to decide whether that progress still counts.
    /// </summary>
    private DateTimeOffset _musicAt, _announcementAt;
    private bool _visible = true;
    /// <summary>
    /// _refreshing is true while a RefreshAsync loop runs; _refreshAgain asks that loop for one
    /// more pass instead of starting a second read in parallel.
    /// </summary>
    private bool _refreshing, _refreshAgain;
    /// <summary>
    /// TimeProvider timestamp taken when the last read started; zero means no read has happened
    /// yet, so the first read skips the RefreshGap wait.
    /// </summary>
    private long _lastReadAt;
    /// <summary>
    /// Once the user picks a list, Apply stops replacing it with the default choice.
    /// </summary>
    private bool _userPickedList;
    /// <summary>
    /// Stops overlapping sync-status reads; a call made while one is running is dropped, not
    /// queued.
    /// </summary>
    private bool _readingSync;

    public DownloadsViewModel(
        DownloadStatusReader reader,
        SyncStatusReader syncReader,
        ISyncService sync,
        DownloadProgressBridge progress,
        ILocalizationService loc,
        ILogger<DownloadsViewModel> logger,
        LastSyncState? lastSync = null,
        LocationClock? clock = null)
    {
        _reader = reader;
        _syncReader = syncReader;
        _sync = sync;
        _progress = progress;
        _logger = logger;
        _lastSync = lastSync;
        // Without a clock the system TimeProvider is used, and the presenter shares the same
        // clock.
        _clock = clock ?? TimeProvider.System;
        _presenter = new DownloadsPresenter(loc, _clock);
        Labels = loc.Current.Player.Sync.Downloads;
        Rows = new ReadOnlyObservableCollection<DownloadRowViewModel>(_rows);
        // Seeds the bridge's latest progress, so a transfer already running shows up before its
        // next event arrives.
        _music = progress.Latest(MusicStream);
        _announcement = progress.Latest(AnnouncementStream);
        // Both stamps start at now, so the seeded progress counts as fresh at first.
        _musicAt = _announcementAt = _clock.GetUtcNow();
        RefreshLastSync();

        // Every subscription made here is removed in Dispose.
        _sync.OnSyncDataChanged += OnSyncChanged;
        if (_lastSync is not null) { _lastSync.Changed += OnLastSyncChanged; }
        _progress.DownloadProgress += OnDownloadProgress;
        _poll = new DispatcherTimer { Interval = PollInterval };
        _poll.Tick += OnPoll;
        _poll.Start();

        // Starts the first snapshot read; Hero and the rows stay empty until it completes.
        RequestRefresh();
        RefreshSyncSources();
    }

    /// <summary>The currently shown hero; null until the first read lands.</summary>
    public DownloadsHeroView? Hero
    {
        get => _hero;
        private set => SetField(ref _hero, value);
    }

    private DownloadsHeroView? _hero;

    public EmphasisText Summary { get => _summary; private set => SetField(ref _summary, value); }
    private EmphasisText _summary = EmphasisText.Empty;

    public string LastSyncText { get => _lastSyncText; private set => SetField(ref _lastSyncText, value); }
    private string _lastSyncText = "";

    /// <summary>The music stream channel; null while nothing streams.</summary>
    public DownloadsStreamCard? MusicCard { get => _musicCard; private set => SetField(ref _musicCard, value); }
    private DownloadsStreamCard? _musicCard;

    /// <summary>The announcement stream channel; null while nothing streams.</summary>
    public DownloadsStreamCard? AnnouncementCard { get => _announcementCard; private set => SetField(ref _announcementCard, value); }
    private DownloadsStreamCard? _announcementCard;

    /// <summary>Rows of the list the chip picked.</summary>
    public ReadOnlyObservableCollection<DownloadRowViewModel> Rows { get; }

    private readonly ObservableCollection<DownloadRowViewModel> _rows = new();

    public bool HasRows { get => _hasRows; private set => SetField(ref _hasRows, value); }
    private bool _hasRows;

    public string QueueCount { get => _queueCount; private set => SetField(ref _queueCount, value); }
    private string _queueCount = "0";

    public string DoneCount { get => _doneCount; private set => SetField(ref _doneCount, value); }
    private string _doneCount = "0";

    public string FailedCount { get => _failedCount; private set => SetField(ref _failedCount, value); }
    private string _failedCount = "0";

    public bool HasFailed { get => _hasFailed; private set => SetField(ref _hasFailed, value); }
    private bool _hasFailed;

    public string MiddleHeader { get => _middleHeader; private set => SetField(ref _middleHeader, value); }
    private string _middleHeader = "";

    public string StatusHeader { get => _statusHeader; private set => SetField(ref _statusHeader, value); }
    private string _statusHeader = "";

    public string EmptyText { get => _emptyText; private set => SetField(ref _emptyText, value); }
    private string _emptyText = "";

    /// <summary>Synchronization freshness rows — the repository reads, not downloads.</summary>
    public IReadOnlyList<DownloadsSyncRow> SyncRows
    {
        get => _syncRows;
        private set => SetField(ref _syncRows, value);
    }

    private IReadOnlyList<DownloadsSyncRow> _syncRows = Array.Empty<DownloadsSyncRow>();

    private const int PageSize = 25;
    private int _page;

    public bool ShowPager { get => _showPager; private set => SetField(ref _showPager, value); }
    private bool _showPager;

    public string PageRange { get => _pageRange; private set => SetField(ref _pageRange, value); }
    private string _pageRange = "";

    public string PageTotal { get => _pageTotal; private set => SetField(ref _pageTotal, value); }
    private string _pageTotal = "";

    public bool CanPreviousPage { get => _canPreviousPage; private set => SetField(ref _canPreviousPage, value); }
    private bool _canPreviousPage;

    public bool CanNextPage { get => _canNextPage; private set => SetField(ref _canNextPage, value); }
    private bool _canNextPage;

    public void PreviousPage() => GoToPage(_page - 1);

    public void NextPage() => GoToPage(_page + 1);

    /// <summary>
    /// Only clamps the page below zero; ApplyRows clamps it above, so asking for page 5 of 30 rows
    /// ends on page 1 (rows 26–30).
    /// </summary>
    private void GoToPage(int page)
    {
        _page = Math.Max(0, page);
        if (_snapshot is not null) { ApplyRows(_snapshot); }
    }

    public string AllCount { get => _allCount; private set => SetField(ref _allCount, value); }
    private string _allCount = "0";

    /// <summary>Which list the view shows; an empty queue or failed list is good news.</summary>
    private enum DownloadsList { All, Queue, Done, Failed }

    /// <summary>
    /// Queue is shown until the first snapshot picks a default or the user picks a list.
    /// </summary>
    private DownloadsList _list = DownloadsList.Queue;

    /// <summary>
    /// For these lists an empty result is a success, which also selects the check icon.
    /// </summary>
    public bool EmptyIsGood =>
        _list is DownloadsList.Queue or DownloadsList.Failed;

    public string EmptyIcon => EmptyIsGood ? "check-circle" : "download";

    public string ListFoot { get => _listFoot; private set => SetField(ref _listFoot, value); }
    private string _listFoot = "";

    public bool IsAllList
    {
        get => _list == DownloadsList.All;
        set => PickList(DownloadsList.All, value);
    }

    public bool IsQueueList
    {
        get => _list == DownloadsList.Queue;
        set => PickList(DownloadsList.Queue, value);
    }

    public bool IsDoneList
    {
        get => _list == DownloadsList.Done;
        set => PickList(DownloadsList.Done, value);
    }

    public bool IsFailedList
    {
        get => _list == DownloadsList.Failed;
        set => PickList(DownloadsList.Failed, value);
    }

    /// <summary>
    /// Setters that receive false and re-selecting the current list are ignored, so only a real
    /// switch marks the choice as the user's.
    /// </summary>
    private void PickList(DownloadsList list, bool selected)
    {
        if (!selected || _list == list) { return; }

        _userPickedList = true;
        ShowList(list);
    }

    private void ShowList(DownloadsList list)
    {
        SetList(list);
        if (_snapshot is not null) { ApplyRows(_snapshot); }
    }

    private void SetList(DownloadsList list)
    {
        // Switching to another list returns to the first page; re-applying the same list keeps the
        // current page.
        if (_list != list) { _page = 0; }
        _list = list;
        RaisePropertyChanged(nameof(IsAllList));
        RaisePropertyChanged(nameof(IsQueueList));
        RaisePropertyChanged(nameof(IsDoneList));
        RaisePropertyChanged(nameof(IsFailedList));
    }

    /// <summary>
    /// The reason text is ignored; the work is posted because this event may be raised off the UI
    /// thread.
    /// </summary>
    private void OnSyncChanged(string reason) => Dispatcher.UIThread.Post(ApplySyncChange);

    internal void ApplySyncChange()
    {
        // A hidden view ignores the change; SetVisible(true) runs the same refreshes when the view
        // is shown again.
        if (_disposed.IsCancellationRequested || !_visible) { return; }

        RequestRefresh();
        RefreshSyncSources();
    }

    private void OnLastSyncChanged() => Dispatcher.UIThread.Post(() => { if (_visible) RefreshLastSync(); });

    private void OnPoll(object? sender, EventArgs e) => Poll();

    internal void Poll()
    {
        if (_disposed.IsCancellationRequested || !_visible) { return; }

        RefreshLastSync();
        RefreshSyncSources();
        // The repository is re-read only before the first snapshot or while something is queued;
        // otherwise ApplyLive runs again so quiet streams are pruned by Fresh.
        if (_snapshot is null || _snapshot.Queue.Count > 0)
        {
            RequestRefresh();
        }
        else if (Hero is not null)
        {
            ApplyLive();
        }
    }

    private void OnDownloadProgress(DownloadProgressInfo info) => Dispatcher.UIThread.Post(() => ApplyProgress(info));

    /// <summary>
    /// _fileChanges counts progress events that changed file-level fields; _snapshotCovers holds
    /// that count as it stood when the last applied read started.
    /// </summary>
    private int _fileChanges;
    private int _snapshotCovers;

    internal void ApplyProgress(DownloadProgressInfo info)
    {
        var music = string.Equals(info.Type, MusicStream, StringComparison.OrdinalIgnoreCase);
        var before = music ? _music : _announcement;
        if (music) { _music = info; _musicAt = _clock.GetUtcNow(); }
        else { _announcement = info; _announcementAt = _clock.GetUtcNow(); }

        // A file-level change is the first event for a stream, or any change in file counts,
        // current file name or the low-disk flag; a change in bytes alone is not one.
        var filesChanged = before is null
            || before.DownloadedFiles != info.DownloadedFiles
            || before.TotalFiles != info.TotalFiles
            || before.CurrentFileName != info.CurrentFileName
            || before.DiskSpaceLow != info.DiskSpaceLow;

        // Counted even while the view is hidden or disposed, so the next read compares against
        // every change that happened.
        if (filesChanged) { _fileChanges++; }
        if (_disposed.IsCancellationRequested || !_visible) { return; }
        // File-level changes need a new repository snapshot; byte-only progress just redraws from
        // the current one.
        if (filesChanged) { RequestRefresh(); }
        else { ApplyLive(); }
    }

    /// <summary>Called when the host swaps the visible view, so the repository polling stops.</summary>
    public void SetVisible(bool visible)
    {
        if (_visible == visible || _disposed.IsCancellationRequested) { return; }

        _visible = visible;
        // Hiding stops the timer; a running RefreshAsync loop notices the hidden state after its
        // gap wait or at the end of its pass.
        if (!visible) { _poll.Stop(); return; }

        _poll.Start();
        RefreshLastSync();
        RefreshSyncSources();
        RequestRefresh();
    }

    /// <summary>
    /// Async void, so every exception is caught inside; the read itself runs on the thread pool.
    /// </summary>
    private async void RefreshSyncSources()
    {
        if (_readingSync || _disposed.IsCancellationRequested) { return; }

        _readingSync = true;
        try
        {
            var token = _disposed.Token;
            var statuses = await Task.Run(() => _syncReader.ReadAsync(token), token);
            var rows = _presenter.SyncRows(statuses);
            // Replaces the list only when it differs element by element, so identical reads raise
            // no change notification.
            if (!rows.SequenceEqual(SyncRows)) { SyncRows = rows; }
        }
        catch (OperationCanceledException)
        {
            // Disposed while reading.
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Downloads sync status read failed");
        }
        finally
        {
            _readingSync = false;
        }
    }

    /// <summary>
    /// Merges requests: while a read loop runs, a new request only sets _refreshAgain and the
    /// running loop repeats.
    /// </summary>
    private void RequestRefresh()
    {
        if (_disposed.IsCancellationRequested) { return; }

        if (_refreshing)
        {
            _refreshAgain = true;
            return;
        }

        _refreshing = true;
        // The task is discarded on purpose; RefreshAsync catches its own exceptions and clears
        // _refreshing in finally.
        _ = RefreshAsync();
    }

    private async Task RefreshAsync()
    {
        try
        {
            DownloadStatusSnapshot snapshot;
            do
            {
                // Cleared before the read, so requests that arrive during the read trigger one
                // more pass.
                _refreshAgain = false;
                var token = _disposed.Token;
                // Never two repository reads back to back.
                var wait = RefreshGap - _clock.GetElapsedTime(_lastReadAt);
                if (_lastReadAt != 0 && wait > TimeSpan.Zero)
                {
                    await Task.Delay(wait, _clock, token);
                    // If the view is hidden during the wait, the pass is abandoned;
                    // SetVisible(true) requests a new read later.
                    if (!_visible) { return; }
                }
                _lastReadAt = _clock.GetTimestamp();
                // Every file that finished streaming while this read runs counts:
                // the snapshot may already cover it.
                var covers = _fileChanges;
                snapshot = await Task.Run(() => _reader.ReadAsync(token), token);
                if (_disposed.IsCancellationRequested) { return; }
                _snapshotCovers = covers;
                Apply(snapshot);
            }
            while (_refreshAgain && _visible && !_disposed.IsCancellationRequested);
        }
        catch (OperationCanceledException)
        {
            // Disposed mid-read.
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Downloads status read failed");
        }
        finally
        {
            _refreshing = false;
        }
    }

    private void Apply(DownloadStatusSnapshot snapshot)
    {
        _snapshot = snapshot;
        // Counts come from the whole snapshot, not from the current page.
        AllCount = DownloadsPresenter.TotalAll(snapshot).ToString();
        QueueCount = snapshot.Queue.Count.ToString();
        DoneCount = snapshot.Downloaded.Count.ToString();
        FailedCount = snapshot.Failed.Count.ToString();
        HasFailed = snapshot.Failed.Count > 0;
        // Default preference is queued, then failed, then downloaded, and All only when all three
        // are empty.
        if (!_userPickedList)
        {
            // Default order: what is queued first, otherwise a non-empty list.
            SetList(snapshot.Queue.Count > 0
                ? DownloadsList.Queue
                : snapshot.Failed.Count > 0
                    ? DownloadsList.Failed
                    : snapshot.Downloaded.Count > 0 ? DownloadsList.Done : DownloadsList.All);
        }

        ApplyRows(snapshot);
        ApplyLive();
    }

    private void ApplyRows(DownloadStatusSnapshot snapshot)
    {
        var labels = Labels;
        // Uses the raw, unpruned progress to decide whether queue rows are shown as blocked by a
        // full disk.
        var diskFull = DownloadsPresenter.PickKind(snapshot, _music, _announcement) == DownloadsHeroKind.DiskFull;
        RaisePropertyChanged(nameof(EmptyIsGood));
        RaisePropertyChanged(nameof(EmptyIcon));

        var total = _list switch
        {
            DownloadsList.All => DownloadsPresenter.TotalAll(snapshot),
            DownloadsList.Queue => snapshot.Queue.Count,
            DownloadsList.Done => snapshot.Downloaded.Count,
            _ => snapshot.Failed.Count,
        };
        // Ceiling division with at least one page: 51 rows give (51 + 24) / 25 = 3 pages, and 0
        // rows give 1 page.
        var pages = Math.Max(1, (total + PageSize - 1) / PageSize);
        _page = Math.Min(_page, pages - 1);

        // Each list chooses its page of rows, its column headers, its empty text and its footer
        // together, so they cannot get out of step.
        var (items, middle, status, empty, foot) = _list switch
        {
            DownloadsList.All => (_presenter.AllRows(snapshot, diskFull, _page), labels.ColDetail, labels.ColStatus, labels.AllEmpty, labels.AllFoot),
            DownloadsList.Queue => (_presenter.QueueRows(snapshot, diskFull, _page), labels.ColWhy, labels.ColStatus, labels.QueueEmpty, labels.QueueFoot),
            DownloadsList.Done => (_presenter.DoneRows(snapshot, _page), labels.ColSource, labels.ColDownloaded, labels.DoneEmpty, labels.DoneFoot),
            _ => (_presenter.FailedRows(snapshot, _page), labels.ColAttempts, labels.ColReason, labels.FailedEmpty, labels.FailedFoot),
        };

        MiddleHeader = middle;
        StatusHeader = status;
        EmptyText = empty;
        ListFoot = foot;
        // Reconcile updates _rows to match items; in-flight bars are then set again by ApplyLive.
        DownloadRowViewModel.Reconcile(_rows, items);
        HasRows = _rows.Count > 0;
        ShowPager = total > PageSize;
        // Page 1 of 30 rows reads "26–30"; the pager is shown only when the total exceeds one
        // page.
        PageRange = $"{_page * PageSize + 1}–{Math.Min((_page + 1) * PageSize, total)}";
        PageTotal = $" / {total}";
        CanPreviousPage = _page > 0;
        CanNextPage = _page + 1 < pages;
    }

    /// <summary>Rebuilds the views from the latest progress and snapshot, smoothing
    /// the bar and pruning streams whose channel has gone quiet.</summary>
    private void ApplyLive()
    {
        // Nothing is drawn before the first snapshot, because every view below is built from it.
        if (_snapshot is null) { return; }

        var now = _clock.GetUtcNow();
        // Fresh uses the arrival time to drop progress from a stream that has gone quiet before
        // the hero is built.
        var music = DownloadsPresenter.Fresh(_music, _musicAt, now);
        var announcement = DownloadsPresenter.Fresh(_announcement, _announcementAt, now);
        // KeepUnchanged compares the new hero with the current one before the Hero setter raises
        // anything.
        var hero = DownloadsPresenter.KeepUnchanged(_hero, _presenter.Hero(_snapshot, music, announcement));
        // Queue rows depend on the hero kind (disk full), so they are rebuilt when the kind
        // changes while the queue is shown.
        if (_hero?.Kind != hero.Kind && _list == DownloadsList.Queue) { ApplyRows(_snapshot); }

        // A backend's byte offset runs a beat ahead of its applied file count, so
        // while that file's commit is in flight a smoothed share may step back.
        // The derived lines and the hero card stay in step; the rest - the row's
        // own inline bar and stream cards - still read the raw progress.
        if (_snapshotCovers == _fileChanges
            || _hero is null
            || _hero.Kind != hero.Kind
            || hero.BarPercent >= _hero.BarPercent)
        {
            Hero = hero;
            Summary = _presenter.Summary(_snapshot, hero.Kind, hero.BarPercent);
        }
        // Stream cards use the raw progress, not the Fresh-filtered values used for the hero.
        MusicCard = DownloadsPresenter.KeepUnchanged(_musicCard, _presenter.MusicCard(_snapshot, _music));
        AnnouncementCard = DownloadsPresenter.KeepUnchanged(_announcementCard, _presenter.AnnouncementCard(_snapshot, _announcement));

        // Current file names are parsed as Guids so they can be matched against row ids.
        Guid.TryParse(_music?.CurrentFileName, out var musicFile);
        Guid.TryParse(_announcement?.CurrentFileName, out var announcementFile);
        // Each visible row is updated: the row matching music wins over announcement, and every
        // other row has its bar cleared.
        foreach (var row in _rows)
        {
            if (row.Id == musicFile) { row.SetInFlight(true, _music!.CurrentFilePercent); }
            else if (row.Id == announcementFile) { row.SetInFlight(true, _announcement!.CurrentFilePercent); }
            else { row.SetInFlight(false, 0); }
        }
    }

    private void RefreshLastSync()
    {
        // With no last-sync state, or no recorded success, the text shows the Never label.
        var ago = _lastSync?.LastSuccessAt is { } at ? _presenter.FormatAgo(at) : Labels.Never;
        LastSyncText = string.Format(Labels.LastSyncAgoFormat, ago);
    }

    public PlayerScope.Player_SyncScope.Player_Sync_DownloadsScope Labels { get; }

    public void Dispose()
    {
        // Cancelling first makes already-posted callbacks and in-flight reads or delays exit
        // instead of touching the view.
        _disposed.Cancel();
        _poll.Stop();
        _poll.Tick -= OnPoll;
        _sync.OnSyncDataChanged -= OnSyncChanged;
        if (_lastSync is not null) { _lastSync.Changed -= OnLastSyncChanged; }
        _progress.DownloadProgress -= OnDownloadProgress;
    }
}

/*
 * Runs a background loop that downloads queued files one at a time. Subclasses supply the queue
 * through RebuildQueueAsync and ReplaceQueue, load records for startup repair, and persist status
 * changes. Once started, the loop first deletes partial ".downloading" files and repairs records.
 * It then repeatedly rebuilds when flagged, takes the head of the queue, waits out low disk space,
 * runs a HEAD size pre-check, downloads, and records success or failure with exponential backoff.
 * SignalQueueRebuild can run on other threads. It flags a rebuild and cancels the in-flight
 * transfer. The queue and file and byte totals are guarded by _queueLock, and progress goes to an
 * IDownloadProgressSink.
 */
using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Data.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Download;

public abstract class QueuedDownloadManager : BackgroundService
{
    readonly IServiceScopeFactory _scopeFactory;
    readonly IDownloader _downloader;
    readonly IDownloadProgressSink _notifier;
    readonly DownloadConfig _config;
    readonly ILogger _logger;
    readonly string _progressType;
    readonly string _tag;

    /// <summary>
    /// Kept in fetch order by ReplaceQueue; every access goes through _queueLock because snapshots
    /// and progress reads come from other threads.
    /// </summary>
    readonly List<DownloadItem> _queue = [];
    readonly Lock _queueLock = new();
    /// <summary>
    /// Starts true so the first loop pass builds the queue; volatile because SignalQueueRebuild
    /// sets it from other threads.
    /// </summary>
    volatile bool _queueDirty = true;
    readonly DownloadSpeedMeter _speed = new();

    /// <summary>
    /// Non-null only while a transfer runs, so a rebuild signal cancels just that transfer.
    /// </summary>
    volatile CancellationTokenSource? _currentDownloadCts;
    /// <summary>
    /// Files and byte totals change under _queueLock. The current-file fields below are written by
    /// the downloader's progress callback without it.
    /// </summary>
    int _downloadedFiles;
    long _downloadedBytes;
    int _totalFiles;
    long _totalBytes;
    string? _currentFileName;
    int _currentFilePercent;
    long _currentFileBytes;
    long _currentFileTotalBytes;
    bool _diskSpaceLow;
    /// <summary>
    /// MinValue lets the first progress callback push immediately.
    /// </summary>
    DateTime _lastProgressPush = DateTime.MinValue;
    /// <summary>
    /// Counts consecutive transient failures across items. Success or a non-transient failure
    /// resets it, and the count stretches the backoff.
    /// </summary>
    int _transientFailures;

    protected QueuedDownloadManager(
        IServiceScopeFactory scopeFactory, IDownloader downloader, IDownloadProgressSink notifier,
        DownloadConfig config, ILogger logger, string filesDirectory,
        string progressType, string tag)
    {
        _scopeFactory = scopeFactory;
        _downloader = downloader;
        _notifier = notifier;
        _config = config;
        _logger = logger;
        FilesDirectory = filesDirectory;
        _progressType = progressType;
        _tag = tag;
    }

    protected string FilesDirectory { get; }

    public void SignalQueueRebuild()
    {
        _logger.LogInformation("{Tag} Queue rebuild signalled", _tag);
        _queueDirty = true;
        // Disposal in DownloadAsync can race with this cancel, hence the swallowed
        // ObjectDisposedException.
        try { _currentDownloadCts?.Cancel(); }
        catch (ObjectDisposedException) { }
    }

    public IReadOnlyList<DownloadItem> GetQueueSnapshot()
    {
        // Copied under the lock so callers can enumerate while the loop mutates the queue.
        lock (_queueLock) return [.. _queue];
    }

    protected abstract Task RebuildQueueAsync(CancellationToken ct);

    protected abstract Task<IReadOnlyList<IDownloadRecord>> LoadRecordsAsync(
        PlayerDbContext db, CancellationToken ct);

    protected abstract Task UpdateStatusAsync(
        DownloadItem item, DownloadStatus status, string? error, CancellationToken ct,
        string? localPath = null, int? retryCount = null, long? fileSize = null);

    /// <summary>
    /// Called after a file lands on disk and its downloaded status is persisted. Does nothing by default.
    /// </summary>
    protected virtual Task OnDownloadedAsync(DownloadItem item, CancellationToken ct)
        => Task.CompletedTask;

    protected sealed override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        _logger.LogInformation("{Tag} Download manager starting...", _tag);

        while (!_queueDirty && !stoppingToken.IsCancellationRequested)
            await Task.Delay(1000, stoppingToken);

        await StartupCleanupAsync(stoppingToken);

        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                if (_queueDirty)
                {
                    // Cleared before rebuilding, so a signal that arrives during the rebuild sets
                    // it again instead of being lost.
                    _queueDirty = false;
                    await RebuildQueueAsync(stoppingToken);
                }

                DownloadItem? currentItem;
                // The item is only peeked. It leaves the queue on success or when its retries are
                // exhausted.
                lock (_queueLock) currentItem = _queue.FirstOrDefault();

                if (currentItem is null)
                {
                    // Only clear after the queue confirms empty: a lone large file can fill the
                    // drive briefly with the queue still populated.
                    await ClearDiskSpaceLowAsync();
                    await Task.Delay(_config.EmptyQueueDelayMs, stoppingToken);
                    continue;
                }

                // A false result has already waited DiskFullDelayMs, so this continue does not
                // spin.
                if (!await HasRoomAsync(stoppingToken))
                    continue;

                if (!await PassesPreCheckAsync(currentItem, stoppingToken))
                    continue;

                await DownloadAsync(currentItem, stoppingToken);
                await Task.Delay(_config.InterDownloadDelayMs, stoppingToken);
            }
            catch (OperationCanceledException) when (stoppingToken.IsCancellationRequested) { break; }
            catch (Exception ex)
            {
                // Any other exception, including a cancellation not caused by shutdown, is logged
                // and the loop retries after 5 seconds.
                _logger.LogError(ex, "{Tag} Download loop error", _tag);
                await Task.Delay(5000, stoppingToken);
            }
        }

        _logger.LogInformation("{Tag} Download manager stopped", _tag);
    }

    async Task<bool> HasRoomAsync(CancellationToken ct)
    {
        if (HasEnoughDiskSpace())
        {
            _diskSpaceLow = false;
            return true;
        }

        // The warning and push happen only on the transition to low, not on every poll. The
        // threshold is shown in whole MB: 524288000 bytes logs as 500.
        if (!_diskSpaceLow)
        {
            _diskSpaceLow = true;
            _logger.LogWarning("{Tag} Disk space low (< {Threshold}MB). Downloads paused.",
                _tag, _config.MinDiskSpaceBytes / 1024 / 1024);
            await PushProgressAsync();
        }

        await Task.Delay(_config.DiskFullDelayMs, ct);
        return false;
    }

    async Task ClearDiskSpaceLowAsync()
    {
        if (!_diskSpaceLow) return;
        _diskSpaceLow = false;
        _logger.LogInformation("{Tag} No files waiting. Disk space warning cleared.", _tag);
        await PushProgressAsync();
    }

    async Task<bool> PassesPreCheckAsync(DownloadItem item, CancellationToken ct)
    {
        // Without a known expected size there is nothing to compare, so the file goes straight to
        // GET.
        if (item.ExpectedSize <= 0)
            return true;

        var check = await _downloader.GetFileSizeAsync(item.RemoteUrl, ct);
        if (check.Skipped)
            return true;

        if (check.IsNotFound)
        {
            await RejectAsync(item, check.DescribeFailure(), DownloadStatus.NotFound, ct);
            return false;
        }

        // An inconclusive HEAD is not counted as a failure, so servers that reject HEAD still get
        // a GET.
        if (!check.Succeeded)
        {
            _logger.LogDebug("{Tag} HEAD pre-check inconclusive for {Id} ({Reason}) - continuing to GET",
                _tag, item.Id, check.DescribeFailure());
            return true;
        }

        // A size mismatch counts as a failed attempt and ends as Failed once retries are
        // exhausted. A missing file ends as NotFound.
        if (check.SizeBytes is { } actual && actual != item.ExpectedSize)
        {
            await RejectAsync(item, $"Size mismatch: expected {item.ExpectedSize}, remote {actual}",
                DownloadStatus.Failed, ct);
            return false;
        }

        return true;
    }

    async Task RejectAsync(DownloadItem item, string error, DownloadStatus exhausted, CancellationToken ct)
    {
        await RecordFailureAsync(item, error, exhausted, ct);
        // Backoff here uses only the item's own retry count, not the transient streak.
        await DelayAfterFailureAsync(item.RetryCount, ct);
    }

    async Task DownloadAsync(DownloadItem item, CancellationToken stoppingToken)
    {
        _currentFileName = item.Id.ToString();
        _speed.BeginFile();
        _currentFilePercent = 0;
        _currentFileBytes = 0;
        _currentFileTotalBytes = item.ExpectedSize;

        // Linked, so shutdown and SignalQueueRebuild both cancel this transfer.
        var downloadCts = CancellationTokenSource.CreateLinkedTokenSource(stoppingToken);
        DownloadResult result;
        try
        {
            _currentDownloadCts = downloadCts;
            try
            {
                _logger.LogInformation("{Tag} Downloading {Id} (parent: {Parent}, sort: {Sort}, priority: {Priority}, retry: {Retry})",
                    _tag, item.Id, item.ParentId, item.SortOrder, item.Priority, item.RetryCount);
                // Downloading is persisted before the transfer; if the process dies mid-file,
                // RepairAfterRestart turns it back into NotDownloaded.
                await UpdateStatusAsync(item, DownloadStatus.Downloading, item.LastError, stoppingToken);
                await PushProgressAsync();

                result = await _downloader.DownloadAsync(
                    item.RemoteUrl, item.LocalPath, item.ExpectedSize,
                    (downloaded, total) =>
                    {
                        // Example: 3000000 of 12000000 bytes gives 25. An unknown total of 0 shows
                        // 0.
                        _currentFilePercent = total > 0 ? (int)(downloaded * 100 / total) : 0;
                        _currentFileBytes = downloaded;
                        _currentFileTotalBytes = total;
                        _speed.Record(downloaded);
                        // The callback can fire on every chunk, so pushes are rate-limited.
                        ThrottledProgressPush();
                    },
                    downloadCts.Token);
            }
            finally
            {
                _currentDownloadCts = null;
            }

            // Cleared before any status update, so the next progress push shows no stale file.
            _currentFileName = null;
            _currentFilePercent = 0;
            _currentFileBytes = 0;
            _currentFileTotalBytes = 0;

            if (result.Success)
            {
                _transientFailures = 0;
                await OnDownloadSuccessAsync(item, result, stoppingToken);
                return;
            }

            // A cancel does not count as a failed attempt: the retry count is untouched and the
            // status returns to NotDownloaded.
            if (result.Error == "Cancelled")
            {
                _logger.LogInformation("{Tag} Download cancelled for {Id} - will re-evaluate", _tag, item.Id);
                await UpdateStatusAsync(item, DownloadStatus.NotDownloaded, item.LastError, stoppingToken);
                return;
            }

            await RecordFailureAsync(item, result.Error ?? "Unknown error", DownloadStatus.Failed, stoppingToken);

            _transientFailures = DownloadRules.IsTransient(result.Error) ? _transientFailures + 1 : 0;
            // The larger of the item's retries and the transient streak drives the delay. With
            // retry 1 and a streak of 4, the wait uses 4.
            await DelayAfterFailureAsync(Math.Max(item.RetryCount, _transientFailures), stoppingToken);
        }
        finally
        {
            downloadCts?.Dispose();
        }
    }

    async Task OnDownloadSuccessAsync(DownloadItem item, DownloadResult result, CancellationToken ct)
    {
        _logger.LogInformation("{Tag} Downloaded {Id} ({Size}KB)",
            _tag, item.Id, result.BytesDownloaded / 1024);
        // Removal and counting share one lock, so snapshots and progress never see the item both
        // queued and counted.
        lock (_queueLock)
        {
            _queue.Remove(item);
            _downloadedFiles++;
            _downloadedBytes += result.BytesDownloaded;
        }
        await UpdateStatusAsync(item, DownloadStatus.Downloaded, null, ct,
            localPath: item.LocalPath, fileSize: DownloadedFile.LengthOf(item.LocalPath));
        await PushProgressAsync();
        await OnDownloadedAsync(item, ct);
    }

    async Task RecordFailureAsync(DownloadItem item, string error, DownloadStatus exhausted, CancellationToken ct)
    {
        // DownloadRules.NextRetryCount derives the new count from the error and both configured
        // limits.
        item.RetryCount = DownloadRules.NextRetryCount(
            item.RetryCount, error, _config.RetriesBeforeRequeue, _config.MaxRetries);
        item.LastError = error;
        _logger.LogWarning("{Tag} Download failed for {Id} (attempt {Retry}/{Max}): {Error}",
            _tag, item.Id, item.RetryCount, _config.MaxRetries, error);

        // At the limit, the item leaves the queue and takes the caller's exhausted status, Failed
        // or NotFound.
        if (item.RetryCount >= _config.MaxRetries)
        {
            lock (_queueLock) _queue.Remove(item);
            await UpdateStatusAsync(item, exhausted, error, ct, retryCount: item.RetryCount);
        }
        else
        {
            // Moved to the tail of the queue.
            if (item.RetryCount >= _config.RetriesBeforeRequeue)
            {
                // Retry is the bottom rung: everything that has not yet failed out runs ahead of
                // a file that keeps failing.
                lock (_queueLock)
                {
                    _queue.Remove(item);
                    item.Priority = DownloadPriority.Retry;
                    _queue.Add(item);
                }
            }
            // Below the limit, the item stays queued and is stored as NotDownloaded with its new
            // retry count.
            await UpdateStatusAsync(item, DownloadStatus.NotDownloaded, error, ct, retryCount: item.RetryCount);
        }
        await PushProgressAsync();
    }

    async Task DelayAfterFailureAsync(int retryCount, CancellationToken ct)
    {
        // The base is at least 1000 ms and doubles per retry up to 32x, capped at 30000 ms. With
        // base 1000: retry 1 or less gives 1000, retry 3 gives 4000, retry 6 or more gives 30000.
        var baseMs = Math.Max(_config.InterDownloadDelayMs, 1000);
        var backoff = Math.Min(30000, baseMs * (1 << Math.Clamp(retryCount - 1, 0, 5)));
        await Task.Delay(backoff, ct);
    }

    async Task StartupCleanupAsync(CancellationToken ct)
    {
        // Any failure here is logged and swallowed, and the download loop starts regardless.
        try
        {
            if (Directory.Exists(FilesDirectory))
            {
                // Files ending in ".downloading" are partial transfers. Each one is deleted, and a
                // delete that fails is ignored.
                var downloading = Directory.GetFiles(FilesDirectory, "*.downloading", SearchOption.AllDirectories);
                foreach (var f in downloading)
                    try { File.Delete(f); } catch { }
                if (downloading.Length > 0)
                    _logger.LogInformation("{Tag} Deleted {Count} incomplete .downloading files", _tag, downloading.Length);
            }
            else Directory.CreateDirectory(FilesDirectory);

            // A separate scope gives this one-off pass its own PlayerDbContext, and a single
            // SaveChanges stores every repair.
            using var scope = _scopeFactory.CreateScope();
            var db = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();
            foreach (var record in await LoadRecordsAsync(db, ct))
                RepairAfterRestart(record);
            await db.SaveChangesAsync(ct);
            _logger.LogInformation("{Tag} Startup cleanup complete", _tag);
        }
        catch (Exception ex) { _logger.LogError(ex, "{Tag} Startup cleanup failed", _tag); }
    }

    void RepairAfterRestart(IDownloadRecord record)
    {
        // Every record's retry count restarts at zero on each startup.
        record.RetryCount = 0;

        if (record.DownloadStatus == DownloadStatus.Downloading)
        {
            record.DownloadStatus = DownloadStatus.NotDownloaded;
            record.DownloadError = null;
        }

        // Only records that DownloadedFile.Holds accepts are checked against the disk.
        if (!DownloadedFile.Holds(record))
            return;

        if (!File.Exists(record.LocalPath))
        {
            _logger.LogWarning("{Tag} Downloaded file missing: {Path}", _tag, record.LocalPath);
            record.DownloadStatus = DownloadStatus.NotDownloaded;
            DownloadedFile.Forget(record);
            return;
        }

        // The size check runs only when a positive recorded size exists.
        if (DownloadedFile.SizeOf(record) is { } expected && expected > 0)
        {
            var actual = new FileInfo(record.LocalPath).Length;
            if (actual != expected)
            {
                _logger.LogWarning("{Tag} File size mismatch for {Path}: expected {Expected}, actual {Actual}",
                    _tag, record.LocalPath, expected, actual);
                record.DownloadStatus = DownloadStatus.NotDownloaded;
                DownloadedFile.Forget(record);
                try { File.Delete(record.LocalPath); } catch { }
            }
        }
    }

    protected void ReplaceQueue(List<DownloadItem> items, int localFiles, long localBytes,
        long totalBytes)
    {
        // Sorted before taking the lock, so the lock is held only for the swap. Total files counts
        // local plus queued: 8 local and 5 queued give 13.
        items.Sort(DownloadItem.CompareFetchOrder);
        lock (_queueLock)
        {
            _queue.Clear();
            _queue.AddRange(items);
            _downloadedFiles = localFiles;
            _downloadedBytes = localBytes;
            _totalFiles = localFiles + items.Count;
            _totalBytes = totalBytes;
        }
    }

    bool HasEnoughDiskSpace()
    {
        try
        {
            // If drive info cannot be read for any reason, the check reports enough space, so
            // downloads are never blocked by it.
            var drive = new DriveInfo(FilesDirectory);
            return drive.AvailableFreeSpace > _config.MinDiskSpaceBytes;
        }
        catch { return true; }
    }

    void ThrottledProgressPush()
    {
        var now = DateTime.UtcNow;
        // Pushes at most once per ProgressIntervalMs. The task is discarded so the download
        // callback never waits on the sink.
        if ((now - _lastProgressPush).TotalMilliseconds < _config.ProgressIntervalMs) return;
        _lastProgressPush = now;
        _ = PushProgressAsync();
    }

    protected Task PushProgressAsync()
    {
        int downloadedFiles, totalFiles;
        long downloadedBytes, totalBytes;
        // Totals are copied under the lock. The current-file fields and the speed are read without
        // it.
        lock (_queueLock)
        {
            downloadedFiles = _downloadedFiles;
            totalFiles = _totalFiles;
            downloadedBytes = _downloadedBytes;
            totalBytes = _totalBytes;
        }

        return _notifier.DownloadProgressAsync(new DownloadProgressInfo(
            _progressType, downloadedFiles, totalFiles, downloadedBytes, totalBytes,
            _speed.BytesPerSecond(), _currentFileName, _currentFilePercent, _currentFileBytes,
            _currentFileTotalBytes, _diskSpaceLow));
    }
}

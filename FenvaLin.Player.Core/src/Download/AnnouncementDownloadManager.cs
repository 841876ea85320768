/*
 * Builds the download queue for announcement tracks and writes each download outcome back to the
 * database. RebuildQueueAsync reads every announcement and track, clears Downloaded marks whose
 * files fail the name check, and queues tracks the rules classify as needing download. Each
 * announcement's priority and schedule start come from its schedule evaluated at the location
 * clock's time and zone. Tracks sharing a file ID within one announcement are queued once. After a
 * rebuild, files not named after any track of a loaded announcement are deleted. UpdateStatusAsync
 * applies a result to every track that maps to the finished item's ID.
 */
using FenvaLin.Player.Core.Configuration;
using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Scheduling;
using FenvaLin.Player.Core.Data.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace FenvaLin.Player.Core.Download;

/// <summary>
/// 광고(제휴) 파일 다운로드 매니저.
///
/// 큐 단위: 광고 트랙 파일 (광고 ID와 원격 파일 식별자로 이름을 정한다).
/// </summary>
public class AnnouncementDownloadManager : QueuedDownloadManager
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly DownloadConfig _config;
    private readonly ILogger<AnnouncementDownloadManager> _logger;
    private readonly TimeProvider _clock;

    public AnnouncementDownloadManager(
        IServiceScopeFactory scopeFactory,
        IDownloader downloader,
        IDownloadProgressSink notifier,
        IOptions<PlayerConfig> config,
        ILogger<AnnouncementDownloadManager> logger,
        LocationClock? locationClock = null)
        : base(
            scopeFactory, downloader, notifier, config.Value.Download, logger,
            Path.Combine(config.Value.Download.DataDirectory, "announcements"),
            "announcement", "[DL-Announce]")
    {
        _scopeFactory = scopeFactory;
        _config = config.Value.Download;
        _logger = logger;
        // Without a location clock, times and zone come from the system clock.
        _clock = locationClock ?? TimeProvider.System;
    }

    protected override async Task<IReadOnlyList<IDownloadRecord>> LoadRecordsAsync(PlayerDbContext db, CancellationToken ct)
        => await db.CachedAnnouncementTracks.ToListAsync(ct);

    protected override async Task RebuildQueueAsync(CancellationToken ct)
    {
        try
        {
            using var scope = _scopeFactory.CreateScope();
            var db = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();

            // The whole table is loaded so every announcement and its tracks are evaluated on each
            // rebuild.
            var announcements = await db.CachedAnnouncements.ToListAsync(ct);
            var allTracks = await db.CachedAnnouncementTracks.ToListAsync(ct);

            var newQueue = new List<DownloadItem>();
            int alreadyDownloaded = 0;
            long alreadyDownloadedBytes = 0;
            // 캐시 전체의 목표 크기 합계
            long totalSize = 0;
            bool stateChanged = false;
            var now = _clock.GetUtcNow();
            var locationZone = _clock.LocalTimeZone;

            foreach (var ann in announcements)
            {
                var (priority, scheduleStart) = PriorityCalculator.CalculateForAnnouncement(ann, now, locationZone);

                var tracks = allTracks
                    .Where(t => t.AnnouncementId == ann.Id)
                    .OrderBy(t => t.SortOrder)
                    .ToList();

                var enqueuedIds = new HashSet<Guid>();
                foreach (var track in tracks)
                {
                    // Every track adds its expected size, including tracks that are later skipped,
                    // deduplicated or already local; missing sizes count as zero.
                    totalSize += track.FileSizeBytes ?? 0;

                    // 보유 파일이 트랙과 맞지 않으면 보유하지 않은 것으로 정정 (큐가 이를 다시 내려받는다)
                    if (track.DownloadStatus == DownloadStatus.Downloaded && !AnnouncementContent.HoldsOwnFile(track))
                    {
                        track.DownloadStatus = DownloadStatus.NotDownloaded;
                        DownloadedFile.Forget(track);
                        stateChanged = true;
                    }

                    // Classification runs after the correction above, so a track just reset from
                    // Downloaded is judged as not downloaded.
                    var disposition = DownloadRules.Classify(
                        track.DownloadStatus, track.LocalPath, track.FileUrl,
                        track.RetryCount, _config.MaxRetries);

                    if (disposition == DownloadDisposition.Local)
                    {
                        alreadyDownloaded++;
                        alreadyDownloadedBytes += track.FileSizeBytes ?? 0;
                        continue;
                    }
                    // A disposition other than Local or Queue leaves the track out of both the
                    // done count and the queue.
                    if (disposition != DownloadDisposition.Queue)
                        continue;

                    var id = AnnouncementContent.FileId(track);
                    // A second track of the same announcement resolving to the same file ID is
                    // skipped; its status still follows the shared file through UpdateStatusAsync.
                    // The set is per announcement, and the ID includes the announcement ID.
                    if (!enqueuedIds.Add(id))
                        continue;

                    // With the default RetriesBeforeRequeue of 3, a track with RetryCount 3 or
                    // more is queued at Retry priority instead of its announcement's priority.
                    var downloadPriority = track.RetryCount >= _config.RetriesBeforeRequeue
                        ? DownloadPriority.Retry : priority;
                    newQueue.Add(new DownloadItem
                    {
                        Id = id,
                        ParentId = ann.Id,
                        AnnouncementId = ann.Id,
                        SortOrder = track.SortOrder,
                        RemoteUrl = track.FileUrl,
                        LocalPath = Path.Combine(FilesDirectory, id.ToString()),
                        ExpectedSize = track.FileSizeBytes ?? 0,
                        Priority = downloadPriority,
                        RetryCount = track.RetryCount,
                        LastError = track.DownloadError,
                        ScheduleStart = scheduleStart,
                    });
                }
            }

            // Saves only the Downloaded-to-NotDownloaded corrections; queue building itself writes
            // nothing.
            if (stateChanged)
                await db.SaveChangesAsync(ct);

            // The queue is swapped in before orphan cleanup, so downloads can begin while unneeded
            // files are still being removed.
            ReplaceQueue(newQueue, alreadyDownloaded, alreadyDownloadedBytes, totalSize);

            _logger.LogInformation(
                "[DL-Announce] Queue rebuilt: {Queued} to download, {Downloaded} already done",
                newQueue.Count, alreadyDownloaded);

            await CleanupOrphanedFilesAsync(announcements.Select(a => a.Id).ToList(), ct);
            await PushProgressAsync();
        }
        catch (Exception ex)
        {
            // Any failure leaves the previous queue in place and is only logged.
            _logger.LogError(ex, "[DL-Announce] Queue rebuild failed");
        }
    }

    /// <summary>비활성화된 광고의 파일 정리</summary>
    private async Task CleanupOrphanedFilesAsync(List<Guid> activeAnnouncementIds, CancellationToken ct)
    {
        try
        {
            if (!Directory.Exists(FilesDirectory))
                return;

            // A separate scope keeps this lookup independent of the rebuild's context. Expected
            // names are the file IDs of tracks belonging to the announcements loaded by the
            // rebuild.
            using var scope = _scopeFactory.CreateScope();
            var db = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();

            // 현재 정의 체계의 이름만 보유 파일로 인정한다 — 이전 체계의 남은 파일은 정리 대상이다
            var expectedFiles = (await db.CachedAnnouncementTracks
                    .Where(t => activeAnnouncementIds.Contains(t.AnnouncementId))
                    .ToListAsync(ct))
                .Select(t => AnnouncementContent.FileId(t).ToString())
                .ToHashSet();

            var files = Directory.GetFiles(FilesDirectory);
            int removed = 0;
            foreach (var file in files)
            {
                var fileName = Path.GetFileName(file);
                // Files with the .downloading suffix are never deleted here.
                if (fileName.EndsWith(".downloading"))
                    continue;

                // Expected names come from Guid.ToString(), and the lookup is case-sensitive, so a
                // file whose name differs only in case is deleted.
                if (!expectedFiles.Contains(fileName))
                {
                    try { File.Delete(file); removed++; }
                    catch { /* 잠금 등 — 다음 정리 시 재시도 */ }
                }
            }

            if (removed > 0)
                _logger.LogInformation("[DL-Announce] Removed {Count} orphaned announcement files", removed);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "[DL-Announce] Orphan cleanup failed");
        }
    }

    protected override async Task UpdateStatusAsync(DownloadItem item, DownloadStatus status, string? error,
        CancellationToken ct, string? localPath = null, int? retryCount = null, long? fileSize = null)
    {
        // Items built by RebuildQueueAsync always set AnnouncementId; reading it sits outside the
        // try, so a missing value throws instead of being logged.
        var announcementId = item.AnnouncementId!.Value;
        try
        {
            using var scope = _scopeFactory.CreateScope();
            var db = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();

            // File IDs are computed in memory, so tracks are first narrowed to the announcement in
            // the query and then matched by ID. Every matching track receives the same status,
            // keeping tracks that share a file in step.
            var tracks = (await db.CachedAnnouncementTracks
                    .Where(t => t.AnnouncementId == announcementId)
                    .ToListAsync(ct))
                .Where(t => AnnouncementContent.FileId(t) == item.Id)
                .ToList();
            foreach (var track in tracks)
                DownloadedFile.Apply(track, item, status, error, localPath, retryCount, fileSize);

            // Nothing is saved when no track maps to the item, for example after its
            // announcement's tracks were removed.
            if (tracks.Count > 0)
                await db.SaveChangesAsync(ct);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "[DL-Announce] Failed to update status for ann:{AnnId}/item:{Item}",
                announcementId, item.Id);
        }
    }
}

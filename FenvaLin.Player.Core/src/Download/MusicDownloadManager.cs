using FenvaLin.Player.Core.Audio;
using FenvaLin.Player.Core.Configuration;
using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Data.Entities;
using FenvaLin.Player.Core.Scheduling;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace FenvaLin.Player.Core.Download;

/// <summary>
/// Downloads music tracks with a priority-based queue.
/// Reads schedule blocks to determine what to download and in what order.
/// </summary>
public class MusicDownloadManager : QueuedDownloadManager
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly IDownloadProgressSink _notifier;
    private readonly IAudioEngine _audioEngine;
    private readonly DownloadConfig _config;
    private readonly ILogger<MusicDownloadManager> _logger;
    private readonly TimeProvider _clock;
    private readonly PlaylistSwitchBook? _switches;

    public MusicDownloadManager(
        IServiceScopeFactory scopeFactory,
        IDownloader downloader,
        IDownloadProgressSink notifier,
        IAudioEngine audioEngine,
        IOptions<PlayerConfig> config,
        ILogger<MusicDownloadManager> logger,
        LocationClock? locationClock = null,
        PlaylistSwitchBook? switches = null)
        : base(scopeFactory, downloader, notifier, config.Value.Download, logger,
            Path.Combine(config.Value.Download.DataDirectory, "tracks"),
            "music", "[DL-Music]")
    {
        _scopeFactory = scopeFactory;
        _notifier = notifier;
        _audioEngine = audioEngine;
        _config = config.Value.Download;
        _logger = logger;
        // Without a location clock the system clock and its local zone are used.
        _clock = locationClock ?? TimeProvider.System;
        _switches = switches;
    }

    // ── QueuedDownloadManager hooks ──

    protected override async Task<IReadOnlyList<IDownloadRecord>> LoadRecordsAsync(
        PlayerDbContext db, CancellationToken ct)
        => await db.CachedTracks.ToListAsync(ct);

    protected override async Task OnDownloadedAsync(DownloadItem item, CancellationToken ct)
    {
        // The playlists are refreshed before readiness is checked, so the engine already holds the
        // new track when the player is reported ready.
        await RefreshAudioForTrackAsync(item.Id, ct);
        await CheckPlayerReadinessAsync(ct);
    }

    // ── Queue building (schedule-driven) ──

    protected override async Task RebuildQueueAsync(CancellationToken ct)
    {
        try
        {
            using (var scope = _scopeFactory.CreateScope())
            {
                var db = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();

                var blocks = await db.CachedScheduleBlocks.ToListAsync(ct);
                var playlistTracks = await db.CachedPlaylistTracks.Include(pt => pt.Track).ToListAsync(ct);

                // Map track → best priority + schedule start + playlist + playlist position.
                // The tie-breakers (schedule start, then playlist sort order) make the queue
                // deterministic instead of one decided by row order.
                var trackPriorities = new Dictionary<Guid, QueuePlace>();
                var now = _clock.GetUtcNow();
                var zone = _clock.LocalTimeZone;

                foreach (var block in blocks)
                {
                    // Priority depends on the current time and the clock's zone, so the same
                    // schedule can give a different order at each rebuild.
                    var (priority, start) = PriorityCalculator.Calculate([block], now, zone);

                    var blockTracks = playlistTracks.Where(pt => pt.PlaylistId == block.PlaylistId);
                    foreach (var pt in blockTracks)
                    {
                        var place = new QueuePlace(priority, start, block.PlaylistId, pt.SortOrder);
                        // A track shared by several playlists is wanted for the most urgent one only
                        if (!trackPriorities.TryGetValue(pt.TrackId, out var existing) || place.ComesBefore(existing))
                            trackPriorities[pt.TrackId] = place;
                    }
                }

                var neededIds = trackPriorities.Keys.ToList();
                var tracks = await db.CachedTracks.Where(t => neededIds.Contains(t.Id)).ToListAsync(ct);

                var items = new List<DownloadItem>();
                var downloadedCount = 0;
                long downloadedSize = 0;
                long totalSize = 0;

                foreach (var track in tracks)
                {
                    // A track with no known size adds zero to the total.
                    totalSize += track.FileSizeBytes ?? 0;

                    var disposition = DownloadRules.Classify(
                        track.DownloadStatus, track.LocalPath, track.FileUrl,
                        track.RetryCount, _config.MaxRetries);

                    // A finished download whose file awaits replacement is queued again under a new name.
                    var awaitsReplacement = disposition == DownloadDisposition.Local
                        && DownloadedFile.AwaitsReplacement(track, _config.MaxRetries);

                    if (disposition == DownloadDisposition.Local && !awaitsReplacement)
                    {
                        downloadedCount++;
                        downloadedSize += track.FileSizeBytes ?? 0;
                        continue;
                    }

                    // Tracks that are neither Local nor Queue are left out of the queue, though
                    // their size still counts toward totalSize.
                    if (disposition != DownloadDisposition.Queue && !awaitsReplacement) continue;

                    // Every track here was fetched by a key of trackPriorities, so the lookup
                    // finds its place.
                    var place = trackPriorities[track.Id];

                    var priority = place.Priority;
                    // A track that has failed RetriesBeforeRequeue times drops back to Retry so it
                    // stops holding a more urgent slot; a priority already at or past Retry is
                    // kept.
                    if (track.RetryCount >= _config.RetriesBeforeRequeue && priority < DownloadPriority.Retry)
                        priority = DownloadPriority.Retry;

                    items.Add(new DownloadItem
                    {
                        Id = track.Id,
                        ParentId = place.PlaylistId,
                        RemoteUrl = track.FileUrl,
                        LocalPath = Path.Combine(
                            FilesDirectory,
                            awaitsReplacement ? DownloadedFile.ReplacementName(track.Id, track.FileUrl, track.FileSizeBytes) : track.Id.ToString()),
                        ExpectedSize = track.FileSizeBytes ?? 0,
                        Priority = priority,
                        RetryCount = track.RetryCount,
                        LastError = track.DownloadError,
                        ScheduleStart = place.Start,
                        SortOrder = place.SortOrder,
                        ReplacesFile = awaitsReplacement
                    });
                }

                ReplaceQueue(items, downloadedCount, downloadedSize, totalSize);

                _logger.LogInformation(
                    "[DL-Music] Queue rebuilt: {Queued} to download, {Downloaded} already done, total {Total} tracks ({Size}MB)",
                    items.Count, downloadedCount, tracks.Count, totalSize / 1024 / 1024);

                // Cleanup runs after the new queue is in place, and the kept set includes held
                // playlists so files still being played are not deleted.
                await CleanupOrphanedFilesAsync(KeptTrackIds(neededIds, playlistTracks, _switches?.HeldPlaylists()), ct);
                await PushProgressAsync();
            }
        }
        catch (Exception ex)
        {
            // A failed rebuild is only logged, and the queue stays as it was before.
            _logger.LogError(ex, "[DL-Music] Queue rebuild failed");
        }
    }

    /// <summary>The tracks worth keeping on disk and in the queue.</summary>
    /// <remarks>
    /// Alongside those the current schedule wants, the tracks of every playlist that is still
    /// being played must stay.
    /// </remarks>
    /// <param name="neededTrackIds">Tracks wanted by the playlists in the active schedule.</param>
    /// <param name="playlistTracks">Every playlist's track ids, in playlist order.</param>
    /// <param name="held">The playlists still being played; null, or nothing, for none.</param>
    internal static List<Guid> KeptTrackIds(
        List<Guid> neededTrackIds,
        IEnumerable<CachedPlaylistTrack> playlistTracks,
        IReadOnlySet<Guid>? held)
    {
        // With no held playlists the caller's own list is returned, not a copy.
        if (held == null || held.Count == 0) return neededTrackIds;

        return neededTrackIds
            .Union(playlistTracks.Where(pt => held.Contains(pt.PlaylistId)).Select(pt => pt.TrackId))
            .ToList();
    }

    /// <summary>Deletes music files that no longer belong to an active playlist.</summary>
    /// <param name="neededTrackIds">The tracks still wanted - see <see cref="KeptTrackIds" />.</param>
    private async Task CleanupOrphanedFilesAsync(
        List<Guid> neededTrackIds, CancellationToken ct)
    {
        try
        {
            if (!Directory.Exists(FilesDirectory)) return;

            HashSet<string> neededFiles;
            using (var scope = _scopeFactory.CreateScope())
            {
                var db = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();
                var ownedFiles = await db.CachedTracks.AsNoTracking()
                    .Where(t => neededTrackIds.Contains(t.Id) && t.LocalPath != null)
                    .Select(t => new { t.Id, t.LocalPath })
                    .ToListAsync(ct);
                var fileNames = ownedFiles.ToDictionary(t => t.Id, t => Path.GetFileName(t.LocalPath!));
                // A wanted track with no recorded path is expected under its id as the file name;
                // one with a path keeps that file, which may carry a replacement name.
                neededFiles = neededTrackIds.Select(id => fileNames.TryGetValue(id, out var file) ? file : id.ToString()).ToHashSet();
            }

            var files = Directory.GetFiles(FilesDirectory);
            var cleaned = 0;
            foreach (var file in files)
            {
                var name = Path.GetFileName(file);
                // Partial files are never removed here, since a download may still be writing to
                // them.
                if (name.EndsWith(".downloading")) continue;
                if (neededFiles.Contains(name)) continue;
                // A file that cannot be deleted is skipped and not counted; the next rebuild tries
                // again.
                try { File.Delete(file); cleaned++; } catch { }
            }

            // Records are only reset when at least one file was removed in this pass.
            if (cleaned > 0)
            {
                _logger.LogInformation("[DL-Music] Removed {Count} orphaned track files", cleaned);

                // Drop the download records of the tracks that are no longer wanted.
                using var scope = _scopeFactory.CreateScope();
                var db = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();
                // A track no longer wanted loses its path and goes back to NotDownloaded, so a
                // later schedule that wants it queues it again.
                var stale = await db.CachedTracks
                    .Where(t => !neededTrackIds.Contains(t.Id) && t.LocalPath != null)
                    .ToListAsync(ct);
                foreach (var track in stale)
                {
                    DownloadedFile.Forget(track);
                    track.DownloadStatus = DownloadStatus.NotDownloaded;
                }
                if (stale.Count > 0) await db.SaveChangesAsync(ct);
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "[DL-Music] Orphan cleanup failed");
        }
    }

    /// <summary>
    /// Refreshes a finished track on every playlist that lists it: the track may sit on
    /// several of them.
    /// </summary>
    private async Task RefreshAudioForTrackAsync(Guid trackId, CancellationToken ct)
    {
        try
        {
            List<Guid> playlistIds;
            using (var scope = _scopeFactory.CreateScope())
            {
                var db = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();
                playlistIds = await db.CachedPlaylistTracks.Where(pt => pt.TrackId == trackId)
                    .Select(pt => pt.PlaylistId).Distinct().ToListAsync(ct);
            }
            foreach (var playlistId in playlistIds)
                await _audioEngine.RefreshTracksForPlaylistAsync(playlistId, ct);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "[DL-Music] Live audio refresh failed for {TrackId}", trackId);
        }
    }

    protected override async Task UpdateStatusAsync(
        DownloadItem item, DownloadStatus status, string? error,
        CancellationToken ct, string? localPath = null, int? retryCount = null, long? fileSize = null)
    {
        try
        {
            using var scope = _scopeFactory.CreateScope();
            var db = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();
            // A track whose record has gone is ignored, and its status update is dropped.
            var track = await db.CachedTracks.FindAsync([item.Id], ct);
            if (track is not null)
            {
                // A non-null result is the file this download superseded.
                var replaced = DownloadedFile.Apply(track, item, status, error, localPath, retryCount, fileSize);
                track.UpdatedAt = DateTime.UtcNow;
                await db.SaveChangesAsync(ct);
                // Deletion is the last step: a superseded file must survive a failed update.
                if (replaced != null) DownloadedFile.DeleteReplaced(replaced, _logger);
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "[DL-Music] Failed to update track status for {Id}", item.Id);
        }
    }

    /// <summary>
    /// Checks whether enough critical tracks are downloaded to start playing
    /// and notifies the progress sink.
    /// </summary>
    private async Task CheckPlayerReadinessAsync(CancellationToken ct)
    {
        try
        {
            List<CachedScheduleBlock> activeBlocks;
            List<Guid> activePlaylistIds;
            int downloadedCount;
            int totalActiveTracks;
            bool ready;

            using (var scope = _scopeFactory.CreateScope())
            {
                var db = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();

                var blocks = await db.CachedScheduleBlocks.Where(b => b.IsActive).ToListAsync(ct);
                var now = _clock.GetUtcNow();
                var zone = _clock.LocalTimeZone;
                // Only blocks whose calculated priority is Critical count toward readiness; the
                // result depends on the current time and zone.
                activeBlocks = blocks.Where(b => PriorityCalculator.Calculate([b], now, zone).Item1 == DownloadPriority.Critical).ToList();

                // With no critical block nothing is reported, so the sink keeps whatever readiness
                // it last received.
                if (activeBlocks.Count == 0) return;

                activePlaylistIds = activeBlocks.Select(b => b.PlaylistId).Distinct().ToList();

                // This counts playlist rows, not distinct tracks: a downloaded track on two active
                // playlists counts twice, the same way totalActiveTracks counts it.
                downloadedCount = await db.CachedPlaylistTracks
                .Where(pt => activePlaylistIds.Contains(pt.PlaylistId))
                .Join(
                    db.CachedTracks.Where(t => t.DownloadStatus == DownloadStatus.Downloaded),
                    pt => pt.TrackId,
                    t => t.Id,
                    (pt, t) => t)
                .CountAsync(ct);

                totalActiveTracks = await db.CachedPlaylistTracks
                        .Where(pt => activePlaylistIds.Contains(pt.PlaylistId))
                        .CountAsync(ct);

                // Readiness compares against MinTracksToPlay, not against the total, so playback
                // can start before every active track is present.
                ready = downloadedCount >= _config.MinTracksToPlay;

                await _notifier.PlayerReadyAsync(ready, downloadedCount, totalActiveTracks);
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "[DL-Music] Player readiness check failed");
        }
    }

    /// <summary>
    /// Where a track's download stands in the queue: its priority, the start of its earliest
    /// schedule block, and the playlist and position that ask for it.
    /// </summary>
    /// <remarks>
    /// A track shared by several playlists is downloaded at the most urgent place any of them
    /// gives it.
    /// </remarks>
    private readonly record struct QueuePlace(
        DownloadPriority Priority, DateTime? Start, Guid PlaylistId, int SortOrder)
    {
        public bool ComesBefore(QueuePlace other)
        {
            // A lower priority value is the more urgent one, so it wins before start time or
            // position is looked at.
            if (Priority != other.Priority) return Priority < other.Priority;

            // A place without a start sorts after every dated one, because a missing start is
            // treated as DateTime.MaxValue.
            var start = Start ?? DateTime.MaxValue;
            var otherStart = other.Start ?? DateTime.MaxValue;
            if (start != otherStart) return start < otherStart;

            // The comparison is strict, so on a full tie the place recorded first keeps its slot.
            return SortOrder < other.SortOrder;
        }
    }
}

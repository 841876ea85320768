using FenvaLin.Player.Core.Configuration;
using FenvaLin.Player.Core.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.DependencyInjection;

namespace FenvaLin.Player.Core.Download;

/// <summary>Reads the on-disk download cache and shapes it for the FenvaLin server's status endpoint.</summary>
public sealed class DownloadStatusReader
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly MusicDownloadManager _music;
    private readonly AnnouncementDownloadManager _announcements;
    private readonly DownloadConfig _config;

    public DownloadStatusReader(
        IServiceScopeFactory scopeFactory,
        MusicDownloadManager music,
        AnnouncementDownloadManager announcements,
        IOptions<PlayerConfig> config)
    {
        _scopeFactory = scopeFactory;
        _music = music;
        _announcements = announcements;
        // Read once at construction, so this instance keeps these settings even if the
        // configuration changes later.
        _config = config.Value.Download;
    }

    public async Task<DownloadStatusSnapshot> ReadAsync(CancellationToken ct = default)
    {
        // The DbContext comes from a scope of its own and is disposed when the read ends.
        using var scope = _scopeFactory.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();

        var blocks = await db.CachedScheduleBlocks.AsNoTracking()
            .Select(b => new { b.PlaylistId, b.PlaylistName })
            .ToListAsync(ct);
        // Only tracks on a scheduled playlist are reported. A cached track on no block is left
        // out.
        var playlistIds = blocks.Select(b => b.PlaylistId).Distinct().ToList();

        // Distinct makes a track that sits on several playlists count once in the totals.
        var trackIds = await db.CachedPlaylistTracks.AsNoTracking()
            .Where(pt => playlistIds.Contains(pt.PlaylistId))
            .Select(pt => pt.TrackId)
            .Distinct()
            .ToListAsync(ct);

        var tracks = await db.CachedTracks.AsNoTracking()
            .Where(t => trackIds.Contains(t.Id))
            .ToListAsync(ct);

        var announcements = await db.CachedAnnouncements.AsNoTracking().ToListAsync(ct);
        var announcementTracks = await db.CachedAnnouncementTracks.AsNoTracking().ToListAsync(ct);

        var musicQueue = _music.GetQueueSnapshot();
        var announcementQueue = _announcements.GetQueueSnapshot();
        // ToDictionary throws if a queue snapshot holds the same id twice.
        var queue = musicQueue.ToDictionary(i => i.Id);
        var announcementIndex = announcementQueue.ToDictionary(i => i.Id);

        var maxRetries = _config.MaxRetries;

        // An empty artist becomes null, so no blank subtitle is shown.
        var entries = tracks.Select(t => ToEntry(
            DownloadKind.Music, t.Id, t.Title, NullIfEmpty(t.Artist),
            t.FileSizeBytes, t.DownloadStatus, t.DownloadError,
            t.LocalPath, t.FileUrl, t.RetryCount,
            maxRetries, queue)).ToList();

        // Announcement downloads are tracked per announcement track; only tracks of a known
        // announcement are reported, under that announcement's name.
        var names = announcements.ToDictionary(a => a.Id, a => a.Name);
        var announcementEntries = announcementTracks
            .Where(t => names.ContainsKey(t.AnnouncementId))
            .Select(t => ToEntry(
                DownloadKind.Announcement, AnnouncementContent.FileId(t), names[t.AnnouncementId],
                t.FileName, t.FileSizeBytes, t.DownloadStatus, t.DownloadError,
                t.LocalPath, t.FileUrl, t.RetryCount,
                maxRetries, announcementIndex))
            .ToList();

        var allEntries = entries.Concat(announcementEntries).ToList();

        // Downloaded lists the newest first, and Failed sorts by title under the current
        // culture. Playlist names are deduplicated case-sensitively, with blank ones dropped.
        return new DownloadStatusSnapshot(
            Music: Summarize(entries),
            Announcements: Summarize(announcementEntries),
            Queue: FetchOrder(
                InEngineOrder(entries, musicQueue), InEngineOrder(announcementEntries, announcementQueue)),
            Downloaded: allEntries
                .Where(e => e.State == DownloadEntryState.Local)
                .OrderByDescending(e => e.DownloadedAt)
                .ToList(),
            Failed: allEntries
                .Where(e => e.State == DownloadEntryState.Failed)
                .OrderBy(e => e.Title, StringComparer.CurrentCulture)
                .ToList(),
            PlaylistNames: blocks
                .Select(b => b.PlaylistName)
                .Where(n => !string.IsNullOrWhiteSpace(n))
                .Select(n => n!)
                .Distinct().ToList(),
            ActiveAnnouncements: announcements.Count(a => a.IsActive),
            MaxRetries: maxRetries,
            MinDiskSpaceBytes: _config.MinDiskSpaceBytes,
            FreeDiskBytes: ReadFreeDiskBytes());
    }

    /// <summary>
    /// Orders the entries still to fetch the way their engine drains them: by queue position,
    /// then any not in the queue by title.
    /// </summary>
    private static List<DownloadEntry> InEngineOrder(
        List<DownloadEntry> entries, IReadOnlyList<DownloadItem> queue)
    {
        var positions = new Dictionary<Guid, int>(queue.Count);
        for (var i = 0; i < queue.Count; i++) positions[queue[i].Id] = i;

        return entries
            .Where(e => e.State is DownloadEntryState.Downloading or DownloadEntryState.Waiting)
            .OrderBy(e => positions.GetValueOrDefault(e.Id, int.MaxValue))
            .ThenBy(e => e.Title, StringComparer.CurrentCulture)
            .ToList();
    }

    /// <summary>
    /// Merges the two engines' orders by priority and then scheduled start, music first on a tie,
    /// and puts the entries being downloaded in front.
    /// </summary>
    private static List<DownloadEntry> FetchOrder(
        List<DownloadEntry> music, List<DownloadEntry> announcements)
    {
        var merged = new List<DownloadEntry>(music.Count + announcements.Count);
        var m = 0; var a = 0;
        while (m < music.Count || a < announcements.Count)
        {
            // The merge compares only the two heads, so each engine keeps its own order. A tie (<=
            // 0) goes to music, and once announcements run out the rest of music follows in order.
            var takeMusic = a == announcements.Count
                || (m < music.Count && FetchKey(music[m]).CompareTo(FetchKey(announcements[a])) <= 0);
            merged.Add(takeMusic ? music[m++] : announcements[a++]);
        }

        // A stable sort lifts any in-flight entry above the still-waiting block.
        return merged.OrderBy(e => e.State == DownloadEntryState.Downloading ? 0 : 1).ToList();
    }

    private static DownloadEntry ToEntry(
        DownloadKind kind, Guid id, string title, string? subtitle,
        long? size, Data.Entities.DownloadStatus status, string? error,
        string? localPath, string fileUrl, int retryCount, int maxRetries,
        Dictionary<Guid, DownloadItem> queue)
    {
        var disposition = DownloadRules.Classify(status, localPath, fileUrl, retryCount, maxRetries);
        // queued stays null for an item not in its engine's queue, so its Priority and
        // ScheduleStart stay empty.
        queue.TryGetValue(id, out var queued);
        var entryState = DownloadRules.EntryState(disposition, status);
        // Local entries never carry a reason. A waiting or downloading entry gets one only while
        // an earlier error text is kept. RetryCount prefers the queue's live retry count over the
        // stored one.
        return new DownloadEntry(
            kind, id, title, subtitle, size ?? 0,
            State: entryState,
            Failure: entryState == DownloadEntryState.Failed || (entryState != DownloadEntryState.Local && error is not null)
                ? ReasonOf(disposition, status, error) : DownloadFailureReason.None,
            RetryCount: queued?.RetryCount ?? retryCount,
            // Only a file on disk has a download time; anything else carries nothing.
            DownloadedAt: entryState == DownloadEntryState.Local
                ? new DateTimeOffset(File.GetLastWriteTimeUtc(localPath!), TimeSpan.Zero) : null,
            // Where the item sits in its engine's queue, if it is queued.
            Priority: queued?.Priority,
            ScheduleStart: queued?.ScheduleStart,
            RetriesWithoutLimit: entryState != DownloadEntryState.Local && DownloadRules.IsTransient(error));
    }

    private static DownloadFailureReason ReasonOf(
        DownloadDisposition disposition, Data.Entities.DownloadStatus status, string? error)
    {
        // Prefix tests are ordinal and case-sensitive, and a null error matches nothing.
        bool Is(string prefix) => error?.StartsWith(prefix, StringComparison.Ordinal) ?? false;
        // NoSource outranks every status and error text.
        if (disposition == DownloadDisposition.NoSource) return DownloadFailureReason.NoSource;
        // Either engine: a NotFound status, or an error text naming the 404.
        if (status == Data.Entities.DownloadStatus.NotFound
            || error?.Contains("HTTP 404", StringComparison.Ordinal) == true)
            return DownloadFailureReason.NotFound;
        // Order matters here. The specific prefixes are tested before the general "HTTP " one, and
        // the 404 check runs before all of them, so "HTTP 404 ..." yields NotFound, not
        // ServerError.
        if (Is("Size mismatch")) return DownloadFailureReason.SizeMismatch;
        if (Is("Stalled")) return DownloadFailureReason.Stalled;
        if (Is("Connection lost")) return DownloadFailureReason.ConnectionLost;
        if (Is("HTTP ")) return DownloadFailureReason.ServerError;
        return DownloadFailureReason.Other;
    }

    /// <summary>Summarises one file cache in its own footprint, never across the whole disk.</summary>
    private static DownloadStreamStatus Summarize(List<DownloadEntry> entries)
    {
        var local = entries.Where(e => e.State == DownloadEntryState.Local).ToList();
        // Failed bytes count toward TotalBytes but toward neither LocalBytes nor RemainingBytes.
        // For example, local 10 MB, waiting 20 MB and failed 30 MB give total 60, local 10 and
        // remaining 20.
        return new DownloadStreamStatus(
            Local: local.Count,
            Downloading: entries.Count(e => e.State == DownloadEntryState.Downloading),
            Waiting: entries.Count(e => e.State == DownloadEntryState.Waiting),
            Failed: entries.Count(e => e.State == DownloadEntryState.Failed),
            // What this player should hold: every file, whether or not it is on disk yet.
            TotalBytes: entries.Sum(e => e.SizeBytes),
            LocalBytes: local.Sum(e => e.SizeBytes),
            RemainingBytes: entries
                .Where(e => e.State is DownloadEntryState.Downloading or DownloadEntryState.Waiting)
                .Sum(e => e.SizeBytes),
            LastDownloadedAt: local.Count == 0 ? null : local.Max(e => e.DownloadedAt));
    }

    /// <summary>
    /// Free space on the volume the song files live on, compared against
    /// <see cref="DownloadConfig.MinDiskSpaceBytes"/>.
    /// </summary>
    private long? ReadFreeDiskBytes()
    {
        try
        {
            // Only the volume that holds the tracks folder is measured.
            var root = Path.Combine(_config.DataDirectory, "tracks");
            return new DriveInfo(root).AvailableFreeSpace;
        }
        catch
        {
            return null; // DriveInfo can throw over network shares; a missing value is acceptable.
        }
    }

    private static string? NullIfEmpty(string? value)
        => string.IsNullOrEmpty(value) ? null : value;

    /// <summary>
    /// An unqueued entry counts as Retry priority with no start, and DateTime.MaxValue puts it
    /// after every queued entry of the same priority.
    /// </summary>
    internal static (DownloadPriority Priority, DateTime ScheduleStart) FetchKey(DownloadEntry e)
        => (e.Priority ?? DownloadPriority.Retry, e.ScheduleStart ?? DateTime.MaxValue);
}

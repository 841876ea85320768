/*
 * Immutable records describe download state: one record per item, per-stream counts and byte
 * totals for music and announcements, and a snapshot bundling both streams with queue, downloaded
 * and failed lists and disk-space figures.
 */
namespace FenvaLin.Player.Core.Download;

public sealed record DownloadEntry(
    DownloadKind Kind,
    Guid Id,
    string Title,
    string Subtitle,
    long SizeBytes,
    DownloadEntryState State,
    DownloadFailureReason Failure,
    int RetryCount,
    DateTimeOffset? DownloadedAt,
    DownloadPriority? Priority,
    DateTime? ScheduleStart,
    bool RetriesWithoutLimit);

public sealed record DownloadStreamStatus(
    int Local,
    int Downloading,
    int Waiting,
    int Failed,
    long TotalBytes,
    long LocalBytes,
    long RemainingBytes,
    DateTimeOffset? LastDownloadedAt)
{
    /// <summary>
    /// Counts items in all four states, not bytes; for example, 3 local, 1 downloading, 2 waiting
    /// and 0 failed gives 6.
    /// </summary>
    public int Total => Local + Downloading + Waiting + Failed;
}

public sealed record DownloadStatusSnapshot(
    DownloadStreamStatus Music,
    DownloadStreamStatus Announcements,
    IReadOnlyList<DownloadEntry> Queue,
    IReadOnlyList<DownloadEntry> Downloaded,
    IReadOnlyList<DownloadEntry> Failed,
    IReadOnlyList<string> PlaylistNames,
    int ActiveAnnouncements,
    int MaxRetries,
    long MinDiskSpaceBytes,
    long? FreeDiskBytes);

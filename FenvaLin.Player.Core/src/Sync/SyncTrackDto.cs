namespace FenvaLin.Player.Core.Sync;

/// <summary>A track listed in the sync data, with the state of its download.</summary>
public record SyncTrackDto(
    Guid Id,
    string Title,
    string Artist,
    string Album,
    int DurationSeconds,
    string CoverUrl,
    long? FileSizeBytes,
    int SortOrder,
    string DownloadStatus,
    string? DownloadError);

namespace FenvaLin.Player.Core.Sync;

/// <summary>An announcement clip listed in the sync data, identified by its file name.</summary>
public record SyncAnnouncementTrackDto(
    string FileName,
    int DurationSeconds,
    long? FileSizeBytes,
    int SortOrder,
    string DownloadStatus,
    string? DownloadError);

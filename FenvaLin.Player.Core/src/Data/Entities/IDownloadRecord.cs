/*
 * Download bookkeeping shared by every entity with a cached local copy: the remote source, the
 * local copy, and that copy's transfer state.
 */
namespace FenvaLin.Player.Core.Data.Entities;

/// <summary>
/// Shared download properties for entities that have a cached local copy
/// (CachedTrack, CachedAnnouncementTrack).
/// </summary>
public interface IDownloadRecord
{
    string? FileUrl { get; set; }
    /// <summary>
    /// Nullable, so a remote size that is not known is recorded as null.
    /// </summary>
    long? FileSizeBytes { get; set; }

    string? LocalPath { get; set; }
    string? LocalFileUrl { get; set; }
    long? LocalFileSizeBytes { get; set; }
    DownloadStatus DownloadStatus { get; set; }
    string? DownloadError { get; set; }
    int RetryCount { get; set; }
}

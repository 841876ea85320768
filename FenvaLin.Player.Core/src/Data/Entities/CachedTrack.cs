/*
 * Cached catalogue track keyed by Id, holding display metadata, optional tempo, key and vocal
 * tags, the remote FileUrl and, once stored, the local path, URL and size. It implements the same
 * IDownloadRecord interface as CachedAnnouncementTrack, with the same DownloadStatus,
 * DownloadError and RetryCount members, and playlists reach it through
 * CachedPlaylistTrack.TrackId.
 */
namespace FenvaLin.Player.Core.Data.Entities;

public class CachedTrack : IDownloadRecord
{
    public Guid Id { get; set; }
    public string Title { get; set; } = string.Empty;
    public string Artist { get; set; } = string.Empty;
    public string Vendor { get; set; } = string.Empty;
    public string? Album { get; set; }
    public string? PrimaryGenre { get; set; }
    public int DurationSeconds { get; set; }
    public string? CoverUrl { get; set; }
    public string? FileUrl { get; set; }
    public string? LocalPath { get; set; }
    public string? LocalFileUrl { get; set; }
    public long? LocalFileSizeBytes { get; set; }
    public bool RequiresLicense { get; set; }
    public int? Bpm { get; set; }
    public string? CamelotKey { get; set; }
    public string? Vocal { get; set; }
    public long? FileSizeBytes { get; set; }
    public DownloadStatus DownloadStatus { get; set; }
    public string? DownloadError { get; set; }
    public int RetryCount { get; set; }
    public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
}

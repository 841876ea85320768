/*
 * One announcement audio file, keyed by AnnouncementId plus SortOrder so each position holds one
 * row, with remote and local file details and the download status, error and retry count.
 */
namespace FenvaLin.Player.Core.Data.Entities;

public class CachedAnnouncementTrack : IDownloadRecord
{
    public Guid AnnouncementId { get; set; }
    public int SortOrder { get; set; }
    public string? FileUrl { get; set; }
    public string? LocalPath { get; set; }
    public string? LocalFileUrl { get; set; }
    public long? LocalFileSizeBytes { get; set; }

    public string? FileName { get; set; }
    public string? MimeType { get; set; }
    public long? FileSizeBytes { get; set; }
    public int DurationSeconds { get; set; }
    public DownloadStatus DownloadStatus { get; set; }
    public string? DownloadError { get; set; }
    public int RetryCount { get; set; }
}

using FenvaLin.Player.Core.Data.Entities;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Download;

/// A file the player holds for an entry and shows as playable. On disk together
/// with its size and the remote file it was downloaded from.
public static class DownloadedFile
{
    /// Length on disk; the size the validation accepts as the download.
    public static long? SizeOf(IDownloadRecord record) =>
        record.LocalFileSizeBytes ?? record.FileSizeBytes;

    /// The remote file the file on disk was downloaded from.
    public static string? SourceOf(IDownloadRecord record) =>
        record.LocalFileUrl ?? record.FileUrl;

    /// True when the record shows the entry downloaded and names a local path.
    public static bool Holds(IDownloadRecord record) =>
        record.DownloadStatus == DownloadStatus.Downloaded && !string.IsNullOrEmpty(record.LocalPath);

    /// Backfill without a new check: a record from before the identity was kept
    /// names the source by the time it is loaded.
    public static void Pin(this IDownloadRecord record)
    {
        // A record that holds no downloaded file has nothing on disk to describe, so it is left
        // blank.
        if (!Holds(record)) return;
        // ??= keeps an identity already recorded; only a blank takes the current remote values,
        // which then compare as unchanged.
        record.LocalFileUrl ??= record.FileUrl;
        record.LocalFileSizeBytes ??= record.FileSizeBytes;
    }

    /// True when the remote file is no longer what was downloaded, by identity
    /// or by size. Unknown either way reads as unchanged, so legacy records
    /// and servers that report no size keep the file.
    public static bool TargetDiffers(IDownloadRecord record)
    {
        // A change of identity decides on its own, before sizes are looked at.
        if (RemoteFileIdentity.HasChanged(SourceOf(record), record.FileUrl)) return true;
        // Null or zero on either side counts as unknown; remote 0 against local 5000 reads as
        // unchanged.
        return record.FileSizeBytes is > 0
            && SizeOf(record) is > 0
            && record.FileSizeBytes != SizeOf(record);
    }

    /// True when a new file has to be downloaded besides the one on disk. Only
    /// completed downloads: an entry still downloading is fetched to its end,
    /// and one that gave up stays down behind the manual retry.
    public static bool AwaitsReplacement(IDownloadRecord record, int maxRetries)
        => Holds(record) &&
           File.Exists(record.LocalPath) &&
           !string.IsNullOrEmpty(record.FileUrl) &&
           TargetDiffers(record) &&
           record.RetryCount < maxRetries;

    /// File names derive from the entry id; one per remote file, so a new file
    /// beside the old one cannot be the same path.
    public static string ReplacementName(Guid id, string url, long? size)
    {
        // Size is in the fingerprint, so the same address with a new size gives a new name. The
        // name is the id, an underscore and 8 hex characters from the first 4 hash bytes.
        var fingerprint = System.Text.Encoding.UTF8.GetBytes($"{RemoteFileIdentity.Of(url)}|{size}");
        return $"{id}_{Convert.ToHexStringLower(System.Security.Cryptography.SHA256.HashData(fingerprint), 0, 4)}";
    }

    /// <summary>
    /// Null, not zero, for an empty path or a file that is missing.
    /// </summary>
    public static long? LengthOf(string? path)
        => string.IsNullOrEmpty(path) || !File.Exists(path) ? null : new FileInfo(path).Length;

    /// The file is complete: what is on disk and what it came from, as one.
    public static void Adopt(this IDownloadRecord record, string? path, string? url, long? size)
    {
        record.LocalPath = path;
        record.LocalFileUrl = url;
        record.LocalFileSizeBytes = size;
    }

    /// <summary>
    /// Clearing the path also makes Holds false for this record.
    /// </summary>
    public static void Forget(IDownloadRecord record) => Adopt(record, null, null, null);

    /// Applies an outcome to the record the entry holds in the database.
    /// Returns a file left behind because the download replaced it both on
    /// disk and in the record, to be removed once the caller has saved. A
    /// failed replacement leaves a record that still holds its file in its
    /// downloaded state.
    public static string? Apply(
        IDownloadRecord record, DownloadItem item, DownloadStatus status, string? error, string? localPath,
        int? retryCount, long? fileSize)
    {
        // A null count leaves the stored retry count as it is.
        if (retryCount is { } c) record.RetryCount = c;
        if (status == DownloadStatus.Downloaded && localPath is not null)
        {
            // Read before Adopt overwrites the path; this is the file that may now be left behind.
            var replaced = record.LocalPath;
            record.DownloadStatus = DownloadStatus.Downloaded;
            record.DownloadError = error;
            // Without a reported size the expected size is used; 0 means unknown and is stored as
            // null, so size is not compared later.
            Adopt(record, localPath, item.RemoteUrl, fileSize ?? (item.ExpectedSize > 0 ? item.ExpectedSize : null));
            // The same path after normalisation is not returned, so the caller cannot delete the
            // file just adopted.
            return string.IsNullOrEmpty(replaced) || SamePath(replaced, localPath) ? null : replaced;
        }

        record.DownloadError = error;
        // A failed replacement keeps status and path, so the old file still plays; only the error
        // is recorded.
        if (item.ReplacesFile && Holds(record)) return null;
        record.DownloadStatus = status;
        if (localPath is not null) record.LocalPath = localPath;
        return null;
    }

    /// Deletes the replaced file; a file that is still in use stays and the
    /// orphan cleanup takes it later.
    public static void DeleteReplaced(string? path, Microsoft.Extensions.Logging.ILogger logger)
    {
        // Called after the caller has saved, so the record no longer points here.
        try
        {
            if (File.Exists(path)) File.Delete(path);
            logger.LogInformation("Replaced file removed: {Path}", path);
        }
        catch (Exception ex)
        {
            logger.LogInformation(ex, "Replaced file still in use, left for the orphan cleanup: {Path}", path);
        }
    }

    /// <summary>
    /// Case-insensitive on Windows only, where paths differing in case name one file.
    /// </summary>
    private static bool SamePath(string a, string b)
        => string.Equals(Path.GetFullPath(a), Path.GetFullPath(b),
            OperatingSystem.IsWindows() ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
}

using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Data.Entities;
using FenvaLin.Player.Core.Download;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// What to do about a cached audio file that will not play: a broken file is
/// deleted and its track is sent back to the download line.
/// </summary>
internal static class TrackFileRepair
{
    /// <summary>
    /// File size in bytes, or <c>null</c> for a path that is not a file at all.
    /// </summary>
    /// <param name="path">The local path to check; may be null or empty.</param>
    /// <returns>The byte length, or <c>null</c>.</returns>
    public static long? LengthOf(string? path) =>
        string.IsNullOrEmpty(path) || !File.Exists(path) ? null : new FileInfo(path).Length;

    /// <summary>
    /// A file that cannot heal itself: a local path with nothing behind it, or
    /// byte length 0.
    /// </summary>
    /// <param name="length">Byte length, or <c>null</c> when the file is missing.</param>
    /// <returns>Whether the file should be treated as broken.</returns>
    public static bool IsUnusable(long? length) => length is null or 0;

    /// <summary>
    /// Whether a file must be downloaded again, judged by its length against what
    /// the server says the file is. When no expected length is known there is
    /// nothing to vouch for the file, so it is downloaded again.
    /// </summary>
    /// <param name="length">Byte length of the file on disk, or <c>null</c> when missing.</param>
    /// <param name="expectedLength">The server's expected length, when known.</param>
    /// <returns>Whether the file should go back to the download line.</returns>
    public static bool NeedsRedownload(long? length, long? expectedLength)
    {
        if (IsUnusable(length))
        {
            return true;
        }

        // A nonzero file passes only when the server gave a positive length and the file matches
        // it exactly. A null, zero or negative expected length forces a download. For example,
        // 1000 bytes against 1000 passes, but against 999 it does not.
        return expectedLength is not > 0 || length != expectedLength;
    }

    /// <summary>
    /// Send a downloaded track that turned out to be broken back to the download
    /// line: forget its downloaded file, put the row back to NotDownloaded, delete
    /// the broken file, and signal a queue rebuild. Rows whose file is not broken
    /// are left alone.
    /// </summary>
    /// <param name="scopeFactory">Used to reach the database.</param>
    /// <param name="trackId">The track whose file will not load.</param>
    /// <param name="logger">Diagnostic sink.</param>
    /// <returns>Whether the row was sent back for download.</returns>
    public static async Task<bool> MarkForRedownloadAsync(
        IServiceScopeFactory scopeFactory,
        Guid trackId,
        ILogger logger)
    {
        // Any failure, from the scope, the query or the save, is logged and returned as false, so
        // callers never see an exception from here.
        try
        {
            using var scope = scopeFactory.CreateScope();
            var db = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();
            var track = await db.CachedTracks.FindAsync(trackId);
            // Only Downloaded rows are repaired. A missing row, or a row in any other status,
            // returns false without touching the disk.
            if (track is null || track.DownloadStatus != DownloadStatus.Downloaded)
            {
                return false;
            }

            // The path is read before the row is changed, so the delete targets the file that was
            // judged.
            var path = track.LocalPath;
            if (!NeedsRedownload(LengthOf(path), DownloadedFile.SizeOf(track)))
            {
                // The file is whole — the load failure was something else.
                return false;
            }

            track.DownloadStatus = DownloadStatus.NotDownloaded;
            DownloadedFile.Forget(track);
            // The row is saved before the delete. If saving throws, the file is left in place and
            // false is returned. A failed delete is only logged.
            await db.SaveChangesAsync();

            if (!string.IsNullOrEmpty(path))
            {
                try
                {
                    File.Delete(path);
                }
                catch (Exception ex)
                {
                    logger.LogDebug(ex, "[Schedule] Broken track file not deleted: {Path}", path);
                }
            }

            // GetService is used rather than GetRequiredService, so with no MusicDownloadManager
            // registered the signal is skipped and the row simply waits as NotDownloaded.
            scope.ServiceProvider.GetService<MusicDownloadManager>()?.SignalQueueRebuild();
            logger.LogWarning(
                "[Schedule] Track {Track}: broken file sent back to the download line",
                trackId.ToString()[..8]);
            return true;
        }
        catch (Exception ex)
        {
            logger.LogWarning(ex,
                "[Schedule] Track {Track}: could not send the broken file back for download",
                trackId.ToString()[..8]);
            return false;
        }
    }
}

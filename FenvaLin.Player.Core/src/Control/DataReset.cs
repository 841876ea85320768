using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Data.Entities;
using FenvaLin.Player.Core.Sync;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Control;

/// <summary>Raised when a sync could not read everything from the server.</summary>
public sealed class SyncIncompleteException() : Exception("The sync could not read everything from the server");

/// <summary>
/// What a data reset does to the running process: each part of it lives in the
/// player's wiring, which the Core assembly does not see.
/// </summary>
public sealed record DataResetSteps(
    Func<Task> StopPlayback,
    Func<Task> ForgetDownloadedFiles,
    Func<Task> ReloadFromServer,
    Func<Task> ResumePlayback);

/// <summary>
/// A data reset, run to its end: player away, local copy reloaded from the
/// server, player back. The player is resumed whether the reset succeeds or
/// not.
/// </summary>
public static class DataReset
{
    /// <summary>
    /// Runs one reset. Returns whether the local copy was reloaded - a reset
    /// that failed still ends with the player resumed, on whatever the server
    /// last handed over.
    /// </summary>
    public static async Task<bool> RunAsync(DataResetKind kind, DataResetSteps steps, ILogger logger)
    {
        logger.LogWarning("Data reset ({Kind}) started", kind);
        var done = false;
        try
        {
            // Only a full reset stops playback and deletes files; any other kind just reloads.
            if (kind == DataResetKind.Full)
            {
                await steps.StopPlayback();
                await steps.ForgetDownloadedFiles();
            }
            // A reload that throws, such as SyncIncompleteException, leaves done false.
            await steps.ReloadFromServer();
            done = true;
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Data reset ({Kind}) failed - playback resumes on what is left", kind);
        }
        // Outside the try, so playback resumes after success and after any failure above. An
        // exception from ResumePlayback itself goes to the caller.
        await steps.ResumePlayback();
        if (done)
        {
            logger.LogWarning("Data reset ({Kind}) done", kind);
        }
        return done;
    }

    /// <summary>
    /// Brings the local copy in line with the server. Throws when anything
    /// could not be read: playback must not start on a partial copy.
    /// </summary>
    public static async Task SyncFromServerAsync(ISyncService sync)
    {
        // False becomes an exception so RunAsync sees the reload as failed.
        if (!await sync.SyncAllAsync())
            throw new SyncIncompleteException();
    }

    /// <summary>
    /// A full data reset, local part: the files on disk are deleted and every
    /// track and announcement is set to be downloaded again. Text and media
    /// rows, schedules and zone state are left to the reload - on failure
    /// playback restarts on what was there, and that must not be gone too.
    /// The caller stops playback first: no file may be in use.
    /// </summary>
    public static async Task<int> ForgetDownloadedFilesAsync(
        PlayerDbContext db, ILogger logger, CancellationToken ct = default)
    {
        var deleted = 0;
        // Rows already without a path and not downloaded are skipped.
        var tracks = await db.CachedTracks
            .Where(t => t.LocalPath != null || t.DownloadStatus != DownloadStatus.NotDownloaded)
            .ToListAsync(ct);
        foreach (var track in tracks)
        {
            // A file that cannot be deleted does not stop the reset; its row is reset all the
            // same.
            deleted += Delete(track.LocalPath, logger);
            track.LocalPath = null;
            track.DownloadStatus = DownloadStatus.NotDownloaded;
            track.DownloadError = null;
            track.RetryCount = 0;
        }

        var announcementTracks = await db.CachedAnnouncementTracks
            .Where(t => t.LocalPath != null || t.DownloadStatus != DownloadStatus.NotDownloaded)
            .ToListAsync(ct);
        foreach (var track in announcementTracks)
        {
            deleted += Delete(track.LocalPath, logger);
            track.LocalPath = null;
            track.DownloadStatus = DownloadStatus.NotDownloaded;
            track.DownloadError = null;
            track.RetryCount = 0;
        }

        // One save covers both tables.
        await db.SaveChangesAsync(ct);
        logger.LogWarning(
            "Full reset: {Files} downloaded file(s) deleted, {Tracks} track and {Announcements} announcement row(s) set to download again",
            deleted, tracks.Count, announcementTracks.Count);
        // Counts files actually removed, which can be fewer than the rows reset.
        return deleted;
    }

    private static int Delete(string? path, ILogger logger)
    {
        // A null, empty or missing path counts as nothing deleted, not as an error.
        if (string.IsNullOrEmpty(path) || !File.Exists(path))
            return 0;
        try
        {
            File.Delete(path);
            return 1;
        }
        catch (Exception ex)
        {
            logger.LogWarning(ex, "Full reset: {Path} could not be deleted", path);
            return 0;
        }
    }
}

namespace FenvaLin.Player.Core.Download;

/// <summary>
/// Where <see cref="QueuedDownloadManager"/> reports its host-visible state: the modal's
/// progress line and the app's "can playback start yet" signal.
/// </summary>
public interface IDownloadProgressSink
{
    /// <summary>The per-file progress line. No side effects.</summary>
    Task DownloadProgressAsync(DownloadProgressInfo progress);

    /// <summary>Whether the player is ready, with downloaded and total counts.</summary>
    Task PlayerReadyAsync(bool ready, int downloadedCount, int totalCount);
}

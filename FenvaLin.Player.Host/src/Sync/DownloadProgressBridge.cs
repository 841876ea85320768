using System.Collections.Concurrent;
using FenvaLin.Player.Core.Download;

namespace FenvaLin.Player.Host.Sync;

/// <summary>
/// IDownloadProgressSink implementation: the sync side calls Report* as it downloads,
/// the shell subscribes to paint the progress UI.
/// Latest() replays the current state to a late subscriber.
/// </summary>
public sealed class DownloadProgressBridge : IDownloadProgressSink
{
    /// <summary>
    /// Keyed by progress type, case-insensitive, so "Media" and "media" share one entry and the
    /// last report wins.
    /// </summary>
    private readonly ConcurrentDictionary<string, DownloadProgressInfo> _latest =
        new(StringComparer.OrdinalIgnoreCase);

    public event Action<DownloadProgressInfo>? DownloadProgress;
    public event Action<bool, int, int>? PlayerReady;

    public DownloadProgressInfo? Latest(string type) =>
        _latest.GetValueOrDefault(type);

    public Task DownloadProgressAsync(DownloadProgressInfo progress)
    {
        // Stored before raising the event, so a handler calling Latest sees this report, and the
        // state survives a throwing handler.
        _latest[progress.Type] = progress;
        DownloadProgress?.Invoke(progress);
        return Task.CompletedTask;
    }

    public Task PlayerReadyAsync(bool ready, int downloadedCount, int totalCount)
    {
        // Readiness is not cached, so a late subscriber gets no replay of it.
        PlayerReady?.Invoke(ready, downloadedCount, totalCount);
        return Task.CompletedTask;
    }
}

namespace FenvaLin.Player.Core.Download;

/// <summary>
/// Core defines what a transfer needs (two calls), not how - the concrete transport is in a separate project.
/// </summary>
public interface IDownloader : IDisposable
{
    /// <summary>Checks the remote file at <paramref name="url"/> and reports its size.</summary>
    Task<RemoteFileCheck> GetFileSizeAsync(string url, CancellationToken ct);

    /// <summary>Downloads <paramref name="url"/> to <paramref name="localPath"/>, expecting <paramref name="expectedSize"/> bytes and reporting progress.</summary>
    Task<DownloadResult> DownloadAsync(string url, string localPath, long expectedSize, Action<long, long> onProgress, CancellationToken ct);
}

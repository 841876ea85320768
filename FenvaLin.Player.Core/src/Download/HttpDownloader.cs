using System.Diagnostics;
using System.Net;
using System.Net.Http.Headers;
using FenvaLin.Player.Core.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace FenvaLin.Player.Core.Download;

/// <summary>
/// The HTTP transport behind <see cref="IDownloader"/>. A file is written to
/// "<c>localPath</c>.downloading" and moved into place only once complete; a partial file left
/// by an earlier try is resumed with a Range request. Failures come back as the texts
/// <see cref="DownloadRules"/> reads: "HTTP 404", "HTTP 5xx", "HTTP 429", "Stalled …",
/// "Connection lost …", "Size mismatch …", "Received HTML instead of audio", "Cancelled".
/// </summary>
public sealed class HttpDownloader : IDownloader
{
    const string PartialSuffix = ".downloading";

    readonly IHttpClientFactory _clients;
    readonly DownloadConfig _config;
    readonly ILogger<HttpDownloader> _logger;
    bool _disposed;

    public HttpDownloader(IHttpClientFactory clients, IOptions<PlayerConfig> config, ILogger<HttpDownloader> logger)
    {
        _clients = clients;
        _config = config.Value.Download;
        _logger = logger;
    }

    public async Task<RemoteFileCheck> GetFileSizeAsync(string url, CancellationToken ct)
    {
        ObjectDisposedException.ThrowIf(_disposed, this);
        if (!TryParse(url, out var uri)) return RemoteFileCheck.Failed("Invalid URL");

        using var client = Client();
        using var stall = CancellationTokenSource.CreateLinkedTokenSource(ct);
        stall.CancelAfter(_config.StallTimeoutMs);
        try
        {
            using var request = new HttpRequestMessage(HttpMethod.Head, uri);
            using var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, stall.Token);
            // A server that does not do HEAD leaves nothing to check before the GET.
            if (response.StatusCode is HttpStatusCode.MethodNotAllowed or HttpStatusCode.NotImplemented)
                return RemoteFileCheck.Skip;
            return RemoteFileCheck.Answered((int)response.StatusCode,
                response.IsSuccessStatusCode ? response.Content.Headers.ContentLength : null);
        }
        catch (OperationCanceledException) when (!ct.IsCancellationRequested)
        {
            return RemoteFileCheck.Failed(StalledText());
        }
        catch (HttpRequestException ex)
        {
            return RemoteFileCheck.Failed($"{DownloadRules.ConnectionLostError}: {ex.Message}");
        }
    }

    public async Task<DownloadResult> DownloadAsync(
        string url, string localPath, long expectedSize, Action<long, long> onProgress, CancellationToken ct)
    {
        ObjectDisposedException.ThrowIf(_disposed, this);
        if (!TryParse(url, out var uri)) return new DownloadResult(false, "Invalid URL", 0);

        var partial = localPath + PartialSuffix;
        long written = 0;
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(localPath))!);
            var offset = File.Exists(partial) ? new FileInfo(partial).Length : 0;
            // A partial file that already reaches the expected size cannot be resumed.
            if (expectedSize > 0 && offset >= expectedSize)
            {
                File.Delete(partial);
                offset = 0;
            }

            using var client = Client();
            using var stall = CancellationTokenSource.CreateLinkedTokenSource(ct);
            stall.CancelAfter(_config.StallTimeoutMs);
            using var request = new HttpRequestMessage(HttpMethod.Get, uri);
            if (offset > 0)
            {
                request.Headers.Range = new RangeHeaderValue(offset, null);
                _logger.LogDebug("Resuming {Path} from byte {Offset}", localPath, offset);
            }
            using var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, stall.Token);

            // The partial file no longer fits the remote one: drop it and fetch the whole file.
            if (response.StatusCode == HttpStatusCode.RequestedRangeNotSatisfiable && offset > 0)
            {
                File.Delete(partial);
                return await DownloadAsync(url, localPath, expectedSize, onProgress, ct);
            }
            if (!response.IsSuccessStatusCode)
                return new DownloadResult(false, DownloadRules.ServerErrorPrefix + (int)response.StatusCode, 0);
            // An error or login page served with 200 is not the file.
            if (string.Equals(response.Content.Headers.ContentType?.MediaType, "text/html", StringComparison.OrdinalIgnoreCase))
                return new DownloadResult(false, DownloadRules.HtmlResponseError, 0);

            // A server that ignores the range sends the whole file again.
            if (response.StatusCode != HttpStatusCode.PartialContent) offset = 0;
            var length = response.Content.Headers.ContentLength;
            var total = expectedSize > 0 ? expectedSize : length is { } l ? offset + l : 0;

            written = offset;
            await using (var file = new FileStream(partial, offset > 0 ? FileMode.Append : FileMode.Create,
                             FileAccess.Write, FileShare.None, 81920, useAsync: true))
            await using (var body = await response.Content.ReadAsStreamAsync(stall.Token))
            {
                var buffer = new byte[Math.Max(4096, _config.ChunkSizeBytes)];
                var clock = Stopwatch.StartNew();
                onProgress(written, total);
                while (true)
                {
                    // Every chunk gets the full stall budget again.
                    stall.CancelAfter(_config.StallTimeoutMs);
                    int read;
                    try
                    {
                        read = await body.ReadAsync(buffer, stall.Token);
                    }
                    catch (IOException ex)
                    {
                        return new DownloadResult(false, $"{DownloadRules.ConnectionLostError}: {ex.Message}", written);
                    }
                    if (read == 0) break;

                    await file.WriteAsync(buffer.AsMemory(0, read), ct);
                    written += read;
                    // Past the expected size the file can no longer match: stop reading.
                    if (expectedSize > 0 && written > expectedSize) break;
                    onProgress(written, total);
                    await ThrottleAsync(written - offset, clock, ct);
                }
            }

            // The body ended before the length it announced: the partial file stays for a resume.
            if (length is { } announced && written < offset + announced && (expectedSize <= 0 || written <= expectedSize))
                return new DownloadResult(false, $"{DownloadRules.ConnectionLostError}: ended at {written} of {offset + announced} bytes", written);

            if (expectedSize > 0 && written != expectedSize)
            {
                File.Delete(partial);
                return new DownloadResult(false, $"{DownloadRules.SizeMismatchError}: expected {expectedSize}, got {written}", written);
            }

            File.Move(partial, localPath, overwrite: true);
            return new DownloadResult(true, null, written);
        }
        catch (OperationCanceledException) when (ct.IsCancellationRequested)
        {
            return new DownloadResult(false, DownloadRules.CancelledError, written);
        }
        catch (OperationCanceledException)
        {
            return new DownloadResult(false, StalledText(), written);
        }
        catch (HttpRequestException ex)
        {
            return new DownloadResult(false, $"{DownloadRules.ConnectionLostError}: {ex.Message}", written);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            _logger.LogWarning(ex, "Writing {Path} failed", partial);
            return new DownloadResult(false, $"Write failed: {ex.Message}", written);
        }
    }

    public void Dispose() => _disposed = true;

    /// <summary>A client per transfer; the stall timeout bounds a transfer, not a total timeout.</summary>
    HttpClient Client()
    {
        var client = _clients.CreateClient(nameof(HttpDownloader));
        client.Timeout = Timeout.InfiniteTimeSpan;
        return client;
    }

    /// <summary>Holds the average rate at the configured limit; no limit when it is 0.</summary>
    async Task ThrottleAsync(long bytes, Stopwatch clock, CancellationToken ct)
    {
        if (_config.SpeedLimitBytesPerSecond <= 0) return;
        var due = TimeSpan.FromSeconds((double)bytes / _config.SpeedLimitBytesPerSecond) - clock.Elapsed;
        if (due > TimeSpan.Zero) await Task.Delay(due, ct);
    }

    string StalledText() => $"{DownloadRules.StalledError} after {_config.StallTimeoutMs / 1000} s";

    static bool TryParse(string url, out Uri uri)
        => Uri.TryCreate(url, UriKind.Absolute, out uri!) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
}

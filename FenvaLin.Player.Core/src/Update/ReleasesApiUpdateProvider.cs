using System.Diagnostics;
using System.Text.Json;
using FenvaLin.Player.Core.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace FenvaLin.Player.Core.Update;

/// <summary>
/// <c>IUpdateProvider</c> over the backend's releases API: asks
/// <c>GET /api/players/releases/latest?variant={variant}&amp;channel=stable</c> through the
/// <c>PlayerApi</c> client and offers the release when its version is newer than the running one.
/// It cannot replace the running binary: the download is the platform installer, which apply hands
/// to the operating system for the user to install.
/// </summary>
public sealed class ReleasesApiUpdateProvider : IUpdateProvider
{
    private const string Channel = "stable";

    /// <summary>
    /// Web-style matching: the answer's camelCase fields bind to the DTO's properties.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOpts = new()
    {
        PropertyNameCaseInsensitive = true,
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase
    };

    private readonly IHttpClientFactory _httpClientFactory;
    private readonly IOptions<PlayerConfig> _config;
    private readonly ILogger<ReleasesApiUpdateProvider> _logger;

    // The release the last successful check offered; a check during a download leaves it alone, so
    // the download records the package it started with.
    private UpdateCheckResult? _pending;
    /// <summary>The installer of the last completed download; apply opens this, never _pending.</summary>
    private string? _downloaded;
    private bool _downloading;
    private readonly object _gate = new();

    public ReleasesApiUpdateProvider(
        IHttpClientFactory httpClientFactory,
        IOptions<PlayerConfig> config,
        ILogger<ReleasesApiUpdateProvider> logger)
    {
        _httpClientFactory = httpClientFactory;
        _config = config;
        _logger = logger;
    }

    /// <summary>The installer is applied by the user through the operating system.</summary>
    public bool CanApplyInPlace => false;

    public async Task<UpdateCheckResult?> CheckAsync(CancellationToken ct = default)
    {
        var variant = PlayerVariantResolver.Resolve();
        if (variant is null)
        {
            _logger.LogDebug("No player variant for this system - the releases API is not asked");
            return null;
        }

        var client = _httpClientFactory.CreateClient("PlayerApi");
        var url = $"/api/players/releases/latest?variant={Uri.EscapeDataString(variant)}&channel={Channel}";
        using var response = await client.GetAsync(url, ct);
        response.EnsureSuccessStatusCode();
        var json = await response.Content.ReadAsStringAsync(ct);
        // {"data": null} is the answer for "no release of this variant".
        var release = JsonSerializer.Deserialize<Envelope>(json, JsonOpts)?.Data;
        if (release is null || string.IsNullOrWhiteSpace(release.Version) || string.IsNullOrWhiteSpace(release.DownloadUrl))
            return null;

        var running = RunningVersion();
        if (!IsNewer(release.Version, running))
        {
            _logger.LogDebug("Latest release {Release} is not newer than the running {Running}", release.Version, running);
            return null;
        }

        var result = new UpdateCheckResult(
            Version:      release.Version,
            ReleaseNotes: release.NotesMarkdown,
            PublishedAt:  release.PublishedAt,
            PackageSize:  release.SizeBytes,
            PackageUrl:   release.DownloadUrl);
        lock (_gate)
        {
            if (_downloading)
                _logger.LogDebug("Release {Version} found during a download - the download's package is kept", release.Version);
            else
                _pending = result;
        }
        return result;
    }

    /// <summary>
    /// Downloads the offered installer into the <c>updates</c> folder under the player's data path,
    /// reporting whole percentages when the size is known.
    /// </summary>
    public async Task DownloadAsync(IProgress<int> progress, CancellationToken ct = default)
    {
        UpdateCheckResult target;
        lock (_gate)
        {
            if (_pending is null)
                throw new InvalidOperationException("DownloadAsync was called without a successful CheckAsync.");
            if (_downloading)
                throw new InvalidOperationException("A download is already running.");
            target = _pending;
            _downloading = true;
        }

        string? partial = null;
        try
        {
            var folder = Path.Combine(_config.Value.GetDataPath(), "updates");
            Directory.CreateDirectory(folder);

            // Only the headers are awaited under the client's timeout; the body streams after them.
            var client = _httpClientFactory.CreateClient("PlayerApi");
            using var response = await client.GetAsync(target.PackageUrl, HttpCompletionOption.ResponseHeadersRead, ct);
            response.EnsureSuccessStatusCode();

            var path = Path.Combine(folder, FileNameOf(response.RequestMessage?.RequestUri, target.Version));
            partial = path + ".part";
            var total = response.Content.Headers.ContentLength ?? target.PackageSize ?? 0;
            await using (var source = await response.Content.ReadAsStreamAsync(ct))
            await using (var file = File.Create(partial))
            {
                var buffer = new byte[81920];
                long done = 0;
                int last = -1, read;
                while ((read = await source.ReadAsync(buffer, ct)) > 0)
                {
                    await file.WriteAsync(buffer.AsMemory(0, read), ct);
                    done += read;
                    if (total <= 0) continue;
                    var percent = (int)Math.Min(100, done * 100 / total);
                    if (percent == last) continue;
                    last = percent;
                    progress.Report(percent);
                }
            }
            // The installer appears under its own name only once it is whole.
            File.Move(partial, path, overwrite: true);
            progress.Report(100);
            _logger.LogInformation("Update {Version} downloaded to {Path}", target.Version, path);
            lock (_gate) _downloaded = path;
        }
        catch
        {
            if (partial is not null) TryDelete(partial);
            throw;
        }
        finally
        {
            lock (_gate) _downloading = false;
        }
    }

    /// <summary>
    /// Opens the downloaded installer with the operating system; the user installs it and the new
    /// version starts from there. Nothing restarts here, so <paramref name="background"/> has no use.
    /// </summary>
    public Task ApplyAndRestartAsync(bool background, CancellationToken ct = default)
    {
        string? installer;
        lock (_gate) installer = _downloaded;
        if (installer is null)
            throw new InvalidOperationException("ApplyAndRestartAsync was called without a completed DownloadAsync.");

        _logger.LogInformation("Handing the installer {Path} to the operating system", installer);
        using var process = Process.Start(new ProcessStartInfo(installer) { UseShellExecute = true });
        return Task.CompletedTask;
    }

    private string RunningVersion()
    {
        var configured = _config.Value.AppVersion;
        return string.IsNullOrWhiteSpace(configured) ? PlayerConfig.DefaultAppVersion() : configured;
    }

    /// <summary>
    /// Compares the numeric parts (a leading "v" and any "-suffix" or "+metadata" aside; missing parts
    /// count as 0). A version that does not parse is never newer.
    /// </summary>
    internal static bool IsNewer(string candidate, string running) =>
        ParseVersion(candidate) is { } next && ParseVersion(running) is { } current && next > current;

    private static Version? ParseVersion(string text)
    {
        var core = text.Trim().TrimStart('v', 'V');
        var cut = core.IndexOfAny(['-', '+']);
        if (cut >= 0) core = core[..cut];
        if (!core.Contains('.')) core += ".0";
        if (!Version.TryParse(core, out var v)) return null;
        return new Version(v.Major, v.Minor, Math.Max(v.Build, 0), Math.Max(v.Revision, 0));
    }

    private static string FileNameOf(Uri? uri, string version)
    {
        var name = uri is null ? "" : Path.GetFileName(Uri.UnescapeDataString(uri.AbsolutePath));
        return string.IsNullOrWhiteSpace(name) || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0
            ? "update-" + version
            : name;
    }

    private void TryDelete(string path)
    {
        try { File.Delete(path); }
        catch (Exception ex) { _logger.LogDebug(ex, "Partial update download {Path} could not be removed", path); }
    }

    /// <summary>The envelope the answer travels in; <c>data</c> is null when there is no release.</summary>
    private sealed class Envelope
    {
        public ReleaseDto? Data { get; set; }
    }

    private sealed class ReleaseDto
    {
        public string? Version { get; set; }
        public string? NotesMarkdown { get; set; }
        public DateTimeOffset? PublishedAt { get; set; }
        public long? SizeBytes { get; set; }
        public string? DownloadUrl { get; set; }
    }
}

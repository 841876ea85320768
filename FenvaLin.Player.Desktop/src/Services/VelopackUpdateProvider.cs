using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System.Runtime.Versioning;
using FenvaLin.Player.Core.Configuration;
using FenvaLin.Player.Core.Update;

namespace FenvaLin.Player.Desktop.Services;

/// <summary>
/// Windows <c>IUpdateProvider</c>: checks, downloads and applies updates via Velopack.
///
/// <list type="number">
/// <item><see cref="CheckAsync"/> puts <c>UpdateInfo.TargetFullRelease.Version</c>'s string form
/// straight into <see cref="UpdateCheckResult.Version"/>.</item>
/// <item>The feed is the configured <c>UpdateFeedUrl</c>, or else
/// <c>{gateway}/api/players/updates/{variant}/</c>.</item>
/// <item><see cref="UpdateCheckResult.ReleaseNotes"/> is copied as-is from
/// <c>UpdateInfo.TargetFullRelease.NotesMarkdown</c>.</item>
/// </list>
/// </summary>
[SupportedOSPlatform("windows")]
public sealed class VelopackUpdateProvider : IUpdateProvider
{
    private readonly IGatewayAddressResolver        _gateway;
    private readonly IOptions<PlayerConfig>         _config;
    private readonly ILogger<VelopackUpdateProvider> _logger;
    /// <summary>
    /// With Lazy's default mode, an exception from CreateManager is cached and rethrown on every
    /// Value. CanApplyInPlace then stays false, and the feed URL is fixed at first use.
    /// </summary>
    private readonly Lazy<Velopack.UpdateManager>   _manager;

    // Apply target. Check() commits only on a valid result — an empty result or an exception
    // does not wipe the previously found target.
    //
    // Guarded: a Check can arrive while a DownloadAsync is mid-await — the two are separate
    // public methods.
    private Velopack.UpdateInfo? _pending;
    /// <summary>
    /// Set only after a completed download; apply uses this, never _pending.
    /// </summary>
    private Velopack.UpdateInfo? _downloaded;
    private bool                 _downloading;   // public-method overlap guard
    private readonly object      _gate = new();

    public VelopackUpdateProvider(
        IGatewayAddressResolver gateway,
        IOptions<PlayerConfig> config,
        ILogger<VelopackUpdateProvider> logger)
    {
        _gateway = gateway;
        _config  = config;
        _logger  = logger;

        // Create the UpdateManager lazily: its construction can throw outside an installed app.
        _manager = new Lazy<Velopack.UpdateManager>(CreateManager);
    }

    /// <summary>
    /// True only when running from a Velopack install; a manager that cannot be created counts
    /// as not updatable.
    /// </summary>
    public bool CanApplyInPlace
    {
        get
        {
            try
            {
                return _manager.Value.IsInstalled;
            }
            catch (Exception ex)
            {
                _logger.LogDebug(ex, "Velopack UpdateManager olusturulamadi - devre disi sayildi");
                return false;
            }
        }
    }

    public async Task<UpdateCheckResult?> CheckAsync(CancellationToken ct = default)
    {
        // Not installed reads as "no update", not as an error.
        if (!CanApplyInPlace) return null;
        Velopack.UpdateInfo? info = await _manager.Value.CheckForUpdatesAsync();
        if (info is null) return null;          // no newer version — no change in apply target

        Velopack.VelopackAsset target = info.TargetFullRelease;
        lock (_gate)
        {
            // A manual Check mid-download would replace the package the download chain will apply.
            if (_downloading)
                _logger.LogDebug(
                    "Indirme surerken kontrol sonucu geldi ({Version}) - bekleyen paket korunur, sonuc yalniz raporlanir",
                    target.Version);
            else
                _pending = info;
        }
        // NotesMarkdown — release notes belonging to the new version.
        return new UpdateCheckResult(
            Version:      target.Version.ToString(),
            ReleaseNotes: target.NotesMarkdown,
            PublishedAt:  null,                                    // Velopack asset has no date
            PackageSize:  target.Size,
            PackageUrl:   null);                                    // handled internally by Velopack
    }

    public async Task DownloadAsync(IProgress<int> progress, CancellationToken ct = default)
    {
        Velopack.UpdateInfo target;
        lock (_gate)
        {
            if (_pending is null)
                throw new InvalidOperationException(
                    "DownloadAsync, basarili bir CheckAsync sonucu olmadan cagrildi.");
            // Two concurrent downloads would write the same local release files.
            if (_downloading)
                throw new InvalidOperationException(
                    "DownloadAsync zaten suruyor - koordinator ayni anda iki indirme baslatmaz.");
            // Snapshot under the lock, so a Check arriving later cannot change which package this
            // download fetches and records.
            target = _pending;
            _downloading = true;
        }
        try
        {
            await _manager.Value.DownloadUpdatesAsync(target, p => progress.Report(p), cancelToken: ct);
            // On failure or cancellation this is skipped and _downloaded keeps its previous value.
            lock (_gate)
                // Record exactly the package whose bytes just landed locally.
                _downloaded = target;
        }
        finally
        {
            // Cleared even on failure or cancellation, so a later DownloadAsync is not refused.
            lock (_gate) _downloading = false;
        }
    }

    public Task ApplyAndRestartAsync(bool background, CancellationToken ct = default)
    {
        Velopack.UpdateInfo? downloaded;
        // Read under the gate so a download finishing concurrently is seen whole.
        lock (_gate) downloaded = _downloaded;
        if (downloaded is null)
            throw new InvalidOperationException(
                "ApplyAndRestartAsync, tamamlanmis bir DownloadAsync olmadan cagrildi.");

        var manager = _manager.Value;

        // The applied package is the one actually downloaded. A background restart relaunches
        // with --background.
        string[] restartArgs = background ? ["--background"] : [];
        manager.ApplyUpdatesAndRestart(downloaded.TargetFullRelease, restartArgs);
        return Task.CompletedTask;
    }

    private Velopack.UpdateManager CreateManager()
    {
        // A configured feed URL wins over derivation; the default is the gateway's
        // api/players/updates/{variant}/ feed.
        string feedUrl = _config.Value.UpdateFeedUrl;
        if (string.IsNullOrWhiteSpace(feedUrl))
        {
            // Used when the resolver returns null.
            string variant = PlayerVariantResolver.Resolve() ?? "windows-desktop-x64";
            // TrimEnd keeps a single slash before "api" whether or not the gateway address ends in
            // '/'.
            feedUrl = _gateway.Resolve().Address.ToString().TrimEnd('/')
                    + "/api/players/updates/" + variant + "/";
        }

        _logger.LogInformation("Velopack UpdateManager feed: {FeedUrl}", feedUrl);

        // With downgrades disallowed, a feed whose latest release is older than the installed one
        // offers no update.
        return new Velopack.UpdateManager(
            feedUrl,
            new Velopack.UpdateOptions { AllowVersionDowngrade = false },
            locator: null);
    }
}

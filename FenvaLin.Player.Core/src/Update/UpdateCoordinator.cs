using System.Globalization;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Update;

/// <summary>
/// Moves the update through its states on the user's presses and the checks' findings:
/// Available -> Downloading(%) -> ReadyToRestart -> Applying, or Failed, or Snoozed, through
/// <see cref="IUpdateProvider"/>, and publishes each state on <see cref="UpdateStateService"/>.
/// A snooze is kept in <see cref="IUpdatePreferenceStore"/> so it outlives a restart.
/// </summary>
public sealed class UpdateCoordinator
{
    /// <summary>How long "Later" keeps a version from being offered again.</summary>
    public static readonly TimeSpan SnoozeLength = TimeSpan.FromHours(24);

    internal const string SnoozeVersionKey = "update_snooze_version";
    internal const string SnoozeUntilKey = "update_snooze_until";

    private readonly UpdateStateService _state;
    private readonly IUpdateProvider _provider;
    private readonly IUpdatePreferenceStore _preferences;
    private readonly ILogger<UpdateCoordinator> _logger;
    private readonly Func<DateTimeOffset> _clock;
    private readonly object _gate = new();

    // The offer the running or last failed download belongs to, and how it was asked to restart;
    // a retry repeats both.
    private UpdateState.Available? _offer;
    private bool _background;
    /// <summary>Set while a download-and-apply runs; cancelling it cancels the download.</summary>
    private CancellationTokenSource? _run;

    public UpdateCoordinator(
        UpdateStateService state,
        IUpdateProvider provider,
        IUpdatePreferenceStore preferences,
        ILogger<UpdateCoordinator> logger)
        : this(state, provider, preferences, logger, null)
    {
    }

    /// <param name="clock">Test seam - defaults to <see cref="DateTimeOffset.UtcNow"/>.</param>
    internal UpdateCoordinator(
        UpdateStateService state,
        IUpdateProvider provider,
        IUpdatePreferenceStore preferences,
        ILogger<UpdateCoordinator> logger,
        Func<DateTimeOffset>? clock)
    {
        _state = state;
        _provider = provider;
        _preferences = preferences;
        _logger = logger;
        _clock = clock ?? (() => DateTimeOffset.UtcNow);
    }

    /// <summary>
    /// Run before an in-place apply, which ends the process without the app's normal exit; the head
    /// sets it to its own shutdown steps (the check-out). A failure is logged and the restart goes on.
    /// </summary>
    public Func<Task>? BeforeRestart { get; set; }

    /// <summary>
    /// Downloads the version on offer and applies it; <paramref name="background"/> asks the restart
    /// to come back hidden. Does nothing unless an update is available and none is running.
    /// </summary>
    public Task DownloadAndApplyAsync(bool background)
    {
        UpdateState.Available offer;
        lock (_gate)
        {
            if (_state.Current is not UpdateState.Available available)
            {
                _logger.LogDebug("Update requested with no update available ({State}) - ignored", _state.Current);
                return Task.CompletedTask;
            }
            offer = available;
            _background = background;
        }
        return RunAsync(offer, background);
    }

    /// <summary>Repeats the failed download and apply of the same version.</summary>
    public Task RetryAsync()
    {
        UpdateState.Available? offer;
        bool background;
        lock (_gate)
        {
            offer = _state.Current is UpdateState.Failed { CanRetry: true } ? _offer : null;
            background = _background;
        }
        if (offer is null)
        {
            _logger.LogDebug("Update retry with nothing to retry ({State}) - ignored", _state.Current);
            return Task.CompletedTask;
        }
        return RunAsync(offer, background);
    }

    /// <summary>Cancels a running download; the version is offered again.</summary>
    public void CancelDownload()
    {
        lock (_gate)
        {
            if (_state.Current is UpdateState.Downloading) _run?.Cancel();
        }
    }

    /// <summary>
    /// "Later": the version on offer (or whose download failed) is not offered again for
    /// <see cref="SnoozeLength"/>, across restarts too.
    /// </summary>
    public void Snooze()
    {
        lock (_gate)
        {
            var version = _state.Current switch
            {
                UpdateState.Available a => a.Version,
                UpdateState.Failed => _offer?.Version,
                _ => null,
            };
            if (version is null || _run is not null)
            {
                _logger.LogDebug("Snooze with nothing to snooze ({State}) - ignored", _state.Current);
                return;
            }
            var until = _clock() + SnoozeLength;
            _preferences.Set(SnoozeVersionKey, version);
            _preferences.Set(SnoozeUntilKey, until.ToString("O", CultureInfo.InvariantCulture));
            _state.Set(new UpdateState.Snoozed(until, version));
        }
    }

    /// <summary>
    /// Publishes what a completed check found: the offer, the stored snooze of that version while it
    /// lasts, or Idle when there is nothing. A download or apply under way keeps its state.
    /// </summary>
    internal void ApplyCheck(UpdateCheckResult? found)
    {
        lock (_gate)
        {
            var now = _clock();
            if (_run is not null || _state.Current is UpdateState.ReadyToRestart or UpdateState.Applying)
                _logger.LogDebug("Check finished during an update ({State}) - state kept", _state.Current);
            else if (found is null)
                _state.Set(new UpdateState.Idle());
            else if (StoredSnooze(found.Version, now) is { } snoozed)
                _state.Set(snoozed);
            else
                _state.Set(new UpdateState.Available(
                    found.Version, found.ReleaseNotes ?? "", found.PublishedAt, found.PackageSize, found.PackageUrl ?? ""));
            _state.MarkChecked(now);
        }
    }

    /// <summary>The stored snooze of <paramref name="version"/> when it has not ended yet.</summary>
    private UpdateState.Snoozed? StoredSnooze(string version, DateTimeOffset now)
    {
        if (_preferences.Get(SnoozeVersionKey) != version) return null;
        return DateTimeOffset.TryParse(_preferences.Get(SnoozeUntilKey), CultureInfo.InvariantCulture,
                   DateTimeStyles.RoundtripKind, out var until) && until > now
            ? new UpdateState.Snoozed(until, version)
            : null;
    }

    private async Task RunAsync(UpdateState.Available offer, bool background)
    {
        var run = new CancellationTokenSource();
        lock (_gate)
        {
            if (_run is not null)
            {
                run.Dispose();
                _logger.LogDebug("Update {Version} already under way - second request ignored", offer.Version);
                return;
            }
            _run = run;
            _offer = offer;
            _state.Set(new UpdateState.Downloading(0));
        }

        try
        {
            var last = 0;
            await _provider.DownloadAsync(new ProgressSink(percent =>
            {
                percent = Math.Clamp(percent, 0, 100);
                lock (_gate)
                {
                    // Late reports of a cancelled run, or repeats of the same figure, change nothing.
                    if (_run != run || run.IsCancellationRequested || percent == last) return;
                    last = percent;
                    _state.Set(new UpdateState.Downloading(percent));
                }
            }), run.Token);
            // A cancel pressed as the download finished still counts.
            run.Token.ThrowIfCancellationRequested();

            _state.Set(new UpdateState.ReadyToRestart());
            _state.Set(new UpdateState.Applying());
            _logger.LogInformation("Applying update {Version} (background restart: {Background})", offer.Version, background);
            if (_provider.CanApplyInPlace && BeforeRestart is { } beforeRestart)
            {
                try { await beforeRestart(); }
                catch (Exception ex) { _logger.LogWarning(ex, "Pre-restart step failed - restarting anyway"); }
            }
            await _provider.ApplyAndRestartAsync(background);
        }
        catch (OperationCanceledException) when (run.IsCancellationRequested)
        {
            _logger.LogInformation("Update {Version} download cancelled", offer.Version);
            _state.Set(offer);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Update {Version} failed", offer.Version);
            _state.Set(new UpdateState.Failed(ex.Message, CanRetry: true));
        }
        finally
        {
            lock (_gate) _run = null;
            run.Dispose();
        }
    }

    /// <summary>Reports on the reporting thread, in order (Progress&lt;T&gt; would post them).</summary>
    private sealed class ProgressSink(Action<int> report) : IProgress<int>
    {
        public void Report(int value) => report(value);
    }
}

using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Mqtt;

/// <summary>
/// Wiederholt einen Auth-Wiederherstellungsversuch mit wachsendem Backoff.
/// Das gelieferte <see cref="AuthRecoveryLoop.AttemptResult"/> bestimmt, ob
/// der Loop endet (Done/Stop) oder mit wachsendem Backoff weiter pollt
/// (Retry).
///
/// Netz zurueck (<see cref="Wake"/>): Ist der Loop gerade im Warten, wacht er
/// sofort und ohne Wartezeit zum naechsten Versuch auf. Ein Aufwachen setzt
/// den Backoff auf 0. Ein zweites Aufwachen innerhalb
/// <see cref="ReconnectBackoff.WakeCooldown"/> wird unterdrueckt
/// (VPN-/DHCP-Unruhe-Flattern).
/// </summary>
public sealed class AuthRecoveryLoop : IDisposable
{
    public enum AttemptResult
    {
        Retry,
        Done,
        Stop
    }

    private readonly Func<CancellationToken, Task<AttemptResult>> _attempt;
    private readonly Func<TimeSpan, CancellationToken, Task> _delay;
    private readonly Func<double> _roll;
    private readonly TimeProvider _clock;
    private readonly ILogger _logger;
    private readonly object _lock = new();
    private CancellationTokenSource? _cts;
    private TaskCompletionSource _wake = NewWakeSignal();
    private int _failures;
    private bool _disposed;
    private DateTimeOffset _lastWake = DateTimeOffset.MinValue;

    public AuthRecoveryLoop(
        Func<CancellationToken, Task<AttemptResult>> attempt,
        ILogger logger,
        Func<TimeSpan, CancellationToken, Task>? delay = null,
        Func<double>? roll = null,
        TimeProvider? clock = null)
    {
        _attempt = attempt;
        _logger = logger;
        _delay = delay ?? Task.Delay;
        _roll = roll ?? Random.Shared.NextDouble;
        _clock = clock ?? TimeProvider.System;
    }

    /// <summary>Test/Diagnose: Der aktuelle Loop-Task ist gesetzt, sobald der
    /// Loop laeuft - null solange gar kein Loop existiert.</summary>
    internal Task? Loop { get; private set; }

    public bool IsRunning
    {
        get
        {
            lock (_lock)
            {
                // A cancelled loop counts as not running, even before its task has finished.
                return _cts is { IsCancellationRequested: false } && Loop is { IsCompleted: false };
            }
        }
    }

    /// <summary>
    /// Startet einen Loop, falls keiner mehr laeuft. Auf einen beendeten Loop
    /// folgt ein frischer Start am frischen Token und mit zurueckgesetztem
    /// Backoff.
    /// </summary>
    public void EnsureRunning()
    {
        CancellationToken token;
        lock (_lock)
        {
            if (_disposed)
                return;
            if (_cts is { IsCancellationRequested: false } && Loop is { IsCompleted: false })
                return;

            _cts = new CancellationTokenSource();
            // A fresh start counts as one failure, so its first wait uses the one-failure backoff;
            // only Wake drops the count to 0.
            _failures = 1;
            // A new signal keeps a Wake left over from an earlier loop from skipping this loop's
            // first wait.
            _wake = NewWakeSignal();
            token = _cts.Token;
            // The token is copied into a local so this loop keeps its own token even after _cts is
            // replaced.
            Loop = Task.Run(() => RunAsync(token));
        }
    }

    /// <summary>Bricht den laufenden Loop ab, auch einen laufenden
    /// Warteschlaf.</summary>
    public void Stop()
    {
        lock (_lock)
        {
            if (_cts is { } cts)
                cts.Cancel();
        }
    }

    /// <summary>
    /// Netz zurueck: Ein pausierender Loop bricht seinen Backoff-Warteschlaf
    /// ab und wechselt sofort zum naechsten Versuch. Mehrfache Ausloeser
    /// (VPN-/DHCP-Unruhe) innerhalb des Cooldowns werden ignoriert.
    /// </summary>
    public void Wake()
    {
        lock (_lock)
        {
            // Without a live loop, Wake does nothing and leaves the cooldown untouched.
            if (_cts is not { IsCancellationRequested: false } || Loop is not { IsCompleted: false })
                return;
            var now = _clock.GetUtcNow();
            // The first Wake always passes because _lastWake starts at MinValue.
            if (now - _lastWake < ReconnectBackoff.WakeCooldown)
            {
                _logger.LogDebug("Auth recovery: network changed again within the wake cooldown - backoff left as is");
                return;
            }
            _lastWake = now;
            _failures = 0;
            // TrySetResult tolerates an already set signal, so repeated Wakes are harmless.
            _wake.TrySetResult();
        }
    }

    private async Task RunAsync(CancellationToken ct)
    {
        _logger.LogInformation("Auth recovery: loop started");

        try
        {
            while (!ct.IsCancellationRequested)
            {
                TimeSpan delay;
                Task wake;
                lock (_lock)
                {
                    // Delay and signal are read together under the lock so a concurrent Wake's
                    // reset and signal stay consistent.
                    delay = ReconnectBackoff.ComputeDelay(_failures, _roll());
                    wake = _wake.Task;
                }
                // An already set signal means the network came back, so the wait is skipped
                // entirely.
                if (!wake.IsCompleted)
                {
                    _logger.LogInformation("Auth recovery: next attempt in {Delay:0.#}s", delay.TotalSeconds);
                    // Warte-Ende ODER Netz-zurueck, je nachdem was zuerst
                    // kommt; danach das wake-Signal erneuern, bevor der
                    // naechste Durchlauf es liest.
                    using var waitCts = CancellationTokenSource.CreateLinkedTokenSource(ct);
                    // WhenAny never throws here; if ct is cancelled the delay ends and the check
                    // below leaves the loop.
                    await Task.WhenAny(_delay(delay, waitCts.Token), wake);
                    // WhenAny gewinnt auch, wenn NUR Netz-zurueck ausgeloest
                    // hat: ohne Cancel liefe der verwaiste Delay-Task bis zum
                    // natuerlichen Ablauf weiter - pro Wake einer mehr.
                    waitCts.Cancel();
                }

                if (ct.IsCancellationRequested)
                    break;
                lock (_lock)
                {
                    // The signal is renewed only after waiting, so a Wake during the attempt makes
                    // the next pass skip its wait; a Wake landing just before this line is
                    // absorbed.
                    _wake = NewWakeSignal();
                }

                AttemptResult result;
                try
                {
                    result = await _attempt(ct);
                }
                catch (OperationCanceledException) when (ct.IsCancellationRequested)
                {
                    break;
                }
                catch (Exception ex)
                {
                    // Ein geworfener Versuch zaehlt wie ein schlichter
                    // Neuversuch.
                    _logger.LogWarning(ex, "Auth recovery: attempt threw - treating as retry");
                    result = AttemptResult.Retry;
                }

                switch (result)
                {
                    case AttemptResult.Done:
                        _logger.LogInformation("Auth recovery: online again - loop finished");
                        return;
                    case AttemptResult.Stop:
                        _logger.LogInformation("Auth recovery: nothing left to recover - loop stopped");
                        return;
                }

                if (ct.IsCancellationRequested)
                    break;
                lock (_lock)
                {
                    // The count grows only after a Retry, so each later wait uses a longer
                    // backoff.
                    _failures++;
                }
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Auth recovery: loop failed");
            return;
        }

        _logger.LogInformation("Auth recovery: loop cancelled");
    }

    public void Dispose()
    {
        lock (_lock)
        {
            if (_disposed)
                return;
            _disposed = true;
            if (_cts is { } cts)
                cts.Cancel();
        }
    }

    /// <summary>
    /// Asynchronous continuations keep Wake's TrySetResult, called under the lock, from running the
    /// loop's continuation inline while the lock is held.
    /// </summary>
    private static TaskCompletionSource NewWakeSignal() =>
        new(TaskCreationOptions.RunContinuationsAsynchronously);
}

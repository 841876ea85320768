using FenvaLin.Player.Core.Pairing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.Net.NetworkInformation;

namespace FenvaLin.Player.Core.Mqtt;

/// <summary>
/// Recovery watchdog for a player that is paired but whose MQTT link has
/// stayed down. The reconnect loop only retries with the credentials it was
/// handed at pair time, so when they are rejected nothing starts over and the
/// player stays offline until restarted.
///
/// This authenticates again and brings the player back online. It runs only
/// while the device is paired; an unpaired device stops the attempt.
///
/// It is guarded by the pairing gate against unpair/re-pair, so it cannot
/// reconnect with stale credentials or interfere with a new pairing.
///
/// Deliberately does NOT start the heartbeat loop. On success it hands the
/// connection to the MQTT service and stops.
///
/// Has no dependency on any head (Windows/Android) — keeping it in Core is
/// what makes the recovery behaviour testable without a device.
/// </summary>
public sealed class MqttAuthRecovery : IDisposable
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly IMqttService _mqtt;
    private readonly ILogger _logger;
    private readonly PairingGate? _pairing;
    private readonly Func<MqttConnectionInfo, CancellationToken, Task<bool>> _goOnline;
    private readonly AuthRecoveryLoop _loop;

    /// <summary>
    /// Whether the network-change watch is registered. Tracked explicitly
    /// rather than inferred from event-subscriber state, so tests can assert
    /// behaviourally instead of against the runtime's listener bookkeeping.
    /// </summary>
    private bool _networkWatchAttached;
    private readonly object _networkWatchLock = new();

    // The two things a network change can be worth accelerating, one per
    // phase: an in-flight recovery loop, and a reconnect loop idling on a
    // broker link that has already been seen this session.
    private bool _networkWatchUnavailable;
    private bool _disposed;
    private volatile bool _active;
    private volatile bool _linkSeen;

    public MqttAuthRecovery(
        IServiceScopeFactory scopeFactory,
        IMqttService mqtt,
        ILogger logger,
        PairingGate? pairing = null,
        Func<TimeSpan, CancellationToken, Task>? delay = null,
        Func<MqttConnectionInfo, CancellationToken, Task<bool>>? goOnline = null)
    {
        _scopeFactory = scopeFactory;
        _mqtt = mqtt;
        _logger = logger;
        _pairing = pairing;
        _goOnline = goOnline ?? ConnectAsync;
        _loop = new AuthRecoveryLoop(TryGoOnlineAsync, logger, delay);
        _mqtt.ConnectionStateChanged += OnConnectionStateChanged;
    }

    /// <summary>Loop state, exposed for the unit tests (cadence, attempts, backoff).</summary>
    internal AuthRecoveryLoop Loop => _loop;

    /// <summary>Whether the watch is registered with the runtime (for tests).</summary>
    internal bool NetworkWatchAttached
    {
        get { lock (_networkWatchLock) return _networkWatchAttached; }
    }

    public bool IsRunning => _loop.IsRunning;

    /// <summary>
    /// Begin recovery: authenticate and come back online if the backend
    /// accepts this device, otherwise keep retrying until it does.
    /// Idempotent if a loop is already pending.
    /// </summary>
    public void Start()
    {
        // After Dispose, nothing may re-attach the static network event.
        if (_disposed) return;
        // Set before the watch update, so the watch attaches before the first attempt and a
        // network change during that attempt can wake the loop.
        _active = true;
        UpdateNetworkWatch();
        _loop.EnsureRunning();
    }

    /// <summary>
    /// Pairing-gated begin. <paramref name="generation"/> is the gate value
    /// captured when the paired moment was observed. Nothing starts unless
    /// <see cref="PairingGate.IsCurrent"/> still holds for it, and if the gate
    /// moved on while starting, recovery is stopped again.
    /// </summary>
    public void Start(int generation)
    {
        // Checked before starting, so a generation that is already stale never starts the loop or
        // attaches the network watch.
        if (_pairing is not null && !_pairing.IsCurrent(generation))
        {
            return;
        }

        Start();

        // Checked again afterwards. An unpair or re-pair that lands while Start runs would
        // otherwise leave recovery going for a pairing that no longer holds.
        if (_pairing is not null && !_pairing.IsCurrent(generation))
        {
            Stop();
        }
    }

    public void Stop()
    {
        _loop.Stop();
        _active = false;
        UpdateNetworkWatch();
    }

    private async Task<AuthRecoveryLoop.AttemptResult> TryGoOnlineAsync(CancellationToken ct)
    {
        using var scope = _scopeFactory.CreateScope();

        if (!await scope.ServiceProvider.GetRequiredService<IPairingService>().IsPairedAsync())
        {
            // Unpaired between scheduling and this attempt. Stop; nothing
            // unauthenticated may run.
            _logger.LogInformation("Auth recovery: device is no longer paired - stopping");
            // Clears the active phase, so the network watch can detach once no link is waiting
            // either.
            Finish();
            return AuthRecoveryLoop.AttemptResult.Stop;
        }

        var connection = await scope.ServiceProvider
            .GetRequiredService<PlayerAuthService>().AuthenticateAsync(ct);

        if (connection is null)
        {
            return AuthRecoveryLoop.AttemptResult.Retry;
        }

        // A stop during authentication must not lead to a connect with the credentials just
        // fetched.
        ct.ThrowIfCancellationRequested();

        _logger.LogInformation("Auth recovery: authenticated - going online");
        var connected = await _goOnline(connection, ct);
        // Reached whatever the connect reports. The default connect always reports true, and any
        // exception from it propagates before this line.
        Finish();
        return connected
            ? AuthRecoveryLoop.AttemptResult.Done
            : AuthRecoveryLoop.AttemptResult.Stop;
    }

    private async Task<bool> ConnectAsync(MqttConnectionInfo connection, CancellationToken ct)
    {
        await _mqtt.ConnectAsync(connection, ct);
        return true;
    }

    private void Finish()
    {
        _active = false;
        UpdateNetworkWatch();
    }

    // A link that has never been up gets no shortcut here: the reconnect loop
    // owns that wait. Once a link has been seen, a network change while it is
    // down is worth waking the reconnect loop for.
    private void OnConnectionStateChanged(object? sender, bool connected)
    {
        if (connected)
        {
            // Set only here, and cleared only when the pairing gate closes.
            _linkSeen = true;
        }

        UpdateNetworkWatch();
    }

    private bool LinkWaiting
    {
        // Without a pairing gate the link counts as open.
        get => _linkSeen && !_mqtt.IsConnected && (_pairing?.IsOpen ?? true);
    }

    private void UpdateNetworkWatch()
    {
        lock (_networkWatchLock)
        {
            // A closed gate forgets the seen link, so a link from an earlier pairing never earns
            // wake-ups after a re-pair.
            if (_pairing is { IsOpen: false })
            {
                _linkSeen = false;
            }

            var shouldBeAttached = !_disposed
                && (_active || LinkWaiting);

            // NetworkAddressChanged is static and holds this instance, so attaching only on a
            // change of desired state keeps at most one subscription. Once the watch is marked
            // unavailable, no further attempt is made.
            if (_networkWatchUnavailable || shouldBeAttached == _networkWatchAttached)
            {
                return;
            }

            try
            {
                if (shouldBeAttached)
                {
                    NetworkChange.NetworkAddressChanged += OnNetworkAddressChanged;
                }
                else
                {
                    NetworkChange.NetworkAddressChanged -= OnNetworkAddressChanged;
                }

                // Recorded only after the add or remove succeeded.
                _networkWatchAttached = shouldBeAttached;
                _logger.LogInformation(
                    "Network change watch {State}",
                    shouldBeAttached ? "attached" : "detached");
            }
            catch (Exception ex)
            {
                // The environment cannot supply change notifications
                // (restricted sandbox, no network stack). Recovery still
                // runs — it just waits out its schedule instead of waking.
                _networkWatchUnavailable = true;
                _logger.LogWarning(
                    ex,
                    "Network change notifications unavailable - recovery relies on backoff alone");
            }
        }
    }

    private void OnNetworkAddressChanged(object? sender, EventArgs e)
    {
        _logger.LogInformation("Network address changed - waking auth recovery and MQTT reconnect");
        _loop.Wake();

        // A link that was up and is now waiting to reconnect is woken as
        // well, so a restored cable reconnects without waiting out the backoff.
        if (LinkWaiting)
        {
            // Re-checked because the watch may be attached for the recovery phase alone.
            _mqtt.Wake();
        }
    }

    /// <summary>Permanent shutdown: removes the network watch so no waker can fire afterwards.</summary>
    public void Dispose()
    {
        // _disposed is set under the watch lock, so no concurrent update can attach after this
        // point.
        lock (_networkWatchLock)
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
        }

        _mqtt.ConnectionStateChanged -= OnConnectionStateChanged;
        _loop.Dispose();
        // With _disposed set the desired state is detached, so this removes the static
        // subscription.
        UpdateNetworkWatch();
    }
}

using FenvaLin.Player.Core.Mqtt;

namespace FenvaLin.Player.Core.Activity;

/// <summary>
/// Tracks when the device last lost or regained its MQTT link, straight from the
/// transport's ConnectionStateChanged.
/// </summary>
public sealed class ConnectionWatch : IDisposable
{
    private readonly IMqttService _mqtt;
    private readonly TimeProvider _clock;
    private DateTimeOffset? _disconnectedSince;
    private DateTimeOffset? _connectedSince;
    /// <summary>
    /// Only ever goes from false to true; a later drop does not reset it.
    /// </summary>
    private bool _hasConnected;
    private readonly object _lock = new();

    public ConnectionWatch(IMqttService mqtt, TimeProvider clock)
    {
        _mqtt = mqtt;
        _clock = clock;
        // Seed from the transport so a player started while already offline
        // still counts as disconnected.
        Observe(_mqtt.IsConnected);
        _mqtt.ConnectionStateChanged += OnConnectionStateChanged;
    }

    /// <summary>
    /// The new link state, called on the thread that changed it.
    /// </summary>
    public event Action<bool>? Changed;

    /// <summary>
    /// When the current disconnection began, or null while connected.
    /// </summary>
    public DateTimeOffset? DisconnectedSince()
    {
        // Re-reads the transport on each query, so a missed or late event cannot leave a stale
        // answer.
        Observe(_mqtt.IsConnected);
        lock (_lock) return _disconnectedSince;
    }

    /// <summary>
    /// When the current connection came up, or null while disconnected.
    /// </summary>
    public DateTimeOffset? ConnectedSince()
    {
        Observe(_mqtt.IsConnected);
        lock (_lock) return _connectedSince;
    }

    /// <summary>
    /// True once the device has been connected at all this run.
    /// </summary>
    public bool HasConnected
    {
        get
        {
            Observe(_mqtt.IsConnected);
            lock (_lock) return _hasConnected;
        }
    }

    private void Observe(bool connected)
    {
        lock (_lock)
        {
            if (connected)
            {
                _hasConnected = true;
                _disconnectedSince = null;
                // ??= keeps the first timestamp, so repeated observations while the state holds
                // never move its start forward.
                _connectedSince ??= _clock.GetUtcNow();
            }
            else
            {
                _connectedSince = null;
                // The same rule applies here: the disconnection start is set once per outage.
                _disconnectedSince ??= _clock.GetUtcNow();
            }
        }
    }

    private void OnConnectionStateChanged(object? sender, bool connected)
    {
        Observe(connected);
        // State is updated first, outside the lock, so handlers see the new timestamps when they
        // run.
        Changed?.Invoke(connected);
    }

    public void Dispose() => _mqtt.ConnectionStateChanged -= OnConnectionStateChanged;
}

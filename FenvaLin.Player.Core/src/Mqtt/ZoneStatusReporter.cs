namespace FenvaLin.Player.Core.Mqtt;

/// <summary>
/// The zone status the player puts on <c>fenvalin/{organizationId}/{zoneId}/status</c> -
/// sampled rather than event-driven.  A publish goes out when a zone's
/// wire state changed or the <see cref="HeartbeatInterval"/> ran out; the heartbeat is
/// also set against broker-side staleness, so it is mandatory.
/// </summary>
internal sealed class ZoneStatusReporter
{
    /// <summary>The reporter&apos;s tick period.</summary>
    internal static readonly TimeSpan SampleInterval = TimeSpan.FromSeconds(1);

    /// <summary>The resend at the latest, even for an unchanged state.</summary>
    internal static readonly TimeSpan HeartbeatInterval = TimeSpan.FromSeconds(10);

    private readonly IZoneStatusSource _source;
    /// <summary>
    /// Guards _sent and _lastHeartbeat together, so Reset never interleaves with a tick.
    /// </summary>
    private readonly object _lock = new();
    private readonly Dictionary<Guid, PlayerStatusMessage> _sent = [];
    private DateTimeOffset? _lastHeartbeat;

    public ZoneStatusReporter(IZoneStatusSource source)
    {
        _source = source;
    }

    /// <summary>
    /// Forget what was sent, so the next tick publishes everything and starts a fresh
    /// heartbeat cycle.
    /// </summary>
    public void Reset()
    {
        lock (_lock)
        {
            _sent.Clear();
            _lastHeartbeat = null;
        }
    }

    /// <summary>The zone messages to publish now: everything on the heartbeat, only what changed otherwise.</summary>
    public IReadOnlyList<PlayerStatusMessage> Due(Guid playerId, IReadOnlyList<Guid> zoneIds, DateTimeOffset now)
    {
        lock (_lock)
        {
            // The first tick after construction or Reset is always a heartbeat. The interval
            // counts from the last heartbeat, not from the last send. Heartbeat at 0 s: 9.5 s is
            // not due, 10 s is.
            var heartbeat = _lastHeartbeat == null || now - _lastHeartbeat >= HeartbeatInterval;
            if (heartbeat) _lastHeartbeat = now;

            var due = new List<PlayerStatusMessage>();
            foreach (var zoneId in zoneIds)
            {
                // Empty zones never enter _sent, and the cleanup below removes any that are stale.
                if (zoneId == Guid.Empty)
                    continue;

                var message = _source.Read(playerId, zoneId);
                // Null until the host has anything to say for the zone.
                if (message is null)
                    continue;
                if (heartbeat || !_sent.TryGetValue(zoneId, out var previous) || !SameState(previous, message))
                {
                    _sent[zoneId] = message;
                    due.Add(message);
                }
            }

            // forgotten zones leave the set
            foreach (var zoneId in _sent.Keys.Where(z => !zoneIds.Contains(z)).ToList())
            {
                // A zone that is dropped and later re-added counts as new and publishes on its
                // first tick back.
                _sent.Remove(zoneId);
            }
            return due;
        }
    }

    /// <summary>
    /// This relies on value equality, so every other field of the message takes part in the
    /// comparison.
    /// </summary>
    private static bool SameState(PlayerStatusMessage a, PlayerStatusMessage b) =>
        // the position is the heartbeat's business - a position step alone changes
        // nothing, so the heartbeat sends it
        a with { Position = 0 } == b with { Position = 0 };
}

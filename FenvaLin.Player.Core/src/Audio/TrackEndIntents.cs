namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// The players own record of WHY a track is about to end, read when
/// <see cref="IAudioEngine.TrackEnded"/> is raised.
///
/// Flow: a decision that ends a playing track announces itself with <see cref="Expect"/>
/// BEFORE acting. When the zone's engine raises <c>TrackEnded</c>, the handler asks
/// <see cref="Take"/> for the reason; engine ends nobody announced get none.
///
/// An intent survives only until read: <c>Take</c> removes it, and the dispose of the
/// expectation clears anything never claimed (a start that was aborted must not leave a stale
/// reason behind for the NEXT track end of the zone).
/// </summary>
public sealed class TrackEndIntents
{
    /// <summary>What one decision said about the track it kills.</summary>
    public sealed class Intent
    {
        public Intent(string reason, Guid? commandId)
        {
            Reason = reason;
            CommandId = commandId;
        }

        public string Reason { get; }
        public Guid? CommandId { get; }
    }

    // ONE expectation per zone (the latest decision wins).
    private readonly object _lock = new();
    private readonly Dictionary<Guid, Intent> _byZone = new();

    /// <summary>
    /// Announces that <paramref name="zoneId"/>'s playing track is about to end for
    /// <paramref name="reason"/>. Dispose releases the announcement unclaimed in case the end
    /// never came (the decision aborted).
    /// </summary>
    public IDisposable Expect(Guid zoneId, string reason, Guid? commandId = null)
    {
        var intent = new Intent(reason, commandId);
        // A newer Expect for the same zone overwrites the waiting one. The older scope's dispose
        // then leaves the newer intent alone (see End).
        lock (_lock) _byZone[zoneId] = intent;
        return new Scope(this, zoneId, intent);
    }

    /// <summary>Takes (and clears) the expectation, null when none is waiting.</summary>
    public Intent? Take(Guid zoneId)
    {
        lock (_lock) return _byZone.Remove(zoneId, out var intent) ? intent : null;
    }

    /// <summary>
    /// Removes only the very instance this scope announced. Disposing after Take, or after a newer
    /// Expect replaced it, must not clear a newer intent.
    /// </summary>
    private void End(Guid zoneId, Intent intent)
    {
        lock (_lock)
            if (_byZone.TryGetValue(zoneId, out var current) && ReferenceEquals(current, intent))
                _byZone.Remove(zoneId);
    }

    private sealed class Scope : IDisposable
    {
        private readonly TrackEndIntents _owner;
        private readonly Guid _zoneId;
        private readonly Intent _intent;
        private int _disposed;

        public Scope(TrackEndIntents owner, Guid zoneId, Intent intent)
        {
            _owner = owner;
            _zoneId = zoneId;
            _intent = intent;
        }

        public void Dispose()
        {
            // Makes Dispose idempotent across threads: only the first call releases the intent.
            if (Interlocked.Exchange(ref _disposed, 1) == 0)
                _owner.End(_zoneId, _intent);
        }
    }
}

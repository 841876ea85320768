using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Control;

/// <summary>
/// The zone states this device last applied, and what it sent towards the controller and
/// was not acknowledged since.
///
/// <para>
/// The server's state (<see cref="ApplyServer"/>, the <c>UpdateZoneState</c> payload) and
/// what was changed locally (<see cref="ChangeOnDevice"/>, <see cref="ChangeFromCommand"/>)
/// are kept apart. A server field produced earlier than the one already applied is stale
/// and does not replace it. A field the device changed and whose acknowledgment is
/// missing is in flight towards the controller and stays pending until acknowledged or
/// discarded.
/// </para>
///
/// <para>
/// A store created with a <c>storePath</c> persists all source fields, the
/// production stamps and the pending fields, so a restart does not lose what was in flight
/// towards the controller and an older server state after a restart is recognised as
/// stale all the same.
/// </para>
/// </summary>
public sealed partial class ZoneStateStore
{
    public const string FileName = "zone-states.json";

    private readonly TimeProvider _clock;
    private readonly string? _storePath;
    private readonly ILogger<ZoneStateStore> _logger;
    /// <summary>
    /// Guards _zones and every Entry in it; events are raised only after the lock is released, so
    /// handlers never run while holding it.
    /// </summary>
    private readonly object _lock = new();
    private readonly Dictionary<Guid, Entry> _zones = [];

    public ZoneStateStore(TimeProvider clock, string? storePath, ILogger<ZoneStateStore> logger)
    {
        _clock = clock;
        _storePath = storePath;
        _logger = logger;
        // Runs before any other member can be called; a missing or unreadable file leaves the
        // store empty rather than failing construction.
        Load();
    }

    /// <summary>Raised when a zone's state changed.</summary>
    public event Action<Guid>? Changed;

    /// <summary>Raised when a change made on the device was recorded for reporting.</summary>
    public event Action? PendingAdded;

    /// <summary>The zones whose state is known.</summary>
    public IReadOnlyList<Guid> KnownZoneIds()
    {
        lock (_lock)
        {
            return [.. _zones.Keys];
        }
    }

    public ZoneControlState Get(Guid zoneId)
    {
        lock (_lock)
        {
            // An unknown zone reads as the default without creating an entry, so reading never
            // adds a zone to the file.
            return _zones.TryGetValue(zoneId, out Entry? entry) ? entry.ToState() : ZoneControlState.Default;
        }
    }

    public bool HasPending
    {
        get
        {
            lock (_lock)
            {
                return _zones.Values.Any(e => e.HasPending);
            }
        }
    }

    /// <summary>
    /// A change was made on the device; the fields that were changed are reported towards
    /// the controller.
    /// </summary>
    public void ChangeOnDevice(Guid zoneId, ZoneStateChange change)
    {
        Change(zoneId, change, report: true);
    }

    /// <summary>
    /// A change came from the controller; it is applied, but is not reported back.
    /// </summary>
    public void ChangeFromCommand(Guid zoneId, ZoneStateChange change)
    {
        Change(zoneId, change, report: false);
    }

    /// <summary>
    /// The server's state (from an <c>UpdateZoneState</c> payload) for the zone. A field
    /// produced earlier than the one already applied is left as is.
    /// </summary>
    public void ApplyServer(Guid zoneId, ServerZoneState server)
    {
        bool raise;
        lock (_lock)
        {
            Entry entry = EntryOf(zoneId);
            ZoneControlState before = entry.ToState();
            bool taken = TakeServer(zoneId, entry, server);
            raise = entry.ToState() != before;
            // Also saves when only a server field or stamp changed while a pending local value
            // hides it, so the stamp survives a restart.
            if (taken || raise)
            {
                Save();
            }
        }

        if (raise)
        {
            Changed?.Invoke(zoneId);
        }
    }

    /// <summary>
    /// The unacknowledged changes, as the update to send towards the controller.
    /// </summary>
    public IReadOnlyList<PendingZoneWrite> PendingZoneWrites()
    {
        lock (_lock)
        {
            // A pending volume that has no value yet is left out of the write rather than sent as
            // zero.
            return [.. _zones.Where(z => z.Value.HasPending).Select(z => new PendingZoneWrite(
                z.Key,
                Paused: z.Value.PausedPendingAt is { } pausedAt ? new PendingField<bool>(z.Value.Paused, pausedAt) : null,
                Volume: z.Value.VolumePendingAt is { } volumeAt && z.Value.Volume is { } volume ? new PendingField<int>(volume, volumeAt) : null,
                Muted: z.Value.MutedPendingAt is { } mutedAt ? new PendingField<bool>(z.Value.Muted, mutedAt) : null,
                AnnouncementsMuted: z.Value.AnnouncementsMutedPendingAt is { } announcementsMutedAt ? new PendingField<bool>(z.Value.AnnouncementsMuted, announcementsMutedAt) : null))];
        }
    }

    /// <summary>
    /// An <c>UpdateZoneStateResponse</c> acknowledged <paramref name="sent"/>. Fields changed
    /// once more in the meantime stay pending; the others take the server's state.
    /// </summary>
    public void Acknowledge(PendingZoneWrite sent, ServerZoneState server)
    {
        bool raise;
        lock (_lock)
        {
            Entry entry = EntryOf(sent.ZoneId);
            ZoneControlState before = entry.ToState();

            // A matching stamp means the field was not changed again after sending; a later change
            // restamped it, so it stays pending. Reverting to the last server field first lets
            // TakeServer below apply the response onto the visible value.
            if (sent.Paused is not null && entry.PausedPendingAt == sent.Paused.ChangedAt)
            {
                entry.PausedPendingAt = null;
                if (entry.PausedServer is not null)
                {
                    entry.Paused = entry.PausedServer.Value;
                }
            }

            if (sent.Volume is not null && entry.VolumePendingAt == sent.Volume.ChangedAt)
            {
                entry.VolumePendingAt = null;
                if (entry.VolumeServer is not null)
                {
                    entry.Volume = entry.VolumeServer.Value;
                }
            }

            if (sent.Muted is not null && entry.MutedPendingAt == sent.Muted.ChangedAt)
            {
                entry.MutedPendingAt = null;
                if (entry.MutedServer is not null)
                {
                    entry.Muted = entry.MutedServer.Value;
                }
            }

            if (sent.AnnouncementsMuted is not null && entry.AnnouncementsMutedPendingAt == sent.AnnouncementsMuted.ChangedAt)
            {
                entry.AnnouncementsMutedPendingAt = null;
                if (entry.AnnouncementsMutedServer is not null)
                {
                    entry.AnnouncementsMuted = entry.AnnouncementsMutedServer.Value;
                }
            }

            TakeServer(sent.ZoneId, entry, server);

            raise = entry.ToState() != before;
            // Saves unconditionally because pending stamps may have cleared even when the visible
            // state is unchanged.
            Save();
        }

        if (raise)
        {
            Changed?.Invoke(sent.ZoneId);
        }
    }

    /// <summary>
    /// Nothing is pending any longer for the zone of <paramref name="sent"/>; later changes
    /// on the device are reported again on their own.
    /// </summary>
    public void Discard(PendingZoneWrite sent)
    {
        lock (_lock)
        {
            if (!_zones.TryGetValue(sent.ZoneId, out Entry? entry))
            {
                return;
            }

            // Only the pending marks go; the local values stay visible until the server's state
            // next overwrites them, and no Changed is raised.
            entry.PausedPendingAt = entry.VolumePendingAt = entry.MutedPendingAt = entry.AnnouncementsMutedPendingAt = null;

            Save();
        }
    }

    /// <summary>
    /// Drops the state of zones that are not among <paramref name="zoneIds"/> (the zones of
    /// a configuration that was just received).
    /// </summary>
    public void Retain(IReadOnlyCollection<Guid> zoneIds)
    {
        lock (_lock)
        {
            // Collected into a list first because removing from _zones while enumerating its keys
            // would throw.
            List<Guid> removed = [.. _zones.Keys.Where(id => !zoneIds.Contains(id))];
            if (removed.Count == 0)
            {
                return;
            }

            foreach (Guid id in removed)
            {
                _zones.Remove(id);
            }

            Save();
        }
    }

    /// <summary>
    /// Forgets all zone states.
    /// </summary>
    public void Clear()
    {
        lock (_lock)
        {
            if (_zones.Count == 0)
            {
                return;
            }

            _zones.Clear();
            Save();
        }
    }

    private void Change(Guid zoneId, ZoneStateChange change, bool report)
    {
        DateTimeOffset now = _clock.GetUtcNow();

        // A command keeps an already pending field pending, restamped to now. An Acknowledge for
        // the earlier write then no longer matches, and the command's value is what gets reported
        // next.
        DateTimeOffset? Stamp(DateTimeOffset? pendingAt) => report || pendingAt is not null
            ? now
            : null;

        bool raise;
        lock (_lock)
        {
            Entry entry = EntryOf(zoneId);
            ZoneControlState before = entry.ToState();

            if (change.Paused is { } paused)
            {
                entry.Paused = paused;
                entry.PausedPendingAt = Stamp(entry.PausedPendingAt);
            }

            if (change.Volume is { } volume)
            {
                // Out-of-range input is clamped, not rejected: 130 becomes 100, -5 becomes 0.
                entry.Volume = Math.Clamp(volume, 0, 100);
                entry.VolumePendingAt = Stamp(entry.VolumePendingAt);
            }

            if (change.Muted is { } muted)
            {
                entry.Muted = muted;
                entry.MutedPendingAt = Stamp(entry.MutedPendingAt);
            }

            if (change.AnnouncementsMuted is { } announcementsMuted)
            {
                entry.AnnouncementsMuted = announcementsMuted;
                entry.AnnouncementsMutedPendingAt = Stamp(entry.AnnouncementsMutedPendingAt);
            }

            raise = entry.ToState() != before;
            // Saves even when the visible state is unchanged, since pending stamps may have moved.
            Save();
        }

        if (raise)
        {
            Changed?.Invoke(zoneId);
        }

        // Raised for every device change, even one that left the state as it was.
        if (report)
        {
            PendingAdded?.Invoke();
        }
    }

    /// <summary>
    /// Applies <paramref name="server"/> to a zone, except the fields for which a state
    /// produced later was already applied.
    /// Returns whether a field was taken over.
    /// </summary>
    private bool TakeServer(Guid zoneId, Entry e, ServerZoneState server)
    {
        ZoneStateStamps stamps = server.ChangedAt ?? ZoneStateStamps.None;
        List<string> stale = [];

        // All four fields are judged before any is written, so a stale field never blocks the
        // others.
        ServerField<bool>? paused = Take(e.PausedServer, server.Paused, stamps.Paused, nameof(ZoneControlState.Paused), stale);
        ServerField<int>? volume = Take(e.VolumeServer, server.Volume, stamps.Volume, nameof(ZoneControlState.Volume), stale);
        ServerField<bool>? muted = Take(e.MutedServer, server.Muted, stamps.Muted, nameof(ZoneControlState.Muted), stale);
        ServerField<bool>? announcementsMuted = Take(e.AnnouncementsMutedServer, server.AnnouncementsMuted, stamps.AnnouncementsMuted, nameof(ZoneControlState.AnnouncementsMuted), stale);

        bool taken = false;

        if (paused is not null)
        {
            // Record equality compares both value and stamp, so a newer stamp on the same value
            // still counts as taken.
            taken |= paused != e.PausedServer;
            e.PausedServer = paused;
            // The server field is stored even while a local change is pending, so Acknowledge can
            // fall back to it; only the visible value waits.
            if (e.PausedPendingAt is null)
            {
                e.Paused = paused.Value;
            }
        }

        if (volume is not null)
        {
            taken |= volume != e.VolumeServer;
            e.VolumeServer = volume;
            if (e.VolumePendingAt is null)
            {
                e.Volume = volume.Value;
            }
        }

        if (muted is not null)
        {
            taken |= muted != e.MutedServer;
            e.MutedServer = muted;
            if (e.MutedPendingAt is null)
            {
                e.Muted = muted.Value;
            }
        }

        if (announcementsMuted is not null)
        {
            taken |= announcementsMuted != e.AnnouncementsMutedServer;
            e.AnnouncementsMutedServer = announcementsMuted;
            if (e.AnnouncementsMutedPendingAt is null)
            {
                e.AnnouncementsMuted = announcementsMuted.Value;
            }
        }

        if (stale.Count > 0)
        {
            _logger.LogInformation(
                "Zone {ZoneId}: server state older than the one applied for {Fields} - left as is",
                zoneId,
                string.Join(", ", stale));
        }

        return taken;
    }

    private Entry EntryOf(Guid zoneId)
    {
        if (!_zones.TryGetValue(zoneId, out Entry? entry))
        {
            _zones[zoneId] = entry = new Entry();
        }

        return entry;
    }

    private void Load()
    {
        if (_storePath is null || !File.Exists(_storePath))
        {
            return;
        }

        try
        {
            string json = File.ReadAllText(_storePath);
            // A file holding JSON null restores nothing; a malformed file throws and is handled
            // below.
            Dictionary<Guid, Entry>? zones = System.Text.Json.JsonSerializer.Deserialize<Dictionary<Guid, Entry>>(json);
            if (zones is null)
            {
                return;
            }

            foreach ((Guid id, Entry entry) in zones)
            {
                _zones[id] = entry;
            }

            _logger.LogInformation("Zone state restored from disk: {Count} zone(s)", _zones.Count);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Zone state file {Path} could not be read - starting from the server's state", _storePath);
        }
    }

    private void Save()
    {
        if (_storePath is null)
        {
            return;
        }

        try
        {
            // Written to a temporary file and moved over the old one, so a crash mid-write leaves
            // the previous file whole. A failed write is only logged; memory stays authoritative.
            string temporary = _storePath + ".tmp";
            File.WriteAllText(temporary, System.Text.Json.JsonSerializer.Serialize(_zones));
            File.Move(temporary, _storePath, overwrite: true);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Zone state file {Path} could not be written", _storePath);
        }
    }

    /// <summary>
    /// One field of the server's state with its production stamp, if known.
    /// </summary>
    private sealed record ServerField<T>(T Value, DateTimeOffset? ChangedAt);

    /// <summary>
    /// Takes a server field over, unless a stamped field already applied was produced later
    /// or the new one is unstamped. Returns null when the field is stale.
    /// </summary>
    private static ServerField<T>? Take<T>(ServerField<T>? known, T value, DateTimeOffset? changedAt, string field, List<string> stale)
    {
        // Stale when the known field is stamped and the incoming one is unstamped or earlier.
        // Known at 10:00, incoming 09:59 or none: kept. Incoming 10:00 or later: taken. An
        // unstamped known field accepts anything.
        if (known is not null &&
            known.ChangedAt is { } knownAt &&
            (changedAt is null || changedAt.Value < knownAt))
        {
            stale.Add(field);
            return null;
        }

        return new ServerField<T>(value, changedAt);
    }

    private sealed partial class Entry
    {
        public bool Paused { get; set; }

        /// <summary>
        /// Null until a volume is set locally or taken from the server.
        /// </summary>
        public int? Volume { get; set; }

        public bool Muted { get; set; }

        public bool AnnouncementsMuted { get; set; }

        /// <summary>
        /// Non-null means in flight towards the controller; the stamp identifies which change an
        /// acknowledgment covers.
        /// </summary>
        public DateTimeOffset? PausedPendingAt { get; set; }

        public DateTimeOffset? VolumePendingAt { get; set; }

        public DateTimeOffset? MutedPendingAt { get; set; }

        public DateTimeOffset? AnnouncementsMutedPendingAt { get; set; }

        /// <summary>
        /// The last server field accepted, with its stamp; used for staleness checks and as the
        /// value to return to after acknowledgment.
        /// </summary>
        public ServerField<bool>? PausedServer { get; set; }

        public ServerField<int>? VolumeServer { get; set; }

        public ServerField<bool>? MutedServer { get; set; }

        public ServerField<bool>? AnnouncementsMutedServer { get; set; }

        /// <summary>Any field still waiting for the controller's acknowledgment.</summary>
        public bool HasPending => PausedPendingAt is not null || VolumePendingAt is not null
            || MutedPendingAt is not null || AnnouncementsMutedPendingAt is not null;

        public ZoneControlState ToState()
        {
            return new ZoneControlState(Paused, Volume, Muted, AnnouncementsMuted);
        }
    }
}

using FenvaLin.Player.Core.Control;

namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// The parked playlist switches and the landing counter.
///
/// A switch to a list without a single playable track is not started: it is parked, because
/// the list would kill the track already running. It waits until a file on the list lands,
/// or until the list is replaced or the zone stopped otherwise.
///
/// One parked switch per zone (a zone plays one list); the first one's Since survives a newer
/// press for the same target.
/// </summary>
public sealed class PlaylistSwitchBook
{
    private readonly System.Threading.Lock _lock = new();
    private readonly Dictionary<Guid, PendingPlaylistSwitch> _byZone = new();
    private readonly TimeProvider _clock;
    private readonly TrackChangeQueue? _activity;
    /// <summary>
    /// The empty default lets HeldPlaylists work before ReadPlayingFrom is wired; it then reports
    /// only the lists the parked switches leave.
    /// </summary>
    private Func<IReadOnlyCollection<Guid>> _playing = static () => Array.Empty<Guid>();
    private long _landings;

    public PlaylistSwitchBook(TimeProvider clock, TrackChangeQueue? activity = null)
    {
        _clock = clock;
        _activity = activity;
    }

    /// <summary>
    /// Wires the zones' running playlist ids (read live), used by <see cref="HeldPlaylists"/>.
    /// </summary>
    public void ReadPlayingFrom(Func<IReadOnlyCollection<Guid>> playing) => _playing = playing;

    /// <summary>
    /// Whether a switch to <paramref name="targetPlaylistId"/> would move the zone off the list
    /// it plays now onto a list without a playable track - the case where the caller parks the
    /// switch instead.
    /// </summary>
    public static bool HoldsOldList(bool oldPlays, Guid? playingPlaylistId, Guid targetPlaylistId,
        int targetPlayable) =>
        MovesToAnotherList(oldPlays, playingPlaylistId, targetPlaylistId) && targetPlayable == 0;

    /// <summary>
    /// Whether a switch to <paramref name="targetPlaylistId"/> would really move the player
    /// off the list it plays now.
    /// </summary>
    public static bool MovesToAnotherList(bool oldPlays, Guid? playingPlaylistId, Guid targetPlaylistId) =>
        oldPlays && playingPlaylistId is { } p && p != targetPlaylistId;

    public PendingPlaylistSwitch? Pending(Guid zoneId)
    {
        using var scope = _lock.EnterScope();
        // The record is immutable, so returning it outside the lock still gives a consistent
        // value.
        return _byZone.GetValueOrDefault(zoneId);
    }

    /// <summary>The parked switches waiting for the given list (one per zone at most).</summary>
    public IReadOnlyList<PendingPlaylistSwitch> WaitingFor(Guid playlistId)
    {
        using var scope = _lock.EnterScope();
        // Copied under the lock, so the caller iterates a snapshot that later Hold or Drop calls
        // cannot change.
        return _byZone.Values.Where(s => s.ToPlaylistId == playlistId).ToList();
    }

    /// <summary>
    /// The playlists this player holds on to: what the zones play now plus the lists the
    /// parked switches leave.
    /// </summary>
    public IReadOnlySet<Guid> HeldPlaylists()
    {
        // The live read runs outside this lock, so the supplied delegate never executes while the
        // lock is held.
        var held = new HashSet<Guid>(_playing());
        using (_lock.EnterScope())
        {
            foreach (var parked in _byZone.Values)
                held.Add(parked.FromPlaylistId);
        }
        return held;
    }

    /// <summary>
    /// Parks the switch, keeping the first waiter's Since: the wait is about how long the
    /// zone has been standing on the old list, not about the latest press.
    /// </summary>
    public PendingPlaylistSwitch Hold(Guid zoneId, Guid from, Guid to, ShuffleRule shuffle)
    {
        using var scope = _lock.EnterScope();
        // Since is kept only when the target is unchanged. For example, presses to B at 10:00 and
        // again at 10:05 keep 10:00, but a later press to C restarts at now. From and Shuffle
        // always come from the latest press.
        var since = _byZone.TryGetValue(zoneId, out var current) && current.ToPlaylistId == to
            ? current.Since
            : _clock.GetUtcNow();
        var pending = new PendingPlaylistSwitch(zoneId, from, to, shuffle, since);
        _byZone[zoneId] = pending;
        return pending;
    }

    /// <summary>Landings since start: never decreases.</summary>
    public long Landings()
    {
        using var scope = _lock.EnterScope();
        return _landings;
    }

    /// <summary>
    /// Counts a parked switch landed. Counter + read under one lock, so a landing after a
    /// snapshot taken with <see cref="Landings"/> is still seen (LandedSince).
    /// </summary>
    public void NoteLanding()
    {
        using var scope = _lock.EnterScope();
        _landings++;
    }

    /// <summary>Whether a landing happened after the given snapshot (see NoteLanding).</summary>
    public bool LandedSince(long landingsSeen)
    {
        using var scope = _lock.EnterScope();
        // A plain inequality is enough because the counter only grows: any difference means at
        // least one landing since the snapshot.
        return _landings != landingsSeen;
    }

    /// <summary>Drops a waiter (returns whether one existed).</summary>
    public bool Drop(Guid zoneId)
    {
        using var scope = _lock.EnterScope();
        // Dropping a waiter is not a landing; only NoteLanding advances the counter.
        return _byZone.Remove(zoneId);
    }

    /// <summary>Drops every parked switch.</summary>
    public void Clear()
    {
        using var scope = _lock.EnterScope();
        // The landing counter is left as is, so snapshots taken before a Clear stay comparable.
        _byZone.Clear();
    }

    /// <summary>Records a playlist switch in the track-change queue, when one is wired.</summary>
    public void RecordSwitch(Guid zoneId, Guid? fromTrackId, Guid? toTrackId) =>
        _activity?.AddPlaylistSwitch(zoneId, fromTrackId, toTrackId);
}

namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// Keeps a zone's touchscreen showing fullscreen across the stop and the silence before the next track.
/// </summary>
/// <remarks>
/// Plain data behind a mailbox, owned outright by one device. Nothing here runs anywhere until that
/// device's worker calls it, so no state crosses devices.
/// </remarks>
public sealed class ZoneFullscreenHold
{
    /// <summary>
    /// How long the stop and the fetch of the next track may last before fullscreen gives up.
    /// </summary>
    public static readonly TimeSpan TrackGap = TimeSpan.FromSeconds(3);

    private readonly TimeProvider _clock;
    private DateTimeOffset? _noTrackSince;

    public ZoneFullscreenHold(TimeProvider clock)
    {
        _clock = clock;
    }

    /// <summary>
    /// Forgets when the current gap began.
    /// </summary>
    public void Reset()
    {
        _noTrackSince = null;
    }

    /// <summary>
    /// Whether the touchscreen should stay fullscreen this probe.
    /// </summary>
    /// <remarks>
    /// Fullscreen follows whether anything is queued: a playing track, or a gap that stays within <see cref="TrackGap"/>. The calls on a given device are serialised by its worker.
    /// </remarks>
    public bool StaysOpen(bool isPassive, bool deviceDisconnected, bool hasTrack)
    {
        // A zone whose output has gone away has nothing in hand to play, however much it has queued.
        if (isPassive || deviceDisconnected)
        {
            return false;
        }

        if (hasTrack)
        {
            // A track in hand ends any gap, so the next gap is timed from zero.
            _noTrackSince = null;
            return true;
        }

        var now = _clock.GetUtcNow();
        // The first probe without a track starts the clock, so it stays open. With probes at 0 s
        // and 2.9 s it stays open, and at 3 s it closes, since the check is strict.
        var since = _noTrackSince ??= now;

        return now - since < TrackGap;
    }
}

using FenvaLin.Player.Core.Audio;
using System.Runtime.CompilerServices;

namespace FenvaLin.Player.Core.Scheduling;

/// <summary>
/// Who may restore a zone's music once its announcement volume stops being
/// needed - the announcement's own chain, or an active rule window whose
/// process is still running.
/// <para>
/// Holds are ordered per zone: the one taken most recently is the newest, and
/// a hold's release restores its volume only while it still is - an older
/// restore can never undo a newer hold's level. The ownership counter stays
/// purely about counts: whoever survives on it does the restoring.
/// </para>
/// </summary>
public sealed class AnnouncementDuckBook
{
    /// <summary>
    /// Tokens start at 1, so 0 never names a live hold and Release can use it as "no newest".
    /// </summary>
    private long _lastHold;
    private readonly object _lock = new();
    private readonly Dictionary<Guid, Holders> _zones = new();

    private sealed class Holders
    {
        public int Count;
        public long Newest;
    }

    /// <summary>
    /// The weak table does not keep an engine alive; its book goes with it.
    /// </summary>
    private static readonly ConditionalWeakTable<IAudioEngine, AnnouncementDuckBook> Books = new();

    /// <summary>
    /// The book all duck holders of an audio stack share - one per
    /// <see cref="IAudioEngine"/> instance, so a stack's parallel scheduling
    /// and announcement machinery coordinates while separate stacks stay
    /// independent.
    /// </summary>
    public static AnnouncementDuckBook Of(IAudioEngine audio) => Books.GetValue(audio, _ => new());

    /// <summary>Claims the zone's music level for the caller and returns its token.</summary>
    public long Take(Guid zoneId)
    {
        lock (_lock)
        {
            var hold = _lastHold + 1;
            _lastHold = hold;
            if (!_zones.TryGetValue(zoneId, out var holders))
            {
                // An entry exists from the first Take until the last Release.
                _zones[zoneId] = holders = new();
            }
            holders.Count++;
            holders.Newest = hold;
            return hold;
        }
    }

    /// <summary>True while the given hold is the zone's most recent one.</summary>
    public bool IsNewest(Guid zoneId, long hold)
    {
        lock (_lock)
        {
            return _zones.TryGetValue(zoneId, out var holders) && holders.Newest == hold;
        }
    }

    /// <summary>
    /// Gives the caller's claim back - true when it was the last holder and the
    /// level may be restored.
    /// </summary>
    public bool Release(Guid zoneId, long hold)
    {
        lock (_lock)
        {
            if (!_zones.TryGetValue(zoneId, out var holders))
            {
                // Releasing on a zone with no holders grants nothing.
                return false;
            }
            if (holders.Newest == hold)
            {
                // Once the newest hold is released, no remaining hold counts as newest. Example:
                // Take gives 1, Take gives 2, Release(2) leaves 1 counted but IsNewest(1) false.
                holders.Newest = 0;
            }
            // Only the release that brings the count to zero may restore the level.
            if (--holders.Count > 0)
            {
                return false;
            }
            _zones.Remove(zoneId);
            return true;
        }
    }
}

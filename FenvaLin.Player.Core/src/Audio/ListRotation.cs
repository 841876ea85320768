using FenvaLin.Player.Core.Data.Entities;

namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// The repeating order of a table — which of its lists a zone plays next, and what each one's shuffle
/// rule is.
///
/// Lists cycle in the order they were set. A list that cannot be played is passed over
/// (<see cref="Next"/>).
/// </summary>
internal sealed class ListRotation
{
    public IReadOnlyList<LoopList> Lists => _lists;

    /// <summary>
    /// Sets what the table loops, each playlist once. When the members change, the previous order is
    /// remembered so that a list taken out can be continued from where it stood (see <see cref="After"/>).
    /// </summary>
    public void Set(IReadOnlyList<LoopList> lists)
    {
        // This must run before `_lists` is replaced, so that `_before` holds the old order. Order
        // counts: the same lists reordered count as changed, and an unchanged set keeps the older
        // `_before`.
        if (!SameMembers(_lists, lists)) _before = _lists.Select(l => l.PlaylistId).ToList();
        // A playlist given twice keeps its first entry and that entry's rule.
        _lists = lists.DistinctBy(l => l.PlaylistId).ToList();
    }

    public bool Contains(Guid playlistId) => _lists.Any(l => l.PlaylistId == playlistId);

    public ShuffleRule? RuleOf(Guid playlistId) => _lists.FirstOrDefault(l => l.PlaylistId == playlistId)?.Shuffle;

    /// <summary>
    /// The lists in the order they are met after <paramref name="current"/>, wrapping around, whether
    /// or not any holds a track.
    ///
    /// <paramref name="current"/> none starts at the head; one the loop no longer holds starts at the
    /// first held list that followed it in the previous order (see <see cref="FirstAfterOldPlace"/>).
    /// </summary>
    public IReadOnlyList<Guid> After(Guid? current)
    {
        var ids = _lists.Select(l => l.PlaylistId).ToList();
        if (ids.Count == 0) return [];

        var start = 0;
        if (current is { } c)
        {
            var i = ids.IndexOf(c);
            // For the last list, start equals the count, which wraps to the head. With [A, B, C]
            // and current C, the result is [A, B, C].
            start = i >= 0 ? i + 1 : FirstAfterOldPlace(c, ids);
        }

        // The current list comes last, so a table of one offers it again. With [A, B, C] and
        // current A, this yields [B, C, A].
        return ids.Skip(start).Concat(ids.Take(start)).ToList();
    }

    /// <summary>
    /// Where the loop continues from <paramref name="current"/> — the first list after it for which
    /// <paramref name="playable"/> is true, in the order the lists are met from there; a list it is
    /// not true for is passed over. Nothing if none is.
    /// </summary>
    public Guid? Next(Guid? current, Func<Guid, bool> playable)
    {
        foreach (var id in After(current))
            if (playable(id)) return id;

        // A current list the loop no longer holds is never offered by `After`; it stays on while it
        // is still playable and nothing else is.
        if (current is { } c && !Contains(c) && playable(c)) return c;

        return null;
    }

    /// <summary>
    /// The one step of repeating the table: which playable list comes after <paramref name="current"/>,
    /// with the listing it opens on — each list's tracks read once, so the two agree.
    /// </summary>
    public (Guid? To, List<CachedTrack> Tracks) Choose(
        Guid? current, Func<Guid, List<CachedTrack>> tracksOf)
    {
        var read = new Dictionary<Guid, List<CachedTrack>>();
        var to = Next(current, list =>
        {
            // Each list's tracks are read at most once here, so the listing returned is the one
            // that decided playability.
            if (!read.TryGetValue(list, out var tracks)) read[list] = tracks = tracksOf(list);
            return tracks.Count > 0;
        });
        // `read` holds `t`, since `Next` only returns a list it has asked `playable` about.
        return (to, to is { } t ? read[t] : []);
    }

    /// <summary>
    /// Where a loop begins — from after where the table stopped last, when the loop still holds that
    /// list, so restarting does not put one list's tracks first every time; that list comes last.
    /// Nothing if nothing is playable.
    /// </summary>
    public Guid? Start(Guid? lastPlayed, Func<Guid, bool> playable)
    {
        // A last list the loop no longer holds starts at the head, not at its old place.
        var current = lastPlayed is { } l && Contains(l) ? l : (Guid?)null;
        foreach (var id in After(current))
            if (playable(id)) return id;
        return null;
    }

    /// <summary>
    /// Where a loop goes when the list it stood in has been taken out: the index in
    /// <paramref name="ids"/> of the first list that followed <paramref name="left"/> in the previous
    /// order and is still held, or <c>0</c> when there is none.
    /// </summary>
    private int FirstAfterOldPlace(Guid left, List<Guid> ids)
    {
        var before = _before.ToList();
        var i = before.IndexOf(left);
        if (i < 0) return 0;

        // This walks the old order after `left`, wrapping round and skipping `left`. With old [A,
        // B, C, D], held [A, D] and `left` B, C is passed over and D's index 1 is returned.
        foreach (var id in before.Skip(i + 1).Concat(before.Take(i)))
        {
            var at = ids.IndexOf(id);
            if (at >= 0) return at;
        }

        return 0;
    }

    /// <summary>A copy that changing the original does not reach — adopting compares one against the other.</summary>
    public ListRotation Copy() => new() { _lists = _lists, _before = _before };

    private static bool SameMembers(IReadOnlyList<LoopList> a, IReadOnlyList<LoopList> b) =>
        a.Select(l => l.PlaylistId).SequenceEqual(b.Select(l => l.PlaylistId));

    private IReadOnlyList<LoopList> _lists = [];

    // The order of the lists before their members last changed; `FirstAfterOldPlace` continues a
    // loop from it when the list it stood in was taken out.
    private IReadOnlyList<Guid> _before = [];
}

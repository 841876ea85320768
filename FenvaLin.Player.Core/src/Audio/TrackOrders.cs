using FenvaLin.Player.Core.Data.Entities;

namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// Helpers that place tracks of one order inside another: splitting a set at a
/// resume point or around the current track, comparing sets, and sorting by a
/// stored order.
/// </summary>
internal static class TrackOrders
{
    /// <summary>Splits a set at a resume point by the stored order.</summary>
    /// <param name="tracks">A room set's resolved tracks, in play order.</param>
    /// <param name="saved">Each saved track to that track's place in the STORED order.</param>
    /// <param name="resumeAfterTrackId">
    /// The last track heard, or <c>null</c> — nothing was heard, and there is nothing
    /// to split at.
    /// </param>
    /// <returns>
    /// The saved tracks in stored order; those up to and including the resume track,
    /// or <c>null</c> when there is no resume track with a stored place; and those
    /// after it, followed by the tracks with no stored place.
    /// </returns>
    public static (List<CachedTrack> Saved, List<CachedTrack>? Played, List<CachedTrack> Ahead) SplitAtResume(
        List<CachedTrack> tracks,
        IReadOnlyDictionary<Guid, int> saved,
        Guid? resumeAfterTrackId)
    {
        var inStoredOrder = tracks
            .Where(t => saved.ContainsKey(t.Id))
            .OrderBy(t => saved[t.Id])
            .ToList();
        var added = tracks.Where(t => !saved.ContainsKey(t.Id)).ToList();

        // No resume track, or one without a stored place: nothing to split at.
        if (resumeAfterTrackId is not { } resume || !saved.TryGetValue(resume, out var place))
        {
            return (inStoredOrder, null, added);
        }

        // Places are compared in stored order, not by position in tracks. With saved {A:0, B:1,
        // C:2}, tracks [C, D, A, B] and resume B, the played part is [A, B] and the ahead part is
        // [C, D]. D has no stored place, so it goes last.
        var played = inStoredOrder.Where(t => saved[t.Id] <= place).ToList();
        var ahead = inStoredOrder.Where(t => saved[t.Id] > place).Concat(added).ToList();
        return (inStoredOrder, played, ahead);
    }

    /// <summary>Where one list's parts meet in another's.</summary>
    /// <param name="tracks">The order being refitted.</param>
    /// <param name="index">Where the track being left stood.</param>
    /// <param name="leaving">The track being left, if it is still in the Playlist.</param>
    /// <param name="reloaded">The Playlist's tracks under the replacing overrides.</param>
    /// <returns>
    /// The reloaded tracks that stood before the track at <paramref name="index"/>;
    /// the reloaded copy of that track, or <c>null</c> when the reload no longer has
    /// it; and the reloaded tracks that stood after it, followed by the rest of the
    /// reloaded tracks in their own order.
    /// </returns>
    public static (List<CachedTrack> Before, CachedTrack? Kept, List<CachedTrack> After) SplitAround(
        List<CachedTrack> tracks,
        int index,
        CachedTrack leaving,
        List<CachedTrack> reloaded)
    {
        var under = new Dictionary<Guid, CachedTrack>();
        foreach (var track in reloaded)
        {
            // If the reload holds an Id more than once, its first copy is the one returned for
            // that Id.
            under.TryAdd(track.Id, track);
        }

        var before = new List<CachedTrack>();
        var after = new List<CachedTrack>();
        // Seeding the set with the index track keeps it out of Before, After and the appended
        // tail. It comes back only as Kept.
        var seen = new HashSet<Guid> { tracks[index].Id };
        for (var i = 0; i < tracks.Count; i++)
        {
            var track = tracks[i];
            // Tracks the reload dropped are skipped, and the track being left is skipped wherever
            // else it stands.
            if (i == index || track == leaving || !under.TryGetValue(track.Id, out var next))
            {
                continue;
            }

            if (!seen.Add(track.Id))
            {
                continue;   // a track held twice is taken once
            }

            (i < index ? before : after).Add(next);
        }

        // Reloaded tracks not placed yet go last, matched by Id.
        after.AddRange(reloaded.Where(t => seen.Add(t.Id)));
        return (before, under.GetValueOrDefault(tracks[index].Id), after);
    }

    /// <summary>
    /// Whether the reloaded tracks differ from what is playing.
    /// </summary>
    /// <param name="deviceOrder">
    /// When true, only the set of tracks counts; otherwise their order counts too.
    /// </param>
    /// <param name="reloaded">The Playlist's tracks under the replacing overrides.</param>
    /// <param name="playing">What is playing now.</param>
    /// <returns>Whether the content changed.</returns>
    public static bool ContentChanged(bool deviceOrder, List<CachedTrack> reloaded, List<CachedTrack> playing)
    {
        if (!deviceOrder)
        {
            // Without device order, position counts too: [A, B] against [B, A] is a change.
            return !reloaded.Select(t => t.Id).SequenceEqual(playing.Select(t => t.Id));
        }

        var ids = playing.Select(t => t.Id).ToHashSet();
        // With device order, only count and membership are compared: [A, B] against [B, A] is no
        // change.
        return reloaded.Count != playing.Count || !reloaded.TrueForAll(t => ids.Contains(t.Id));
    }

    /// <summary>Whether the stored order still reaches every track of the set.</summary>
    /// <param name="saved">Each saved track to that track's place in the STORED order.</param>
    /// <param name="tracks">A room set's resolved tracks.</param>
    /// <returns>False once a track holds no stored place.</returns>
    public static bool Covers(IReadOnlyDictionary<Guid, int> saved, List<CachedTrack> tracks) =>
        saved.Count == tracks.Count && tracks.TrueForAll(t => saved.ContainsKey(t.Id));

    /// <summary>
    /// Every place of a room set in one pass.
    /// </summary>
    /// <param name="tracks">A room set's resolved tracks.</param>
    /// <returns>Each track to its place in the order.</returns>
    public static Dictionary<Guid, int> PlacesOf(List<CachedTrack> tracks)
    {
        var places = new Dictionary<Guid, int>();
        for (var position = 0; position < tracks.Count; position++)
        {
            places.TryAdd(tracks[position].Id, position);   // a track listed twice keeps its first stop
        }

        return places;
    }

    /// <summary>Where the part that came after a position kept its place in the rebuilt set.</summary>
    /// <param name="oldTracks">The order being refitted.</param>
    /// <param name="oldIndex">Where that order stood.</param>
    /// <param name="list">The refitted set.</param>
    /// <returns>
    /// The rebuilt position of the nearest track after it that is still there, or the
    /// end of the list when none is.
    /// </returns>
    public static int PlaceOfFirstKeptAfter(List<CachedTrack> oldTracks, int oldIndex, List<CachedTrack> list)
    {
        // Each later old track is looked up in list, so the cost grows with both lengths. For
        // example, old [A, B, C, D] with oldIndex 1 and list [D, A, C] gives 2, the place of C.
        for (var i = oldIndex + 1; i < oldTracks.Count; i++)
        {
            var id = oldTracks[i].Id;
            var at = list.FindIndex(t => t.Id == id);
            if (at >= 0)
            {
                return at;
            }
        }

        return list.Count;
    }

    /// <summary>The set with its head first — where the engine keeps it while it plays.</summary>
    /// <param name="head">The track currently playing.</param>
    /// <param name="tracks">The order being reshaped.</param>
    /// <returns>The head first, then the rest in the order it had.</returns>
    public static List<CachedTrack> HeadFirst(CachedTrack head, List<CachedTrack> tracks)
    {
        // The extra capacity allows for a head that is not in tracks. Every copy of the head's Id
        // is dropped from the rest, so the head appears exactly once.
        var list = new List<CachedTrack>(tracks.Count + 1) { head };
        list.AddRange(tracks.Where(t => t.Id != head.Id));
        return list;
    }

    /// <summary>A set put in stored order, stably, by the place recorded for each.</summary>
    /// <param name="tracks">The set.</param>
    /// <param name="places">Each track to its place in the stored order.</param>
    /// <returns>The set in stored order; tracks with no place keep their order at the end.</returns>
    public static List<CachedTrack> StablyBy(List<CachedTrack> tracks, IReadOnlyDictionary<Guid, int> places) =>
        tracks.OrderBy(t => places.GetValueOrDefault(t.Id, int.MaxValue)).ToList();

    /// <summary>A set put in stored order, by a position map already built from the books.</summary>
    /// <param name="tracks">The order being reshaped.</param>
    /// <param name="savedOrder">Each saved track to that track's place.</param>
    public static void SortBy(List<CachedTrack> tracks, IReadOnlyDictionary<Guid, int> savedOrder) =>
        tracks.Sort((a, b) =>
        {
            // List.Sort is not stable, so tracks with equal places, including all those missing
            // from savedOrder, may change their relative order. StablyBy keeps that order.
            var orderA = savedOrder.GetValueOrDefault(a.Id, int.MaxValue);
            var orderB = savedOrder.GetValueOrDefault(b.Id, int.MaxValue);
            return orderA.CompareTo(orderB);
        });
}

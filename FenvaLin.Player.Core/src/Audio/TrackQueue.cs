using FenvaLin.Player.Core.Data.Entities;

namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// One device's place in its track list — the list, where the head is,
/// and whether the head is shown or part-way through.
/// </summary>
/// <remarks>
/// Plain data behind a mailbox, owned outright by one device. Nothing here
/// runs anywhere until that device's worker calls it, so no state crosses
/// devices: two zones looping one playlist are two queues over two copies of
/// its tracks.
/// <para>
/// <c>Index</c> names the head — the track shown and, when nothing is playing,
/// the track the next Play would start. It equals <c>Count</c> (or 0 with an
/// empty list) when the round is over and neither wrap rule is set: "ended at
/// the tail, stopped, head wrapped to the front" reads the same as "stopped
/// part-way" to everything that follows, so that is how it is stored.
/// </para>
/// </remarks>
internal sealed class TrackQueue
{
    /// <summary>
    /// Which order the round loops in, made the same way everywhere. <c>null</c>
    /// in the constructor means the harmonic sort.
    /// </summary>
    private readonly Action<List<CachedTrack>> _reorder;

    /// <summary>The head-first counterpart, built the same way — see _reorder.</summary>
    private readonly Action<List<CachedTrack>, CachedTrack> _reorderAfter;

    /// <summary>
    /// The current round leads with the round's first draw, which is a copy
    /// of the old tail — so the next round skips the old head once rather
    /// than play it twice running. Set by the round that draws its own first
    /// track; cleared by anything that deals a fresh deck.
    /// </summary>
    private bool _headedRound;

    /// <summary>
    /// The current track when it is no longer in the list — its play row was
    /// deleted while it was up. Still heard, still heads the list and shuffle
    /// moves may still touch it.
    /// </summary>
    private CachedTrack? _leaving;

    private List<CachedTrack> _tracks = [];

    /// <summary>
    /// The playlist exactly as the broadcast had it.
    /// The queue's own list stops being that the moment shuffle reorders it,
    /// and which tracks the playlist has isn't something the queue still
    /// remembers — so this is what a first-time shuffle deals from.
    /// </summary>
    private List<CachedTrack> _catalog = [];

    public TrackQueue(
        Action<List<CachedTrack>>? reorder = null,
        Action<List<CachedTrack>, CachedTrack>? reorderAfter = null)
    {
        _reorder = reorder ?? HarmonicSorter.SortHarmonically;
        _reorderAfter = reorderAfter ?? HarmonicSorter.SortHarmonicallyAfter;
    }

    /// <summary>Which wrap rule is in force — what the last round was dealt by.</summary>
    public ShuffleRule Rule { get; set; }

    /// <summary>True when the broadcast never dictated this order.</summary>
    public bool DeviceOrder { get; private set; }

    /// <summary>The head — current when a track is in hand, play-next when stopped.</summary>
    public int Index { get; private set; }

    public int Count => _tracks.Count;

    /// <summary>The order the rounds are dealt in.</summary>
    public IReadOnlyList<CachedTrack> Tracks => _tracks;

    /// <summary>The head's row, or null when the list is empty.</summary>
    public CachedTrack? Current => Index >= 0 && Index < _tracks.Count ? _tracks[Index] : null;

    /// <summary>True while a deleted playlist row is the one still playing.</summary>
    public bool CurrentLeaving => _leaving != null && Current == _leaving;

    /// <summary>
    /// The tracks still in this device's list — everything <see cref="Tracks"/> names
    /// except one deleted while it was still the one playing.
    /// </summary>
    public IReadOnlyList<CachedTrack> Kept => _leaving == null ? _tracks : _tracks.Where(t => t != _leaving).ToList();

    /// <summary>Start over on a fresh copy of the playlist's tracks, at the beginning.</summary>
    public void Load(List<CachedTrack> tracks)
    {
        _tracks = tracks;
        // _catalog takes a copy because _tracks is the caller's own list, and it is reordered and
        // trimmed in place. Sharing one list would let a shuffle or a removal rewrite the catalog
        // as well.
        _catalog = [.. tracks];
        Index = 0;
        DeviceOrder = false;
        _headedRound = false;
        _leaving = null;
    }

    /// <summary>
    /// Start a fresh round under <paramref name="rule"/>. With the current
    /// track kept it stays the head and the rest of the round rebuilds ahead
    /// of it — toggling shuffle mid-track changes what comes next, not what
    /// is here.
    /// </summary>
    public void NewRound(ShuffleRule rule, List<CachedTrack>? catalog, bool keepCurrent)
    {
        // An empty or missing catalog keeps the one already held. A rule toggle with no playlist
        // in hand then re-deals from the last known tracks rather than emptying the zone.
        if (catalog != null && catalog.Count > 0)
        {
            _catalog = [.. catalog];
        }

        var current = keepCurrent ? Current : null;
        var tracks = new List<CachedTrack>(_catalog);

        Rule = rule;
        _headedRound = false;
        _leaving = null;
        if (current != null)
        {
            // Every copy of the current track goes by id, so after the insert below it appears
            // exactly once, at index 0, where Index lands.
            tracks.RemoveAll(t => t.Id == current.Id);
            if (rule.OnLoad)
            {
                // The rest is sorted to continue from the current track, so the progression runs
                // on from what is already playing.
                _reorderAfter(tracks, current);
            }

            tracks.Insert(0, current);

            // A round straight onto this track has to lead with one of its own
            // rather than walk straight back onto it; a random start leaves the
            // track where it was and there is nothing to skip.
            _headedRound = !rule.OnLoad && !rule.OnEnd;
        }
        else if (rule.OnLoad)
        {
            _reorder(tracks);
        }

        _tracks = tracks;
        Index = 0;
        // Either rule makes the order this device's own. That includes OnEnd alone, where this
        // round still runs in playlist order but the wrap will reshuffle it.
        DeviceOrder = rule.OnLoad || rule.OnEnd;
    }

    /// <summary>
    /// Shuffle the deck before this device's pass through it. Two ways it comes out:
    /// <list type="bullet">
    /// <item>a new round — the broadcast carries no wrap rule, so play
    /// reshuffles at the end of its own round;</item>
    /// <item>a first round with wrap rules set — nobody else is playing, so
    /// there is nothing to stay with, and the first track is the default's
    /// harmonic pick.</item>
    /// </list>
    /// The second round onward, a broadcast that names the whole list is what
    /// stays.
    /// </summary>
    /// <returns>
    /// What the deck came out as out of these, so the caller can say which
    /// track the device should be playing by. A <c>false</c> in the tuple is
    /// the one case the device's own position stays right: its resume track
    /// is still there to be played past. <c>Arrangement.FreshShuffle</c> is a
    /// first round with wrap rules set: an even dealing would put the same
    /// track at the head of every zone again, so the first track comes out of
    /// the harmonic pick instead, and the caller marks the round queued from
    /// it.
    /// </returns>
    public (TrackQueue.Arrangement Source, bool Changed) Arrange(
        IReadOnlyDictionary<Guid, int>? savedOrder, Guid? resumeAfterTrackId)
    {
        // A saved order counts only under a wrap rule and only when it names something. Otherwise
        // the broadcast order is the playlist's own.
        var saved = (Rule.OnLoad || Rule.OnEnd) && savedOrder is { Count: > 0 }
            ? savedOrder
            : null;
        if (saved != null)
        {
            DeviceOrder = true;

            // Sorting first puts the new tracks at the tail once the
            // resume track is spent it is what comes next, promptly.
            // Without it they would only sort in when this device's own
            // round wrapped, or never if the tail is glued to the wrap.
            if (!TrackOrders.Covers(saved, _tracks))
            {
                return Merge(saved, resumeAfterTrackId);
            }

            TrackOrders.SortBy(_tracks, saved);
            return Resume(resumeAfterTrackId, TrackQueue.Arrangement.Saved);
        }

        // No saved order to follow, so the deck is shuffled here. Index is not touched and the
        // resume track is ignored; after Load the head is 0, the shuffled front.
        if (Rule.OnLoad)
        {
            _reorder(_tracks);
            DeviceOrder = true;
            return (TrackQueue.Arrangement.FreshShuffle, false);
        }

        // Neither a saved order nor a load shuffle: playlist order, with the head moved past the
        // resume track if it is found.
        return Resume(resumeAfterTrackId, TrackQueue.Arrangement.Catalog);
    }

    /// <summary>
    /// Join a round already under way: the last round's order holds through
    /// the end of that round, and the tracks added since wait for the one
    /// after it. Every zone runs the same split, so they all land on the
    /// same order for the same material.
    /// </summary>
    private (
        TrackQueue.Arrangement Source,
        bool Changed)
        Merge(IReadOnlyDictionary<Guid, int> saved, Guid? resumeAfterTrackId)
    {
        var (kept, played, newer) = TrackOrders.SplitAtResume(_tracks, saved, resumeAfterTrackId);

        // The played part ends on the track that was heard last, so the
        // progression carries across the line instead of restarting on the
        // second half — both halves are harmonic, but to each other only
        // when they are joined. Harmonic would put the next new track first
        // and leave the last one free-standing at the very end; head-first
        // sorts the kept tracks from the last one and ends on a wrong note.
        var last = played == null ? kept.LastOrDefault() : played.LastOrDefault();
        // With nothing to continue from, the new tracks are sorted on their own.
        if (last == null)
        {
            _reorder(newer);
        }
        else
        {
            _reorderAfter(newer, last);
        }

        _tracks = [.. played ?? kept, .. newer];
        // The head lands on the first new track, straight after the played part. For example, 5
        // played and 3 new gives Index 5.
        Index = played?.Count ?? 0;
        // Without a played part the resume point was not placed, so the head stays at the front
        // and the caller keeps its own position.
        if (played == null)
        {
            return (TrackQueue.Arrangement.Merged, false);
        }

        // Tracks remain after the played part, so play goes on from there without a wrap.
        if (Index < _tracks.Count)
        {
            return (TrackQueue.Arrangement.Merged, true);
        }

        // The round was already over. This is how a zone that stopped last
        // night meets a new track in the morning — "rounds through each
        // track, reshuffle between rounds" makes it its next round.
        Index = 0;
        if (!Rule.OnEnd)
        {
            return (TrackQueue.Arrangement.Merged, true);
        }

        _reorder(_tracks);
        return (TrackQueue.Arrangement.Reshuffled, true);
    }

    /// <summary>
    /// Move the head to where the last play left off — the track if it is
    /// still on the list.
    /// </summary>
    /// <returns>The position to resume at, or null when the head keeps it.</returns>
    public int? ContinueAt(Guid trackId, int positionSec)
    {
        var index = _tracks.FindIndex(t => t.Id == trackId);
        if (index < 0)
        {
            return null;
        }

        Index = index;
        // A negative saved position clamps to the start. A missing track leaves Index where it was
        // and returns null.
        return Math.Max(0, positionSec);
    }

    /// <summary>
    /// Take the playlist's latest rows into this device's own list — the head
    /// keeps its place by what it names, shuffle order survives a reload by
    /// the saved broadcast, and what is new arrives beside them. <paramref
    /// name="savedOrder"/> still names every saved track even though the round
    /// in hand holds some of their copies, which is what keeps the merge
    /// stable when a refetch lands in the middle of the played part.
    /// </summary>
    /// <returns>
    /// True when there was anything new to be had.
    /// </returns>
    public bool Adopt(
        List<CachedTrack> reloaded,
        IReadOnlyDictionary<Guid, int>? savedOrder,
        bool force = false)
    {
        // An empty queue meeting rows is a first load: it is dealt fresh with no resume point, and
        // it counts as changed.
        if (_tracks.Count == 0 && reloaded.Count > 0)
        {
            Load(reloaded);
            Arrange(savedOrder, null);
            return true;
        }

        var changed = ContentChangedBy(reloaded);
        if (!force && !changed)
        {
            return false;
        }

        // These are captured before _tracks is replaced. The device order and the removed track's
        // old place are both read off the list as it was.
        var kept = _tracks.Where(t => t != _leaving).ToList();
        var current = Current;
        var oldTracks = _tracks;
        var oldHead = Index;
        // The catalog follows the reload even when only force got us here.
        _catalog = [.. reloaded];

        // Only a real content change in a device-ordered round with a track in hand takes the
        // keep-the-played-part path. A forced reload with no change is re-joined below.
        if (DeviceOrder && changed && current != null)
        {
            InDeviceOrder(reloaded, current);
            return true;
        }

        // The round that is not over keeps the head it dealt the round with. The
        // broadcast names the whole playlist regardless (every zone has to
        // render the same list), but the head names the one re-dealt round.
        // A first round under a wrap rule was not dealt by the head, so it
        // joins in playlist order.
        _headedRound = _headedRound && reloaded.Exists(t => t.Id == oldTracks[0].Id);
        var joined = DeviceOrder
            ? TrackOrders.StablyBy(reloaded, TrackOrders.PlacesOf(kept))
            : _headedRound
                ? TrackOrders.HeadFirst(oldTracks[0], reloaded)
                : [.. reloaded];
        _tracks = joined;
        // joined is built from the reloaded rows, so the old leaving mark no longer applies. It is
        // set again below if the current track has gone.
        _leaving = null;

        if (current == null)
        {
            return true;
        }

        // The current track is matched by id, so the head follows it to its place in the new
        // order.
        var found = joined.FindIndex(t => t.Id == current.Id);
        if (found >= 0)
        {
            Index = found;
            return true;
        }

        // The play row went too, while the list kept the track on —
        // the broadcast marked the removal at the track's place in the
        // order, and where that place is now (a track ahead of it wins it
        // back) is where the head stands among the new list.
        Index = TrackOrders.PlaceOfFirstKeptAfter(oldTracks, oldHead, joined);
        // The removed track is put back at the head so Current still names what is playing. It
        // stays marked leaving until play moves off it.
        joined.Insert(Index, current);
        _leaving = current;
        return true;
    }

    /// <summary>
    /// What a re-dealt round has to hold — the playlist the sender dealt it
    /// from. The round in hand can be no more of it than that: a track added
    /// between two of the sender's periodic rebroadcasts comes into this list
    /// through the shuffle that dealt the round, not from a copy of its own.
    /// </summary>
    /// <remarks>
    /// Which round is in hand it tells from what it holds. The one that is not
    /// over still holds whatever was asked of it — the ids that are gone stay
    /// in it, and are skipped when they come up. The one that is over holds
    /// whatever was left of it, so its same ids are gone and it must be dealt
    /// afresh.
    /// </remarks>
    public bool ContentChangedBy(List<CachedTrack> reloaded)
    {
        if (_tracks.Count == 0)
        {
            return reloaded.Count > 0;
        }

        // A headed round's list leads with a copy of the old tail, so it is compared by the
        // catalog it was dealt from instead. A deleted track still playing never counts.
        var playing = _headedRound ? _catalog : _tracks.Where(t => t != _leaving).ToList();
        return TrackOrders.ContentChanged(DeviceOrder, reloaded, playing);
    }

    /// <summary>
    /// Forget the track a refetch dropped, for when nothing took the head:
    /// what was queued off it held the zone on it long after its play row
    /// was gone. A head left past the end goes back to the front.
    /// </summary>
    public void DropLeaving()
    {
        // Only a removal at the head moves the head. It then names the follower, or runs past the
        // end when the leaving track was the tail.
        if (RemoveLeaving() && Index >= _tracks.Count)
        {
            Index = 0;
        }
    }

    /// <summary>
    /// Take the leaving track out of the list where it sits — a head that
    /// stood past it stands past one less.
    /// </summary>
    /// <returns>True when the removed track was the one at the head.</returns>
    private bool RemoveLeaving()
    {
        if (_leaving == null)
        {
            return false;
        }

        var at = _tracks.FindIndex(t => t == _leaving);
        // Cleared before the lookup, so a leaving track no longer in the list is forgotten either
        // way.
        _leaving = null;
        if (at < 0)
        {
            return false;
        }

        _tracks.RemoveAt(at);
        var atHead = at == Index;
        // Removing a track before the head shifts every later position down by one.
        if (at < Index)
        {
            Index--;
        }

        // True means Index now already names the track that followed the removed one.
        return atHead;
    }

    /// <summary>
    /// The current track has left the playlist but not the play — a zone
    /// that was the one playing keeps the round it dealt. What was ahead of
    /// it in the playlist keeps its places and its order, the current track
    /// goes between those and the tracks that sorted in since, and the head
    /// follows it where it went. Nothing is spent, nothing is re-dealt.
    /// </summary>
    private void InDeviceOrder(List<CachedTrack> reloaded, CachedTrack current)
    {
        var (played, continueAfter, kept) = TrackOrders.SplitAround(_tracks, Index, _leaving, reloaded);

        // The tracks that sorted in since were sorted from their own
        // ends, so the current track has to take its place in the order
        // — and the continuation has to come out at it independently, or
        // it would be threaded onto whatever position the part starts on
        // and move with the join instead of staying put.
        _reorderAfter(kept, continueAfter ?? current);
        // The current track, or the continuation that replaces it, sits right after the played
        // part, and the head is placed on it.
        _tracks = [.. played, continueAfter ?? current, .. kept];
        Index = played.Count;
        _leaving = continueAfter == null ? current : null;
    }

    /// <summary>The head's time reached its end.</summary>
    public TrackQueue.Step Advance()
    {
        // Removing at the head already moved the follower onto Index. The decrement cancels the
        // increment below so play lands on that follower instead of skipping it. For example, head
        // 2 leaving: Index 2 names old 3, then 1, then 2 again.
        if (RemoveLeaving())
        {
            Index--;
        }

        if (_tracks.Count == 0)
        {
            Index = 0;
            return TrackQueue.Step.Empty;
        }

        Index++;
        if (Index < _tracks.Count)
        {
            return TrackQueue.Step.Next;
        }

        // The round ran out. The head goes back to the front before any re-deal.
        Index = 0;
        if (_headedRound)
        {
            // The round just played led with a copy of the old tail, so the
            // round after it is dealt off the whole playlist and skips the
            // old head once — every track plays exactly once a round.
            _headedRound = false;
            if (_catalog.Count > 0)
            {
                // A copy, so the next reshuffle or removal never touches the catalog.
                _tracks = [.. _catalog];
            }
        }

        // Without OnEnd the same order plays again from the front.
        if (!Rule.OnEnd)
        {
            return TrackQueue.Step.Wrapped;
        }

        _reorder(_tracks);
        DeviceOrder = true; // the round's order is the shuffle output now
        return TrackQueue.Step.Reshuffled;
    }

    /// <summary>The play-previous path: the previous track, or a restart.</summary>
    public TrackQueue.BackStep Back()
    {
        if (RemoveLeaving())
        {
            // The one that left took up the head's seat; going back hands the
            // seat back.
            if (_tracks.Count == 0)
            {
                Index = 0;
                return TrackQueue.BackStep.Empty;
            }

            // At the front the head stays on the follower rather than going negative.
            if (Index > 0)
            {
                Index--;
            }

            return TrackQueue.BackStep.Previous;
        }

        if (_tracks.Count == 0)
        {
            return TrackQueue.BackStep.Empty;
        }

        // Index is left unchanged: the head track plays again from its start.
        if (Index <= 0)
        {
            // What follows this wraps, and wrapping re-shuffles when the round
            // is set to reshuffle at end — so the round starts over by
            // restarting the same track.
            return TrackQueue.BackStep.Restart;
        }

        Index--;
        return TrackQueue.BackStep.Previous;
    }

    /// <summary>
    /// Step back past a track; where Back would only restart, the head is
    /// put back on <paramref name="from"/>.
    /// </summary>
    public void PassOverBack(Guid from)
    {
        if (Back() == TrackQueue.BackStep.Restart)
        {
            // Only a restart moves the head to `from`, onto its first copy in the list. The
            // position is always 0 here.
            ContinueAt(from, 0);
        }
    }

    /// <summary>
    /// The previous and next tracks around the head, whether the next one
    /// wraps, and the rows near the head. Back moves through the played part
    /// of the list only, and a track it no longer reaches is none.
    /// </summary>
    public ZoneTrackOrder Order(Func<CachedTrack, bool>? playable = null)
    {
        if (_tracks.Count == 0 || Current == null)
        {
            return new ZoneTrackOrder(Rule, null, null, false, 1, null, null);
        }

        QueuedTrack? previous = null;
        var previousBack = 1;
        // This walks back past tracks that cannot be played. previousBack is how many rows back the
        // previous one sits. For example, Index 5 with row 4 unplayable and row 3 playable gives
        // previous row 3 and previousBack 2.
        for (var i = Index - 1; i >= 0 && previous == null; i--)
        {
            if (playable == null || playable(_tracks[i]))
            {
                previous = TrackWindow.Named(_tracks[i]);
            }
            else
            {
                previousBack++;
            }
        }

        // Next is the track the Next button would play — one ahead, and at
        // the tail's end it either wraps straight to the front or, straight
        // after a headed round, lands on the playlist's first track. A
        // reshuffle at the end leaves it unknown.
        var wraps = Index + 1 >= _tracks.Count;
        QueuedTrack? next = wraps
            ? Rule.OnEnd ? null : _headedRound && _catalog.Count > 0 ? TrackWindow.Named(_catalog[0]) : TrackWindow.Named(_tracks[0])
            : TrackWindow.Named(_tracks[Index + 1]);

        // With no playable track behind, the distance reported is 1.
        return new ZoneTrackOrder(Rule, previous, next, wraps, previous == null ? 1 : previousBack, TrackWindow.Around(_tracks, Index, playable), null);
    }

    /// <summary>Back to the head of the list.</summary>
    public void Restart()
    {
        Index = 0;
    }

    /// <returns>
    /// The <c>Source</c> half is which order the round ended up in, the rest
    /// whether <see cref="Index"/> names a track to play.
    /// </returns>
    private (TrackQueue.Arrangement Source, bool Changed) Resume(Guid? trackId, TrackQueue.Arrangement order)
    {
        // Without a resume id the head is left as it was.
        if (trackId is not Guid id || id == Guid.Empty)
        {
            return (order, false);
        }

        var at = _tracks.FindIndex(t => t.Id == id);
        if (at < 0)
        {
            return (order, false);
        }

        // Play resumes on the track after the one last heard. For example, a resume track at 3 of
        // 10 gives Index 4.
        Index = at + 1;
        if (Index < _tracks.Count)
        {
            return (order, true);
        }

        // That was the tail of the deck. Under a wrap rule the round over it
        // is over too: the deck is dealt again and its first track played, so
        // a zone that stopped last night does not stay stopped. Left past the
        // end, the zone would come up stopped at a track with nothing to play
        // — the very state the rule exists to avoid.
        Index = 0;
        if (!Rule.OnEnd)
        {
            return (order, true);
        }

        // Under OnEnd the finished round is reshuffled and the head starts on the new front.
        _reorder(_tracks);
        DeviceOrder = true;
        return (TrackQueue.Arrangement.Reshuffled, true);
    }

    /// <summary>
    /// Which order the deck came out in, for the split in <see cref="Arrange"/>.
    /// </summary>
    internal enum Arrangement
    {
        /// <summary>A round off the standing order, when no wrap rule is set.</summary>
        Catalog,

        /// <summary>The last round's own order, saved by the zone running it.</summary>
        Saved,

        /// <summary>The first round of a new assignment under a wrap rule.</summary>
        FreshShuffle,

        /// <summary>The round was over and the deck was dealt again.</summary>
        Reshuffled,

        /// <summary>The play joined a round already under way.</summary>
        Merged,
    }

    /// <summary>What one <see cref="Advance"/> left for the zone to react to.</summary>
    internal enum Step
    {
        /// <summary>The list was empty.</summary>
        Empty,

        /// <summary>The next track was a row further ahead.</summary>
        Next,

        /// <summary>The round ran out and starts over in playlist order.</summary>
        Wrapped,

        /// <summary>The round ran out and the deck was dealt again.</summary>
        Reshuffled,
    }

    /// <summary>What one <see cref="Back"/> left for the zone to react to.</summary>
    internal enum BackStep
    {
        /// <summary>The list was empty.</summary>
        Empty,

        /// <summary>The previous row is up.</summary>
        Previous,

        /// <summary>The head was at the front — the track starts over.</summary>
        Restart,
    }
}

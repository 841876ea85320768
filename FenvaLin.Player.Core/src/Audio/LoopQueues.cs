using FenvaLin.Player.Core.Data.Entities;

namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// The per-list queues of a loop, and the rotation between them.
/// </summary>
internal sealed class LoopQueues
{
    private readonly Func<TrackQueue> _newQueue;
    private readonly Dictionary<Guid, TrackQueue> _queues = new();

    public ListRotation Rotation { get; } = new();

    /// <param name="newQueue">How a list's queue is made — a plain <see cref="TrackQueue"/> by default.</param>
    public LoopQueues(Func<TrackQueue>? newQueue = null) => _newQueue = newQueue ?? (() => new TrackQueue());

    /// <summary>The queue of a list the table holds — null one it has not met.</summary>
    public TrackQueue? Of(Guid playlistId) => _queues.GetValueOrDefault(playlistId);

    /// <summary>Keeps <paramref name="queue"/> as the queue of the list <paramref name="playlistId"/>.</summary>
    public void Keep(Guid playlistId, TrackQueue queue) => _queues[playlistId] = queue;

    /// <summary>
    /// Enters the list the table stands on under <paramref name="rule"/>. A queue already dealt is
    /// dealt anew when its rule changed; otherwise it adopts the announced tracks and advances. A list
    /// without a queue gets a new one, loaded with the tracks and arranged from
    /// <paramref name="saved"/> and <paramref name="resumeAfter"/>. Returns the queue and whether it
    /// plays in an order of its own.
    /// </summary>
    public (TrackQueue Queue, bool DeviceOrder) Enter(
        Guid playlistId,
        List<CachedTrack> tracks,
        ShuffleRule rule,
        IReadOnlyDictionary<Guid, int>? saved,
        Guid? resumeAfter)
    {
        // An empty queue counts as none: a new one replaces it below.
        if (_queues.TryGetValue(playlistId, out var queue) && queue.Count > 0)
        {
            if (queue.Rule != rule)
            {
                // The order drawn under the old rule does not carry over: the queue is dealt again
                // from the tracks under the new one.
                queue.NewRound(rule, tracks, keepCurrent: false);
                return (queue, queue.DeviceOrder);
            }

            // Adopt runs before Advance, so the step is taken over the adopted tracks.
            var adopted = queue.Adopt(tracks, saved);

            // A reshuffle on the step, or adopted tracks in the queue's own order, are its own order.
            var step = queue.Advance();
            return (queue, step == TrackQueue.Step.Reshuffled || (adopted && queue.DeviceOrder));
        }

        queue = _newQueue();
        // The rule is set before Load, since a rule may order the tracks on load.
        queue.Rule = rule;
        queue.Load(tracks);

        var arrangement = queue.Arrange(saved, resumeAfter);
        _queues[playlistId] = queue;

        // Only these three arrangements dealt an order of the queue's own that is not saved yet.
        return (queue, arrangement.Item1 is TrackQueue.Arrangement.FreshShuffle or TrackQueue.Arrangement.Merged or TrackQueue.Arrangement.Reshuffled);
    }

    /// <summary>
    /// The list the table would move to next and the track to move onto — read without touching any
    /// queue, so it can be taken more than once without the answers drifting apart. Nothing when the
    /// table has fewer than two lists or would not move.
    /// </summary>
    public LoopNext? Peek(Guid current, Guid? to, List<CachedTrack> toTracks)
    {
        // A table of one has no list to move to — its queue simply laps.
        if (Rotation.Lists.Count < 2 || to is not { } toList || toList == current) return null;

        // A list missing from the rotation reads as unshuffled.
        var rule = Rotation.RuleOf(toList) ?? ShuffleRule.None;
        // With no dealt queue yet, the list is known but its first track is not.
        if (!_queues.TryGetValue(toList, out var queue) || queue.Count == 0) return new LoopNext(toList, null);

        // A queue dealt under another rule is dealt again on entry, so only the listing's head can be
        // named; none when the rule orders on load or the listing is empty.
        if (queue.Rule != rule) return new LoopNext(toList, rule.OnLoad || toTracks.Count == 0 ? null : TrackWindow.Named(toTracks[0]));
        // A listing that differs from what the queue holds is adopted on entry, so no track can be
        // named yet.
        return new LoopNext(toList, queue.ContentChangedBy(toTracks) ? null : queue.Order().Next);
    }
}

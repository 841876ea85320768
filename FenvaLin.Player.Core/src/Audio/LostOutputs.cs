namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// The backend-neutral half of output bookkeeping: which outputs
/// are lost, keyed by device index, and when each is due to be re-opened. All mutation happens on
/// the owning backend's device thread; observers read point-in-time snapshots.
/// </summary>
internal sealed class LostOutputs
{
    private System.TimeProvider _clock;   // virtual only under test; never rewired on the hot path
    private bool _timedReturn;            // whether a lost output also returns once its wait has elapsed

    /// <summary>
    /// Outputs lost right now, keyed by device index.
    /// </summary>
    private readonly Dictionary<int, Lost> _lost;
    /// <summary>
    /// The last wait used by each output that has left the lost set. It outlives the loss so the
    /// next loss waits longer, and only OutputHeld clears it.
    /// </summary>
    private readonly Dictionary<int, TimeSpan> _tried;

    public LostOutputs(System.TimeProvider clock, bool timedReturn)
    {
        _clock = clock;
        _timedReturn = timedReturn;
        _lost = [];
        _tried = [];
    }

    /// <summary>Any output currently lost — THE wake predicate: the playback thread parks when this is false, on every backend.</summary>
    public bool Any => _lost.Count > 0;

    public bool Contains(int deviceIndex) => _lost.ContainsKey(deviceIndex);

    /// <summary>
    /// Record an output as (still) lost, keyed by device index — idempotent, so a re-probe of an
    /// already-recorded output is ignored rather than re-stamped. The wait that keeps growing on
    /// repeated failed attempts is the stored wait's successor (<see cref="ZoneOutputHealth.NextReturnWait"/>).
    /// </summary>
    public void NoteLoss(int deviceIndex, string table)
    {
        // A repeat report keeps the first loss time and wait, so re-probing never restarts the
        // clock.
        if (_lost.ContainsKey(deviceIndex)) return;
        // Without timed return the wait is null, and only a table change makes the output due. A
        // first loss passes null, so the wait starts from its first step.
        TimeSpan? wait = _timedReturn
            ? ZoneOutputHealth.NextReturnWait(_tried.TryGetValue(deviceIndex, out var t) ? t : null)
            : null;
        _lost[deviceIndex] = new Lost(table, _clock.GetUtcNow(), wait);
    }

    /// <summary>
    /// The returnable set: available outputs whose table changed since the loss or the previous
    /// probe (<see cref="ZoneOutputHealth.ShouldAttemptReturn"/>), or whose wait has elapsed
    /// (<see cref="ZoneOutputHealth.ReturnWaitElapsed"/>). Each output's previous-probe table is
    /// recorded for every lost output. Returned outputs leave the lost set and keep their last
    /// wait, so a failed return (<see cref="ReturnFailed"/>) waits longer next time.
    /// </summary>
    public List<int> DueForReturn(string table, Func<int, bool> isAvailable)
    {
        var now = _clock.GetUtcNow();
        var candidates = new List<int>();
        foreach (var (devIndex, lost) in _lost)
        {
            // An output the caller reports unavailable is never due, whatever its wait. The other
            // checks are not evaluated for it.
            bool due = isAvailable(devIndex)
                && (ZoneOutputHealth.ShouldAttemptReturn(lost.TableAtLoss, lost.PreviousTable, table)
                    || ZoneOutputHealth.ReturnWaitElapsed(lost.Wait, now - lost.At));
            // This is recorded for every lost output, due or not, so the next call compares
            // against this probe's table.
            lost.PreviousTable = table;
            if (due) candidates.Add(devIndex);
        }
        // Returned outputs leave the lost set; their last wait is kept as the base for the next one.
        foreach (var devIndex in candidates)
        {
            // A null wait (no timed return) leaves _tried as it was.
            if (_lost.Remove(devIndex, out var stale) && stale.Wait is { } w)
                _tried[devIndex] = w;
        }
        return candidates;
    }

    /// <summary>A due return failed to re-open: record the loss again, with the next, longer wait.</summary>
    public void ReturnFailed(int deviceIndex, string table)
    {
        // This grows the wait only if DueForReturn already removed the output. An entry still in
        // the lost set is left untouched.
        NoteLoss(deviceIndex, table);
    }

    /// <summary>
    /// An output successfully opened to hold an urgent switch (bypass promotion) is available to
    /// the foreground again — the ladder restarts from a fresh wait for its next failure, not the
    /// old output's grown tail.
    /// </summary>
    public void OutputHeld(int deviceIndex) => _tried.Remove(deviceIndex);

    private sealed class Lost(string tableAtLoss, DateTimeOffset at, TimeSpan? wait)
    {
        public string TableAtLoss { get; } = tableAtLoss;
        public DateTimeOffset At { get; } = at;
        public TimeSpan? Wait { get; } = wait;
        public string? PreviousTable { get; set; }   // table at the previous probe of this output (null = never probed)
    }
}

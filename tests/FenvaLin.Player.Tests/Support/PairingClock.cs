/*
 * Replaces the system clock with one that stands still until Advance moves it. CreateTimer records
 * each timer with an absolute due time taken from the current instant, and Advance walks those
 * timers in due order, setting the clock to each one's due time before running its callback
 * outside the lock. Periodic timers are rescheduled from the instant they fired, one-shot timers
 * are cleared, and disposed timers leave the list, so Pending lists only timers that can still
 * fire.
 */
namespace FenvaLin.Player.Tests.Support;

/// <summary>
/// A clock the pairing tests move by hand: its timers fire, on the caller's thread, only when
/// <see cref="Advance"/> passes their due time.
/// </summary>
internal sealed class PairingClock : TimeProvider
{
    private readonly object _lock = new();
    private readonly List<Timer> _timers = new();
    private DateTimeOffset _now = new(2026, 1, 5, 9, 0, 0, TimeSpan.Zero);

    public override DateTimeOffset GetUtcNow()
    {
        lock (_lock) return _now;
    }

    /// <summary>The due times of the timers now standing, from now.</summary>
    public IReadOnlyList<TimeSpan> Pending()
    {
        lock (_lock) return _timers.Where(t => t.Due is not null).Select(t => t.Due!.Value - _now).Order().ToList();
    }

    public void Advance(TimeSpan by)
    {
        DateTimeOffset end;
        lock (_lock) end = _now + by;
        while (true)
        {
            Timer? next;
            lock (_lock)
            {
                // This query runs again on every pass, so a callback that creates, changes or
                // disposes timers is seen. A periodic timer can fire several times in one call:
                // Advance(10 s) on a timer due in 3 s with a 3 s period fires it at 3, 6 and 9 s,
                // then leaves the clock at 10 s.
                next = _timers.Where(t => t.Due <= end).MinBy(t => t.Due);
                if (next is null)
                {
                    _now = end;
                    return;
                }
                _now = next.Due!.Value;
                // Rescheduling from the due time rather than from the end keeps periodic firings
                // evenly spaced. An infinite period was stored as zero, so those timers fire once.
                next.Due = next.Period > TimeSpan.Zero ? _now + next.Period : null;
            }
            next.Callback(next.State);
        }
    }

    public override ITimer CreateTimer(TimerCallback callback, object? state, TimeSpan dueTime, TimeSpan period)
    {
        var timer = new Timer(this, callback, state);
        timer.Change(dueTime, period);
        lock (_lock) _timers.Add(timer);
        return timer;
    }

    private sealed class Timer(PairingClock clock, TimerCallback callback, object? state) : ITimer
    {
        public TimerCallback Callback { get; } = callback;
        public object? State { get; } = state;
        public DateTimeOffset? Due { get; set; }
        public TimeSpan Period { get; private set; }

        public bool Change(TimeSpan dueTime, TimeSpan period)
        {
            lock (clock._lock)
            {
                // An infinite due time parks the timer with no due time. It stays in the list but
                // is never picked by Advance or shown by Pending until Change gives it one.
                Due = dueTime == Timeout.InfiniteTimeSpan ? null : clock._now + dueTime;
                Period = period == Timeout.InfiniteTimeSpan ? TimeSpan.Zero : period;
            }
            return true;
        }

        public void Dispose()
        {
            lock (clock._lock)
            {
                Due = null;
                clock._timers.Remove(this);
            }
        }

        public ValueTask DisposeAsync()
        {
            Dispose();
            return ValueTask.CompletedTask;
        }
    }
}

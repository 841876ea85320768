namespace FenvaLin.Player.Core.Device;

/// <summary>
/// Counts explicit check-in rejections that come in a row. The device unpairs only once the
/// run reaches <see cref="Threshold"/>; any other answer, or a transient failure, ends the run.
/// </summary>
public sealed class PairingLossTracker
{
    /// <summary>Rejections in a row before the device counts as no longer paired.</summary>
    public const int Threshold = 3;

    private readonly TimeProvider _clock;
    private readonly object _lock = new();
    private int _consecutive;
    private DateTimeOffset? _runStartedAt;

    public PairingLossTracker(TimeProvider clock)
    {
        _clock = clock;
    }

    /// <summary>Rejections in the current run.</summary>
    public int Consecutive
    {
        get { lock (_lock) return _consecutive; }
    }

    /// <summary>When the current run's first rejection arrived; null when there is no run.</summary>
    public DateTimeOffset? RunStartedAt
    {
        get { lock (_lock) return _runStartedAt; }
    }

    /// <summary>Ends the current run.</summary>
    public void Reset()
    {
        lock (_lock)
        {
            _consecutive = 0;
            _runStartedAt = null;
        }
    }

    /// <summary>
    /// Counts one explicit rejection. True once the run has reached the threshold, and for
    /// every further rejection of the same run.
    /// </summary>
    public bool RecordExplicitRejection()
    {
        lock (_lock)
        {
            _runStartedAt ??= _clock.GetUtcNow();
            _consecutive++;
            return _consecutive >= Threshold;
        }
    }
}

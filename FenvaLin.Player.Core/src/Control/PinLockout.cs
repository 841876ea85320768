using System.Text.Json;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Control;

/// <summary>
/// Rate limit for entering the site PIN - a player on display is public, so a
/// visitor must not be able to walk the 4-digit space: after five wrong PINs the
/// keypad locks out, the first lock for a minute and each following one five and
/// then fifteen. The failed-entry count and the lock time are persisted so a
/// device restart cannot reset the limit.
/// </summary>
public sealed class PinLockout
{
    /// <summary>Side-car file next to the player's database.</summary>
    public const string FileName = "pin-lockout.json";
    public const int AttemptsPerLock = 5;

    /// <summary>The lock-out before the n-th consecutive lock.</summary>
    public static readonly IReadOnlyList<TimeSpan> LockDurations =
        [TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(15)];

    private readonly TimeProvider _clock;
    private readonly string? _storePath;
    private readonly ILogger<PinLockout> _logger;
    private readonly object _lock = new();
    private Stored _state = new(Failures: 0, Locks: 0, LockedUntil: null);

    public PinLockout(TimeProvider clock, string? storePath, ILogger<PinLockout> logger)
    {
        _clock = clock;
        _storePath = storePath;
        _logger = logger;
        Load();
    }

    /// <summary>When the current lock ends, or null when entering is allowed.</summary>
    public DateTimeOffset? LockedUntil
    {
        get
        {
            // An expired lock reads as null but stays stored, and Locks is kept, so the next lock
            // still escalates.
            lock (_lock) return _state.LockedUntil is { } until && until > _clock.GetUtcNow() ? until : null;
        }
    }

    /// <summary>Wrong entries left before the next lock-out.</summary>
    public int AttemptsLeft { get { lock (_lock) return AttemptsPerLock - _state.Failures; } }

    /// <summary>Records a wrong PIN; returns the lock-out this push earned, null when entering can carry on.</summary>
    public DateTimeOffset? RecordFailure()
    {
        lock (_lock)
        {
            var attempts = _state.Failures + 1;
            // Entries one to four only count; the fifth wrong entry since the last lock or success
            // locks.
            if (attempts < AttemptsPerLock)
            {
                _state = _state with { Failures = attempts };
                Save();
                return null;
            }

            // The index clamps at the last entry: Locks 0 gives 1 minute, 1 gives 5, and 2 or more
            // (the fourth lock, for example) gives 15.
            var duration = LockDurations[Math.Min(_state.Locks, LockDurations.Count - 1)];
            var until = _clock.GetUtcNow() + duration;
            // Failures restarts at zero, so each lock earns a fresh round of five; only
            // RecordSuccess resets Locks.
            _state = new Stored(Failures: 0, Locks: _state.Locks + 1, until);
            Save();
            _logger.LogWarning("PIN entry locked for {Minutes} min after {Attempts} wrong entries (lock #{Lock})",
                duration.TotalMinutes, AttemptsPerLock, _state.Locks);
            return until;
        }
    }

    /// <summary>A correct PIN resets both the failed-entry count and the escalation.</summary>
    public void RecordSuccess()
    {
        lock (_lock)
        {
            // Already clean, so the file rewrite is skipped.
            if (_state == new Stored(0, 0, null)) return;
            _state = new Stored(0, 0, null);
            Save();
        }
    }

    public void Clear() => RecordSuccess();

    private void Load()
    {
        if (_storePath is null || !File.Exists(_storePath)) return;
        try
        {
            // A file holding JSON null keeps the empty state; an unreadable one also starts empty.
            _state = JsonSerializer.Deserialize<Stored>(File.ReadAllText(_storePath)) ?? _state;
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "PIN lockout file {Path} could not be read - starting with no failed entries", _storePath);
        }
    }

    private void Save()
    {
        if (_storePath is null) return;
        try
        {
            // Same temp-file-then-move write as the track-change queue, so a crash mid-write
            // leaves the previous file whole.
            var tmp = _storePath + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(_state));
            File.Move(tmp, _storePath, overwrite: true);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "PIN lockout file {Path} could not be written", _storePath);
        }
    }

    private sealed record Stored(int Failures, int Locks, DateTimeOffset? LockedUntil);
}

/*
 * Tracks whether the location's playback quota is closed, fed both by check-in results and by
 * pushed commands, and raises Changed only when the value actually flips. Both paths update state
 * under one lock through Set and invoke Changed after releasing it. The volatile flags let readers
 * poll IsClosed and HasAnswered without locking. Until any answer arrives, the quota reads as open
 * and HasAnswered stays false.
 */
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Services;

public class LocationQuotaStateService
{
    private readonly ILogger<LocationQuotaStateService> _logger;
    private readonly object _lock = new();
    private volatile bool _closed;
    private volatile bool _hasAnswered;
    /// <summary>
    /// Only the latest location and timestamp are remembered; a push for a different location is
    /// never compared and always applies.
    /// </summary>
    private Guid? _lastLocationId;
    private long _lastOccurredAtMs;

    public LocationQuotaStateService(ILogger<LocationQuotaStateService> logger)
    {
        _logger = logger;
    }

    public bool HasAnswered => _hasAnswered;

    public bool IsClosed => _closed;

    public event Action? Changed;

    // Check-in refresh. A null value is not an answer: leave the known state.
    public void ApplyCheckin(bool? quotaClosed)
    {
        // A null report returns early without touching HasAnswered, so a check-in that omits the
        // field never counts as an answer.
        if (quotaClosed is not { } closed)
        {
            _logger.LogDebug("Check-in did not report the location quota state - keeping last known (closed={Closed})", _closed);
            return;
        }

        bool changed;
        lock (_lock)
        {
            changed = Set(closed, "check-in");
        }

        if (changed) Changed?.Invoke();
    }

    // Push: anything older than the last applied notification for this location
    // is a duplicate or a reordered delivery.
    public bool ApplyCommand(Guid locationId, bool quotaClosed, long occurredAtUnixMs)
    {
        bool changed;
        lock (_lock)
        {
            // Only strictly older timestamps are rejected: with 1000 applied, 999 for the same
            // location is ignored while a repeated 1000 applies again.
            if (_lastLocationId == locationId && occurredAtUnixMs < _lastOccurredAtMs)
            {
                _logger.LogInformation(
                    "location_quota_status for {LocationId} at {OccurredAt} is older than the last applied ({LastOccurredAt}) - ignored",
                    locationId, occurredAtUnixMs, _lastOccurredAtMs);
                return false;
            }

            _lastLocationId = locationId;
            _lastOccurredAtMs = occurredAtUnixMs;
            changed = Set(quotaClosed, "push");
        }

        if (changed) Changed?.Invoke();
        // True means the command was accepted, even when the state did not change; false is
        // returned only for a stale delivery.
        return true;
    }

    private bool Set(bool closed, string source)
    {
        var changed = closed != _closed;
        _closed = closed;
        // Any accepted answer marks the state as answered, even when the value is the same as
        // before.
        _hasAnswered = true;
        if (!changed) return false;

        if (closed)
            _logger.LogWarning("Location quota state changed ({Source}): closed - playback will be stopped", source);
        else
            _logger.LogInformation("Location quota state changed ({Source}): open - playback resumes", source);
        return true;
    }
}

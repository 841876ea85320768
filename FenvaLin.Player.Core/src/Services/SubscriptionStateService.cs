using Microsoft.Extensions.Logging;
using System;

namespace FenvaLin.Player.Core.Services;

/// <summary>
/// The player's view of the location subscription, exactly as management last
/// answered. It keeps that answer - nothing more. "No answer" never changes
/// the state: the holder stays "active" until management says otherwise, and
/// only that answer updates it.
/// </summary>
public class SubscriptionStateService
{
    public const string StatusActive = "active";
    public const string StatusExpired = "expired";

    private readonly ILogger<SubscriptionStateService> _logger;

    /// <summary>
    /// Volatile because Update and the readers may run on different threads.
    /// </summary>
    private volatile bool _hasAnswered;
    /// <summary>
    /// Starts active, so playback is not blocked before the first answer.
    /// </summary>
    private volatile string _status = StatusActive;

    public SubscriptionStateService(ILogger<SubscriptionStateService> logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// True once management has answered this process at least once - false in
    /// the window before the first successful check. Never reset afterwards.
    /// </summary>
    public bool HasAnswered => _hasAnswered;

    public string Status => _status;

    public bool IsExpired => string.Equals(_status, StatusExpired, StringComparison.Ordinal);

    /// <summary>Raised when the status actually changes.</summary>
    public event Action? Changed;

    /// <summary>
    /// Applies management's subscription status. May only be called with an
    /// answer from management - never with a default.
    /// </summary>
    public void Update(string status)
    {
        // Only "expired" (trimmed, any case) means expired. Null or any other text becomes active.
        // Example: " EXPIRED " is expired, "suspended" is active.
        var next = string.Equals(status?.Trim(), StatusExpired, StringComparison.OrdinalIgnoreCase)
            ? StatusExpired
            : StatusActive;

        var changed = !string.Equals(next, _status, StringComparison.Ordinal);
        _status = next;
        // Marked answered even when the status is unchanged, so a first "active" answer sets
        // HasAnswered without raising Changed.
        _hasAnswered = true;

        if (!changed)
        {
            return;
        }

        if (next == StatusExpired)
        {
            _logger.LogWarning("Subscription state changed: expired - playback will be stopped");
        }
        else
        {
            _logger.LogInformation("Subscription state changed: active - playback resumes on next tick");
        }

        // Raised on the caller's thread after both fields are written.
        Changed?.Invoke();
    }
}

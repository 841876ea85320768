using System;

namespace FenvaLin.Player.Core.Services;

/// <summary>
/// The player's view of the two answers it can hold - management's
/// subscription status and the location-quota open/closed flag. Each holds its
/// last answer and never expires. This adds no storage of its own - it just
/// reports the pair as one playback-blocked flag.
/// </summary>
public class PlaybackBlockState
{
    private readonly SubscriptionStateService _subscription;
    private readonly LocationQuotaStateService _locationQuota;

    public PlaybackBlockState(
        SubscriptionStateService subscription,
        LocationQuotaStateService locationQuota)
    {
        _subscription = subscription;
        _locationQuota = locationQuota;
    }

    /// <summary>
    /// Subscription expiry takes precedence: if both hold, the reason reported is
    /// SubscriptionExpired.
    /// </summary>
    public PlaybackBlockReason Reason
        => _subscription.IsExpired
            ? PlaybackBlockReason.SubscriptionExpired
            : _locationQuota.IsClosed
                ? PlaybackBlockReason.LocationQuotaClosed
                : PlaybackBlockReason.None;

    /// <summary>
    /// The backing state's verdict for <paramref name="reason"/> - regardless
    /// of which of the two the state currently reports (see
    /// <see cref="SubscriptionStateService.HasAnswered"/>,
    /// <see cref="LocationQuotaStateService.HasAnswered"/>).
    /// </summary>
    public bool HasAnswered(PlaybackBlockReason reason) => reason switch
    {
        PlaybackBlockReason.SubscriptionExpired => _subscription.HasAnswered,
        PlaybackBlockReason.LocationQuotaClosed => _locationQuota.HasAnswered,
        _ => false,
    };

    public bool IsBlocked => Reason != PlaybackBlockReason.None;

    /// <summary>Raised when either backing state reports a change.</summary>
    public event Action? Changed
    {
        // The handler is attached to both sources, so it fires on a change in either, even when
        // Reason stays the same (a location closing while the subscription is already expired).
        add { _subscription.Changed += value; _locationQuota.Changed += value; }
        remove { _subscription.Changed -= value; _locationQuota.Changed -= value; }
    }
}

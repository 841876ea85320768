/*
 * Playback gate reasons; being a single value, only one reason is reported at a time.
 */
namespace FenvaLin.Player.Core.Services;

/// <summary>
/// Why playback cannot proceed. <c>None</c> means playback is not blocked.
/// </summary>
public enum PlaybackBlockReason
{
    /// <summary>
    /// The default value.
    /// </summary>
    None,

    /// <summary>The subscription or trial has expired.</summary>
    SubscriptionExpired,

    /// <summary>This zone lies outside the paid location quota.</summary>
    LocationQuotaClosed
}

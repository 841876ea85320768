using FenvaLin.Player.Core.Services;
using FenvaLin.Player.Localization;

namespace FenvaLin.Player.Host.Playback;

/// <summary>
/// Single source of truth for full-screen block overlay copy. Writers of
/// <see cref="PlaybackBlockReason"/> resolve banner title + detail through this
/// type instead of branching on reason in call sites or duplicating strings.
///
/// Design: <c>PlaybackBlockReason</c> stays a minimal domain signal; this static mapper
/// owns the reason → localized title/detail table. Adding a new reason means extending
/// this switch.
/// </summary>
public static class PlaybackBlockBanner
{
    /// <summary>
    /// Title/detail for overlay banners, or <c>null</c> when local playback stays allowed
    /// (no banner is posted).
    /// </summary>
    public static (string Title, string Hint)? For(
        PlaybackBlockReason reason, ILocalizationService loc)
    {
        // Strings are read from the current localization on every call, so the result is not meant
        // to be cached.
        PlayerScope p = loc.Current.Player;
        // Any reason without a case here yields null, so no banner is posted for it.
        return reason switch
        {
            PlaybackBlockReason.SubscriptionExpired =>
                (p.DeviceHealth.Subscription.ExpiredBanner,
                    p.DeviceHealth.Subscription.ExpiredBannerHint),
            PlaybackBlockReason.LocationQuotaClosed =>
                (p.DeviceHealth.LocationQuota.ClosedBanner,
                    p.DeviceHealth.LocationQuota.ClosedBannerHint),
            _ => null,
        };
    }
}

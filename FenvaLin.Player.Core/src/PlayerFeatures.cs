/*
 * Compile-time switches; the prayer-times feature is turned off here as a constant.
 */
namespace FenvaLin.Player.Core;

/// <summary>Build-time feature switches.</summary>
public static class PlayerFeatures
{
    public const bool PrayerTimesEnabled = false;
}

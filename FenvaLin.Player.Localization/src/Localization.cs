/*
 * Adds to the partial Localization class a required mobile-player string group.
 */
namespace FenvaLin.Player.Localization;

public abstract partial class Localization
{
    public abstract MobilePlayerScope MobilePlayer { get; }
}

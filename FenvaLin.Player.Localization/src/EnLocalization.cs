/*
 * Overrides the player scope with one English instance per localization object.
 */
namespace FenvaLin.Player.Localization;

public partial class EnLocalization : Localization
{
    /// <summary>
    /// Initialized once at construction, so every read returns that same instance.
    /// </summary>
    public override PlayerScope Player { get; } = new En_Player();
}

namespace FenvaLin.Player.Localization
{
    /// <summary>
    /// Only the Player scope is overridden; everything else is inherited from Localization.
    /// </summary>
    public partial class ElLocalization : Localization
    {
        // Scopes
        public override PlayerScope Player { get; } = new El_Player();
    }
}

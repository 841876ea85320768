/*
 * Supplies this localization's mobile player strings via El_MobilePlayer.
 */
namespace FenvaLin.Player.Localization
{
    public partial class ElLocalization : Localization
    {
        /// <summary>
        /// Created once per object; each read returns that same instance.
        /// </summary>
        public override MobilePlayerScope MobilePlayer { get; } = new El_MobilePlayer();
    }
}

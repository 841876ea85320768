/*
 * Gives EnLocalization an En_MobilePlayer as its MobilePlayer scope.
 */
namespace FenvaLin.Player.Localization
{
    public partial class EnLocalization : Localization
    {
        /// <summary>
        /// Set once per object; every read returns that instance.
        /// </summary>
        public override MobilePlayerScope MobilePlayer { get; } = new En_MobilePlayer();
    }
}

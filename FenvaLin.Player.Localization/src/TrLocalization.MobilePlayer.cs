/*
 * Part of TrLocalization that supplies its MobilePlayerScope as a Tr_MobilePlayer.
 */
using System;

namespace FenvaLin.Player.Localization
{
    public partial class TrLocalization : Localization
    {
        /// <summary>
        /// Created once per instance, so every read returns that same object.
        /// </summary>
        public override MobilePlayerScope MobilePlayer { get; } = new Tr_MobilePlayer();
    }
}

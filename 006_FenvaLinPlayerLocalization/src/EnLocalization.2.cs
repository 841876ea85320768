namespace FenvaLin.Player.Localization
{
    public class EnLocalization : Localization
    {
        public override MobilePlayerScope MobilePlayer { get; } = new En_MobilePlayer();
    }
}

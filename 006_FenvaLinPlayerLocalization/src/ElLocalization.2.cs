namespace FenvaLin.Player.Localization
{
    public class ElLocalization : Localization
    {
        public override MobilePlayerScope MobilePlayer { get; } = new El_MobilePlayer();
    }
}

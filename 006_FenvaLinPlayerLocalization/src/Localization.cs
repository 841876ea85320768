namespace FenvaLin.Player.Localization;

public abstract class Localization
{
    public abstract MobilePlayerScope MobilePlayer { get; }
}

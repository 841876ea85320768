/*
 * TrLocalization's PlayerScope is a Tr_Player, created once per instance.
 */
namespace FenvaLin.Player.Localization;

public partial class TrLocalization : Localization
{
    public override PlayerScope Player { get; } = new Tr_Player();
}

using FenvaLin.Player.Localization.Core;
using FenvaLin.Player.Localization.Base;

namespace FenvaLin.Player.Localization;

public class EnLocalization : Localization
{
    /// <summary>
    /// Built once per instance, so every read returns the same object.
    /// </summary>
    public override PlayerScope Player { get; } = new En_Player();
}

/*
 * Requires each concrete subclass of this partial class to supply a PlayerScope.
 */
using System.Runtime.CompilerServices;

namespace FenvaLin.Player.Localization;


public abstract partial class Localization
{
    /// <summary>
    /// No backing state here; derived classes decide how it is produced.
    /// </summary>
    public abstract PlayerScope Player { get; }
}

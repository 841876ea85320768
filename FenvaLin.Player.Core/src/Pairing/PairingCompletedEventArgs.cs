namespace FenvaLin.Player.Core.Pairing;

/// <summary>Carries the player the device was just paired as.</summary>
public sealed class PairingCompletedEventArgs : EventArgs
{
    public Guid PlayerId { get; init; }
}

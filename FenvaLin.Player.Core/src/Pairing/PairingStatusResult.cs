namespace FenvaLin.Player.Core.Pairing;

/// <summary>The backend's answer to a pairing-status poll.</summary>
public sealed record PairingStatusResult(string PairingStatus)
{
    public bool IsPaired => PairingStatuses.IsPaired(PairingStatus);
}

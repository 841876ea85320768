/*
 * Turns a check-in's reported pairing status into an action. It returns nothing unless the player
 * is paired locally, Unpair when the status is "Unpaired" in any case, and Reconcile when
 * PairingStatuses.IsPaired accepts the status.
 */
using FenvaLin.Player.Core.Pairing;

namespace FenvaLin.Player.Core.Device;

public static class CheckinDecision
{
    public static CheckinAction Decide(string? pairingStatus, bool pairedLocally)
    {
        if (!pairedLocally) return CheckinAction.None;
        if (string.Equals(pairingStatus, "Unpaired", StringComparison.OrdinalIgnoreCase))
            return CheckinAction.Unpair;
        return PairingStatuses.IsPaired(pairingStatus) ? CheckinAction.Reconcile : CheckinAction.None;
    }
}

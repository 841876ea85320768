/*
 * The verdict a check-in hands the device, ranked so that Unpair overrides any other answer.
 */
namespace FenvaLin.Player.Core.Device;

/// <summary>What a check-in means for the device. Unpair always wins.</summary>
public enum CheckinAction
{
    /// <summary>
    /// The default: the check-in changes nothing.
    /// </summary>
    None,

    /// <summary>The server refuses this device (deleted or disabled). Only a fresh pairing recovers it.</summary>
    Unpair,

    /// <summary>The same code arrived again; cached data may be wrong. It arrives on
    /// three paths, so the consumer must coalesce this into one runner at a time.</summary>
    Reconcile
}

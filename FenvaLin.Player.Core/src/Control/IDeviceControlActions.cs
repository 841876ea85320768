/*
 * Device-level actions that unpair the device or reset its local data, each reporting an outcome.
 */
namespace FenvaLin.Player.Core.Control;

/// <summary>Device-level control actions.</summary>
public interface IDeviceControlActions
{
    Task<ControlActionOutcome> UnpairFromDeviceAsync(CancellationToken ct = default);

    Task<DataResetOutcome> ResetDataAsync(DataResetKind kind, CancellationToken ct = default);
}

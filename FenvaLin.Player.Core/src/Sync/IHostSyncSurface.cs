using Microsoft.Extensions.DependencyInjection;

namespace FenvaLin.Player.Core.Sync;

/// <summary>
/// The host-side floor under a server sync: the host decides which sync engine a pass
/// runs against and is told what was applied.
/// </summary>
public interface IHostSyncSurface
{
    /// <summary>
    /// The engine for one pass, or null when the pass should not run.
    /// </summary>
    ISyncService? Open(IServiceScope scope);

    /// <summary>Record which engine just wrote its columns. Called while still holding the scope.</summary>
    void Applied(ISyncService sync);

    /// <summary>
    /// Drop every reference the host holds for the sync.
    /// </summary>
    void Forget();

    /// <summary>
    /// The device's own zone list just changed outside a sync, so the host resets its
    /// surface and the next pass reconciles from scratch.
    /// </summary>
    void ZoneListChanged();
}

using Microsoft.Extensions.DependencyInjection;
using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Data.Entities;

namespace FenvaLin.Player.Core.Device;

/// <summary>
/// Reads the device's own record for status screens. Owns its own DI scope per call, so a
/// singleton caller never holds a DbContext.
/// </summary>
public sealed class LocalStatusReader
{
    private readonly IServiceScopeFactory _scopeFactory;

    public LocalStatusReader(IServiceScopeFactory scopeFactory)
    {
        _scopeFactory = scopeFactory;
    }

    /// <summary>A detached copy of the device config row; null when there is none.</summary>
    public async Task<DeviceConfig?> ConfigAsync(CancellationToken ct = default)
    {
        using var scope = _scopeFactory.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();
        return await db.GetConfigAsync(ct);
    }
}

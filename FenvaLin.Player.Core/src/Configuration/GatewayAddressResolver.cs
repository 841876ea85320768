using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Data.Entities;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace FenvaLin.Player.Core.Configuration;

using Microsoft.EntityFrameworkCore;

/// <summary>
/// Where the gateway is: the gateway address stored for the registered device, else the
/// configured seed.
/// </summary>
public sealed partial class GatewayAddressResolver : IGatewayAddressResolver
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly IOptions<PlayerConfig> _config;
    private readonly ILogger<GatewayAddressResolver> _logger;
    private string? _lastLogged;

    public GatewayAddressResolver(
        IServiceScopeFactory scopeFactory,
        IOptions<PlayerConfig> config,
        ILogger<GatewayAddressResolver> logger)
    {
        _scopeFactory = scopeFactory;
        _config = config;
        _logger = logger;
    }

    /// <summary>
    /// Reads the current identity and address of the registered device, or
    /// <c>null</c> when none is stored or it cannot be read (logged). A fresh scope per
    /// call on purpose - no DbContext is cached.
    /// </summary>
    private DeviceAddressState? ReadDevice()
    {
        try
        {
            using IServiceScope scope = _scopeFactory.CreateScope();
            // The context lives only as long as this scope and is disposed with it.
            PlayerDbContext dbContext = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();

            // Ordering by Id makes the choice repeatable if several rows exist; no tracking
            // because nothing is written back. No row yields null.
            return dbContext.DeviceConfig.AsNoTracking()
                .OrderBy(c => c.Id)
                .Select(c => new DeviceAddressState(c.PlayerId, c.GatewayUrl))
                .FirstOrDefault();
        }
        catch (Exception ex)
        {
            // Any failure returns null, the same as having no stored device, so the caller falls
            // back to the configured seed.
            _logger.LogError(
                ex,
                "Could not read the registered gateway address from the local database; using the configured seed instead");
            return null;
        }
    }

    /// <summary>
    /// Either part may be null when the stored row lacks it.
    /// </summary>
    private sealed record DeviceAddressState(Guid? PlayerId, string? GatewayUrl);
}

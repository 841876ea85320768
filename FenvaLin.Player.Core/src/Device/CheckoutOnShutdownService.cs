using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Device;

/// <summary>
/// Checks the device out when the host stops, so the backend sees an orderly goodbye and the
/// next check-in is not a cold boot.
/// </summary>
public sealed class CheckoutOnShutdownService : IHostedService
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly ILogger<CheckoutOnShutdownService> _logger;

    public CheckoutOnShutdownService(IServiceScopeFactory scopeFactory, ILogger<CheckoutOnShutdownService> logger)
    {
        _scopeFactory = scopeFactory;
        _logger = logger;
    }

    public Task StartAsync(CancellationToken cancellationToken) => Task.CompletedTask;

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        try
        {
            // The check-in service is scoped; CheckoutAsync bounds itself to a short budget.
            using var scope = _scopeFactory.CreateScope();
            await scope.ServiceProvider.GetRequiredService<IDeviceCheckinService>().CheckoutAsync(cancellationToken);
        }
        catch (Exception ex)
        {
            // Shutdown goes on whatever happens here.
            _logger.LogWarning(ex, "Check-out on shutdown failed");
        }
    }
}

/*
 * Registers the check-in services. The player variant also adds the checkout-on-shutdown hosted
 * service and runs PeriodicCheckinService as a hosted service. The shell variant only registers
 * the singleton.
 */
using Microsoft.Extensions.DependencyInjection;

namespace FenvaLin.Player.Core.Device;

public static class CheckinLoopRegistration
{
    public static IServiceCollection AddPlayerCheckinLoop(this IServiceCollection services)
    {
        services.AddHostedService<CheckoutOnShutdownService>();
        services.AddSingleton<PeriodicCheckinService>();
        // The hosted-service factory resolves the singleton, so the running loop and any injected
        // PeriodicCheckinService are the same instance.
        services.AddHostedService(sp => sp.GetRequiredService<PeriodicCheckinService>());
        return services;
    }

    public static IServiceCollection AddShellCheckinLoop(this IServiceCollection services)
    {
        services.AddSingleton<PeriodicCheckinService>();
        return services;
    }
}

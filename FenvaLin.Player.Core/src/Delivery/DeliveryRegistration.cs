using FenvaLin.Player.Core.Mqtt;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Delivery;

/// <summary>
/// DI wiring for the delivery-proof components. The store is the one
/// singleton everything shares - the tracker writes it and the uploader
/// drains it, and they must see the same instance.
/// </summary>
public static class DeliveryRegistration
{
    public static IServiceCollection AddDeliveryTracking(this IServiceCollection services)
    {
        // Built with the scope factory rather than scoped services, since a singleton must not
        // hold a scoped instance.
        services.AddSingleton(sp => new DeliveryStore(
            sp.GetRequiredService<IServiceScopeFactory>()));

        services.AddSingleton(sp => new DeliveryTracker(
            sp.GetRequiredService<DeliveryStore>(),
            sp.GetRequiredService<ILogger<DeliveryTracker>>()));

        // The container builds these from their constructors, unlike the factory-built services
        // here.
        services.AddSingleton<SyncStatusReader>();
        services.AddSingleton<DeliveryReportApi>();

        // GetService allows IMqttService to be unregistered, in which case the uploader receives
        // null.
        services.AddSingleton(sp => new DeliveryReportUploader(
            sp.GetRequiredService<DeliveryStore>(),
            sp.GetRequiredService<DeliveryReportApi>(),
            sp.GetRequiredService<DeliveryTracker>(),
            sp.GetRequiredService<ILogger<DeliveryReportUploader>>(),
            sp.GetService<IMqttService>()));

        // One instance serves as both the hosted service and the singleton
        // other components resolve directly.
        services.AddHostedService(sp => sp.GetRequiredService<DeliveryReportUploader>());

        return services;
    }
}

/*
 * Adds localization to a dependency injection container by registering LocalizationOptions and
 * binding ILocalizationService to LocalizationService.
 */
using Microsoft.Extensions.DependencyInjection;
using FenvaLin.Player.Localization;

namespace FenvaLin.Player.Localization;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registers the FenvaLinLocalization library and its services.
    /// </summary>
    public static IServiceCollection AddFenvaLinLocalization(
        this IServiceCollection services,
        Action<LocalizationOptions>? configure = null)
    {
        // A no-op delegate when none is given still registers the options, leaving
        // LocalizationOptions defaults.
        services.Configure(configure ?? (_ => { }));
        // Scoped, so each scope gets its own instance and its own SetLanguage choice.
        services.AddScoped<ILocalizationService, LocalizationService>();

        return services;
    }
}

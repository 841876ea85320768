using Microsoft.Extensions.DependencyInjection;

namespace FenvaLin.Player.Localization;

/// <summary>
/// Registration helpers for the <c>FenvaLin.Player.Localization</c> services.
/// </summary>
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registers <see cref="ILocalizationService"/> (a scoped <see cref="LocalizationService"/>)
    /// with its <see cref="LocalizationOptions"/>, configured by <paramref name="configure"/>
    /// when provided.
    /// </summary>
    public static IServiceCollection AddFenvaLinLocalization(
        this IServiceCollection services,
        Action<LocalizationOptions>? configure = null)
    {
        // Registered even without configure, so IOptions resolves with the "en" defaults.
        services.Configure<LocalizationOptions>(configure ?? (_ => { }));
        // Scoped: each scope gets its own instance, so a language set in one scope is not seen by
        // another.
        services.AddScoped<ILocalizationService, LocalizationService>();
        return services;
    }
}

using FenvaLin.Player.Host.DeviceHealth;
using FenvaLin.Player.Localization;
using FenvaLin.Player.UI.Avalonia.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.UI.Avalonia;

/// <summary>
/// The service provider the pages read, and the start-up steps every head runs on it.
/// </summary>
public static class AppHost
{
    /// <summary>The preference key of the saved UI language.</summary>
    public const string LanguagePreferenceKey = "language";

    private static IServiceProvider? s_services;

    /// <summary>The head's provider; throws <see cref="InvalidOperationException"/> before <see cref="Initialize"/>.</summary>
    public static IServiceProvider Services =>
        s_services ?? throw new InvalidOperationException("AppHost.Initialize has not been called.");

    public static void Initialize(IServiceProvider services) => s_services = services;

    /// <summary>
    /// Applies the saved UI language before any window opens, or else the OS language when the
    /// player has it. It reads only the head's preferences, never the database, which does not exist yet.
    /// </summary>
    public static void InitializeLanguage(IServiceProvider provider)
    {
        var loc = provider.GetRequiredService<ILocalizationService>();
        var saved = provider.GetService<IUiPreferences>()?.Get(LanguagePreferenceKey);
        if (!string.IsNullOrWhiteSpace(saved) && loc.IsLanguageAvailable(saved))
            loc.SetLanguage(saved);
        else if (loc.IsLanguageAvailable(System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName))
            loc.SetLanguage(System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
    }

    /// <summary>Starts the activity feed (and the device-event recorder behind it).</summary>
    public static void StartActivityFeed(IServiceProvider provider) =>
        provider.GetRequiredService<ActivityFeedStore>().Start();

    /// <summary>
    /// Starts every registered <see cref="IHostedService"/>; there is no generic host to do it. A
    /// service that fails to start is logged and the rest still start.
    /// </summary>
    public static void StartHostedServices(IServiceProvider provider)
    {
        var logger = provider.GetService<ILoggerFactory>()?.CreateLogger("AppHost");
        foreach (var hosted in provider.GetServices<IHostedService>())
        {
            var name = hosted.GetType().Name;
            _ = Task.Run(async () =>
            {
                try { await hosted.StartAsync(CancellationToken.None).ConfigureAwait(false); }
                catch (Exception ex) { logger?.LogError(ex, "Starting {Service} failed", name); }
            });
        }
    }
}

using FenvaLin.Player.Core.Audio;
using FenvaLin.Player.Core.Control;
using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Device;
using FenvaLin.Player.Core.Download;
using FenvaLin.Player.Core.Mqtt;
using FenvaLin.Player.Core.PlayHistory;
using FenvaLin.Player.Core.Scheduling;
using FenvaLin.Player.Core.Services;
using FenvaLin.Player.Core.Sync;
using FenvaLin.Player.Host.DeviceHealth;
using FenvaLin.Player.Host.Schedule;
using FenvaLin.Player.Host.Shell;
using FenvaLin.Player.Host.Sync;
using FenvaLin.Player.Localization;
using FenvaLin.Player.UI.Avalonia.ViewModels;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.UI.Avalonia.Services;

/// <summary>
/// The registrations every head shares, in the order a head calls them: foundation (logging,
/// preferences, core, localization), playback (audio, schedule, downloads), shell (lifecycle,
/// activity feed, on-site control, theme), then <see cref="BuildHeadProvider"/>.
/// </summary>
public static class HeadServiceRegistration
{
    public static IServiceCollection AddHeadFoundation<TPrefs>(
        this IServiceCollection services,
        IConfiguration configuration,
        Action<ILoggingBuilder>? logging = null)
        where TPrefs : class, IUiPreferences
    {
        services.AddLogging(log => logging?.Invoke(log));
        services.AddSingleton(configuration);
        services.AddSingleton<IUiPreferences, TPrefs>();
        services.AddPlayerCore(configuration);
        services.AddFenvaLinLocalization();

        // One language for the whole UI: the pages and the shell share the root instance.
        services.Replace(ServiceDescriptor.Singleton<ILocalizationService, LocalizationService>());
        // One sync state for the whole app: the shell, the feeds and the lifecycle's scopes all see
        // the same State. It keeps a database context of its own for the life of the process.
        services.Replace(ServiceDescriptor.Singleton<ISyncService>(sp =>
            ActivatorUtilities.CreateInstance<SyncService>(sp,
                sp.CreateScope().ServiceProvider.GetRequiredService<PlayerDbContext>())));
        return services;
    }

    public static IServiceCollection AddHeadPlayback(this IServiceCollection services)
    {
        services.AddSingleton<ISoundDeviceService, BassSoundDeviceService>();
        services.AddSingleton<BassAudioEngine>();
        services.AddSingleton<IAudioEngine>(sp => ActivatorUtilities.CreateInstance<PlaybackGatedAudioEngine>(
            sp, sp.GetRequiredService<BassAudioEngine>()));
        services.AddSingleton<IScheduleEngine>(ReconcilingScheduleEngine.Create);
        // What the broker session publishes as each zone's status.
        services.AddSingleton<IZoneStatusSource, EngineZoneStatusSource>();

        services.AddSingleton<DownloadProgressBridge>();
        services.AddSingleton<IDownloadProgressSink>(sp => sp.GetRequiredService<DownloadProgressBridge>());
        services.TryAddSingleton<IDownloader, HttpDownloader>();
        services.AddSingleton<MusicDownloadManager>();
        services.AddSingleton<AnnouncementDownloadManager>();
        services.AddHostedService(sp => sp.GetRequiredService<MusicDownloadManager>());
        services.AddHostedService(sp => sp.GetRequiredService<AnnouncementDownloadManager>());
        services.AddSingleton<DownloadStatusReader>();

        services.AddPlayHistory();
        services.AddHostedService<PlaybackPositionRecorder>();
        services.AddHostedService<PlaybackBlockGuard>();
        return services;
    }

    public static IServiceCollection AddHeadShell(this IServiceCollection services)
    {
        services.AddSingleton<PlayerEventBus>();
        // The lifecycle runs the check-in loop and the check-out itself, so the loop is not hosted.
        services.AddShellCheckinLoop();
        services.AddSingleton<PlayerLifecycleService>();
        services.AddSingleton<IDeviceControlActions>(sp => sp.GetRequiredService<PlayerLifecycleService>());
        services.AddSingleton<ActivityFeedStore>();
        services.AddSingleton(sp => ActivatorUtilities.CreateInstance<OnSiteControlViewModel>(sp,
            (Func<IReadOnlyList<ControlZone>>)(() => ControlZones(sp.GetRequiredService<ISyncService>()))));
        services.TryAddSingleton<IThemeService, ThemeService>();
        return services;
    }

    /// <summary>
    /// Scopes are not validated: the shell reads scoped services (pairing, identity) from the root.
    /// </summary>
    public static IServiceProvider BuildHeadProvider(this IServiceCollection services) =>
        services.BuildServiceProvider(new ServiceProviderOptions { ValidateScopes = false, ValidateOnBuild = false });

    /// <summary>The zones the on-site control screen lists, in name order.</summary>
    private static IReadOnlyList<ControlZone> ControlZones(ISyncService sync) =>
        sync.State.Zones
            .Where(z => z.Value.IsActive)
            .OrderBy(z => z.Value.Name, StringComparer.CurrentCultureIgnoreCase)
            .Select(z => new ControlZone(z.Key, z.Value.Name, z.Value.Volume))
            .ToList();
}

using FenvaLin.Player.Core.Audio;
using FenvaLin.Player.Core.Configuration;
using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Device;
using FenvaLin.Player.Core.Pairing;
using FenvaLin.Player.Core.Sync;
using FenvaLin.Player.UI.Avalonia;
using FenvaLin.Player.UI.Avalonia.Services;
using FenvaLin.Player.Desktop.Services;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Desktop;

/// <summary>
/// Desktop app DI bootstrap.
/// Uses FenvaLin.Player.UI.Avalonia core plus desktop-specific wiring.
/// Logging is in-code: console plus the desktop file log.
/// Configuration: in-memory defaults + appsettings.json + env vars (FENVALIN_*).
/// </summary>
public static class Bootstrap
{
    /// <summary>
    /// Built once, lazily, and shared by everything that reads configuration.
    /// </summary>
    internal static IConfiguration Configuration => s_configuration.Value;

    /// <summary>
    /// Lazy's default mode is thread-safe, so the configuration is built once even when first read
    /// from several threads.
    /// </summary>
    private static readonly Lazy<IConfiguration> s_configuration = new(BuildConfiguration);

    public static IServiceProvider Build()
    {
        // Native "bass" is bundled per platform (runtimes/{rid}/native/) rather than
        // looked up on the machine PATH - otherwise audio fails on a
        // clean machine. Must run before anything touches Bass.
        BassNativeResolver.Register();
        // Must follow Register, because it is the first touch of Bass.
        BassLicense.EnsureRegistered();

        var services = new ServiceCollection();

        // Shared UI-Avalonia core with persisted preferences on the desktop's preference store.
        services.AddHeadFoundation<DesktopPreferences>(Configuration, logging: log =>
        {
            log.AddConsole();
            DesktopFileLog.AddTo(log);
        });
        services.AddSingleton<IAutostartService, DesktopAutostartService>();

        AddUpdateStack(services);
        services.AddHeadPlayback();
        services.AddHeadShell();

        var provider = services.BuildHeadProvider();
        AppHost.InitializeLanguage(provider); // UI language before any window opens
        AvaloniaSchemaBootstrap.Run(provider, null);
        var logger = provider.GetRequiredService<ILoggerFactory>().CreateLogger("Startup");
        // Runs before the activity feed and the hosted services start, so they see any pairing
        // reset already applied.
        LocalPairingReset.ApplyIfRequested(provider, Environment.GetCommandLineArgs(), logger);
        AppHost.StartActivityFeed(provider);
        WirePlaybackActiveProvider(provider);
        // Last on purpose. The initial update check then finds the playback-active provider wired,
        // so it can tell whether music is playing.
        AppHost.StartHostedServices(provider); // UpdateCheckService's initial check
        return provider;
    }

    /// <summary>
    /// Registers the update stack: Store-managed builds get the store provider; on Windows the
    /// Velopack provider is tried first with the releases API as fallback; elsewhere the releases
    /// API alone.
    /// </summary>
    private static void AddUpdateStack(IServiceCollection services)
    {
        var storeManaged = MacAppStoreBuild.IsMacAppStoreBuild;

        if (storeManaged)
        {
            services.AddSingleton<FenvaLin.Player.Core.Update.IUpdateProvider, FenvaLin.Player.Core.Update.StoreManagedUpdateProvider>();
        }
        else
        {
            services.AddSingleton<FenvaLin.Player.Core.Update.ReleasesApiUpdateProvider>();
            if (OperatingSystem.IsWindows())
            {
                AddWindowsUpdateProvider(services);
            }
            else
            {
                // Forwards to the concrete singleton, so IUpdateProvider and
                // ReleasesApiUpdateProvider are one instance.
                services.AddSingleton<FenvaLin.Player.Core.Update.IUpdateProvider>(static sp =>
                    sp.GetRequiredService<FenvaLin.Player.Core.Update.ReleasesApiUpdateProvider>());
            }
        }

        // IUpdateProvider was registered just above by every branch, so the service
        // resolves it from the same single registration regardless of platform.
        services.AddSingleton<FenvaLin.Player.Core.Update.UpdateStateService>();
        services.AddSingleton<FenvaLin.Player.Core.Update.IUpdatePreferenceStore, DesktopUpdatePreferenceStore>();
        services.AddSingleton<FenvaLin.Player.Core.Update.UpdateCoordinator>();
        services.AddSingleton<FenvaLin.Player.Core.Update.UpdateCheckService>();
        // IHostedService only for the installer build: a Store-managed install must not run
        // update checks of its own.
        if (!storeManaged)
        {
            // Registers the already-registered singleton as the hosted service instead of creating
            // a second UpdateCheckService.
            services.AddHostedService(static sp => sp.GetRequiredService<FenvaLin.Player.Core.Update.UpdateCheckService>());
        }
        services.AddSingleton<FenvaLin.Player.UI.Avalonia.ViewModels.UpdateViewModel>();
    }

    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    private static void AddWindowsUpdateProvider(IServiceCollection services)
    {
        services.AddSingleton<VelopackUpdateProvider>();
        // Velopack is passed first, so the composite tries it before the releases API.
        services.AddSingleton<FenvaLin.Player.Core.Update.IUpdateProvider>(static sp =>
            new CompositeUpdateProvider(
                sp.GetRequiredService<VelopackUpdateProvider>(),
                sp.GetRequiredService<FenvaLin.Player.Core.Update.ReleasesApiUpdateProvider>(),
                sp.GetRequiredService<ILogger<CompositeUpdateProvider>>()));
    }

    /// <summary>
    /// Reports to UpdateStateService whether any zone is currently playing.
    /// </summary>
    private static void WirePlaybackActiveProvider(IServiceProvider provider)
    {
        var state = provider.GetRequiredService<FenvaLin.Player.Core.Update.UpdateStateService>();
        var audioEngine = provider.GetRequiredService<IAudioEngine>();
        var syncService = provider.GetRequiredService<ISyncService>();
        state.IsPlaybackActiveProvider = () =>
        {
            // Loops over a copy of the keys, so a zone added or removed meanwhile does not break
            // the enumeration. With no zones the result is false.
            foreach (var zoneId in syncService.State.Zones.Keys.ToArray())
            {
                if (audioEngine.IsZonePlaying(zoneId))
                {
                    return true;
                }
            }
            return false;
        };
    }

    private static IConfiguration BuildConfiguration()
    {
        // Read appsettings.json from the app executable's folder instead of CWD - so player config
        // works where CWD is not the app folder and AddJsonFile would read nothing.
        var baseDir = AppContext.BaseDirectory;
        try
        {
            var processPath = Environment.ProcessPath;
            if (!string.IsNullOrEmpty(processPath))
            {
                var exeDir = Path.GetDirectoryName(processPath);
                // Switches to the executable's folder only when appsettings.json is really there.
                // Otherwise AppContext.BaseDirectory stays.
                if (!string.IsNullOrEmpty(exeDir) && File.Exists(Path.Combine(exeDir, "appsettings.json")))
                {
                    baseDir = exeDir;
                }
            }
        }
        catch
        {
            // fall back to AppContext.BaseDirectory
        }

        // Later sources override earlier ones. For example, FENVALIN_Player__Download__MaxRetries=3
        // becomes Player:Download:MaxRetries=3 and replaces the default "6". MinDiskSpaceBytes
        // 104857600 is 100 MiB.
        return new ConfigurationBuilder()
            .SetBasePath(baseDir)
            // In-memory defaults first, so the JSON file and env vars override them.
            .AddInMemoryCollection(new Dictionary<string, string?>
            {
                ["Player:Download:MaxRetries"]          = "6",
                ["Player:Download:MinDiskSpaceBytes"]   = "104857600",
                ["Player:Download:MinTracksToPlay"]     = "3",
            })
            .AddJsonFile("appsettings.json", optional: true, reloadOnChange: false)
            // Environment variables prefixed FENVALIN_ override everything; "__" separates nested keys.
            .AddEnvironmentVariables("FENVALIN_")
            .Build();
    }
}
